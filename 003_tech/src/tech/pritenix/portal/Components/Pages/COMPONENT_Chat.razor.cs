/*
 * Drives a chat page built on a shared chat state. The thread list, unread counts and the current
 * thread's messages are read from GlobalData.CHAT_State under a lock on that state, and sends,
 * reads, deletes and closes go to the hub through SignalRService. The component subscribes to
 * GlobalData.PropertyChanged during initialisation and unsubscribes in Dispose. Each CHAT_State
 * change marks the current thread read when needed and re-renders. Any hub error text is kept in
 * _error for the page.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using Syncfusion.Blazor.InteractiveChat;
using tech.pritenix.welrovel.portal;

namespace tech.pritenix.portal.Components.Pages
{
    /// <summary>
    /// Chat page (zalvovik-chat/): the user's threads from GlobalData.CHAT_State and the current thread
    /// (CHAT_State.CurrentChatId) in SfChatUI; sending, reading, closing a thread and deleting one's own
    /// message go through SignalRService, messages pushed by the hub arrive through CHAT_State.
    /// </summary>
    public partial class COMPONENT_Chat : IDisposable
    {
        [Inject] private GlobalData _globalData { get; set; } = default!;
        [Inject] private SignalRService _signalRService { get; set; } = default!;

        /// <summary>
        /// The list last handed to SfChatUI. Messages keeps returning this same instance until the
        /// thread's message ids change.
        /// </summary>
        private List<ChatMessage> _messages = new();
        private string _error = string.Empty;

        private CHAT_State State => _globalData.CHAT_State;
        /// <summary>
        /// Null when no thread has CurrentChatId, which includes the empty id set after the last
        /// thread is closed.
        /// </summary>
        private ChatThread? CurrentThread { get { lock (State) return State.Chats.FirstOrDefault(t => t.ThreadId == State.CurrentChatId); } }

        // the chat user as the hub's messages name him: a power user by his Pohoda id, a user by his key
        private string UserId => _globalData.ACTIVE_PowerUserItem is { POHODA_PowerUserID.Length: > 0 } p ? p.POHODA_PowerUserID : _globalData.ACTIVE_UserItem?.USER_KEY ?? string.Empty;
        /// <summary>
        /// The display name falls back from the power user's name to the company's name, and then
        /// to UserId itself.
        /// </summary>
        private UserModel Me => new() { ID = UserId, User = _globalData.ACTIVE_PowerUserItem?.Name ?? _globalData.ACTIVE_CompanyItem?.Jmeno ?? UserId };

        /// <summary>
        /// The handler is attached before the active chats are requested, so a CHAT_State change
        /// raised while that request runs already reaches the page. A failed request leaves its
        /// message in _error, and the page still renders from whatever the state holds.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _globalData.PropertyChanged += OnGlobalDataChanged;
            var r = await _signalRService.GetActiveChatsAsync(UserId);
            if (r.Result != ResultEnum__OK_Error.OK) _error = r.Message;
            await MarkReadAsync();
        }

        private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only changes of the CHAT_State property matter. The work is queued through
            // InvokeAsync so it runs on the component's dispatcher, and the returned task is not
            // awaited.
            if (e.PropertyName == nameof(GlobalData.CHAT_State))
                _ = InvokeAsync(async () => { await MarkReadAsync(); StateHasChanged(); });
        }

        private List<ChatThread> Threads() { lock (State) return State.Chats.ToList(); }

        /// <summary>
        /// A message counts as unread when someone else sent it and the user's id is not in its
        /// ReadBy set, so the user's own messages never count.
        /// </summary>
        private int Unread(ChatThread thread) { lock (State) return thread.Messages.Count(m => m.SenderId != UserId && !m.ReadBy.Contains(UserId)); }

        /// <summary>
        /// The current thread's messages for SfChatUI. The list is replaced only when the thread's messages differ
        /// from it, so the message SfChatUI adds on send stays in its list while the send is answered.
        /// </summary>
        private List<ChatMessage> Messages()
        {
            List<ChatMessage> messages;
            lock (State)
                messages = (CurrentThread?.Messages ?? new()).Select(m => new ChatMessage
                {
                    ID = ChatMessageIdPolicy.ToUiId(m.Id), Text = m.Text, Timestamp = m.CreatedAt.ToLocalTime(),
                    Author = new UserModel { ID = m.SenderId, User = m.SenderName },
                    Status = m.Delivery == ChatDeliveryState.Failed ? new MessageStatusModel { Text = "Neodesláno" } : null,
                }).ToList();
            // Only the id sequences are compared. If the shown list is [a, b] and the thread now
            // holds [a, b, c], the new list replaces it; if the thread still holds [a, b], the old
            // instance is returned even when a text or status differs.
            if (!messages.Select(m => m.ID).SequenceEqual(_messages.Select(m => m.ID))) _messages = messages;
            return _messages;
        }

        private async Task SelectThreadAsync(ChatThread thread)
        {
            State.CurrentChatId = thread.ThreadId;
            await MarkReadAsync();
        }

        /// <summary>
        /// The hub is called only when the current thread has at least one unread message, so the
        /// state-change handler does not send a read request on every change.
        /// </summary>
        private async Task MarkReadAsync()
        {
            if (CurrentThread is { } thread && Unread(thread) > 0)
                await _signalRService.MarkChatThreadReadAsync(thread.ThreadId, UserId);
        }

        /// <summary>
        /// The sender is put in ReadBy so the new message never counts as unread for him. Its UI id
        /// is written back to the SfChatUI message so it carries the same id that Messages derives
        /// from the stored message. A failed send adds a new id to the thread, which makes Messages
        /// replace its list and show "Neodesláno".
        /// </summary>
        private async Task SendAsync(ChatMessageSendEventArgs args)
        {
            if (CurrentThread is not { } thread) return;
            var message = new ChatMessage_DTO
            {
                Id = ChatMessageIdPolicy.CreateNewId(), ThreadId = thread.ThreadId, ThreadName = thread.ThreadName,
                SenderId = UserId, SenderName = Me.User, Text = args.Message.Text, CreatedAt = DateTime.UtcNow, ReadBy = new() { UserId },
            };
            args.Message.ID = ChatMessageIdPolicy.ToUiId(message.Id);
            var r = await _signalRService.SendChatMessageAsync(message);
            _error = r.Result == ResultEnum__OK_Error.OK ? string.Empty : r.Message;
            // a message the hub did not take stays in the thread, marked as failed
            if (r.Result != ResultEnum__OK_Error.OK)
                lock (State)
                    thread.Messages.Add(new APP_ChatMessage { Id = message.Id, ThreadId = thread.ThreadId, SenderId = UserId, SenderName = message.SenderName, Text = message.Text, CreatedAt = message.CreatedAt, Delivery = ChatDeliveryState.Failed });
        }

        private async Task DeleteMessageAsync(MessageToolbarItemClickedEventArgs args)
        {
            // Cancelling first stops SfChatUI from acting on the click itself, so the message
            // leaves the view only through the state after the hub confirms the delete.
            args.Cancel = true;
            if (CurrentThread is not { } thread) return;
            APP_ChatMessage? message;
            // The toolbar supplies the UI id, so each stored message is mapped through ToUiId to
            // find the match. If nothing matches, the handler ends without a hub call.
            lock (State) message = thread.Messages.FirstOrDefault(m => ChatMessageIdPolicy.ToUiId(m.Id) == args.Message?.ID);
            if (message == null) return;
            // Deleting someone else's message is refused locally with a message in _error, without
            // calling the hub.
            if (message.SenderId != UserId)
            {
                _error = "Smazat lze jen vlastní zprávu.";
                return;
            }
            var r = await _signalRService.DeleteChatMessageAsync(thread.ThreadId, message.Id);
            _error = r.Result == ResultEnum__OK_Error.OK ? string.Empty : r.Message;
            if (r.Result == ResultEnum__OK_Error.OK)
                lock (State) thread.Messages.Remove(message);
        }

        /// <summary>
        /// Once the hub accepts the close, the thread is removed and the first remaining thread
        /// becomes current, or the empty id when none is left. The new current thread is then
        /// marked read.
        /// </summary>
        private async Task CloseThreadAsync(ChatToolbarItemClickedEventArgs args)
        {
            if (CurrentThread is not { } thread) return;
            var r = await _signalRService.SetChatThreadClosedAsync(thread.ThreadId, UserId, true);
            _error = r.Result == ResultEnum__OK_Error.OK ? string.Empty : r.Message;
            if (r.Result != ResultEnum__OK_Error.OK) return;
            lock (State)
            {
                State.Chats.Remove(thread);
                State.CurrentChatId = State.Chats.FirstOrDefault()?.ThreadId ?? string.Empty;
            }
            await MarkReadAsync();
        }

        /// <summary>
        /// Unsubscribing stops the GlobalData event from calling into this component after it is
        /// disposed.
        /// </summary>
        public void Dispose() => _globalData.PropertyChanged -= OnGlobalDataChanged;
    }
}
