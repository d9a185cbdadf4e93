using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Members of SfChatUI that its other parts call.
    /// </summary>
    public partial class SfChatUI : SfBaseComponent
    {
        private const string HIDEARROW = "e-arrowdown-hide";
        private const string SHOWARROW = "e-arrowdown-show";
        private const string SHOWSUGGESTIONS = "e-show-suggestions";

        [Inject] internal ISyncfusionStringLocalizer? Localizer { get; set; }

        /// <summary>Event triggered when the user scrolls to the top of the loaded messages (with <see cref="LoadOnDemand"/>).</summary>
        [Parameter] public EventCallback<ReachedTopEventArgs> ReachedTop { get; set; }

        internal InteractiveChatBase interactiveChatBase = new InteractiveChatBase();
        internal bool isCurrentUser;
        internal DateTime? lastMessageTime;
        internal bool IsPinned;
        internal ChatMessage? PinnedMessageModel;
        private ChatMessage? ActiveMessage;
        private ChatMessage? hoveredMessage;
        private List<ChatMessage> messagesCollection = new List<ChatMessage>();
        private List<ChatMessage>? ClonedMessagesList;
        private List<ChatMessage> MessagesList = new List<ChatMessage>();
        private List<ChatMessage> MessagesListData = new List<ChatMessage>();
        private List<MessageToolbarItem> CurrentToolbarItems = new List<MessageToolbarItem>();
        private HeaderToolbar? chatHeaderToolbar;
        private MessageToolbar? messageOptionsToolbar;
        private ChatUIAttachment? chatAttachmentSettings;
        private AttachmentSettingsModelState? lastAttachmentSettingsState;
        private SfUploader? UploaderInstance;
        private ScrollToBottomHandler? scrollToBottomHandler;
        private ElementReference chatUIElementReference;
        private ElementReference previewElement;
        private FileInfo? previewingAttachment;
        private int previewingIndex;
        private UserModel? lastAddedMessageUser;
        private string thumbsUpIcon = string.Empty;
        private string OverlayStyle = "display: flex";
        private int viewportHeight;
        private int loadingMessagesLimit;
        private bool IsCancel, isFocused, isMessageReplied, hasScroll, isBottom = true, isFileFailure, isFilesSelected, showMediaPreview,
            previewFromFooter, shouldFocusOverlay, _iconClickedWithinRender, isFirstRender, spinnerVisiblity;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            dataId = Syncfusion.Blazor.Internal.SfBaseUtils.GenerateID("chat-ui");
            // A caller-supplied ID is kept and the generated one is used only when it is empty;
            // the derived IDs below depend on this, so they must follow it.
            ID = string.IsNullOrEmpty(ID) ? dataId : ID;
            attachmentID = ID + "-attachment-icon";
            typingSuggestionsID = ID + "-typing-suggestions";
            // This is a CSS selector, not an ID: ID "c1" gives "#c1 .e-message-wrapper".
            fabTargetID = "#" + ID + " .e-message-wrapper";
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            // The e-rtl class is added when either this component or the global option enables
            // RTL; CssClass "x" with RTL gives "e-chat-ui x e-rtl".
            containerClass = "e-chat-ui" + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass) + (EnableRtl || SyncfusionService.options.EnableRtl ? " e-rtl" : "");
            chatUiStyles = "width:" + Width + ";height:" + Height;
            typingUsersTemplate = TypingUsersTemplate != null ? "e-typing-user-template" : string.Empty;
            // A new Messages list, or messages added from outside, regroup what is shown.
            if (IsRendered && (!ReferenceEquals(messagesCollection, Messages) || ClonedMessagesList == null || ClonedMessagesList.Count != Messages.Count))
            {
                // Grouping must run first, because LoadMessages reads groupedMessages.
                GroupMessages();
                LoadMessages();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
            await OnRenderComplete(firstRender).ConfigureAwait(true);
        }

        /// <summary>Runs after every render, before the component's own after-render work.</summary>
        protected virtual Task OnRenderCompletedAsync(bool firstRender) => Task.CompletedTask;

        /// <summary>
        /// False when either value is null, so a message without a timestamp never joins a group.
        /// </summary>
        internal static bool CheckSameDate(DateTime? first, DateTime? second) => first.HasValue && second.HasValue && first.Value.Date == second.Value.Date;

        internal static int GetIndexById(string id, List<ChatMessage> messages) => messages.FindIndex(m => m.ID == id);

        internal static RenderFragment GetRawContent(string content) => builder => builder.AddMarkupContent(0, content);

        /// <summary>
        /// Upper-cases the first letter of at most two words: "ada b lace" gives "AB". A null or
        /// blank name gives an empty string.
        /// </summary>
        internal static string GetInitial(string name) =>
            string.Concat((name ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(w => char.ToUpperInvariant(w[0])));

        internal string GetTime(DateTime? time, string format)
        {
            // Precedence is the argument, then TimestampFormat, then the fixed pattern; a null
            // time gives an empty string.
            string pattern = !string.IsNullOrEmpty(format) ? format : !string.IsNullOrEmpty(TimestampFormat) ? TimestampFormat : "dd/MM/yyyy hh:mm tt";
            return time?.ToString(pattern, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private string GetTypingUsersText()
        {
            var names = TypingUsers.Select(u => u.User).ToList();
            // With typing users A, B and C the text is "A, B and 1 others are typing".
            return names.Count switch
            {
                0 => string.Empty,
                1 => names[0] + " is typing",
                2 => names[0] + " and " + names[1] + " are typing",
                _ => names[0] + ", " + names[1] + " and " + (names.Count - 2) + " others are typing"
            };
        }

        private void SetFabVisible(bool visible) => dropdownButtonClass = visible ? SHOWARROW : HIDEARROW;

        // Consecutive messages of one author on one day form a group.
        private void GroupMessages()
        {
            // The kept reference and the copy's count let OnParametersSetAsync detect a replaced
            // list or a changed number of messages.
            messagesCollection = Messages;
            ClonedMessagesList = new List<ChatMessage>(Messages);
            groupedMessages = new List<List<ChatMessage>>();
            foreach (var message in Messages)
            {
                // Only the last message of the previous group is compared: authors A, A, B, A on
                // one day give three groups. Two messages with no author compare as the same
                // author.
                var last = groupedMessages.LastOrDefault()?.LastOrDefault();
                if (last != null && last.Author?.ID == message.Author?.ID && CheckSameDate(last.Timestamp, message.Timestamp))
                {
                    groupedMessages[groupedMessages.Count - 1].Add(message);
                }
                else
                {
                    groupedMessages.Add(new List<ChatMessage> { message });
                }
            }
            lastAddedMessageUser = Messages.LastOrDefault()?.Author;
        }

        // With LoadOnDemand only the newest loadingMessagesLimit messages are shown.
        private void LoadMessages()
        {
            // Example: 50 messages with a limit of 20 skip 30 and show the newest 20. With the
            // limit at 0 or LoadOnDemand off, all messages are shown.
            int skip = LoadOnDemand && loadingMessagesLimit > 0 ? Math.Max(0, Messages.Count - loadingMessagesLimit) : 0;
            MessagesList = Messages.Skip(skip).ToList();
            // Both fields refer to the same list instance.
            MessagesListData = MessagesList;
            LoadingGroupedMessageAndToolbar.Data.Clear();
            foreach (var group in groupedMessages)
            {
                // A group cut by the limit keeps only its shown messages, and a group with none
                // shown is dropped.
                var shown = group.Where(m => MessagesList.Contains(m)).ToList();
                if (shown.Count > 0)
                {
                    // Each shown message gets its own toolbar list, in the same order as the
                    // messages.
                    LoadingGroupedMessageAndToolbar.Data.Add((shown, shown.Select(GetMessageOptionsToolbarItems).ToList()));
                }
            }
        }

        // The configured message toolbar items, else copy, reply and pin (unpin on the pinned message).
        private List<MessageToolbarItem> GetMessageOptionsToolbarItems(ChatMessage message)
        {
            // Configured items apply only once a toolbar has registered at least one item; each
            // message gets a copy of the shared list.
            if (messageOptionsToolbar != null && messageOptionsToolbarItems.Count > 0)
            {
                return new List<MessageToolbarItem>(messageOptionsToolbarItems);
            }
            // A copied message shows "Copied"; other tooltips use the localizer text when it is
            // non-null, else English. Pin or Unpin follows the message's IsPinned.
            return new List<MessageToolbarItem>
            {
                new MessageToolbarItem { IconCss = "e-icons e-chat-copy", Tooltip = message?.IsCopied == true ? "Copied" : Localizer?.GetText("ChatUI_Copy") ?? "Copy" },
                new MessageToolbarItem { IconCss = "e-icons e-chat-reply", Tooltip = Localizer?.GetText("ChatUI_Reply") ?? "Reply" },
                message?.IsPinned == true
                    ? new MessageToolbarItem { IconCss = "e-icons e-chat-unpin", Tooltip = Localizer?.GetText("ChatUI_Unpin") ?? "Unpin" }
                    : new MessageToolbarItem { IconCss = "e-icons e-chat-pin", Tooltip = Localizer?.GetText("ChatUI_Pin") ?? "Pin" }
            };
        }

        /// <summary>
        /// With no hovered message this yields the defaults Copy, Reply and Pin.
        /// </summary>
        private List<MessageToolbarItem> GetToolbarItems() => GetMessageOptionsToolbarItems(hoveredMessage);

        private static bool IsDefaultToolbarItem(MessageToolbarItem item) => string.IsNullOrEmpty(item.IconCss) && string.IsNullOrEmpty(item.Text) && item.Template == null;

        private Task MessageOptionsToolbarItemClick(ClickEventArgs args, ChatMessage message, MessageToolbarItem item) => ToolbarClickHandler(item, message, args);

        private async Task HandleMessageToolbarInteraction(ClickEventArgs args, ChatMessage message, MessageToolbarItem item)
        {
            // The action is chosen by a class name contained in IconCss, so any item carrying one
            // of these classes triggers the built-in action. A null message does nothing.
            string icon = item.IconCss ?? string.Empty;
            if (message == null)
            {
                return;
            }
            if (icon.Contains("e-chat-copy", StringComparison.Ordinal))
            {
                await OnToolbarItemClicked(message).ConfigureAwait(true);
            }
            else if (icon.Contains("e-chat-reply", StringComparison.Ordinal))
            {
                isMessageReplied = true;
                // The reply keeps the message ID, so the footer can scroll back to the original.
                footerRepliedMessage = new MessageReplyModel { Text = message.Text, User = message.Author, MentionUsers = message.MentionUsers, AttachedFile = message.AttachedFile, MessageID = message.ID, Timestamp = message.Timestamp, TimestampFormat = message.TimestampFormat };
            }
            else if (icon.Contains("e-chat-unpin", StringComparison.Ordinal))
            {
                await UnpinMessage().ConfigureAwait(true);
            }
            else if (icon.Contains("e-chat-pin", StringComparison.Ordinal))
            {
                await PinMessage(message).ConfigureAwait(true);
            }
        }

        internal Task HandleMouseOverAndLeave(string messageItemID, int messageIndex, bool isMouseOver) => OnMessageItemMouseOver(messageIndex, isMouseOver, messageItemID);

        // The script shows the shared toolbar over the hovered message; leaving the list hides it.
        private Task DisplayMessageToolbar(string messageItemID, bool isMouseOver) => Task.CompletedTask;

        internal Task ScrollToRepliedMessage(string messageId) => ScrollToMessageAsync(messageId);

        private void RemoveFooterReply()
        {
            isMessageReplied = false;
            // Reset to an empty model rather than null.
            footerRepliedMessage = new MessageReplyModel();
        }

        private async Task PinnedDropdownSelected(MenuEventArgs args)
        {
            // Only an item whose text is exactly "Unpin" unpins; any other selection scrolls to
            // the pinned message, if one is set.
            if (args.Item?.Text == "Unpin")
            {
                await UnpinMessage().ConfigureAwait(true);
            }
            else if (PinnedMessageModel != null)
            {
                await ScrollToMessageAsync(PinnedMessageModel.ID).ConfigureAwait(true);
            }
        }

        private async Task ChatHeaderToolbarItemClickHandler(ClickEventArgs args)
        {
            // Without a handler nothing is forwarded and the click proceeds.
            if (chatHeaderToolbar != null && chatHeaderToolbar.ItemClicked.HasDelegate)
            {
                var item = new ChatToolbarItem();
                item.UpdateToolbarItemModel(args.Item.Text, args.Item.Type, args.Item.Visible, args.Item.Disabled, args.Item.CssClass, args.Item.Template, args.Item.TabIndex, args.Item.TooltipText, args.Item.PrefixIcon);
                var eventArgs = new ChatToolbarItemClickedEventArgs { Item = item, Event = args.OriginalEvent, Cancel = false };
                await chatHeaderToolbar.ItemClicked.InvokeAsync(eventArgs).ConfigureAwait(true);
                // The handler's Cancel is copied back so it can cancel the toolbar's own click.
                args.Cancel = eventArgs.Cancel;
            }
        }

        internal async Task UpdateChatHeaderToolbar(HeaderToolbar toolbar)
        {
            chatHeaderToolbar = toolbar;
            // InvokeAsync runs StateHasChanged on this component's dispatcher, since the child
            // calls in from its own lifecycle.
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        internal async Task UpdateChatToolbarItem(HeaderToolbarItem item)
        {
            // Contains stops a child that registers again from being listed twice.
            if (!chatToolbarItems.Contains(item)) chatToolbarItems.Add(item);
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        internal async Task UpdateMessageToolbar(MessageToolbar toolbar)
        {
            messageOptionsToolbar = toolbar;
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        internal async Task UpdateMessageToolbarItem(MessageToolbarItem item)
        {
            if (!messageOptionsToolbarItems.Contains(item)) messageOptionsToolbarItems.Add(item);
            // The current items are refreshed so a newly added item shows on the hovered message.
            CurrentToolbarItems = GetToolbarItems();
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        internal Task UpdateAttachmentSettings(ChatUIAttachment view) => OnAttachmentSettingsChanged(
            new AttachmentSettingsModelState(view.Enable, view.SaveUrl ?? string.Empty, view.RemoveUrl ?? string.Empty, view.Path ?? string.Empty, view.SaveFormat, view.MaxFileSize, view.AllowedFileTypes ?? string.Empty, view.AllowDragAndDrop, view.MaximumCount), view);

        /// <summary>
        /// The task is discarded, so the caller continues before the settings update completes.
        /// </summary>
        internal void UpdateAttachmentSettingsFromChild(ChatUIAttachment view, AttachmentSettingsModelState state) => _ = OnAttachmentSettingsChanged(state, view);

        // State of the scroll-to-bottom button: how many messages were seen when it was last updated.
        private class ScrollToBottomHandler
        {
            internal bool ScrollButtonClicked;
            internal int RecentMessagesCount;
            internal List<ChatMessage> messages = new List<ChatMessage>();
            internal bool Visible;

            /// <summary>
            /// Shown only away from the bottom with unseen messages: 12 messages against a count of
            /// 10 shows it, and at the bottom it is always hidden.
            /// </summary>
            internal void UpdateScrollButton(bool isAtBottom) => Visible = !isAtBottom && messages.Count > RecentMessagesCount;
        }
    }

    /// <summary>
    /// Provides data for the <see cref="SfChatUI.ReachedTop"/> event.
    /// </summary>
    public class ReachedTopEventArgs
    {
        public double ScrollPosition { get; set; }

        public ChatMessage? FirstLoadedMessage { get; set; }

        public object? FirstLoadedDataItem { get; set; }

        public int ViewPortHeight { get; set; }
    }
}
