/*
 * Bindable filter entry that pairs a ulong bit mask with a name and a code. Name and Code raise
 * PropertyChanged only when the new value differs under ordinary string equality, so assigning the
 * same text again stays silent. Changing BitMask raises nothing.
 */
using System.ComponentModel;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    public class FormulacniUpravaItem:INotifyPropertyChanged
    {
        public ulong BitMask { get; set; }
        private string? name;
        private string? code;

        public string? Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }
        public string? Code
        {
            get { return code; }
            set
            {
                if (code != value)
                {
                    code = value;
                    NotifyPropertyChanged(nameof(Code));
                }
            }
        }
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The null check skips the call when no handler has subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
