using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Spinner;

namespace Syncfusion.Blazor.InteractiveChat
{
    public partial class SfChatUI : SfBaseComponent
    {
        /// <summary>
        /// Method called when the mouse is over a message item.
        /// </summary>
        /// <param name="messageIndex">Specifies the mouseovered message index.</param>
        /// <param name="isMouseOver">Specifies whether the mouse is over a message item.</param>
        /// <param name="messageItemID">Specifies the ID of the mouseovered message item.</param>
        public async Task OnMessageItemMouseOver(int messageIndex, bool isMouseOver, string messageItemID)
        {
            // The hovered message and its toolbar items are only refreshed on entry; on leave the
            // toolbar is just hidden, so the previous hovered message stays set.
            if (isMouseOver)
            {
                // Assumes messageIndex is a valid index into Messages; an out-of-range value
                // throws here.
                this.hoveredMessage = Messages[messageIndex];
                CurrentToolbarItems = GetToolbarItems();
                await InvokeAsync(StateHasChanged).ConfigureAwait(true);
            }
            await DisplayMessageToolbar(messageItemID, isMouseOver).ConfigureAwait(true);
        }

        /// <summary>
        /// To process the toolbar click interaction action.
        /// </summary>
        /// <param name="args">Specifies the mouseovered message index.</param>
        /// <param name="messageToolbarItem">Specifies options available in message toolbar.</param>
        /// <param name="currentMessage">Specifies the current messageToolbar message.</param>
        public async Task ToolbarClickHandler(MessageToolbarItem messageToolbarItem, ChatMessage currentMessage, ClickEventArgs args)
        {
            // Without a configured options toolbar, or without an ItemClicked handler, the
            // built-in interaction always runs.
            if (this.messageOptionsToolbar != null)
            {
                // Raise messageOptionsToolbar itemClick event.
                if (this.messageOptionsToolbar.ItemClicked.HasDelegate)
                {
                    MessageToolbarItemClickedEventArgs toolbarEventArgs = new MessageToolbarItemClickedEventArgs();
                    toolbarEventArgs.Event = args.OriginalEvent;
                    // Cancel starts false so the handler must opt out explicitly; if it sets
                    // Cancel, the built-in interaction is skipped but the toolbar is still hidden
                    // below.
                    toolbarEventArgs.Cancel = false;
                    toolbarEventArgs.Item = messageToolbarItem;
                    toolbarEventArgs.Message = currentMessage;
                    await this.messageOptionsToolbar.ItemClicked.InvokeAsync(toolbarEventArgs).ConfigureAwait(true);
                    if (!toolbarEventArgs.Cancel)
                    {
                        await HandleMessageToolbarInteraction(args, currentMessage, messageToolbarItem).ConfigureAwait(true);
                    }
                }
                else
                {
                    await HandleMessageToolbarInteraction(args, currentMessage, messageToolbarItem).ConfigureAwait(true);
                }
            }
            else
            {
                await HandleMessageToolbarInteraction(args, currentMessage, messageToolbarItem).ConfigureAwait(true);
            }
            // Runs on every path, including a cancelled click, so the toolbar never stays visible
            // after a click.
            await InvokeMethod("sfBlazor.ChatUI.hideMessageToolbar", this.dataId).ConfigureAwait(true);
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
        }

        internal async Task HandleUploadedFile()
        {
            // Attachments that failed are dropped, so a failed file is never sent.
            List<FileInfo> filteredFiles = this.UploadedFiles.Where(file => !this.IsAttachmentFailed(file)).ToList();
            bool hasMessage = !string.IsNullOrWhiteSpace(this.textAreaValue);
            if (filteredFiles.Count > 0)
            {
                // The text is captured before the loop so every send sees the value as it was at
                // the start.
                string textAreaValue = this.textAreaValue;
                // Each file goes out as its own message; only the last one carries the typed text,
                // so with three files and "hi" the sends are ("", f1), ("", f2), ("hi", f3).
                for (int i = 0; i < filteredFiles.Count; i++)
                {
                    await HandleMessageSend((i == filteredFiles.Count - 1) ? textAreaValue : string.Empty, filteredFiles[i]).ConfigureAwait(true);
                }
            }
            else if (hasMessage)
            {
                await HandleMessageSend(this.textAreaValue, null).ConfigureAwait(true);
            }
            else
            {
                // Nothing to send: the footer text, selected files and reply state are left
                // untouched.
                return;
            }
            // Clearing happens only after all sends finish, in server state first and then in the
            // browser text area.
            this.textAreaValue = string.Empty;
            await InvokeMethod("sfBlazor.ChatUI.emptyFooterValue", this.dataId).ConfigureAwait(true);
            this.UploadedFiles.Clear();
            this.isFilesSelected = false;
            this.RemoveFooterReply();
            // Signals that the user stopped typing once the message is out.
            await CallUserTyping(false).ConfigureAwait(true);
            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
            // Scrolling runs after the re-render so the newly sent messages are already in the
            // DOM.
            await this.ScrollToBottomAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// This is an internal overridable method of the OnAfterRenderAsync lifecycle method. Developers can use this method to add custom logic after the component has been rendered.
        /// </summary>
        /// <param name="firstRender">Indicates whether the component's rendering logic is running for the first time.</param>
        public async Task OnRenderComplete(bool firstRender)
        {

                // Only these three exception types are caught and written to the console; any
                // other exception propagates to the caller.
                try
                {
                    // The overridable hook runs before initialization, on every render.
                    await OnRenderCompletedAsync(firstRender).ConfigureAwait(true);
                    if (firstRender)
                    {
                        this.isFirstRender = true;
                        Dictionary<string, object> ids = new Dictionary<string, object>{
                            {
                                "dataId",
                                dataId
                            },
                            {
                                "element",
                                chatUIElementReference
                            },
                            {
                                "dotNetRef",
                                DotnetObjectReference
                            },
                            {
                                "textAreaID",
                                ID + "-chatTextContainer"
                            },
                            {
                                "attachBtnID",
                                this.attachmentID
                            },
                            {
                                "uploaderID",
                                ID + "-fileUpload"
                            },
                            {
                                "messageTemplate",
                                MessageTemplate != null
                            }
                        };
                        // The component may be disposed before the first render completes; browser
                        // initialization is then skipped and Created is not raised.
                        if (!IsDisposed)
                        {
                            // The browser side returns the viewport height, which sizes the first
                            // page of messages.
                            viewportHeight = await InvokeMethod<int>("sfBlazor.ChatUI.initialize", false, ids).ConfigureAwait(true);
                            // Integer division: with height 600, multiplier 3 and item size 50 the
                            // limit is 36 messages.
                            loadingMessagesLimit = viewportHeight * multiplier / messageItemSize;
                            // Grouping must precede LoadMessages, which reads the grouped
                            // messages.
                            this.GroupMessages();
                            LoadMessages();
                            // Refresh the DOM based on the updated data to prevent visibility issues caused by hidden properties in the binding directives, especially when the initial message count is zero.
                            await InvokeAsync(StateHasChanged).ConfigureAwait(true);
                            if (Created.HasDelegate)
                            {
                                await Created.InvokeAsync(null).ConfigureAwait(true);
                            }
                        }
                    }
                    else
                    {
                        this.isFirstRender = false;
                        if (shouldFocusOverlay)
                        {
                            // The flag is reset before focusing so that a failed focus does not
                            // retry on every render.
                            shouldFocusOverlay = false;
                            await this.previewElement.FocusAsync().ConfigureAwait(true);
                        }
                    }
                }
                catch (System.InvalidOperationException invalidOpEx)
                {
                    Console.WriteLine("Invalid operation error occurred: " + invalidOpEx.Message);
                }
                catch (System.NullReferenceException nullRefEx)
                {
                    Console.WriteLine("Null reference error occurred: " + nullRefEx.Message);
                }
                catch (System.TimeoutException timeoutEx)
                {
                    Console.WriteLine("TimeoutException occurred: " + timeoutEx.Message);
                }

        }

        /// <summary>
        /// Method called when mouse leaves the scrollbar and continue scrolling
        /// </summary>
        /// <param name="viewPortHeight">Indicates the height of the viewport container.</param>
        /// <param name="scrollPosition">A double value that indicates the last scrolled position.</param>
        public async Task OnMouseDrag(int viewPortHeight, double scrollPosition)
        {
            // Handling for loadOnDemand
            if (!IsDisposed)
            {
                // Nothing more loads once every group is already shown.
                if (this.LoadOnDemand && this.LoadingGroupedMessageAndToolbar.Data.Count < this.groupedMessages.Count)
                {
                    this.spinnerVisiblity = true;
                    await InvokeAsync(StateHasChanged).ConfigureAwait(true);
                    // Keeps the spinner visible for a second before the next batch loads.
                    await Task.Delay(1000).ConfigureAwait(true);
                    // Each drag widens the window by three viewport heights; with height 600 and
                    // item size 50, multiplier 6 gives 72 messages, 9 gives 108.
                    this.multiplier += 3;
                    this.viewportHeight = viewPortHeight;
                    this.loadingMessagesLimit = ((this.viewportHeight * this.multiplier) / this.messageItemSize);
                    this.LoadMessages();
                    Dictionary<string, object> ids = new Dictionary<string, object>
                    {
                        {
                            "dataId",
                            dataId
                        },
                        {
                            "scrollPosition",
                            scrollPosition
                        }
                    };
                    // Restores the scroll position after older messages are prepended so the view
                    // does not jump.
                    await InvokeMethod("sfBlazor.ChatUI.updateScrollPosition", ids).ConfigureAwait(true);
                    this.spinnerVisiblity = false;
                    await InvokeAsync(StateHasChanged).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Method called when the user scrolling to the bottom.
        /// </summary>
        /// <param name="isAtBottom">Indicates whether the scrollbar is able to scroll further to the end of the container's content.</param>
        /// <param name="hasScroll">Indicates whether the scrollbar is visible.</param>
        public async Task OnScrollToBottom(bool isAtBottom, bool hasScroll)
        {

        }
    }
}
