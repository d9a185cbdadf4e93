/*
 * Renders one run of messages from the same author: an optional date separator, then a group
 * container aligned right for the current user outside compact mode and left otherwise. Other
 * authors' groups, and every group in compact mode, get a header with name, optional time, avatar
 * and status icon when no message template is set. Each message renders through the parent's
 * MessageTemplate or the built-in layout of reply or forward marker, attachment, text and, for the
 * current user, delivery status. Settings and the full message list come from the cascading
 * SfChatUI, and the component writes isCurrentUser, the pinned message and lastMessageTime back to
 * it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using System;
using System.Collections.Generic;


namespace Syncfusion.Blazor.InteractiveChat.Internal
{
    /// <summary>
    /// Renders a group of consecutive messages from the same user with shared header information.
    /// </summary>
    public class ChatMessageGroup : ComponentBase
    {
        /// <summary>
        /// Every setting, the full Messages list and all callbacks come from this parent; with no
        /// parent the group renders nothing.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI Parent { get; set; }

        /// <summary>
        /// Gets or sets the list of messages to render inside this group.
        /// </summary>
        [Parameter]
        public List<ChatMessage> ChatMessages { get; set; } = new List<ChatMessage>();

        /// <summary>
        /// Gets or sets the toolbar items to display for each message.
        /// </summary>
        [Parameter]
        public List<List<MessageToolbarItem>> ToolbarGroups { get; set; } = new List<List<MessageToolbarItem>>();

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (Parent == null) return;

            // The group must hold at least one message: its first message supplies the author,
            // header and date used for the whole group.
            ChatMessage firstMessage = ChatMessages[0];
            // Stored on the shared parent rather than locally, so each group overwrites it as it
            // renders, and this group's layout and attachments read it back. A missing author
            // compares the user ID against null.
            Parent.isCurrentUser = Parent.User.ID == firstMessage.Author?.ID;
            // Position in the full Messages list, not within the group; it keys the group
            // container and selects the previous message for the date comparison.
            int groupIndex = SfChatUI.GetIndexById(firstMessage.ID, Parent.Messages);
            // Compares against the message just before this group in the full list, so a group
            // rendering on its own still gets the right date break.
            bool sameDay = SfChatUI.CheckSameDate(firstMessage.Timestamp, groupIndex > 0 ? Parent.Messages[groupIndex - 1].Timestamp : Parent.lastMessageTime);

            if (Parent.ShowTimeBreak)
            {
                // A separator appears before the first message of the whole list, matched by
                // reference, or whenever CheckSameDate reports a different date from the previous
                // message.
                if (firstMessage == Parent.Messages[0] || !sameDay)
                {
                    __builder.OpenElement(0, "div");
                    __builder.AddAttribute(1, "class", "e-timebreak " + (Parent.TimeBreakTemplate != null ? "e-timebreak-template" : ""));
                    if (Parent.TimeBreakTemplate != null)
                    {
                        // Without a timestamp the template receives the current time instead.
                        TimeBreakTemplateContext context = new TimeBreakTemplateContext
                        {
                            MessageDate = firstMessage.Timestamp != null ? firstMessage.Timestamp : DateTime.Now
                        };
                        __builder.AddContent(2, Parent.TimeBreakTemplate(context));
                    }
                    else
                    {
                        __builder.OpenElement(3, "span");
                        __builder.AddAttribute(4, "class", "e-timestamp");
                        // The default label uses the full month name, a two-digit day and a
                        // four-digit year, and is passed through GetRawContent.
                        __builder.AddContent(5, SfChatUI.GetRawContent(Parent.GetTime(firstMessage.Timestamp, "MMMM dd, yyyy")));
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }

            __builder.OpenElement(6, "div");
            // Example: the current user's group gets "e-right", but the same group in compact
            // mode, or any other author's group, gets "e-left"; "e-message-item-template" is
            // appended when a message template is set.
            __builder.AddAttribute(7, "class", "e-message-group " + ((!Parent.EnableCompactMode && Parent.isCurrentUser) ? "e-right" : "e-left") + " " + (Parent.MessageTemplate != null ? "e-message-item-template" : ""));
            // Keying by list position lets Blazor match this group across renders; inserting a
            // message earlier in the list shifts the key, so the group is treated as a new
            // element.
            __builder.SetKey(groupIndex);

            // The header is shown only for other authors or in compact mode, only without a
            // message template, and only when the author has a name.
            if (!Parent.isCurrentUser || Parent.EnableCompactMode)
            {
                if (Parent.MessageTemplate == null)
                {
                    if (!string.IsNullOrEmpty(firstMessage.Author?.User))
                    {
                        __builder.OpenElement(8, "div");
                        __builder.AddAttribute(9, "class", "e-message-header-container");
                        __builder.OpenElement(10, "div");
                        __builder.AddAttribute(11, "class", "e-message-header");
                        __builder.AddContent(12, firstMessage.Author.User);
                        __builder.CloseElement();
                        if (Parent.ShowTimestamp)
                        {
                            __builder.OpenElement(13, "div");
                            __builder.AddAttribute(14, "class", "e-time");
                            __builder.AddContent(15, Parent.GetTime(firstMessage.Timestamp, firstMessage.TimestampFormat));
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(16, "\r\n                ");
                        __builder.OpenElement(17, "span");
                        __builder.AddAttribute(18, "class", "e-message-icon " + (!string.IsNullOrEmpty(firstMessage.Author.CssClass) ? firstMessage.Author.CssClass : ""));
                        // The avatar background goes into a data-sf-style attribute, which is left
                        // empty when no color is set.
                        __builder.AddAttribute(19, "data-sf-style", (!string.IsNullOrEmpty(firstMessage.Author.AvatarBgColor) ? "background-color: " + firstMessage.Author.AvatarBgColor + ";" : ""));
                        // An avatar URL shows an image; otherwise the initials returned by
                        // GetInitial are shown.
                        if (!string.IsNullOrEmpty(firstMessage.Author.AvatarUrl))
                        {
                            __builder.OpenElement(20, "img");
                            __builder.AddAttribute(21, "src", firstMessage.Author.AvatarUrl);
                            __builder.AddAttribute(22, "alt", firstMessage.Author.User);
                            __builder.CloseElement();
                        }
                        else
                        {
                            __builder.AddContent(23, SfChatUI.GetInitial(firstMessage.Author.User));
                        }

                        // The tooltip text comes from the first known class found by substring
                        // search in this order, so a class string holding both "e-user-online" and
                        // "e-user-away" yields "Available"; an unknown class leaves it empty.
                        string statusText = "";
                        if (firstMessage.Author.StatusIconCss != null)
                        {
                            if (firstMessage.Author.StatusIconCss.Contains("e-user-online"))
                                statusText = "Available";
                            else if (firstMessage.Author.StatusIconCss.Contains("e-user-away"))
                                statusText = "Away";
                            else if (firstMessage.Author.StatusIconCss.Contains("e-user-busy"))
                                statusText = "Busy";
                            else if (firstMessage.Author.StatusIconCss.Contains("e-user-offline"))
                                statusText = "Offline";
                        }
                        // No status span is emitted for a null or empty class string.
                        if (!string.IsNullOrEmpty(firstMessage.Author.StatusIconCss))
                        {
                            __builder.OpenElement(24, "span");
                            __builder.AddAttribute(25, "class", "e-user-status-icon " + firstMessage.Author.StatusIconCss);
                            __builder.AddAttribute(26, "title", statusText);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }
                }
            }

            for (int i = 0; i < ChatMessages.Count; i++)
            {
                ChatMessage groupMessage = ChatMessages[i];
                // Requires ToolbarGroups to hold an entry for every message in the group; a
                // shorter list throws ArgumentOutOfRangeException here.
                _ = ToolbarGroups[i];
                // Index in the full Messages list, captured by the hover handlers, the media
                // preview and the template context.
                int messageIndex = SfChatUI.GetIndexById(groupMessage.ID, Parent.Messages);

                // Each pinned message overwrites the parent's pinned model, so when several are
                // pinned the last one rendered wins; this code only ever sets IsPinned to true.
                if (groupMessage.IsPinned)
                {
                    Parent.IsPinned = true;
                    Parent.PinnedMessageModel = groupMessage;
                }

                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "class", "e-message-item");
                __builder.AddAttribute(29, "id", groupMessage.ID);
                // groupMessage and messageIndex are declared inside the loop, so each handler
                // captures its own message rather than the last one.
                __builder.AddAttribute(30, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, args => Parent.HandleMouseOverAndLeave(groupMessage.ID, messageIndex, true)));
                __builder.AddAttribute(31, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, args => Parent.HandleMouseOverAndLeave(groupMessage.ID, messageIndex, false)));

                // A message template replaces the whole built-in body, including time, status,
                // attachment and text.
                if (Parent.MessageTemplate != null)
                {
                    MessageTemplateContext template = new MessageTemplateContext
                    {
                        Message = groupMessage,
                        Index = messageIndex
                    };
                    __builder.AddContent(32, Parent.MessageTemplate.Invoke(template));
                }
                else
                {
                    // Current-user layout outside compact mode: time on top, then content inside a
                    // status wrapper with the delivery icon beside it and the status text below.
                    if (Parent.isCurrentUser && !Parent.EnableCompactMode)
                    {
                        if (Parent.ShowTimestamp)
                        {
                            __builder.OpenElement(33, "div");
                            __builder.AddAttribute(34, "class", "e-time");
                            __builder.AddContent(35, Parent.GetTime(groupMessage.Timestamp, groupMessage.TimestampFormat));
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(36, "div");
                        __builder.AddAttribute(37, "class", "e-status-wrapper");
                        __builder.OpenElement(38, "div");
                        __builder.AddAttribute(39, "class", "e-status-item");
                        __builder.OpenElement(40, "div");
                        __builder.AddAttribute(41, "class", "e-message-content");
                        // A reply preview takes precedence, so a message that is both a reply and
                        // forwarded shows only the reply, wired to ScrollToRepliedMessage with the
                        // replied message's ID.
                        if (groupMessage.RepliedTo != null)
                        {
                            __builder.AddContent(42, Parent.RenderReplyUI(groupMessage.RepliedTo, EventCallback.Factory.Create(this, () => Parent.ScrollToRepliedMessage(groupMessage.RepliedTo.MessageID))));
                        }
                        else if (groupMessage.IsForwarded)
                        {
                            __builder.OpenElement(43, "div");
                            __builder.AddAttribute(44, "class", "e-forwarded-indicator");
                            __builder.AddMarkupContent(45, "<span class=\"e-icons e-chat-forward\"></span>\r\n                                            ");
                            __builder.OpenElement(46, "div");
                            __builder.AddAttribute(47, "class", "e-forward-message");
                            // Uses the localized "ChatUI_Forwarded_Message" text and falls back to
                            // "Forwarded" when there is no localizer or it returns null.
                            __builder.AddContent(48, Parent.Localizer?.GetText("ChatUI_Forwarded_Message") ?? "Forwarded");
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        if (groupMessage.AttachedFile != null)
                        {
                            // Copied to a local so the click handler keeps this message's file.
                            Syncfusion.Blazor.Inputs.FileInfo attachment = groupMessage.AttachedFile;
                            __builder.OpenElement(49, "div");
                            __builder.AddAttribute(50, "class", "e-attached-file");
                            __builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Parent.ShowMediaPreview(attachment, messageIndex)));
                            __builder.OpenComponent<Attachment>(52);
                            __builder.AddAttribute(53, "FileAttachment", (Syncfusion.Blazor.Inputs.FileInfo)(attachment));
                            __builder.AddAttribute(54, "IsCurrentUser", Parent.isCurrentUser);
                            __builder.CloseComponent();
                            __builder.CloseElement();
                        }

                        // Attachment-only messages skip the text block; the text is converted by
                        // GetMessageRenderFragment.
                        if (!string.IsNullOrEmpty(groupMessage.Text))
                        {
                            __builder.OpenElement(55, "div");
                            __builder.AddAttribute(56, "class", "e-text");
                            __builder.AddContent(57, SfChatUI.GetMessageRenderFragment(groupMessage));
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(58, "\r\n                                ");
                        __builder.OpenElement(59, "span");
                        // Icon class and tooltip are empty when the message has no status.
                        __builder.AddAttribute(60, "class", "e-status-icon " + (groupMessage.Status != null ? groupMessage.Status.IconCss : ""));
                        __builder.AddAttribute(61, "title", (groupMessage.Status != null ? groupMessage.Status.Tooltip : ""));
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(62, "\r\n                            ");
                        __builder.OpenElement(63, "div");
                        __builder.AddAttribute(64, "class", "e-status-text");
                        // Status text is passed through SanitizeHtmlHelper and then rendered via
                        // GetRawContent, so it is output as markup rather than encoded text.
                        __builder.AddContent(65, SfChatUI.GetRawContent(Syncfusion.Blazor.Internal.SanitizeHtmlHelper.Sanitize(groupMessage.Status != null ? groupMessage.Status.Text : "")));
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    else
                    {
                        // Other authors, and all messages in compact mode, get the same reply,
                        // forward, attachment and text blocks without time or status; here the
                        // forwarded label is the fixed text "Forwarded".
                        __builder.OpenElement(66, "div");
                        __builder.AddAttribute(67, "class", "e-message-content");
                        if (groupMessage.RepliedTo != null)
                        {
                            __builder.AddContent(68, Parent.RenderReplyUI(groupMessage.RepliedTo, EventCallback.Factory.Create(this, () => Parent.ScrollToRepliedMessage(groupMessage.RepliedTo.MessageID))));
                        }
                        else if (groupMessage.IsForwarded)
                        {
                            __builder.OpenElement(69, "div");
                            __builder.AddAttribute(70, "class", "e-forwarded-indicator");
                            __builder.AddMarkupContent(71, "<span class=\"e-icons e-chat-forward\"></span>");
                            __builder.AddContent(72, "Forwarded");
                            __builder.CloseElement();
                        }
                        if (groupMessage.AttachedFile != null)
                        {
                            Syncfusion.Blazor.Inputs.FileInfo attachment = groupMessage.AttachedFile;
                            __builder.OpenElement(73, "div");
                            __builder.AddAttribute(74, "class", "e-attached-file");
                            __builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Parent.ShowMediaPreview(attachment, messageIndex)));
                            __builder.OpenComponent<Attachment>(76);
                            __builder.AddAttribute(77, "FileAttachment", (Syncfusion.Blazor.Inputs.FileInfo)(attachment));
                            __builder.AddAttribute(78, "IsCurrentUser", Parent.isCurrentUser);
                            __builder.CloseComponent();
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrEmpty(groupMessage.Text))
                        {
                            __builder.OpenElement(79, "div");
                            __builder.AddAttribute(80, "class", "e-text");
                            __builder.AddContent(81, SfChatUI.GetMessageRenderFragment(groupMessage));
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                    }
                }

                __builder.CloseElement();
                // Updated after each message; the next group's date-break check falls back to it
                // when that group's first message is not in Messages.
                Parent.lastMessageTime = groupMessage.Timestamp;
            }

            // Closes the group container opened before the header.
            __builder.CloseElement();
        }
    }
}
