namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides context information for a message item, including its index and associated message details.
    /// </summary>
    public class MessageTemplateContext
    {
        /// <summary>
        /// Gets or sets the chat message associated with this context.
        /// </summary>
        public ChatMessage? Message { get; set; }

        /// <summary>
        /// Gets or sets the zero-based index of the current message.
        /// </summary>
        public int Index { get; set; } = -1;
    }
}
