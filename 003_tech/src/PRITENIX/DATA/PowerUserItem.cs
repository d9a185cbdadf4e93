/*
 * Copies a PowerUserItemJSON into a user record. Text fields default to empty strings, and four
 * right flags come from string codes. The constructor never sets Id, IsAdmin or IsSeeAll, so they
 * keep 0, false and true until other code assigns them.
 */
using System.ComponentModel;

namespace PRITENIX.DATA
{
    public class PowerUserItem : INotifyPropertyChanged
    {
        public string POHODA_PowerUserID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Telefon { get; set; } = string.Empty;
        public string PowerUserKey { get; set; } = string.Empty;
        public bool IsSeeAll { get; set; } = true;

        public PowerUserItem(PowerUserItemJSON item)
        {  
            Name = item.OUTPUT_POHODA_Name ?? string.Empty;
            Email = item.OUTPUT_POHODA_Email ?? string.Empty;
            Telefon = item.OUTPUT_POHODA_Telefon ?? string.Empty;
            PowerUserKey = item.OUTPUT_POHODA_PowerUserKey ?? string.Empty;
            POHODA_PowerUserID = item.OUTPUT_POHODA_PowerUserID ?? string.Empty;
            // A flag is true only when the string is exactly "1". Null, "0", " 1" and "true" all
            // give false.
            IsOZ = (item.OUTPUT_POHODA_RIGHT_OZ ?? string.Empty) == "1";
            IsLogistik_A = (item.OUTPUT_POHODA_RIGHT_LOGA ?? string.Empty) == "1";
            IsLogistik_B = (item.OUTPUT_POHODA_RIGHT_LOGB ?? string.Empty) == "1";
            IsLogistik_C = (item.OUTPUT_POHODA_RIGHT_LOGC ?? string.Empty) == "1";
        }

        public int Id { get; set; }
        public bool IsAdmin { get; set; } = false;
        public bool IsOZ { get; set; } = false;
        public bool IsLogistik_A { get; set; } = false;
        public bool IsLogistik_B { get; set; } = false;
        public bool IsLogistik_C { get; set; } = false;

        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied nowhere before the call, so a handler removed on another
            // thread between the check and the call could leave it null.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
