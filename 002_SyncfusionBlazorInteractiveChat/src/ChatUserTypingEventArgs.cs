namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the event data for a chat user typing event, containing information about the user and their typing status.
    /// </summary>
    public class ChatUserTypingEventArgs
    {
        /// <summary>
        /// Gets or sets the user associated with the chat operation.
        /// </summary>
        public UserModel? User { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user is currently typing.
        /// </summary>
        public bool IsTyping { get; set; }

        /// <summary>
        /// Gets or sets the text typed so far and the users currently typing.
        /// </summary>
        public string TypedValue { get; set; } = string.Empty;

        public System.Collections.Generic.List<UserModel> TypingUsers { get; set; } = new System.Collections.Generic.List<UserModel>();
    }
}
