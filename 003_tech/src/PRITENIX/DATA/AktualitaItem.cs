/*
 * Holds one news item for a bound view. Setting the title, text, link or local image path to a
 * different value raises PropertyChanged with that property's name. Id and the web image URL are
 * plain auto-properties and notify nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRITENIX.DATA
{
    public class AktualitaItem : INotifyPropertyChanged
    {
        public int Id { get; set; }

        /// <summary>
        /// Unlike ObrazekUrlLokalni, assigning this raises no event, so a bound view only sees the
        /// value it read first.
        /// </summary>
        public string? ObrazekUrlWeb { get; set; } // URL z API -> pro <img src="https://... ">
        private string _obrazekUrl;
        public string? ObrazekUrlLokalni
        {
            get => _obrazekUrl;
            set
            {
                // Strings compare by value, so assigning an equal string, or null over null,
                // raises no event.
                if (_obrazekUrl != value)
                {
                    _obrazekUrl = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _nadpis;
        public string? Nadpis
        {
            get => _nadpis;
            set
            {
                if (_nadpis != value)
                {
                    _nadpis = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _text;
        public string? Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _url;
        public string? Url
        {
            get => _url;
            set
            {
                if (_url != value)
                {
                    _url = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so setters call this with no
        /// argument; with no subscribers, the null-conditional skips the call.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    }
}
