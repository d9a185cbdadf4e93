using Microsoft.Maui.ApplicationModel;

namespace PRITENIX.Service
{
    public sealed class MauiLinkOpener : ILinkOpener
    {
        /// <summary>
        /// new Uri throws UriFormatException for a relative or malformed url before the launcher is
        /// called.
        /// </summary>
        public Task OpenAsync(string url) => Launcher.Default.OpenAsync(new Uri(url));
    }
}
