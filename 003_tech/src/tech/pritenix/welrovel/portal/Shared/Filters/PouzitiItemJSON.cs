/*
 * Carries one product usage row, keyed by MDB_Sortiment_KeyPripravek, with mostly optional text
 * fields.
 */
using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    /// <summary>
    /// Represents a product usage item JSON.
    /// </summary>
    public class PouzitiItemJSON
    {

        public string? MDB_Sortiment_KeyPripravek { get; set; }
        public string? MDB_Pouziti_NazPriprU { get; set; }
        public string? MDB_Pouziti_Plodina { get; set; }
        public string? MDB_Pouziti_SkodCin { get; set; }
        public string? MDB_Pouziti_Davkovani { get; set; }
        public string? MDB_Pouziti_OchrLh { get; set; }
        /// <summary>
        /// Non-nullable, so an absent value reads as 0, whereas MDB_Pouziti_Moreni can stay null.
        /// </summary>
        public int MDB_Pouziti_LetApl { get; set; }
        public int? MDB_Pouziti_Moreni { get; set; }
        public string? MDB_Pouziti_PocetAplikaci { get; set; }
        public string? MDB_Pouziti_Poznamka { get; set; }

    }

}
