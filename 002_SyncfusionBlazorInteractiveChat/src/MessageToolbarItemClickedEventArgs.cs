using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides data for the event that occurs when a toolbar item in a message is clicked.
    /// </summary>
    public class MessageToolbarItemClickedEventArgs
    {
        /// <summary>
        /// Gets or sets the toolbar item that was clicked by the user.
        /// </summary>
        public MessageToolbarItem Item { get; set; }

        /// <summary>
        /// Gets or sets the mouse event data associated with the triggered event.
        /// </summary>
        public MouseEventArgs Event { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the current operation or event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the message to be clicked on the toolbar.
        /// </summary>
        public ChatMessage Message { get; set; }
    }
}
