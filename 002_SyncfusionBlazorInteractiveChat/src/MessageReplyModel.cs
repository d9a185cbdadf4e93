using System;
using System.Collections.Generic;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a modelMessage to which another modelMessage is a reply.
    /// </summary>
    public class MessageReplyModel
    {
        /// <summary>
        /// Gets or sets the text content of the reply message.
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the user associated with the reply message.
        /// </summary>
        public UserModel? User { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the message.
        /// </summary>
        public string MessageID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the timestamp of the reply message.
        /// </summary>
        public DateTime? Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the format string used to display the message timestamp.
        /// </summary>
        public string TimestampFormat { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the list of users mentioned in the message.
        /// </summary>
        public List<UserModel> MentionUsers { get; set; }

        /// <summary>
        /// Gets or sets the file info.
        /// </summary>
        public FileInfo AttachedFile { get; set; }
    }
}
