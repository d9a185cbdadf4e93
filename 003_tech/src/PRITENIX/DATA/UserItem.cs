/*
 * Holds a user's email, key and list of companies, either empty or filled from a JSON item. The
 * JSON constructor turns null fields into empty strings and leaves the company list empty.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRITENIX.DATA;

public class UserItem : INotifyPropertyChanged
{
    public string Email { get; set; } = string.Empty;
    public string USER_KEY { get; set; } = string.Empty;
    public ObservableCollection<CompanyItem> Spolecnosti { get; set; } =
        new ObservableCollection<CompanyItem>();

    public UserItem()
    {

    }

    public UserItem(UserItemJSON item, bool StorePrices)
    {
        Email = item.OUTPUT_POHODA_Email ?? "";
        USER_KEY = item.OUTPUT_POHODA_USER_KEY ?? "";
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The compiler fills propertyName with the calling member's name, so a property setter can
    /// call this with no argument.
    /// </summary>
    void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
