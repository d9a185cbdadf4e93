using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides data for events related to clicking on a file in the chat application.
    /// </summary>
    public class ChatAttachmentClickEventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the current operation or event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the information about the file that was selected by the user.
        /// </summary>
        public FileInfo? SelectedFile { get; set; }
    }
}
