using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Syncfusion.Blazor.Inputs;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the AIAssistView component that provides an AI-powered chat interface for user interactions and content generation.
    /// </summary>
    public partial class SfAIAssistView
    {
        /// <summary>
        /// Clears the prompt value in the AIAssistView component.
        /// </summary>
        private async Task ClearPrompt()
        {
            Prompt = _prompt = textAreaValue = string.Empty;
            if (speechToTextRef != null)
            {
                liveTranscript = string.Empty;
            }
            await PromptChanged.InvokeAsync(Prompt).ConfigureAwait(true);
            await InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
            await updateTextAreaHeight().ConfigureAwait(true);
            SetFooterExpandedState(false);
            UpdateClearIconVisibility(false);
            ToggleSendIcon();
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Tracks whether a footer toolbar button currently has keyboard or pointer focus.
        /// </summary>
        private void HandleFooterToolbarFocusIn()
        {
            isFooterToolbarFocused = true;
            // This keeps the blur handler from clearing the focused state while focus moves from
            // the textarea to a toolbar button.
            preventBlurRefresh = true;
            UpdateClearIconVisibility(true);
        }

        /// <summary>
        /// Clears the toolbar focus flag and hides the footer decorations when neither
        /// the textarea nor another toolbar button is focused.
        /// </summary>
        private async Task HandleFooterToolbarFocusOut()
        {
            isFooterToolbarFocused = false;
            preventBlurRefresh = false;
            // isFooterToolbarFocused was just set to false, so this effectively checks only
            // whether the textarea is still focused.
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Marks the footer as focused and expands the textarea-like classes.
        /// </summary>
        private async Task HandleFooterFocus()
        {
            if (!isFocused)
            {
                isFocused = true;
                // The class is added only once, so repeated focus events do not add the same class
                // twice.
                if (!FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-focused"
                        : FooterClass + " e-footer-focused";
                }
                UpdateClearIconVisibility(true);
            }
        }

        /// <summary>
        /// Clears the focused state of the footer when focus is physically left.
        /// </summary>
        private async Task HandleFooterBlur()
        {
            // Blur is ignored while a footer toolbar button holds focus or a toolbar interaction
            // is running, so the footer does not collapse when focus moves into its own toolbar.
            if (isFocused && !preventBlurRefresh && !isFooterToolbarFocused)
            {
                isFocused = false;
                if (FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.Join(
                        " ",
                        FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                            .Where(c => !string.Equals(c, "e-footer-focused", StringComparison.Ordinal)));
                }
                UpdateClearIconVisibility(false);
            }
        }

        /// <summary>
        /// Updates the clear icon visibility based on the footer focus state.
        /// </summary>
        /// <param name="isFocus">Whether the footer is focused.</param>
        private void UpdateClearIconVisibility(bool isFocus)
        {
            // The clear icon is shown only when the footer is focused and the textarea has text.
            if (isFocus && textAreaValue != null && textAreaValue.Length > 0)
            {
                clearButtonToolbarItem.UpdateAssistViewToolbarVisiblity(true, true);
            }
            else
            {
                clearButtonToolbarItem.UpdateAssistViewToolbarVisiblity(true, false);
            }
        }

        /// <summary>
        /// Updates the toolbar items state when the user has not provided the custom prompt/response toolbar items.
        /// </summary>
        /// <param name="value"></param>
        private void UpdateToolbarItems(string value)
        {
            // Rebuilding is skipped while a request is running or a toolbar action is being
            // handled. This keeps per-item icon changes such as copied or speaking icons from
            // being overwritten.
            if (Prompts == null || Prompts.Count == 0 || shouldRestrictValueUpdate)
            {
                return;
            }
            foreach (AssistViewPrompt eventArg in Prompts)
            {
                if (value == "prompt")
                {
                    // State is keyed by prompt position, such as prompt-0 or response-2, so it
                    // must be rebuilt whenever prompts are inserted or removed. The custom toolbar
                    // items are used only when a custom view has a non-empty item list.
                    promptToolbarItemsState[$"prompt-{Prompts.IndexOf(eventArg)}"] = promptToolbarView != null && promptToolbarItemViewTemplate != null && promptToolbarItemViewTemplate.Count > 0 ? promptToolbarItemViewTemplate : new List<AssistViewToolbarItem>() { editToolbarItem, copyToolbarItem };
                }
                else
                {
                    responseToolbarItemsState[$"response-{Prompts.IndexOf(eventArg)}"] = responseToolbarView != null && responseToolbarItemViewTemplate != null && responseToolbarItemViewTemplate.Count > 0 ? responseToolbarItemViewTemplate : new List<AssistViewToolbarItem>() { copyToolbarItem, likeToolbarItem, disLikeToolbarItem };
                }
            }
        }

        private static bool AreListsEqual(List<AssistViewPrompt> list1, List<AssistViewPrompt> list2)
        {
            // Only Prompt, Response and IsResponseHelpful are compared, so lists that differ only
            // in attachments or toolbar items count as equal.
            if (list1.Count != list2.Count)
            {
                return false;
            }

            for (int i = 0; i < list1.Count; i++)
            {
                // Compare the basic properties
                if (list1[i].Prompt != list2[i].Prompt || list1[i].Response != list2[i].Response ||
                    list1[i].IsResponseHelpful != list2[i].IsResponseHelpful)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Handles the suggestion click event to populate the footer.
        /// </summary>
        /// <param name="args"></param>
        private async Task OnSuggestionClick(string args)
        {
            isFilesUploadFailure = false;
            isSuggestionClicked = true;
            // The textarea is cleared before the suggestion is sent, so the suggestion text is
            // what gets submitted rather than any draft text.
            textAreaValue = string.Empty;
            _prompt = Prompt = args;
            await InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
            await updateTextAreaHeight().ConfigureAwait(true);
            await FindPrompt(args).ConfigureAwait(true);
        }

        /// <summary>
        /// Handles the ENTER key press event on the suggestion item to support keyboard navigation.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="suggestion"></param>
        /// <returns></returns>
        private async Task HandleKeyDown(KeyboardEventArgs e, string suggestion)
        {
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                await OnSuggestionClick(suggestion).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Determines whether the given attachment has completed its upload but failed.
        /// Used to keep the send button enabled in failure cases.
        /// </summary>
        /// <param name="file">The attachment file information.</param>
        /// <returns>True if the attachment upload has failed; otherwise false.</returns>
        private bool IsAttachmentFailed(global::Syncfusion.Blazor.Inputs.FileInfo? file)
        {
            // A null entry counts as failed, so it never lets send be enabled on its own.
            if (file == null)
            {
                return true;
            }
            // Check upload success or failure from fileUploadProgress
            if (!string.IsNullOrEmpty(file.Id) && fileUploadProgress.TryGetValue(file.Id, out var progressInfo))
            {
                if (progressInfo.IsFailed) return true;
            }
            return false;   
        }

        /// <summary>
        /// Recomputes whether the send action should be enabled based on prompt/files and failure rules.
        /// </summary>
        /// <returns>True if send should be enabled; otherwise false.</returns>
        private bool RecomputeSendEnabled()
        {
            // A file counts as in progress only while it has a progress entry that is neither
            // failed nor successful. A file with no Id or no progress entry falls through to the
            // failure check and then counts as a success.
            bool IsInProgress(global::Syncfusion.Blazor.Inputs.FileInfo? file)
                => !string.IsNullOrEmpty(file?.Id) && fileUploadProgress.TryGetValue(file.Id!, out var info) && !info.IsFailed && !info.IsUploadSuccess;

            bool hasPrompt = !string.IsNullOrWhiteSpace(textAreaValue);
            int totalFiles = UploadedFiles.Count;
            if (totalFiles == 0)
            {
                return hasPrompt;
            }

            int inProgressCount = 0;
            int failureCount = 0;
            int successCount = 0;

            foreach (var file in UploadedFiles)
            {
                if (IsInProgress(file))
                {
                    inProgressCount++;
                }
                else if (IsAttachmentFailed(file))
                {
                    failureCount++;
                }
                else
                {
                    successCount++;
                }
            }

            // Any upload still running blocks sending, even when the prompt text is present and
            // other files have finished.
            if (inProgressCount > 0)
            {
                // Send remains disabled while uploads are in progress
                return false;
            }

            // A single attachment enables send on success alone, so a file can be sent without any
            // prompt text. A single failed file behaves as if no file were attached.
            if (totalFiles == 1)
            {
                if (successCount == 1) return true;
                if (failureCount == 1) return hasPrompt;
                return false;
            }

            if (successCount == totalFiles) return true;
            if (failureCount == totalFiles) return hasPrompt;
            // Mixed results with no upload in progress enable send when at least one file
            // succeeded. For example, three files with one success and two failures enable send,
            // while three failures fall back to the prompt text.
            return successCount > 0;
        }

        /// <summary>
        /// Stops the response generation.
        /// </summary>
        private async Task StopResponse()
        {
            // The flag is read by FindPrompt after the PromptRequested handler returns, so the
            // response from the handler is not applied and no new suggestions are shown.
            shouldStopResponse = true;
            isLoaded = false;
            UploadedFiles.Clear();
            isRegenerating = false;
            regeneratingPromptIndex = -1;
            ToggleSendIcon();
            isStreaming = false;
            providedSuggestions = null;
            if (ResponseStopped.HasDelegate)
            {
                // With no prompts the event reports an empty prompt and a DataIndex of -1.
                var lastPromptIndex = Prompts.Count - 1;
                var stoppedResponse = new ResponseStoppedEventArgs()
                {
                    Prompt = lastPromptIndex >= 0 ? Prompts[lastPromptIndex].Prompt : string.Empty,
                    DataIndex = lastPromptIndex
                };
                await ResponseStopped.InvokeAsync(stoppedResponse).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Generates the content based on the entered prompt in AI AssistView.
        /// </summary>
        private async Task GenerateContent()
        {
            // This does nothing while a response is still loading, so a repeated send from the
            // icon or the keyboard cannot start a second request.
            if (!isLoaded)
            {
                if (speechToTextRef != null)
                {
                    await speechToTextRef.StopListeningAsync().ConfigureAwait(true);
                }
                isFilesUploadFailure = false;
                // The text is captured before the fields are cleared, because FindPrompt needs the
                // value the user submitted.
                string userPrompt = textAreaValue;
                textAreaValue = _prompt = Prompt = string.Empty;
                if (PromptChanged.HasDelegate)
                {
                    await PromptChanged.InvokeAsync(textAreaValue).ConfigureAwait(true);
                }
               
                await InvokeMethod("sfBlazor.AIAssistView.emptyFooterValue", new object[] { dataId }).ConfigureAwait(true);
                SetFooterExpandedState(false);
                UpdateClearIconVisibility(false);
                ToggleSendIcon();
                await updateTextAreaHeight().ConfigureAwait(true);
                await FindPrompt(userPrompt).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Method to calculate and return minimum height to the textarea based on last prompt response element height.
        /// </summary>

        private async Task updateTextAreaHeight(bool toUpdateServer = false)
        {
            Dictionary<string, object> eventArgs = new Dictionary<string, object>
            {
                { "dataId", dataId },
                { "toRefresh", !toUpdateServer }
            };
            // The call falls back to false if the script returns no value, so the scrollbar stays
            // hidden.
            bool isScrollbarNeeded = await InvokeMethod<bool>("sfBlazor.AIAssistView.updateTextArea", false, new object[] { eventArgs }).ConfigureAwait(true);
            scrollbarDisplay = isScrollbarNeeded ? "show-scrollbar" : "hide-scrollbar";
        }

        /// <summary>
        /// Toggles the <c>e-footer-expanded</c> class on the footer.
        /// </summary>
        private void SetFooterExpandedState(bool isExpanded)
        {
            if (isExpanded)
            {
                if (!FooterClass.Contains("e-footer-expanded", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-expanded"
                        : FooterClass + " e-footer-expanded";
                }
            }
            else
            {
                FooterClass = string.Join(
                    " ",
                    FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Where(cls => !string.Equals(cls, "e-footer-expanded", StringComparison.Ordinal)));
            }
        }

        /// <summary>
        /// Handles the key down action on various buttons/elements.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="value"></param>
        private async Task HandleKeyDownAction(KeyboardEventArgs e, string value)
        {
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                // The textarea sends only when RecomputeSendEnabled allows it. The send icon path
                // calls GenerateContent directly and relies on its isLoaded check instead.
                if (!isLoaded && value == "textarea" && RecomputeSendEnabled())
                {
                    await GenerateContent().ConfigureAwait(true);

                }
                if (value == "sendicon")
                {
                    await GenerateContent().ConfigureAwait(true);
                }
                if (value == "stopresponse")
                {
                    await StopResponse().ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Stops the Response generating.
        /// </summary>
        /// <returns>Returns the task.</returns>
        [JSInvokable("StopResponseGenerating"), EditorBrowsable(EditorBrowsableState.Never)]
        public async Task StopResponseGenerating()
        {
            await StopResponse().ConfigureAwait(true);
        }

        /// <summary>
        /// Updates the scroll state based on bottom visibility.
        /// </summary>
        /// <param name="atBottom">Whether content is at bottom of the viewport.</param>
        /// <returns></returns>
        [JSInvokable("UpdateScrollButton"), EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateScrollButton(bool atBottom)
        {
            // The scroll-down button stays hidden while streaming, even when the view is not at
            // the bottom.
            showScrollDownBtn = !atBottom && !isStreaming;
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Updates the textarea value and footer state.
        /// </summary>
        /// <param name="value">Current textarea value.</param>
        /// <param name="isExpanded">Whether the footer is expanded.</param>
        /// <returns></returns>
        [JSInvokable("UpdateFooterState"), EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateFooterState(string value, bool isExpanded, bool isScrollbarNeeded, bool isFromInput)
        {
            SetFooterExpandedState(isExpanded);
            string newValue = value ?? string.Empty;
            // Only real changes to the text update state and trigger a re-render. Repeated calls
            // from the script with the same value just update the expanded class.
            if (!string.Equals(textAreaValue, newValue, StringComparison.Ordinal))
            {
                isSuggestionClicked = false;
                textAreaValue = _prompt = Prompt = newValue;
                ToggleSendIcon();
                // During a toolbar interaction the clear icon and the re-render are skipped, so
                // that focus changes do not hide the toolbar button being clicked.
                if (!preventBlurRefresh)
                {
                    UpdateClearIconVisibility(true);
                    await RefreshView().ConfigureAwait(true);
                }
            }

            // PromptChanged is raised only for user input, not for values the component pushed
            // into the textarea itself.
            if (isFromInput)
            {
                if (PromptChanged.HasDelegate)
                {
                    await PromptChanged.InvokeAsync(textAreaValue).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Renders raw HTML via <see cref="MarkupString"/>.
        /// </summary>
        /// <param name="content">The raw HTML markup.</param>
        /// <returns>A render fragment that renders the content.</returns>
        private static RenderFragment GetRawContent(string content)
        {
            return builder =>
            {
                builder.AddMarkupContent(0, content);
            };
        }

        /// <summary>
        /// Sets the Icon in Toolbar to stop and send the response in AI Assistview.
        /// </summary>
        private void ToggleSendIcon()
        {
            if (isStreaming)
            {
                // The send button is reused as the stop button during streaming and is always
                // enabled so that it can be clicked.
                sendButtonToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_StopResponseText") ?? "Stop Responding", "e-icons e-assist-stop");
                sendButtonToolbarItem.UpdateAssistViewToolbarVisiblity(false, false);
            }
            else
            {
                UpdateSendButtonToolbarItem();
            }
        }

        /// <summary>
        /// Toggles the send icon for the footer template.
        /// </summary>
        private async Task ToggleFooterTemplateSendIcon()
        {
            if (assistviewTemplate != null && assistviewTemplate.FooterTemplate != null)
            {
                await InvokeMethod("sfBlazor.AIAssistView.toggleCustomSendIcon", new object[] { dataId }).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Updates the send button toolbar item based on rules.
        /// </summary>
        private void UpdateSendButtonToolbarItem()
        {
            bool isEnabled = RecomputeSendEnabled();
            string statusClass = isEnabled ? "enabled" : "disabled";
            string iconClass = "e-icons e-assist-send " + statusClass;
            sendButtonToolbarItem.UpdateAssistViewToolbar(Localizer.GetText("AIAssistView_Send") ?? "Send", iconClass);
            // The button is disabled whenever RecomputeSendEnabled returns false.
            sendButtonToolbarItem.UpdateAssistViewToolbarVisiblity(false, !isEnabled);
        }

        /// <summary>
        /// Finds the prompt and initiates the AI response generation.
        /// </summary>
        /// <param name="userPrompt">The prompt to process.</param>
        private async Task FindPrompt(string userPrompt)
        {
            var eventArgs = new AssistViewPromptRequestedEventArgs();
            if (PromptRequested.HasDelegate)
            {
                // isLoaded and isStreaming stay true while the PromptRequested handler runs. This
                // blocks a second send from the textarea and shows the stop icon until the handler
                // returns.
                isLoaded = true;
                isStreaming = true;
                ToggleSendIcon();
                isFileUploadedInFooter = false;
                // This suppresses UpdateToolbarItems while the request is running and is cleared
                // again at the end of this method.
                shouldRestrictValueUpdate = true;
                // Pre-populate AttachedFiles if they exist
                eventArgs = new AssistViewPromptRequestedEventArgs()
                {
                    Cancel = false,
                    Response = string.Empty,
                    Prompt = userPrompt,
                    PromptSuggestions = PromptSuggestions,
                    ResponseToolbarItems = responseToolbarView != null && responseToolbarItemViewTemplate != null && responseToolbarItemViewTemplate.Count > 0 ? responseToolbarItemViewTemplate : new List<AssistViewToolbarItem>(),
                    AttachedFiles = new List<global::Syncfusion.Blazor.Inputs.FileInfo>(UploadedFiles)
                };
                AssistViewPrompt newContent = new AssistViewPrompt()
                {
                    Prompt = userPrompt,
                    AttachedFiles = new List<global::Syncfusion.Blazor.Inputs.FileInfo>(UploadedFiles)
                };
                // The prompt entry is added and rendered before the handler runs, so the script
                // can find the newest prompt element and position it at the top.
                Prompts.Add(newContent);
                await RefreshView().ConfigureAwait(true);
                await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
                // The returned minimum height is kept for the newest response area so that the
                // prompt stays at the top while the reply grows.
                var responseMinHeightValue = await InvokeMethod<int>("sfBlazor.AIAssistView.renderPromptAtTheTop", false, new object[] { dataId }).ConfigureAwait(true);
                latestResponseMinHeight = responseMinHeightValue;
                await PromptRequested.InvokeAsync(eventArgs).ConfigureAwait(true);
                await ScrollToBottomAsync().ConfigureAwait(true);
                // A Prompt that changed during the handler means the user edited the footer, so
                // the suggestion-clicked state no longer applies.
                if (userPrompt != Prompt)
                {
                    isSuggestionClicked = false;
                }
                if (eventArgs.Cancel)
                {
                    newContent.Response = string.Empty;
                }
                else
                {
                    // A response already set on the prompt entry during the handler, for example
                    // while streaming, is kept unless the handler also returned a non-empty
                    // Response. A stop request leaves whatever was streamed so far untouched.
                    if (!shouldStopResponse && (string.IsNullOrEmpty(newContent.Response) || eventArgs.Response.Length > 0))
                    {
                        newContent.Response = eventArgs.Response;
                    }
                }
            }
            // These reset steps also run when no PromptRequested handler is attached, so the
            // footer is cleared and the send icon is refreshed even though no prompt entry is
            // added.
            isLoaded = false;
            isStreaming = false;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon().ConfigureAwait(true);
            // Suggestions from the handler replace the current ones only when the response was not
            // stopped and the list is non-empty. StopResponse sets them to null.
            if (!shouldStopResponse && eventArgs.PromptSuggestions != null && eventArgs.PromptSuggestions.Count > 0)
            {
                providedSuggestions = eventArgs.PromptSuggestions;
            }
            isEditIconClicked = false;
            shouldRestrictValueUpdate = false;
            // The stop flag is cleared only here, so a stop made during the handler still applies
            // to the response and suggestion checks above.
            shouldStopResponse = false;
            UploadedFiles.Clear();
        }

        private void BeginToolbarInteraction()
        {
            preventBlurRefresh = true;
            // Starting a new interaction cancels the delay of the previous one, so that only the
            // most recent interaction ends it.
            toolbarInteractionCts?.Cancel();
            toolbarInteractionCts = new CancellationTokenSource();
        }

        private async Task EndToolbarInteractionAsync()
        {
            var token = toolbarInteractionCts?.Token ?? CancellationToken.None;
            try
            {
                // The short delay lets the focus events that follow a toolbar click arrive before
                // the blur check runs. Cancellation skips only the wait, and the steps below still
                // run.
                await Task.Delay(75, token).ConfigureAwait(true);
            }
            catch (TaskCanceledException)
            {
                // ignore cancel
            }
            preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur().ConfigureAwait(true);
            }
        }

        private async Task OnFooterToolbarClicked(Syncfusion.Blazor.Navigations.ClickEventArgs args)
        {
            // The item copy is disposed when this method returns, so handlers must not keep a
            // reference to it after ItemClick completes.
            using var toolbarItem = new AssistViewFooterToolbarItem();

            // Update toolbar item
            toolbarItem.UpdateAssistViewToolbar(args.Item);

            // Trigger item click event if available
            if (footerToolbar != null && footerToolbar.ItemClick.HasDelegate)
            {
                var eventArgs = new AssistViewToolbarItemClickedEventArgs
                {
                    Cancel = false,
                    Item = toolbarItem,
                    Event = args.OriginalEvent
                };

                await footerToolbar.ItemClick.InvokeAsync(eventArgs).ConfigureAwait(true);

                // A handler that sets Cancel skips the built-in send, stop or clear action.
                if (eventArgs.Cancel)
                {
                    return; // Prevent further execution if canceled
                }
            }

            // Perform the default action for the toolbar item
            await HandleFooterToolbarItemClick(toolbarItem).ConfigureAwait(true);
        }

        /// <summary>
        /// Handles the execution of default actions for a footer toolbar item click.
        /// </summary>
        /// <param name="item">The clicked toolbar item.</param>
        private async Task HandleFooterToolbarItemClick(AssistViewFooterToolbarItem item)
        {
            var iconClass = BaseIconCss(item.IconCss);

            if (IsSendIcon(iconClass))
            {
                await GenerateContent().ConfigureAwait(true);
            }
            else if (iconClass == "e-icons e-assist-stop")
            {
                await StopResponse().ConfigureAwait(true);
            }
            else if (IsClearIcon(iconClass))
            {
                await ClearPrompt().ConfigureAwait(true);
            }
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Handles the click event for the view toolbar header.
        /// </summary>
        /// <param name="args">The click event arguments containing information about the clicked toolbar item.</param>
        private async Task OnToolbarHeaderClick(Syncfusion.Blazor.Navigations.ClickEventArgs args)
        {
            if (args.Item.HtmlAttributes != null && args.Item.HtmlAttributes.TryGetValue("data-index", out object? value))
            {
                // The trailing digits of data-index give the view index, so a value like view-2
                // gives 2. A value with no trailing number is ignored.
                string pattern = @"\d+$"; // Matches the number at the end
                var match = Regex.Match(value.ToString() ?? string.Empty, pattern);

                if (match.Success && int.TryParse(match.Value, out int activeView))
                {
                    if (prevActiveView == activeView) return;

                    ActiveView = activeView;
                    await ActiveViewChanged.InvokeAsync(ActiveView).ConfigureAwait(true);

                    // Textarea events are bound only for view 0. They are rebound when returning
                    // to view 0 and unbound when leaving it, so that handlers are never bound
                    // twice.
                    if (prevActiveView != 0 && ActiveView == 0)
                    {
                        await InvokeMethod("sfBlazor.AIAssistView.bindTextAreaEvent", new object[] { dataId }).ConfigureAwait(true);
                    }
                    else if (prevActiveView == 0 && ActiveView != 0)
                    {
                        await InvokeMethod("sfBlazor.AIAssistView.unBindTextAreaEvent", new object[] { dataId }).ConfigureAwait(true);
                    }
                    prevActiveView = ActiveView;
                }
            }
        }

        private async Task AssistViewToolbarItemClick(Syncfusion.Blazor.Navigations.ClickEventArgs args)
        {
            // Update toolbar item event
            if (assistToolbarView != null && assistToolbarView.ItemClicked.HasDelegate)
            {
                var toolbarItem = new AssistViewToolbarItem();
                toolbarItem.UpdateAssistViewToolbar(args.Item);
                AssistViewToolbarItemClickedEventArgs eventArgs = new AssistViewToolbarItemClickedEventArgs()
                {
                    Item = toolbarItem,
                    Event = args.OriginalEvent,
                    Cancel = args.Cancel
                };
                await assistToolbarView.ItemClicked.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Gets the updated icon css for the response toolbar like and dislike icon interaction.
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="Prompt"></param>
        /// <returns></returns>
        private static string GetIconClass(AssistViewToolbarItem Item, AssistViewPrompt Prompt)
        {
            if (Item.IconCss == "e-icons e-assist-like-filled" || Item.IconCss == "e-icons e-assist-like")
            {
                // Only the like and dislike icons follow the rating. The filled variant marks the
                // current choice, and all other items keep their own icon.
                return Prompt.IsResponseHelpful != null && Prompt.IsResponseHelpful.Value == true ? "e-icons e-assist-like-filled" : "e-icons e-assist-like";
            }
            else if (Item.IconCss == "e-icons e-assist-dislike-filled" || Item.IconCss == "e-icons e-assist-dislike")
            {
                return Prompt.IsResponseHelpful != null && Prompt.IsResponseHelpful.Value == false ? "e-icons e-assist-dislike-filled" : "e-icons e-assist-dislike";
            }
            return Item.IconCss;
        }

        /// <summary>
        /// Gets the toolbar item state for the specified prompt and item index.
        /// </summary>
        /// <param name="promptIndex">The index of the prompt.</param>
        /// <param name="itemIndex">The index of the toolbar item.</param>
        /// <param name="value">The type of toolbar ("prompt" or "response").</param>
        /// <returns>The toolbar item state if found; otherwise, null.</returns>
        private AssistViewToolbarItem? GetToolbarItemState(int promptIndex, int itemIndex, string value)
        {
            var itemsState = value == "prompt" ? promptToolbarItemsState : responseToolbarItemsState;
            var key = $"{value}-{promptIndex}";

            // An index past the end of the stored list returns null instead of throwing.
            if (itemsState.TryGetValue(key, out var items) && itemIndex < items.Count)
            {
                return items[itemIndex];
            }

            return null;
        }

        /// <summary>
        /// Handles toolbar item interactions for prompts.
        /// </summary>
        /// <param name="args">Click event arguments.</param>
        /// <param name="promptText">The prompt text.</param>
        /// <param name="promptIndex">The index of the prompt.</param>
        /// <param name="itemIndex">The index of the toolbar item.</param>
        private async Task HandlePromptToolbarItemInteraction(Syncfusion.Blazor.Navigations.ClickEventArgs args, string promptText, int promptIndex, int itemIndex)
        {
            shouldRestrictValueUpdate = true;

            if (args.Item.PrefixIcon == "e-icons e-assist-copy")
            {
                await InvokeMethod("sfBlazor.AIAssistView.copyHandler", new object[] { promptText }).ConfigureAwait(true);
                await UpdateIcon(promptIndex, itemIndex, "prompt").ConfigureAwait(true);
            }

            if (args.Item.PrefixIcon == "e-icons e-assist-edit")
            {
                isEditIconClicked = true;
                isSuggestionClicked = false;
                // Editing a prompt loads its text into the footer without sending it, and the user
                // must send it again.
                _prompt = Prompt = textAreaValue = promptText;
                await UpdateFooterValue(promptText).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Updates the footer value and related states.
        /// </summary>
        /// <param name="prompt">The prompt to set in the footer.</param>
        private async Task UpdateFooterValue(string prompt)
        {
            Dictionary<string, object> eventArgs = new Dictionary<string, object>
            {
                { "dataId", dataId },
                { "value", prompt }
            };
            await InvokeMethod("sfBlazor.AIAssistView.updateFooterValue", new object[] { eventArgs }).ConfigureAwait(true);
            ToggleSendIcon();
            await updateTextAreaHeight().ConfigureAwait(true);
            if (!preventBlurRefresh)
            {
                // The clear icon follows whether the loaded prompt is non-empty rather than the
                // focus state, because the footer is focused right after this.
                UpdateClearIconVisibility(Prompt.Length > 0);
            }
            await HandleFooterFocus().ConfigureAwait(true);
            await RefreshView().ConfigureAwait(true);
        }

        /// <summary>
        /// Handles toolbar item interactions for responses.
        /// </summary>
        /// <param name="args">Click event arguments.</param>
        /// <param name="PromptData">The prompt data containing the response.</param>
        /// <param name="responseIndex">The index of the response.</param>
        /// <param name="itemIndex">The index of the toolbar item.</param>
        private async Task HandleResponseToolbarItemInteraction(Syncfusion.Blazor.Navigations.ClickEventArgs args, AssistViewPrompt PromptData, int responseIndex, int itemIndex)
        {
            shouldRestrictValueUpdate = true;

            var iconCss = args.Item.PrefixIcon;
            bool isLikeInteracted = iconCss == "e-icons e-assist-like-filled" || iconCss == "e-icons e-assist-like";
            bool isDislikeInteracted = iconCss == "e-icons e-assist-dislike-filled" || iconCss == "e-icons e-assist-dislike";
            bool isReadAloudClicked = iconCss == "e-icons e-assist-audio";
            // The stop icon class here is the same one the send button uses while streaming. In
            // this method it only means stopping read-aloud, because these are response toolbar
            // items.
            bool isStopAudioClicked = iconCss == "e-icons e-assist-stop";

            if (iconCss == "e-icons e-assist-regenerate")
            {
                await HandleRegenerateClick(responseIndex).ConfigureAwait(true);
                return;
            }

            if (iconCss == "e-icons e-assist-copy")
            {
                await InvokeMethod("sfBlazor.AIAssistView.copyHandler", new object[] { PromptData.Response }).ConfigureAwait(true);
                await UpdateIcon(responseIndex, itemIndex, "response").ConfigureAwait(true);
            }
            if (isReadAloudClicked)
            {
                // Reset any previously active TTS prompt
                if (currentTTSResponseIndex >= 0 && currentTTSItemIndex >= 0)
                {
                    await UpdateTTSIcon(currentTTSResponseIndex, currentTTSItemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                    currentTTSResponseIndex = -1;
                    currentTTSItemIndex = -1;
                }

                // Speech is stopped before the tracked indices are replaced, so a late end event
                // from the old utterance is not applied to the new item.
                await InvokeMethod("sfBlazor.AIAssistView.stopSpeech").ConfigureAwait(true);
                currentTTSResponseIndex = responseIndex;
                currentTTSItemIndex = itemIndex;

                // Speak using the active TTS settings
                var ttsLocal = assistViewTextToSpeech?.Language ?? "en-US";
                var ttsPitch = assistViewTextToSpeech?.SpeechPitch ?? 1.0;
                var ttsRate = assistViewTextToSpeech?.SpeechRate ?? 1.0;
                var ttsVol = assistViewTextToSpeech?.Volume ?? 1.0;
                var ttsVoice = assistViewTextToSpeech?.Voice ?? string.Empty;
                var speakArgs = new
                {
                    dataId,
                    text = PromptData.Response,
                    local = ttsLocal,
                    pitch = ttsPitch,
                    rate = ttsRate,
                    vol = ttsVol,
                    voice = ttsVoice,
                    responseIndex,
                    itemIndex
                };
                await InvokeMethod("sfBlazor.AIAssistView.speakText", new object[] { speakArgs }).ConfigureAwait(true);
                await UpdateTTSIcon(responseIndex, itemIndex, "response", "e-icons e-assist-stop").ConfigureAwait(true);

            }
            if (isStopAudioClicked)
            {
                await InvokeMethod("sfBlazor.AIAssistView.stopSpeech").ConfigureAwait(true);
                await UpdateTTSIcon(responseIndex, itemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                currentTTSResponseIndex = -1;
                currentTTSItemIndex = -1;
            }
            if (isLikeInteracted || isDislikeInteracted)
            {
                // Clicking like again clears the rating to null, and clicking like after a dislike
                // switches it to true. Dislike mirrors this, so the rating cycles among true,
                // false and null.
                Prompts[responseIndex].IsResponseHelpful = isLikeInteracted ? PromptData.IsResponseHelpful != true ? true : null : PromptData.IsResponseHelpful != false ? false : null;
            }
        }

        /// <summary>
        /// Handles the TTS icon update.
        /// </summary>
        /// <param name="promptIndex">The index of the prompt.</param>
        /// <param name="itemIndex">The index of the toolbar item.</param>
        /// <param name="value">The type of toolbar ("prompt" or "response").</param>
        /// <param name="newIcon">The new icon to set.</param>
        private async Task UpdateTTSIcon(int promptIndex, int itemIndex, string value, string newIcon)
        {
            var itemsState = value == "prompt" ? promptToolbarItemsState : responseToolbarItemsState;
            if (itemsState.TryGetValue($"{value}-{promptIndex}", out var items))
            {
                // Every item in the list is copied into a new instance and the list is rebuilt, so
                // the stored state gets a new list reference and the renderer sees the change. The
                // item index must be within the list, or the indexer throws.
                var actualItems = items.Select(item =>
                {
                    AssistViewToolbarItem newItem = new AssistViewToolbarItem();
                    newItem.UpdateAssistViewToolbar(null, item);
                    return newItem;
                }).ToList();
                var targetItem = actualItems[itemIndex];
                AssistViewToolbarItem newTargetItem = new AssistViewToolbarItem();
                newTargetItem.UpdateAssistViewToolbar(null, targetItem, newIcon);
                actualItems[itemIndex] = newTargetItem;
                itemsState[$"{value}-{promptIndex}"] = actualItems;
                await RefreshView().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Handles the speech ended event for text-to-speech functionality
        /// Resets the audio icon and clears the current TTS response index and item index
        /// when the speech synthesis has finished.
        /// </summary>
        [JSInvokable("OnSpeechEnded"), EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnSpeechEnded()
        {
            // There is nothing to reset when no response is being read aloud, for example when
            // speech ends after the stop button already cleared the indices.
            if (currentTTSResponseIndex < 0 || currentTTSItemIndex < 0) return;
            try
            {
                if (currentTTSResponseIndex >= 0 && currentTTSItemIndex >= 0)
                {
                    await UpdateTTSIcon(currentTTSResponseIndex, currentTTSItemIndex, "response", "e-icons e-assist-audio").ConfigureAwait(true);
                }
            }
            finally
            {
                // The indices are cleared even if the icon update throws, so a later end event
                // does nothing.
                currentTTSResponseIndex = -1;
                currentTTSItemIndex = -1;
            }
        }
    }
}
