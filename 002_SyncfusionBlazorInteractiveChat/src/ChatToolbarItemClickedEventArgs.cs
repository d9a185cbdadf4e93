using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the event data passed when a chat toolbar item is clicked.
    /// </summary>
    public class ChatToolbarItemClickedEventArgs
    {
        /// <summary>
        /// Gets or sets the toolbar item that was clicked.
        /// </summary>
        public ChatToolbarItem? Item { get; set; }

        /// <summary>
        /// Gets or sets event arguments for the current event, providing information about the triggered action or user input.
        /// </summary>
        public MouseEventArgs Event { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current operation or event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
