/*
 * Runs the chat footer and message flow: it tracks footer focus and typing, turns footer text and
 * attached files into chat messages, and keeps attachment upload state that decides whether
 * sending is allowed. A send starts at a key, suggestion or mention handler, reads the footer
 * through a script call, and goes through MessageSent into HandleMessageSend. HandleMessageSend
 * extracts mention chips into numbered placeholders, lets the MessageSend handler edit or cancel
 * the message, and then stores or groups it. attachmentProgressMap is keyed by file Id and shared
 * by the upload callbacks and RecomputeSendEnabled. When a message is rendered, GetMessageText
 * turns the placeholders back into chip markup before it is sanitized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The ChatUI control allows you to render UI elements like toolbar, menu options, and input element.
    /// </summary>
    public partial class SfChatUI : SfBaseComponent
    {
        private async Task HandleFooterFocus()
        {
            // The isFocused flag makes repeated focus events a no-op, and the Contains check keeps
            // the class from being appended twice.
            if (!isFocused)
            {
                isFocused = true;
                if (!FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    // An empty or whitespace class string becomes just the focus class, so the
                    // result never starts with a stray space.
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass) ? "e-footer-focused" : FooterClass + " e-footer-focused";
                }
            }
        }

        private async Task HandleFooterBlur()
        {
            if (isFocused)
            {
                isFocused = false;
                if (FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    // Splitting on spaces and filtering removes every copy of the focus class and
                    // collapses extra spaces, so "a  e-footer-focused b" becomes "a b".
                    FooterClass = string.Join(" ", FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries).Where(c => !string.Equals(c, "e-footer-focused", StringComparison.Ordinal)));
                }
            }
            // Typing is reported as stopped on every blur, including when the footer was not
            // marked as focused.
            await CallUserTyping(false);
        }

        private async Task CallUserTyping(bool isTyping)
        {
            // The event args are built on every call, but they reach the consumer only when a
            // UserTyping handler is bound.
            ChatUserTypingEventArgs userTypingEvent = new ChatUserTypingEventArgs() { IsTyping = isTyping, User = User };
            if (UserTyping.HasDelegate)
            {
                await UserTyping.InvokeAsync(userTypingEvent);
            }
        }

        private async Task OnSuggestionClick(string args)
        {
            // The suggestion goes through the same path as typed text by briefly taking the
            // footer's place, and the footer is emptied afterwards.
            textAreaValue = args;
            await MessageSent();
            textAreaValue = string.Empty;
        }

        private async Task HandleSuggestionKeyDown(KeyboardEventArgs e, string suggestion)
        {
            // Shift+Enter is left alone, so only a plain Enter picks the suggestion.
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                await OnSuggestionClick(suggestion);
            }
        }

        private async Task HandleKeyDownAction(KeyboardEventArgs e, string value)
        {
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                // The footer content is read back from the browser before sending, because mention
                // chips may have changed it on the client without updating textAreaValue.
                string mentionValue = await InvokeMethod<string>("sfBlazor.ChatUI.syncFooterNow", false, dataId);
                if (!string.IsNullOrEmpty(mentionValue))
                {
                    textAreaValue = mentionValue;
                }

                // From the textarea, Enter sends only when RecomputeSendEnabled allows it. From
                // the send icon it always goes on, and MessageSent still drops an empty footer
                // that has no files.
                if ((value == "textarea" && RecomputeSendEnabled())
                    || (value == "sendicon"))
                {
                    // While the mention popup is open, Enter belongs to the popup to pick a user,
                    // so no message is sent.
                    if (await InvokeMethod<bool>("sfBlazor.ChatUI.isMentionPopupOpen", false, dataId))
                    {
                        return;
                    }
                    await MessageSent();
                }
            }
        }

        private async Task HandleAttachmentKeyDownAction(KeyboardEventArgs e)
        {
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                await OnAttachmentClick();
            }
        }

        /// <summary>
        /// Messages are grouped into runs for display: a new message joins the last group only when
        /// that group's last message has the same author ID and CheckSameDate accepts the two
        /// dates. Otherwise it starts a new group. Each group keeps a parallel list of toolbar item
        /// lists, one per message, at the same index.
        /// </summary>
        private void AddNewMessage(ChatMessage newMessage, List<MessageToolbarItem> messageOptions)
        {
            if (LoadingGroupedMessageAndToolbar.Data.Count == 0)
            {
                LoadingGroupedMessageAndToolbar.Data.Add((new List<ChatMessage> { newMessage }, new List<List<MessageToolbarItem>> { messageOptions }));
            }
            else
            {
                var lastGroup = LoadingGroupedMessageAndToolbar.Data[LoadingGroupedMessageAndToolbar.Data.Count - 1];
                // An empty or null message list in the last group counts as no previous message,
                // which forces a new group.
                var lastGroupLastMessage = lastGroup.Item1 != null && lastGroup.Item1.Count > 0 ? lastGroup.Item1[lastGroup.Item1.Count - 1] : null;
                DateTime? lastMsgDate = lastGroupLastMessage?.Timestamp?.Date;
                bool isSameDate = CheckSameDate(newMessage?.Timestamp?.Date, lastMsgDate);
                if (lastGroupLastMessage != null && lastGroupLastMessage.Author?.ID == newMessage.Author?.ID && isSameDate)
                {
                    var last = LoadingGroupedMessageAndToolbar.Data[LoadingGroupedMessageAndToolbar.Data.Count - 1];
                    last.Item1.Add(newMessage);
                    last.Item2.Add(messageOptions);
                }
                else
                {
                    LoadingGroupedMessageAndToolbar.Data.Add((new List<ChatMessage> { newMessage }, new List<List<MessageToolbarItem>> { messageOptions }));
                }
            }
            // The author is remembered even when a new group was opened.
            lastAddedMessageUser = newMessage.Author;
        }

        /// <summary>
        /// Decides whether the send button is enabled from the footer text and the upload state of
        /// each attached file. A file counts as in progress when its Id is in attachmentProgressMap
        /// and it has neither failed nor succeeded. A file with no map entry counts as success. For
        /// example, one succeeded file and two failed files give true through the final rule, two
        /// failed files with empty text give false, and one in-progress file gives false whatever
        /// the text.
        /// </summary>
        private bool RecomputeSendEnabled()
        {
            bool IsInProgress(FileInfo file)
            {
                return !string.IsNullOrEmpty(file?.Id) && attachmentProgressMap.TryGetValue(file.Id, out var progress) && !progress.IsFailed && !progress.IsUploadSuccess;
            }

            var textOk = !string.IsNullOrWhiteSpace(textAreaValue);

            var total = UploadedFiles.Count;
            // With no attachments, only non-whitespace text enables sending.
            if (total == 0)
            {
                return textOk;
            }

            int inProgressCount = 0, failedCount = 0, successCount = 0;
            foreach (var file in UploadedFiles)
            {
                if (IsInProgress(file))
                {
                    inProgressCount++;
                }
                else if (IsAttachmentFailed(file))
                {
                    failedCount++;
                }
                else
                {
                    successCount++;
                }
            }

            // any in progress - cannot send
            if (inProgressCount > 0)
            {
                return false;
            }

            // For a single file, a success enables sending with no text, and a failure falls back
            // to whether there is text.
            if (total == 1)
            {
                if (successCount == 1)
                {
                    return true;
                }
                if (failedCount == 1)
                {
                    return textOk;
                }
                return false;
            }

            if (successCount == total)
            {
                return true;
            }
            if (failedCount == total)
            {
                return textOk;
            }
            // With mixed outcomes, at least one succeeded file is enough to send.
            return successCount > 0;
        }

        /// <summary>
        /// A null file counts as failed. A file with no Id or no progress entry does not.
        /// </summary>
        private bool IsAttachmentFailed(FileInfo file)
        {
            if (file == null)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(file.Id) && attachmentProgressMap.TryGetValue(file.Id, out var details))
            {
                if (details.IsFailed)
                {
                    return true;
                }
            }

            return false;
        }

        private async Task HandleMessageSend(string currentText, FileInfo uploadedFile = null)
        {
            // A failed attachment is skipped without any message. The other files in the same send
            // still go through.
            if (uploadedFile != null && IsAttachmentFailed(uploadedFile))
            {
                return;
            }
            var files = uploadedFile;
            ChatMessage eventMessage = new ChatMessage();
            MessageReplyModel repliedMessage = null;
            // The reply being answered is copied field by field into a new reply model, so the
            // footer's reply state can be reset without changing the sent message.
            if (isMessageReplied)
            {
                repliedMessage = new MessageReplyModel
                {
                    Text = footerRepliedMessage.Text,
                    User = footerRepliedMessage.User,
                    MentionUsers = footerRepliedMessage.MentionUsers,
                    AttachedFile = footerRepliedMessage.AttachedFile,
                    MessageID = footerRepliedMessage.MessageID,
                    TimestampFormat = footerRepliedMessage.TimestampFormat,
                    Timestamp = footerRepliedMessage.Timestamp,
                };
            }
            var (sanitizedText, extractedMentions) = GetUserMentionsFromContent(currentText);
            // The message ID is the component ID plus the next message position. For example, ID
            // "chat1" with 4 messages gives "chat1-message-5".
            var messageModel = CreateChatMessage(
                sanitizedText,
                User,
                DateTime.Now,
                ID + "-message-" + (Messages.Count + 1).ToString(),
                repliedMessage,
                null,
                false,
                false,
                extractedMentions,
                files
            );
            var messageOptions = GetMessageOptionsToolbarItems(messageModel);
            ChatMessageSendEventArgs eventArgs = new ChatMessageSendEventArgs() { Cancel = false, Message = messageModel };
            // With a MessageSend handler, the message is added to Messages first so the handler
            // sees it. It is then rebuilt from the handler's possibly edited args, with mentions
            // processed again, and written back at the same index. If the handler cancels, the
            // entry is removed instead.
            if (MessageSend.HasDelegate)
            {
                int currentMessageCount = Messages.Count;
                Messages.Add(messageModel);
                await MessageSend.InvokeAsync(eventArgs);
                // The handler's MentionUsers list is passed in, so the result starts with those
                // users and any chips still present in the edited text are appended to it.
                var (eventSanitizedText, eventExtractedMentions) = GetUserMentionsFromContent(eventArgs.Message.Text, eventArgs.Message.MentionUsers);
                eventMessage = CreateChatMessage(
                    eventSanitizedText,
                    eventArgs.Message.Author,
                    eventArgs.Message.Timestamp,
                    eventArgs.Message.ID,
                    eventArgs.Message.RepliedTo,
                    eventArgs.Message.Status,
                    eventArgs.Message.IsForwarded,
                    eventArgs.Message.IsPinned,
                    eventExtractedMentions,
                    eventArgs.Message.AttachedFile
                );
                messageOptions = GetMessageOptionsToolbarItems(eventMessage);
                // IsCancel is stored on the component and holds the outcome of the latest send.
                // When the send is cancelled, the entry added above is removed from Messages.
                IsCancel = eventArgs.Cancel;
                if (!IsCancel)
                {
                    Messages[currentMessageCount] = eventMessage;
                }
                else
                {
                    Messages.Remove(messageModel);
                }
            }
            else
            {
                // Without a handler, the message is built straight from the footer text, placed
                // into the display groups and appended to Messages.
                var (textWithoutChip, eventExtractedMentions) = GetUserMentionsFromContent(currentText);
                eventMessage = CreateChatMessage(
                    textWithoutChip,
                    User,
                    DateTime.Now,
                    ID + "-message-" + (Messages.Count + 1).ToString(),
                    repliedMessage,
                    null,
                    false,
                    false,
                    eventExtractedMentions,
                    files
                );
                messageOptions = GetMessageOptionsToolbarItems(eventMessage);
                AddNewMessage(eventMessage, messageOptions);
                Messages.Add(eventMessage);
            }
            // The attachment upload is started only after the message has been recorded.
            if (UploaderInstance != null && uploadedFile != null)
            {
                await UploaderInstance.UploadAsync(new FileInfo[] { uploadedFile });
            }
        }

        /// <summary>
        /// Sends the current footer content. Nothing is sent while the mention popup is open. A
        /// cancel left over from the previous send does not affect this call.
        /// </summary>
        private async Task MessageSent()
        {
            bool isMention = await InvokeMethod<bool>("sfBlazor.ChatUI.isMentionPopupOpen", false, dataId);
            if (isMention)
            {
                IsCancel = false;
                return;
            }
            string currentText = textAreaValue;
            // A pending thumbs-up icon takes the place of the footer text, and both are cleared at
            // once.
            if (!string.IsNullOrEmpty(thumbsUpIcon))
            {
                currentText = thumbsUpIcon;
                textAreaValue = string.Empty;
                thumbsUpIcon = string.Empty;
            }
            else if (string.IsNullOrEmpty(currentText?.Trim()) && UploadedFiles.Count == 0)
            {
                textAreaValue = string.Empty;
                thumbsUpIcon = string.Empty;
                return;
            }

            // A copy of the attachment list is iterated, so changes to UploadedFiles during the
            // awaited sends do not disturb the loop.
            var uploadedFiles = new List<FileInfo>(UploadedFiles);

            foreach (var uploadedFile in uploadedFiles)
            {
                // Each attachment becomes its own message carrying the same text. For example, two
                // files with "hi" produce two messages, each with "hi" and one file.
                await HandleMessageSend(currentText, uploadedFile);
            }

            // Text is sent as a separate message only when there were no attachments, because
            // otherwise the text already went out with them.
            if (!uploadedFiles.Any() && (!string.IsNullOrEmpty(currentText?.Trim()) || !string.IsNullOrEmpty(thumbsUpIcon)))
            {
                await HandleMessageSend(currentText);
            }

            textAreaValue = string.Empty;
            thumbsUpIcon = string.Empty;
            // The reply preview is dropped after every send that gets this far, whether or not the
            // handler cancelled the message.
            isMessageReplied = false;
            if (scrollToBottomHandler != null)
            {
                // The scroll handler's recent-message count is synced to the current list and the
                // button state is refreshed, so the newly sent messages do not show up as unread.
                scrollToBottomHandler.ScrollButtonClicked = false;
                scrollToBottomHandler.RecentMessagesCount = scrollToBottomHandler.messages.Count;
                scrollToBottomHandler.UpdateScrollButton(true);
            }
            await activateScrollToBottom();
        }

        private async Task activateScrollToBottom()
        {
            // The script call is skipped when the message area has no scrollbar.
            if (hasScroll)
            {
                await InvokeMethod("sfBlazor.ChatUI.activateScrollToBottom", dataId);
            }
        }
        /// <summary>
        /// Parses mention chip markup and returns sanitized text + mentioned users.
        /// </summary>
        private (string SanitizedText, List<UserModel> MentionedUsers) GetUserMentionsFromContent(string text, List<UserModel> availableMentionUsers = null)
        {
            // Null or empty text is returned unchanged, with an empty user list.
            if (string.IsNullOrEmpty(text))
            {
                return (text, new List<UserModel>());
            }

            // The result list starts as a copy of the supplied users, so the caller's list is
            // never changed. Users found in chips are appended to it.
            var mentionedUsers = availableMentionUsers != null
                ? new List<UserModel>(availableMentionUsers)
                : new List<UserModel>();
            // Chip user IDs are looked up in the supplied list, or in the component's MentionUsers
            // when no list is given.
            availableMentionUsers ??= MentionUsers;

            // A match is an outer span whose class contains e-mention-chip and which wraps an
            // inner span with class e-chat-mention-user-chip. Group 1 captures the inner span's
            // data-user-id value.
            var pattern = new Regex(@"<span[^>]*class=[""'][^""']*e-mention-chip[^""']*[""'][^>]*>.*?<span[^>]*class=[""'][^""']*e-chat-mention-user-chip[^""']*[""'][^>]*data-user-id=[""']([^""']*)[""'][^>]*>.*?<\/span>.*?<\/span>");
            int mentionIndex = 0;

            // Each chip whose ID resolves to a user is replaced by "{n}", where n counts the
            // replaced chips from 0 in text order. For example, chips for users A then B become
            // "{0}" and "{1}". Chips with an unknown or empty ID stay in the text as raw markup
            // and do not use up an index.
            var updatedText = pattern.Replace(text, (match) =>
            {
                if (match.Groups.Count > 1)
                {
                    var userId = match.Groups[1].Value;
                    if (!string.IsNullOrEmpty(userId))
                    {
                        var user = availableMentionUsers.FirstOrDefault(user => user.ID == userId);
                        if (user != null)
                        {
                            mentionedUsers.Add(user);
                            return $"{{{mentionIndex++}}}";
                        }
                    }
                }
                return match.Value;
            });

            return (updatedText, mentionedUsers);
        }

        /// <summary>
        /// Creates a chat message, extracting therein mentions from content.
        /// </summary>
        private ChatMessage CreateChatMessage(string text, UserModel author, DateTime? timeStamp, string id, MessageReplyModel repliedMessage, MessageStatusModel status, bool isForwarded, bool isPinned, List<UserModel> availableMentionUsers, FileInfo uploadedFile)
        {
            var mentions = availableMentionUsers;
            var files = uploadedFile;
            // Mention extraction runs only when the text still holds chip markup. Otherwise the
            // supplied list is stored as the message's mentions unchanged.
            if (text != null && text.Contains("e-chat-mention-user-chip", StringComparison.Ordinal))
            {
                var result = GetUserMentionsFromContent(text, availableMentionUsers);
                text = result.SanitizedText;
                mentions = result.MentionedUsers;
            }

            return new ChatMessage
            {
                Text = text ?? string.Empty,
                MentionUsers = mentions,
                Status = status,
                AttachedFile = files,
                Author = author,
                Timestamp = timeStamp,
                ID = id,
                RepliedTo = repliedMessage,
                IsForwarded = isForwarded,
                IsPinned = isPinned,
            };
        }

        private async Task OnMentionValueSelecting(MentionValueSelectingEventArgs<UserModel> args)
        {
            // The selecting event is only passed on to a bound ValueSelecting handler, and the
            // component takes no action of its own.
            if (ValueSelecting.HasDelegate && args != null)
            {
                await ValueSelecting.InvokeAsync(args);
            }
        }

        private async Task OnMentionValueSelect(MentionValueSelectedEventArgs<UserModel> args)
        {
            // After a mention is picked, the browser holds the updated footer, so it is read back
            // and typing is reported only when the footer is not empty.
            string footerText = await InvokeMethod<string>("sfBlazor.ChatUI.syncFooterNow", false, dataId);
            textAreaValue = footerText ?? string.Empty;
            await CallUserTyping(textAreaValue.Length > 0);
        }

        internal static RenderFragment GetMessageRenderFragment(ChatMessage message, MessageReplyModel replyMessage = null)
        {
            // Placeholders are expanded into chip markup first, and the result is sanitized before
            // being emitted as raw markup.
            return GetRawContent(Syncfusion.Blazor.Internal.SanitizeHtmlHelper.Sanitize(GetMessageText(message, replyMessage) ?? string.Empty));
        }

        /// <summary>
        /// Evaluates mention placeholders in the given message text using the provided user models.
        /// </summary>
        private static string GetMessageText(ChatMessage message, MessageReplyModel replyMessage)
        {
            // A message takes priority over the reply model, and the reply is used only when the
            // message is null.
            var users = (message != null ? message.MentionUsers : replyMessage?.MentionUsers) ?? new List<UserModel>();
            if (users != null && users.Count > 0)
            {
                // Placeholders are "{n}" with an optional minus sign. A negative n counts back
                // from the end of the user list, so with 3 users "{-1}" resolves to index 2 and
                // "{0}" to index 0.
                var pattern = new Regex(@"\{(-?\d+)\}");
                var text = (message != null ? message.Text : replyMessage?.Text) ?? string.Empty;
                var matches = pattern.Matches(text);
                var toReplace = new List<(string placeholder, int index)>();
                foreach (Match m in matches)
                {
                    if (m.Groups.Count > 1 && int.TryParse(m.Groups[1].Value, out var idx))
                    {
                        toReplace.Add((m.Value, idx));
                    }
                }

                foreach (var item in toReplace)
                {
                    var idx = item.index;
                    // Indexes outside the user list in either direction are left as literal text.
                    // For example, with 2 users, "{2}" and "{-3}" are kept.
                    if ((idx >= 0 && idx < users.Count) || (users.Count + idx >= 0 && users.Count + idx < users.Count))
                    {
                        int resolvedIdx = idx >= 0 ? idx : (users.Count + idx);
                        var user = users[resolvedIdx];
                        if (user != null)
                        {
                            // Replace swaps every copy of the placeholder text, so a repeated
                            // "{0}" becomes the same chip each time.
                            text = text.Replace(item.placeholder, GetMentionChipElement(user), StringComparison.Ordinal);
                        }
                    }
                }

                // HTML entities are decoded after the chips are inserted, in both branches.
                return WebUtility.HtmlDecode(text);
            }

            return WebUtility.HtmlDecode(message != null ? message.Text : replyMessage?.Text ?? string.Empty);
        }

        /// <summary>
        /// Gets the mention chip element for the given user.
        /// </summary>
        private static string GetMentionChipElement(UserModel user)
        {
            // The chip is the inner user span only, carrying the user ID in data-user-id and the
            // display name as its content.
            return $"<span class=\"e-chat-mention-user-chip\" data-user-id=\"{user.ID}\">{user.User}</span>";
        }

        internal RenderFragment RenderReplyUI(MessageReplyModel reply, EventCallback? onClick = null, EventCallback? onClose = null)
        {
            return (builder) =>
            {
                // A null reply renders nothing.
                if (reply == null)
                {
                    return;
                }

                // Sequence numbers come from a counter, so each optional branch shifts the numbers
                // given to the elements after it.
                int seqId = 0;
                builder.OpenElement(seqId++, "div");
                builder.AddAttribute(seqId++, "class", "e-reply-wrapper");
                // The wrapper is clickable only when a click callback is passed, and the close
                // icon appears only when a close callback is passed.
                if (onClick != null)
                {
                    builder.AddAttribute(seqId++, "onclick", onClick.Value);
                }

                builder.OpenElement(seqId++, "div");
                builder.AddAttribute(seqId++, "class", "e-reply-content");
                builder.OpenElement(seqId++, "div");
                builder.AddAttribute(seqId++, "class", "e-reply-message-details");
                builder.OpenElement(seqId++, "span");
                builder.AddAttribute(seqId++, "class", "e-reply-message-user");
                builder.AddContent(seqId++, reply.User?.User);
                builder.CloseElement();
                builder.OpenElement(seqId++, "span");
                builder.AddAttribute(seqId++, "class", "e-reply-message-time");
                builder.AddContent(seqId++, GetTime(reply.Timestamp, reply.TimestampFormat));
                builder.CloseElement();

                if (onClose != null)
                {
                    builder.OpenElement(seqId++, "span");
                    builder.AddAttribute(seqId++, "class", "e-chat-close e-icons");
                    builder.AddAttribute(seqId++, "title", Localizer?.GetText("ChatUI_Close") ?? "Close");
                    builder.AddAttribute(seqId++, "onclick", onClose.Value);
                    builder.CloseElement();
                }
                builder.CloseElement();

                // A reply with an attachment shows a media preview instead of its text: an image
                // or video thumbnail by MIME type, or a file-type icon otherwise. The file name is
                // added only when the reply has no text.
                if (reply.AttachedFile != null)
                {
                    builder.OpenElement(seqId++, "div");
                    builder.AddAttribute(seqId++, "class", "e-reply-media-preview");
                    if (IsImageFile(reply.AttachedFile))
                    {
                        builder.OpenElement(seqId++, "img");
                        builder.AddAttribute(seqId++, "class", "e-reply-media-thumb");
                        builder.AddAttribute(seqId++, "src", reply.AttachedFile.FileSource);
                        builder.AddAttribute(seqId++, "alt", reply.AttachedFile.Name);
                        builder.CloseElement();
                    }
                    else if (IsVideoFile(reply.AttachedFile))
                    {
                        builder.OpenElement(seqId++, "video");
                        builder.AddAttribute(seqId++, "class", "e-reply-media-thumb");
                        builder.AddAttribute(seqId++, "src", reply.AttachedFile.FileSource);
                        builder.AddAttribute(seqId++, "alt", reply.AttachedFile.Name);
                        builder.AddAttribute(seqId++, "disablepictureinpicture", "true");
                        builder.AddAttribute(seqId++, "playsinline", "true");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(seqId++, "div");
                        builder.AddAttribute(seqId++, "class", "e-chat-file-icon-svg");
                        builder.AddContent(seqId++, interactiveChatBase.RenderFileTypeSvg(reply.AttachedFile.Name));
                        builder.CloseElement();
                    }
                    if (string.IsNullOrEmpty(reply.Text))
                    {
                        builder.OpenElement(seqId++, "span");
                        builder.AddAttribute(seqId++, "class", "e-reply-file-name");
                        builder.AddAttribute(seqId++, "title", reply.AttachedFile.Name);
                        builder.AddContent(seqId++, reply.AttachedFile.Name);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(seqId++, "span");
                    builder.AddAttribute(seqId++, "class", "e-reply-message-text");
                    // Reply text goes through the same placeholder expansion and sanitizing as
                    // message text, with a null message so the reply's mentions are used.
                    builder.AddContent(seqId++, GetMessageRenderFragment(null, reply));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            };
        }

        internal void HandleAttachmentIconClick()
        {
            // This only sets a flag, and other code is expected to act on it during rendering.
            _iconClickedWithinRender = true;
        }

        private async Task HandleOverlayKeyDown(KeyboardEventArgs args)
        {
            // Escape closes the media preview overlay.
            if (args.Key == "Escape")
            {
                await CloseMediaPreview();
            }
        }

        internal static bool IsImageFile(FileInfo file)
        {
            // Image and video checks look only at the MIME type prefix, which is case-sensitive,
            // and never at the file extension.
            return file != null && file.MimeContentType.StartsWith("image/", StringComparison.Ordinal);
        }

        internal static bool IsVideoFile(FileInfo file)
        {
            return file != null && file.MimeContentType.StartsWith("video/", StringComparison.Ordinal);
        }

        /// <summary>
        /// Sizes are shown in KB below 1024 KB and in MB from there on, with two decimals. For
        /// example, 1536 bytes gives "1.50 KB" and 2097152 bytes gives 2048 KB, shown as "2.00 MB".
        /// </summary>
        private static string GetFileSize(double fileSize)
        {
            double kb = fileSize / 1024.0;
            if (kb < 1024)
            {
                return $"{kb:F2} KB";
            }
            else
            {
                double mb = kb / 1024.0;
                return $"{mb:F2} MB";
            }
        }
        internal async Task CloseMediaPreview()
        {
            // Both flags are cleared, so the next preview starts with the source it is opened
            // with.
            showMediaPreview = false;
            previewFromFooter = false;
        }

        internal async Task ShowMediaPreview(FileInfo attachment, int attachmentIndex, bool fromFooter = false)
        {
            // A bound AttachmentClick handler can cancel the preview. Without a handler, the
            // preview always opens.
            if (AttachmentClick.HasDelegate)
            {
                var eventArgs = new ChatAttachmentClickEventArgs() { Cancel = false, SelectedFile = attachment };
                await AttachmentClick.InvokeAsync(eventArgs);
                if (!eventArgs.Cancel)
                {
                    await HandleMediaPreview(attachment, attachmentIndex, fromFooter);
                }
            }
            else
            {
                await HandleMediaPreview(attachment, attachmentIndex, fromFooter);
            }
        }

        private async Task HandleMediaPreview(FileInfo attachment, int attachmentIndex, bool fromFooter)
        {
            showMediaPreview = true;
            previewFromFooter = fromFooter;
            // The short delay gives the renderer time to show the preview before the script call
            // scales it to the attachment, whose Id is passed as an empty string when null.
            await Task.Delay(50);
            await InvokeMethod("sfBlazor.ChatUI.applyPreviewScale", dataId, attachment.Id ?? string.Empty);
        }

        private void HandleBeforeAttachmentUpload(AttachmentUploadReadyEventArgs args)
        {
            foreach (var file in args.FilesData)
            {
                // Files that already have an entry keep their progress. New files start at zero
                // with neither failure nor success.
                if (!attachmentProgressMap.ContainsKey(file.Id))
                {
                    attachmentProgressMap[file.Id] = new AttachmentDetails
                    {
                        ProgressPercent = 0,
                        IsFailed = false,
                        IsUploadSuccess = false
                    };
                }
            }
        }

        private async Task OnBeforeUploading(BeforeUploadEventArgs args)
        {
            var eventArgs = new AttachmentUploadReadyEventArgs(args);
            // If the consumer cancels, the files are not registered in the progress map, so
            // RecomputeSendEnabled does not count them as in progress until a progress event adds
            // them.
            if (OnAttachmentUploadReady.HasDelegate)
            {
                await OnAttachmentUploadReady.InvokeAsync(eventArgs);
                if (!eventArgs.Cancel)
                {
                    HandleBeforeAttachmentUpload(eventArgs);
                }
            }
            else
            {
                HandleBeforeAttachmentUpload(eventArgs);
            }
        }

        private bool IsFileMaxSizeFailure(FileInfo file)
        {
            if (file == null)
            {
                return false;
            }
            // A size failure is recognised by comparing the file's status text with the localized
            // uploader message, falling back to the English text.
            return file.Status == (Localizer?.GetText("Uploader_InvalidMaxFileSize") ?? "File size is too large");
        }

        private async Task RemoveAttachment(FileInfo attachment)
        {
            if (UploaderInstance != null)
            {
                // The file is removed from the uploader, when there is one, before being dropped
                // from the footer list.
                await UploaderInstance.RemoveAsync(new FileInfo[] { attachment }, null, null, null, null);
            }
            UploadedFiles.Remove(attachment);
        }


        private bool IsSelectedFile(FileInfo newFile)
        {
            bool isExist = false;
            foreach (var file in UploadedFiles)
            {
                // Duplicates are detected by exact, case-sensitive file name, not by Id.
                if (file.Name == newFile.Name)
                {
                    isExist = true;
                    break;
                }
            }
            return isExist;
        }

        private async Task OnAttachmentSelected(SelectedEventArgs args)
        {
            // An empty selection is cancelled.
            if (args?.FilesData == null || args.FilesData.Count == 0)
            {
                args.Cancel = true;
                return;
            }

            // One file with a disallowed type cancels the whole selection.
            if (args.FilesData.Any(file => file.Status == (Localizer?.GetText("Uploader_InvalidFileType") ?? "File type is not allowed")))
            {
                args.Cancel = true;
                return;
            }

            // The limit is checked against existing plus new files. For example, 3 attached plus 3
            // selected with a maximum of 5 gives 6, which rejects the whole selection. Without
            // attachment settings, the comparison with a null maximum is false, so no limit
            // applies.
            int completeFileCount = UploadedFiles.Count + args.FilesData.Count;
            if (completeFileCount > chatAttachmentSettings?.MaximumCount)
            {
                await HandleAttachmentCountFailure();
                args.Cancel = true;
                return;
            }

            // Size failures do not stop the selection. The alert text is filled with the count,
            // for example "Upload failed: 2 files size is too large", with "files" changed to
            // "file" for a single failure.
            var sizeFailureFiles = args.FilesData.Count(file => IsFileMaxSizeFailure(file));
            if (sizeFailureFiles > 0)
            {
                isFileFailure = true;
                var unloadSizeFailureText = Localizer?.GetText("ChatUI_FileSizeFailure") ?? "Upload failed: {0} files size is too large";
                uploadFailureText = unloadSizeFailureText.Replace("{0}", sizeFailureFiles.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
                if (sizeFailureFiles == 1)
                {
                    uploadFailureText = uploadFailureText.Replace("files", "file", StringComparison.Ordinal);
                }
                // The alert is dismissed after three seconds without awaiting the delay, so
                // selection handling continues at once.
                _ = DismissSizeFailureAlertAfterDelayAsync(3000);
            }
            // Every selected file is passed on, including ones with size failures, and the upload
            // handler applies the duplicate and count rules.
            await HandleAttachmentUpload(args.FilesData);
        }

        private async Task DismissSizeFailureAlertAfterDelayAsync(int delayMs)
        {
#pragma warning disable CA1031
            try
            {
                await Task.Delay(delayMs);
                isFileFailure = false;
            }
            catch
            {
                // The alert flag is cleared even if the delay faults, so the alert cannot stay
                // stuck on screen.
                isFileFailure = false;
            }
#pragma warning restore CA1031
        }

        private async Task OnUploadProgress(Inputs.ProgressEventArgs args)
        {
            // Progress is a percentage of bytes loaded. For example, 512 of 2048 gives 25.
            double percent = ((args.Loaded * 1.0) / args.Total) * 100;

            if (attachmentProgressMap.TryGetValue(args.File.Id, out var details))
            {
                details.ProgressPercent = percent;
            }
            else
            {
                // A file with no entry yet, such as one the consumer's cancel left unregistered,
                // gets one here, marked as not failed.
                attachmentProgressMap[args.File.Id] = new AttachmentDetails
                {
                    ProgressPercent = percent,
                    IsFailed = false,
                };
            }
        }

        private async Task HandleAttachmentUpload(List<FileInfo> FilesData)
        {

            foreach (var newFile in FilesData)
            {
                // Files whose name is already attached are skipped, and once the count reaches the
                // maximum every remaining file is skipped too.
                if (IsSelectedFile(newFile) || UploadedFiles.Count >= chatAttachmentSettings?.MaximumCount)
                {
                    continue;
                }
                UploadedFiles.Add(newFile);
            }
        }

        private async Task HandleAttachmentCountFailure()
        {
            var uploadText = Localizer?.GetText("ChatUI_UploadLimit") ?? "Upload Limit";
            // The message shows the limit in brackets, for example "Upload Limit (5)".
            uploadFailureText = uploadText + " (" + chatAttachmentSettings?.MaximumCount + ")";
        }

        private void HandleFileFailureClose()
        {
            isFileFailure = false;
        }

        private async Task OnUploadFailure(FailureEventArgs args)
        {
            // Only files with a progress entry are marked failed. Progress is set to 100 so the
            // file no longer counts as in progress and RecomputeSendEnabled treats it as failed.
            if (attachmentProgressMap.TryGetValue(args.File.Id, out var details))
            {
                details.IsFailed = true;
                details.ProgressPercent = 100;
                details.IsUploadSuccess = false;

            }
            // The failure args are passed to the consumer unchanged, whether or not the file had
            // an entry.
            if (AttachmentUploadFailed.HasDelegate)
            {
                await AttachmentUploadFailed.InvokeAsync(args);
            }
        }
    }
}
