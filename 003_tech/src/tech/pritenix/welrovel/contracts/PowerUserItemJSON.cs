using System.Collections.Generic;

namespace tech.pritenix.welrovel.contracts
{
    /// <summary>
    /// Represents a power-user item, including user identification details, access credentials and permission levels.
    /// Used for transporting power user configuration data across services or components.
    /// </summary>
    public class PowerUserItemJSON
    {
        /// <summary>
        /// Unique identifier of the power user.
        /// </summary>
        public string OUTPUT_POHODA_PowerUserID { get; set; } = string.Empty;
        /// <summary>
        /// Display name of the power user.
        /// </summary>
        public string OUTPUT_POHODA_Name { get; set; } = string.Empty;
        /// <summary>
        /// Contact email address of the power user.
        /// </summary>
        public string OUTPUT_POHODA_Email { get; set; } = string.Empty;
        /// <summary>
        /// Contact phone number of the power user.
        /// </summary>
        public string OUTPUT_POHODA_Telefon { get; set; } = string.Empty;
        /// <summary>
        /// Authentication key or token associated with this power user.
        /// </summary>
        public string OUTPUT_POHODA_PowerUserKey { get; set; } = string.Empty;
        /// <summary>
        /// Permission level or access rights for the sales (OZ) module.
        /// </summary>
        public string OUTPUT_POHODA_RIGHT_OZ { get; set; } = string.Empty;
        /// <summary>
        /// Permission level or access rights for the first logistics (LOG-A) module.
        /// </summary>
        public string OUTPUT_POHODA_RIGHT_LOGA { get; set; } = string.Empty;
        /// <summary>
        /// Permission level or access rights for the second logistics (LOG-B) module.
        /// </summary>
        public string OUTPUT_POHODA_RIGHT_LOGB { get; set; } = string.Empty;
        /// <summary>
        /// Permission level or access rights for the third logistics (LOG-C) module.
        /// </summary>
        public string OUTPUT_POHODA_RIGHT_LOGC { get; set; } = string.Empty;
        /// <summary>
        /// Collection of companies or organizations associated with this power user.
        /// </summary>
        public List<CompanyItemJSON>? OUTPUT_POHODA_Users { get; set; }
    }


}
