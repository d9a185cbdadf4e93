using System.ComponentModel;
using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    /// <summary>
    /// Represents a harmful agent item with a name and a bit mask for filtering purposes.
    /// </summary>
    /// <remarks>SkodlivyCinitelItem is typically used in filtering scenarios where harmful agents need to be
    /// grouped or selected based on specific bit flags. The BitMask property allows for efficient categorization and
    /// lookup. The Name property supports data binding and notifies subscribers of changes, making it suitable for use
    /// in user interfaces and reactive data models.</remarks>
    public class SkodlivyCinitelItem:INotifyPropertyChanged
    {
        private string? name;
        /// <summary>
        /// Holds up to 64 flags. Changing it raises no notification.
        /// </summary>
        public ulong BitMask { get; set; }
        public string? Name { 
            // PropertyChanged fires only on an actual change.
            get { return name; } set { if(name != value) { name = value; NotifyPropertyChanged(nameof(Name)); }
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
