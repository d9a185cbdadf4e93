using System;
using System.Collections.Generic;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a chat message modelMessage.
    /// </summary>
    public class ChatMessage
    {
        /// <summary>
        /// Gets or sets the unique identifier of the message.
        /// </summary>
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the message Text string.
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the timestamp of the message.
        /// </summary>
        public DateTime? Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the user who sent the message.
        /// </summary>
        public UserModel? Author { get; set; }

        /// <summary>
        /// Gets or sets the status of the message (e.g., sent, delivered, read).
        /// </summary>
        public MessageStatusModel? Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message has pinned.
        /// </summary>
        public bool IsPinned { get; set; }

        /// <summary>
        /// Gets or sets the format of the timestamp.
        /// </summary>
        public string TimestampFormat { get; set; } = "";

        /// <summary>
        /// Gets or sets the reply message to which this message is a reply to.
        /// </summary>
        public MessageReplyModel? RepliedTo { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message is forwarded.
        /// </summary>
        public bool IsForwarded { get; set; }

        /// <summary>
        /// Gets or sets the mentioned users in the message.
        /// </summary>
        public List<UserModel> MentionUsers { get; set; }

        /// <summary>
        /// Gets or sets the attached file in the message.
        /// </summary>
        public FileInfo? AttachedFile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message is copied.
        /// </summary>
        internal bool IsCopied { get; set; }

        /// <summary>
        /// Members read by SfChatUI.UpdateMessageAsync; MessageID is the message's ID.
        /// </summary>
        public string MessageID { get => ID; set => ID = value; }

        public string? MessageBody { get; set; }

        public List<FileInfo>? FileAttachments { get; set; }

        public string? Error { get; set; }

        public bool IsEdited { get; set; }
    }
}
