namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a user within the chat.
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// Gets or sets the username associated with the user account.
        /// </summary>
        public string User { get; set; } = "Default";

        /// <summary>
        /// Gets or sets the unique identifier for the object.
        /// </summary>
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the URL of the user's avatar image.
        /// </summary>
        public string AvatarUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the background color used for the avatar.
        /// </summary>
        public string AvatarBgColor { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the CSS class applied to the current element.
        /// </summary>
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the icon CSS class used to display the user status.
        /// </summary>
        public string StatusIconCss { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents the status of a message.
    /// </summary>
    public class MessageStatusModel
    {
        /// <summary>
        /// Gets or sets value to render css classes for Icon.
        /// </summary>
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the text to be displayed.
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tooltip to display when hovering.
        /// </summary>
        public string Tooltip { get; set; } = string.Empty;
    }
}
