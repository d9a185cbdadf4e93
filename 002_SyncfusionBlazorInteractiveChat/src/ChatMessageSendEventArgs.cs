namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides data for events related to sending chat messages.
    /// </summary>
    public class ChatMessageSendEventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the current operation or event should be canceled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the message to be sent. It contains information such as the message's unique identifier, text content, timestamp, author, status, reply details, forwarding information, and optional attachments.
        /// </summary>
        public ChatMessage Message { get; set; }
    }
}
