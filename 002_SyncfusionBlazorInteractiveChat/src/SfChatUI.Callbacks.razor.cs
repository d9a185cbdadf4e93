using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.DropDowns;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the chat UI component.
    /// </summary>
    public partial class SfChatUI : SfBaseComponent
    {
        /// <summary>
        /// Handles the Onrender method of the ChatUI component.
        /// </summary>
        /// <param name="isAtBottom">Indicates whether the scroll is at the bottom.</param>
        /// <param name="hasScroll">Indicates whether the scroll is present.</param>
        /// <returns>Returns awaitable task.</returns>
        [JSInvokable("OnRendered")]
        public async Task OnRendered(bool isAtBottom, bool hasScroll)
        {
            // JS interop can call back after the component is disposed; returning early avoids
            // rendering a torn-down component.
            if (IsDisposed)
            {
                return;
            }

            // Both flags are stored before branching so later renders see the latest scroll
            // geometry whatever mode is active.
            isBottom = isAtBottom;
            this.hasScroll = hasScroll;
            if (AutoScrollToBottom)
            {
                // With auto scroll on, the view follows new messages, so the scroll-to-bottom
                // arrow is always hidden and suggestions shown.
                dropdownButtonClass = HIDEARROW;
                suggestionsClass = SHOWSUGGESTIONS;
                await InvokeAsync(StateHasChanged).ConfigureAwait(true);
            }
            else
            {
                // Capture whether the scroll button is currently visible
                bool wasBtnVisible = dropdownButtonClass == SHOWARROW;

                // Calculate the final state
                bool finalState = !isAtBottom && hasScroll && wasBtnVisible;

                // Hide the button when at the bottom or when there is no scroll
                if (isAtBottom || !hasScroll)
                {
                    // Guarantees the button hides at the bottom or without a scrollbar, even if
                    // the flags arrive inconsistent; it is never turned on here, only kept or
                    // hidden.
                    finalState = false;
                }

                // Example: visible button, isAtBottom false, hasScroll true keeps it shown; any
                // later call with isAtBottom true hides it.
                SetFabVisible(finalState);
                await InvokeAsync(StateHasChanged).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Performs attachment settings changes.
        /// </summary>
        /// <param name="attachmentSettingsModel">The snapshot of the attachment settings.</param>
        /// <param name="view">The attachment settings.</param>
        /// <returns>Returns awaitable task.</returns>
        internal async Task OnAttachmentSettingsChanged(AttachmentSettingsModelState attachmentSettingsModel, ChatUIAttachment view)
        {
            // Record equality compares every settings field, so an unchanged snapshot skips the
            // re-render; the first call always passes because the stored state starts different.
            if (EqualityComparer<AttachmentSettingsModelState>.Default.Equals(lastAttachmentSettingsState, attachmentSettingsModel))
            {
                return;
            }

            chatAttachmentSettings = view;
            // The snapshot is stored only after the view is assigned, so the next comparison
            // matches what is rendered.
            lastAttachmentSettingsState = attachmentSettingsModel;
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        /// <summary>
        /// Determines whether the text area value has changed and updates the state accordingly.
        /// </summary>
        /// <param name="isExpanded">The isExpanded.</param>
        /// <param name="value">The value.</param>
        /// <param name="isFromInput">The isFromInput.</param>
        /// <returns>Returns awaitable task.</returns>
        internal async Task OnTextAreaValueChanged(Boolean isExpanded, string? value, Boolean isFromInput)
        {
            // Text changes can arrive from interop after disposal; nothing is updated then.
            if (IsDisposed)
            {
                return;
            }

            SetFooterExpandedState(isExpanded);
            // Null is treated as empty so the ordinal comparison and the Length check below never
            // see null.
            string normalized = value ?? string.Empty;
            if (!string.Equals(textAreaValue, normalized, StringComparison.Ordinal))
            {
                // Re-render only on a real change; repeated identical values cost nothing.
                textAreaValue = normalized;
                await InvokeAsync(StateHasChanged).ConfigureAwait(true);
            }

            // Typing notifications are raised only for user input, not for programmatic value
            // changes; empty text reports not typing.
            if (isFromInput)
            {
                await CallUserTyping(textAreaValue.Length > 0).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles pinning a message.
        /// </summary>
        /// <param name="Message">The message holding the updated values.</param>
        /// <param name="MsgID">The identifier of the message to update.</param>
        /// <returns>Returns awaitable task.</returns>
        internal async Task OnPinSelection(ChatMessage? Message, string MsgID)
        {
            // Handle message pinning/unpinning.
            if (Message == null)
            {
                // A null message means nothing to apply, so the pinned state is left untouched.
                return;
            }

            foreach (ChatMessage msg in Messages)
            {
                if (msg.ID == MsgID)
                {
                    // ID is overwritten too, so the entry may take a new identifier; break stops
                    // after the first match, so duplicate IDs update only one message.
                    msg.ID = Message.ID;
                    msg.Text = Message.Text;
                    msg.Author = Message.Author;
                    msg.Timestamp = Message.Timestamp;
                    msg.TimestampFormat = Message.TimestampFormat;
                    msg.Status = Message.Status;
                    msg.IsPinned = Message.IsPinned;
                    break;
                }
            }

            // The pinned model is recomputed from the whole list rather than from the updated
            // message; the first pinned message wins, and none clears IsPinned.
            PinnedMessageModel = Messages.FirstOrDefault(m => m.IsPinned);
            IsPinned = PinnedMessageModel != null;
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }
    }

    /// <summary>
    /// Holds a snapshot of the attachment settings used to detect changes.
    /// </summary>
    internal record AttachmentSettingsModelState(bool Enable, string SaveUrl, string RemoveUrl, string Path, SaveFormat SaveFormat, double MaxFileSize, string AllowedFileTypes, bool AllowDragAndDrop, int AttachmentCount);
}
