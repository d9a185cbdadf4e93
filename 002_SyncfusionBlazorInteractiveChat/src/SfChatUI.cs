using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the Blazor ChatUI component that creates and renders a chat interface with typing indicator, message templates, message list, suggestion list, compact mode, rtl, attachment support, stream, load on demand support etc.,
    /// </summary>
    public partial class SfChatUI : SfBaseComponent
    {
        /// <summary>
        /// Indicates whether a time-break marker should be rendered between message groups when message timestamps exceed the configured threshold.
        /// </summary>
        /// <seealso cref="TimeBreakTemplate"/>
        /// <seealso cref="TimeBreakTemplateContext"/>
        [Parameter]
        public bool ShowTimeBreak { get; set; }

        /// <summary>
        /// Specifies whether the chat UI automatically scroll to bottom or not.
        /// </summary>
        [Parameter]
        public bool AutoScrollToBottom { get; set; }

        /// <summary>
        /// Specifies whether to load messages on demand.
        /// </summary>
        [Parameter]
        public bool LoadOnDemand { get; set; }

        /// <summary>
        /// Indicates whether compact mode is enabled, rendering messages and the typing indicator in a tighter layout.
        /// </summary>
        [Parameter]
        public bool EnableCompactMode { get; set; }

        /// <summary>
        /// Indicates if the EnableRtl mode is enabled or not.
        /// </summary>
        [Parameter]
        public bool EnableRtl { get; set; }

        /// <summary>
        /// Gets or sets the list of users available for mention, enabling @mention autocomplete within the message composer.
        /// </summary>
        /// <seealso cref="UserModel"/>
        [Parameter]
        public List<UserModel> MentionUsers { get; set; } = new List<UserModel>();

        /// <summary>
        /// Specifies the child contents.
        /// </summary>
        [Parameter]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; } = default;

        /// <summary>
        /// Gets or sets a custom template for rendering file-attachment preview cards inside the message composer footer.
        /// Receives a <see cref="PreviewTemplateContext"/> whose <see cref="PreviewTemplateContext.FileDetails"/> property exposes the uploaded file metadata, allowing per-file card appearance to be controlled independently from file-type rendering.
        /// Default rendering is used when this property is not set.
        /// </summary>
        /// <seealso cref="PreviewTemplateContext"/>
        [Parameter]
        public RenderFragment<PreviewTemplateContext>? PreviewTemplate { get; set; } = default;

        /// <summary>
        /// Gets or sets a custom template for the message composer footer, replacing the entire default footer UI.
        /// The rendered markup can include the editor area, attachment previews, and footer actions as needed.
        /// Default rendering is used when this property is not set.
        /// </summary>
        [Parameter]
        public RenderFragment? FooterTemplate { get; set; } = default;

        /// <summary>
        /// Gets or sets a custom template for rendering individual search suggestions in the message composer dropdown.
        /// Receives a <see cref="SuggestionTemplateContext"/> carrying the current <see cref="UserModel"/> so that avatars, display names, or supporting details can be rendered beyond plain text.
        /// Default rendering is used when this property is not set.
        /// </summary>
        /// <seealso cref="SuggestionTemplateContext"/>
        [Parameter]
        public RenderFragment<SuggestionTemplateContext>? SuggestionTemplate { get; set; } = default;

        /// <summary>
        /// Gets or sets a custom template for the typing-indicator area, allowing complete control over what is displayed while one or more users are typing – such as avatars, animated icons, or rich messages.
        /// Default rendering lists the names of the current typing users.
        /// </summary>
        /// <seealso cref="TypingUsersTemplateContext"/>
        [Parameter]
        public RenderFragment<TypingUsersTemplateContext>? TypingUsersTemplate { get; set; }

        /// <summary>
        /// Gets or sets a custom template applied to every rendered message, enabling custom layouts such as alternate ordering of the avatar and message body or additional metadata like timestamps and read-receipt indicators.
        /// Default rendering is used when this property is not set.
        /// </summary>
        /// <seealso cref="MessageTemplateContext"/>
        [Parameter]
        public RenderFragment<MessageTemplateContext>? MessageTemplate { get; set; } = default;

        /// <summary>
        /// Gets or sets a custom template displayed when the chat message list contains no entries, such as first-time use or an empty conversation.
        /// If not provided, nothing is rendered in the message area when the list is empty.
        /// </summary>
        [Parameter]
        public RenderFragment? EmptyChatTemplate { get; set; } = default;

        /// <summary>
        /// Gets or sets custom content for time-break markers.
        /// </summary>
        [Parameter]
        public RenderFragment<TimeBreakTemplateContext>? TimeBreakTemplate { get; set; } = default;

        /// <summary>
        /// Event triggered when the user send a new message.
        /// </summary>
        /// <seealso cref="ChatMessageSendEventArgs"/>
        [Parameter]
        public EventCallback<ChatMessageSendEventArgs> MessageSend { get; set; }

        /// <summary>
        /// Event triggered when the user is typing a new message.
        /// </summary>
        /// <seealso cref="ChatUserTypingEventArgs"/>
        [Parameter]
        public EventCallback<ChatUserTypingEventArgs> UserTyping { get; set; }

        /// <summary>
        /// Event triggered when the component is created.
        /// </summary>
        /// <seealso cref="RenderFragment{T}"/>
        [Parameter]
        public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Event triggered when a value is selected from the mention dropdown within the chat message composor.
        /// </summary>
        /// <seealso cref="MentionValueSelectingEventArgs{T}"/>
        [Parameter]
        public EventCallback<MentionValueSelectingEventArgs<UserModel>> ValueSelecting { get; set; }

        /// <summary>
        /// Event triggered when the upload tasks are initialized.
        /// </summary>
        [Parameter]
        public EventCallback<AttachmentUploadReadyEventArgs> OnAttachmentUploadReady { get; set; }

        /// <summary>
        /// Event triggered when an attachment upload succeeds.
        /// </summary>
        /// <seealso cref="SuccessEventArgs"/>
        [Parameter]
        public EventCallback<SuccessEventArgs> AttachmentUploadSuccess { get; set; }

        /// <summary>
        /// Event triggered when an attachment upload fails.
        /// </summary>
        /// <seealso cref="FailureEventArgs"/>
        [Parameter]
        public EventCallback<FailureEventArgs> AttachmentUploadFailed { get; set; }

        /// <summary>
        /// Event triggered when an attachment is removed from the list.
        /// </summary>
        /// <seealso cref="RemovingEventArgs"/>
        [Parameter]
        public EventCallback<RemovingEventArgs> AttachmentRemoved { get; set; }

        /// <summary>
        /// Event triggered when an attachment is clicked.
        /// </summary>
        /// <seealso cref="ChatAttachmentClickEventArgs"/>
        [Parameter]
        public EventCallback<ChatAttachmentClickEventArgs> AttachmentClick { get; set; }

        /// <summary>
        /// Handles the UploadSuccess event of the Attachment component.
        /// </summary>
        /// <param name="args">The arguments for the upload success event.</param>
        private async Task OnUploadSuccess(Syncfusion.Blazor.Inputs.SuccessEventArgs args)
        {
            // Only the "upload" operation is handled here, so success events for other operations
            // neither touch the progress map nor reach AttachmentUploadSuccess.
            if (args.Operation == "upload")
            {
                // The tracked entry is marked successful before it is removed from the map, so any
                // other holder of the same details object still sees the final state. A file that
                // is not in the map is still reported to the host.
                if (attachmentProgressMap.TryGetValue(args.File.Id, out var attachmentDetails))
                {
                    attachmentDetails.IsFailed = false;
                    attachmentDetails.IsUploadSuccess = true;
                    attachmentProgressMap.Remove(args.File.Id);
                }
                if (this.AttachmentUploadSuccess.HasDelegate)
                {
                    await this.AttachmentUploadSuccess.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Handles the Removing event of the Attachment component.
        /// </summary>
        /// <param name="args">The arguments for the removing event.</param>
        private async Task OnAttachmentRemove(Syncfusion.Blazor.Inputs.RemovingEventArgs args)
        {
            // A null args or null FilesData skips the cleanup, but AttachmentRemoved is still
            // raised with the same args.
            if (args?.FilesData != null)
            {
                foreach (var file in args.FilesData!)
                {
                    // Files without an Id cannot be keyed in the progress map, so they are
                    // skipped.
                    if (!string.IsNullOrEmpty(file.Id))
                    {
                        attachmentProgressMap.Remove(file.Id);
                    }
                }
            }
            if (this.AttachmentRemoved.HasDelegate)
            {
                await this.AttachmentRemoved.InvokeAsync(args).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the OnClick event of the attachment component.
        /// </summary>
        private async Task OnAttachmentClick()
        {
            await this.InvokeMethod("sfBlazor.ChatUI.initiateUpload", dataId).ConfigureAwait(true);
        }

        /// <summary>
        /// Called when the user scrolls near the top of the message container.
        /// Fires the <see cref="ReachedTop"/> event.
        /// </summary>
        /// <param name="scrollPosition">The vertical scroll position inside the container.</param>
        /// <param name="viewPortHeight">The height of the message container in pixels.</param>
        [JSInvokable]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task OnReachedTop(double scrollPosition, int viewPortHeight)
        {
            // ReachedTop only fires with load-on-demand enabled and at least one loaded message,
            // so indexing the first item is in range. MessagesListData is read at index 0 as well
            // and is expected to hold at least as many items as MessagesList.
            if (LoadOnDemand && MessagesList != null && MessagesList.Count > 0)
            {
                await this.ReachedTop.InvokeAsync(new ReachedTopEventArgs
                {
                    ScrollPosition = scrollPosition,
                    FirstLoadedMessage = MessagesList![0],
                    FirstLoadedDataItem = MessagesListData[0],
                    ViewPortHeight = viewPortHeight,
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Called by the JavaScript module whenever the component's scroll metrics change — triggered by content resize, scroll events, or slide animation completion.
        /// Updates <see cref="hasScroll"/> and the CSS class on the scroller element accordingly.
        /// </summary>
        [JSInvokable]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task OnScrollMetricsChanged(bool hasScroll, bool isAtBottom)
        {
            // JavaScript can still call back after the component is disposed, for example from a
            // pending resize or scroll event, so the call is ignored to avoid interop on a
            // torn-down component.
            if (IsDisposed)
            {
                return;
            }

            // Reaching the bottom clears the active message, so a later metrics change does not
            // keep treating that message as the scroll target.
            if (isAtBottom && ActiveMessage != null)
            {
                ActiveMessage = null;
            }

            // The toggle call only goes out when the scroll state actually flips, so repeated
            // scroll events with the same state cost no interop round trip.
            if (hasScroll != this.hasScroll)
            {
                this.hasScroll = hasScroll;
                await this.InvokeMethodWithoutReturn(
                    "sfBlazor.ChatUI.toggleScrollerClass",
                    this.dataId,
                    hasScroll).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Called by the JavaScript module when the editor content changes (either by typing or by the JS module itself).
        /// Updates <see cref="FooterState.Value"/> and the expansion class on the footer element.
        /// </summary>
        [JSInvokable]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public async Task UpdateFooterState(string value, bool isExpanded, bool isScrollbarNeeded, bool isFromInput)
        {
            // The same disposal guard as the scroll callback: editor changes can arrive after
            // teardown.
            if (IsDisposed)
            {
                return;
            }

            // The footer state and the typing event are only updated while FooterState exists;
            // when it is null the whole call does nothing, including the class toggle.
            {
                await OnTextAreaValueChanged(isExpanded, value, false).ConfigureAwait(true);
                await this.InvokeMethodWithoutReturn("sfBlazor.ChatUI.toggleFooterClass", this.dataId, isExpanded).ConfigureAwait(true);

                // UserTyping only fires for changes that come from user input. Content that the
                // JavaScript module sets itself updates the state but raises no typing event.
                if (this.UserTyping.HasDelegate && isFromInput)
                {
                    ChatUserTypingEventArgs args = new()
                    {
                        TypedValue = value,
                        TypingUsers = TypingUsers
                    };
                    await this.UserTyping.InvokeAsync(args).ConfigureAwait(true);
                }
            }
        }

        /// <summary>Sets <see cref="FooterState.IsExpanded"/> and the expansion class on the footer element without triggering a component re-render.</summary>
        [JSInvokable]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void SetFooterExpandedState(bool isExpanded)
        {
            // This handler is synchronous and only rewrites FooterClass; it does not request a
            // render itself.
            if (IsDisposed)
            {
                return;
            }

            if (isExpanded)
            {
                // The ordinal Contains check keeps the class from being appended twice when
                // JavaScript reports the expanded state repeatedly. It is a substring test, so any
                // existing class whose name contains this text also counts as present.
                if (!FooterClass.Contains("e-footer-expanded", StringComparison.Ordinal))
                {
                    // An empty or whitespace-only FooterClass takes the bare class name, so the
                    // result never starts with a space; otherwise the class is appended after one
                    // separating space.
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-expanded"
                        : FooterClass + " e-footer-expanded";
                }
            }
            else
            {
                // Splitting on spaces and dropping empty entries removes every copy of the class
                // and collapses repeated spaces, so a class list such as "a  e-footer-expanded b"
                // becomes "a b" rather than leaving gaps or a trailing space.
                var tokens = FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                tokens.RemoveAll(cls => string.Equals(cls, "e-footer-expanded", StringComparison.Ordinal));
                FooterClass = string.Join(" ", tokens);
            }
        }

        /// <summary>
        /// Scrolls the chat UI programmatically to the bottom.
        /// </summary>
        /// <example>
        /// <code>
        /// &lt;SfButton Content="Scroll To Bottom" OnClick="@SfButton_ScrollToBottom"&gt;&lt;/SfButton&gt;
        ///
        /// @code {
        ///     private async void SfButton_ScrollToBottom(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
        ///     {
        ///         await ChatUiRef.ScrollToBottomAsync();
        ///     }
        /// }
        /// </code>
        /// </example>
        public async Task ScrollToBottomAsync()
        {
            // This delegates to the same scroll routine the component uses internally.
            await this.activateScrollToBottom().ConfigureAwait(true);
        }

        /// <summary>Updates a rendered chat message's text and optional file attachments surgically in the DOM without re-rendering the full component, preserving scroll position and interaction state.</summary>
        /// <param name="Message">The updated message payload. <see cref="ChatMessage.MessageBody"/> is applied as innerHTML and <see cref="ChatMessage.FileAttachments"/> are replaced inside the existing file-attachment-list element.</param>
        /// <param name="MsgID">The unique identifier of the target message element (the value passed as data-id in its wrapper div).</param>
        public async Task UpdateMessageAsync(
            ChatMessage Message,
            string MsgID)
        {
            // Lookup is by MessageID in the cloned list, and the first match wins. An unknown ID
            // throws before anything is changed or any DOM call is made.
            var message = this.ClonedMessagesList!.FirstOrDefault(x => x.MessageID == MsgID) ?? throw new InvalidOperationException($"No chat message with the ID '{MsgID}' was found. Check that the <MessageID> attribute in the <ChatMessage> tag matches the value you are passing to UpdateMessageAsync.");
            // Body, attachments, error and edited flag are copied into the stored clone, so the
            // next full render matches the DOM patch that follows. Other fields of the passed
            // message are ignored.
            message.MessageBody = Message.MessageBody;
            message.FileAttachments = Message.FileAttachments;
            message.Error = Message.Error;
            message.IsEdited = Message.IsEdited;
            // A null body is sent as an empty string, so the message text is cleared rather than
            // left unchanged.
            await this.InvokeMethodWithoutReturn(
                "sfBlazor.ChatUI.updateMessageContent",
                this.dataId,
                MsgID,
                Message.MessageBody ?? string.Empty,
                Message.FileAttachments).ConfigureAwait(true);
        }
        
        /// <summary>Scroll the chat UI to the specified message.</summary>
        /// <param name="messageId">The ID of the message to be scrolled into view.</param>
        public async Task ScrollToMessageAsync(string messageId)
        {
            // The scroll target goes to JavaScript as named keys, unlike the other calls, which
            // pass dataId on its own.
            Dictionary<string, object> args = new Dictionary<string, object>
            {
                { "dataId", this.dataId },
                { "messageId", messageId }
            };
            await this.InvokeMethod("sfBlazor.ChatUI.scrollToMessage", args).ConfigureAwait(true);
        }

        /// <summary>Sets the focus on the chat editor programmatically.</summary>
        public async Task FocusAsync()
        {
            await InvokeMethod("sfBlazor.ChatUI.setFocus", dataId).ConfigureAwait(true);
        }
    }
}
