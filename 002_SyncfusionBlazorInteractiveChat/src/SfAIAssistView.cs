using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
namespace Syncfusion.Blazor.InteractiveChat

{
    /// <summary>
    /// The <c>SfAIAssistView</c> component represents a dedicated interface for engaging with Large Language Models (LLMs) by accepting user prompts, sending them for processing, and displaying the resulting conversational exchange.
    /// </summary>
    public partial class SfAIAssistView: SfBaseComponent
    {
        #region private variables
        /// <summary>
        /// Swaps a copy button's icon to a check mark for one second, then restores it. Only items
        /// whose icon is the copy icon are affected. State keys have the form
        /// "{prompt|response}-{index}", and any value other than "prompt" selects the response
        /// dictionary.
        /// </summary>
        private async Task UpdateIcon(int promptIndex, int itemIndex, string value)
        {
            var toolbarItemsStateDictionary =
            value == "prompt"
                ? promptToolbarItemsState
                : responseToolbarItemsState;

            if (toolbarItemsStateDictionary.TryGetValue($"{value}-{promptIndex}", out var toolbarItemsState))
            {
                // New item objects are built from the stored state, so the list stored back into
                // the dictionary is separate from the one enumerated.
                var individualItemsList = toolbarItemsState.Select(item =>
                {
                    var items = new AssistViewToolbarItem();
                    (items as AssistViewToolbarItem)?.UpdateAssistViewToolbar(null, item);
                    return items;
                }).ToList();

                // itemIndex must be within the stored list, or indexing throws.
                AssistViewToolbarItem currentItem = individualItemsList[itemIndex];
                if (currentItem.IconCss == "e-icons e-assist-copy")
                {
                    var itemsCheck = new AssistViewToolbarItem();
                    (itemsCheck as AssistViewToolbarItem)?.UpdateAssistViewToolbar(null, currentItem, "e-icons e-assist-check");
                    individualItemsList[itemIndex] = itemsCheck as AssistViewToolbarItem;
                    toolbarItemsStateDictionary[$"{value}-{promptIndex}"] = individualItemsList;
                    await RefreshView();

                    // The check mark stays visible for this delay before the copy icon returns.
                    await Task.Delay(1000);

                    var itemsCopy = new AssistViewToolbarItem();
                    (itemsCopy as AssistViewToolbarItem)?.UpdateAssistViewToolbar(null, currentItem, "e-icons e-assist-copy");
                    individualItemsList[itemIndex] = itemsCopy as AssistViewToolbarItem;
                    toolbarItemsStateDictionary[$"{value}-{promptIndex}"] = individualItemsList;
                    // The flag is set before the final refresh, presumably so the refresh does not
                    // overwrite the prompt value.
                    shouldRestrictValueUpdate = true;
                    await RefreshView();
                }
            }
        }

        /// <summary>
        /// When a user ItemClicked handler exists, the built-in action runs only if that handler
        /// leaves Cancel false. With no toolbar view or no handler, the action always runs.
        /// </summary>
        private async Task PromptViewToolbarItemClick(Syncfusion.Blazor.Navigations.ClickEventArgs args, string promptText, int promptIndex, int itemIndex)
        {
            if (promptToolbarView != null)
            {
                if (promptToolbarView.ItemClicked.HasDelegate)
                {
                    var items = new AssistViewToolbarItem();
                    (items as AssistViewToolbarItem)?.UpdateAssistViewToolbar(args.Item, null);
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs
                    {
                        Item = items,
                        Event = args.OriginalEvent,
                        Cancel = args.Cancel,
                        DataIndex = promptIndex
                    };

                    await promptToolbarView.ItemClicked.InvokeAsync(eventArgs);
                    if (!eventArgs.Cancel)
                    {
                        await HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex);
                    }
                }
                else
                {
                    await HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex);
                }
            }
            else
            {
                await HandlePromptToolbarItemInteraction(args, promptText, promptIndex, itemIndex);
            }
        }

        /// <summary>
        /// Same cancel rule as the prompt toolbar, with DataIndex set to the response index.
        /// </summary>
        private async Task ResponseViewToolbarItemClick(Syncfusion.Blazor.Navigations.ClickEventArgs args, AssistViewPrompt PromptData, int responseIndex, int itemIndex)
        {
            if (responseToolbarView != null)
            {
                if (responseToolbarView.ItemClicked.HasDelegate)
                {
                    var items = new AssistViewToolbarItem();
                    (items as AssistViewToolbarItem)?.UpdateAssistViewToolbar(args.Item, null);
                    var eventArgs = new AssistViewToolbarItemClickedEventArgs
                    {
                        Item = items,
                        Event = args.OriginalEvent,
                        Cancel = args.Cancel,
                        DataIndex = responseIndex
                    };

                    await responseToolbarView.ItemClicked.InvokeAsync(eventArgs);
                    if (!eventArgs.Cancel)
                    {
                        await HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex);
                    }
                }
                else
                {
                    await HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex);
                }
            }
            else
            {
                await HandleResponseToolbarItemInteraction(args, PromptData, responseIndex, itemIndex);
            }
        }

        /// <summary>
        /// Stream the response of AssistView.
        /// </summary>
        /// <param name="response"></param>
        private async Task StreamResponse(string response)
        {
            // Words are split on single spaces only and re-joined with one space, so other
            // whitespace inside a word is kept and runs of spaces come back unchanged. For
            // example, "a  b" splits into "a", "", "b" and streams as "a", "a ", "a  b".
            string[] words = response.Split(' ');
            var responseBuffer = new System.Text.StringBuilder(response.Length);

            // The streaming guard compares against this index, so a regeneration that starts for a
            // different prompt, or finishes and resets the index to -1, ends this loop before its
            // next word is written.
            int capturedIndex = regeneratingPromptIndex;

            foreach (var word in words)
            {
                // This flag is set before every word because UpdateResponseAsync reads it to write
                // the partial text straight into the response instead of starting another stream
                // or recording a regenerated entry.
                startStreaming = true;

                // Checked before each word so that a stop request or a switch to another
                // regeneration ends streaming within one word. The flag is cleared here because
                // the early return skips the reset at the end.
                if (shouldStopResponse || regeneratingPromptIndex != capturedIndex)
                {
                    startStreaming = false;
                    return;
                }

                if (responseBuffer.Length > 0)
                {
                    responseBuffer.Append(' ');
                }
                responseBuffer.Append(word);

                // The cumulative buffer is sent each time, not just the new word, so each update
                // replaces the whole response text. The update runs on the renderer's
                // synchronization context because this loop resumes after Task.Delay.
                await InvokeAsync(async () =>
                {
                    await UpdateResponseAsync(responseBuffer.ToString());
                });

                // The 10 ms pause paces the word-by-word reveal. A 100-word reply takes at least
                // about one second.
                await Task.Delay(10);
            }

            startStreaming = false;
        }

        /// <summary>
        /// Refresh the AssistView component.
        /// </summary>
        private async Task RefreshView()
        {
            await InvokeAsync(() => { StateHasChanged(); });
        }

        private async Task OnSttStarted(SpeechRecognitionStartedEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                recognitionStarted = true;
                speechToTextSettings.UpdateListeningState(args.State);
                if (speechToTextSettings.RecognitionStart.HasDelegate)
                {
                    await speechToTextSettings.RecognitionStart.InvokeAsync(args);
                }
            }
        }

        private async Task OnSttStopped(SpeechRecognitionStoppedEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                recognitionStarted = false;
                speechToTextSettings.UpdateListeningState(args.State);
                if (speechToTextSettings.RecognitionStop.HasDelegate)
                {
                    await speechToTextSettings.RecognitionStop.InvokeAsync(args);
                }
            }
        }
        private async Task OnSttError(SpeechRecognitionErrorEventArgs args)
        {
            if (speechToTextSettings != null)
            {
                recognitionStarted = false;
                // On error, the listening state is set to Inactive regardless of what the event
                // reports. The live transcript is cleared even when no settings are configured.
                speechToTextSettings.UpdateListeningState(SpeechToTextState.Inactive);
                if (speechToTextSettings.RecognitionError.HasDelegate)
                {
                    await speechToTextSettings.RecognitionError.InvokeAsync(args);
                }
            }
            liveTranscript = string.Empty;
            await RefreshView();
        }

        private async Task OnSttTranscriptChanging(TranscriptChangeEventArgs args)
        {
            if (speechToTextSettings != null)
            {

                // Interim results only preview the transcript after the existing prompt text and
                // do not change Prompt. Final results are appended to Prompt with a single space
                // separator and raise PromptChanged.
                if (args.IsInterimResult)
                {

                    string currentTranscript  = Prompt?.Length > 0 ? Prompt + " " + args.Transcript : args.Transcript;
                    await UpdateFooterValue(currentTranscript);
                }

                else
                {
                    Prompt = Prompt + (Prompt?.Length > 0 ? " " : "") + args.Transcript;
                    liveTranscript = string.Empty ;
                    // The backing field and the text area value are kept equal to Prompt, so the
                    // next render does not restore the older text.
                    _prompt = textAreaValue = Prompt;

                    await UpdateFooterValue(Prompt);
                    await PromptChanged.InvokeAsync(Prompt);
                }

                speechToTextSettings.UpdateTranscript(args.Transcript);
                if (speechToTextSettings.TranscriptChanged.HasDelegate)
                {
                    await speechToTextSettings.TranscriptChanged.InvokeAsync(args);
                }
            }
        }
        #endregion
        #region Client side update
        /// <summary>
        /// Triggers the client-side change event.
        /// </summary>
        /// <param name="keys"></param>
        internal async Task ClientSideHandler(List<string> keys)
        {
            try
            {
                // dataId is always sent so the client can find the component instance. Only keys
                // with a client-side counterpart are forwarded.
                var breadCrumbProperties = new Dictionary<string, object?> { { "dataId", dataId } };
                foreach (var key in keys)
                {
                    if (key == nameof(EnableScrollToBottom))
                    {
                        breadCrumbProperties.Add("enableScrollToBottom", EnableScrollToBottom);
                    }
                }

                await this.InvokeMethod("sfBlazor.AIAssistView.propertyChangeHandler", new object[] { breadCrumbProperties });
            }
            catch (Exception ex)
            {
                Console.WriteLine("An unexpected error occurred: " + ex.Message);
                // The error is logged and rethrown, so callers still see the failure.
                throw;
            }
        }

        #endregion
        /// <summary>
        /// Updates the suggestions.
        /// </summary>
        /// <param name="view"></param>
        internal async Task UpdateViewProperties(AssistView view)
        {
            this.assistviewTemplate = view;
            await RefreshView();
        }
        /// <summary>
        /// Updates the assist view toolbar items.
        /// </summary>
        /// <param name="view"></param>
        internal async Task UpdateAssistToolbarItemViewTemplate(AssistViewToolbarItem view)
        {
            this.assistToolbarItemViewTemplate.Add(view);
        }
        /// <summary>
        /// Updates the Assist toolbar.
        /// </summary>
        /// <param name="view"></param>
        internal async Task UpdateAIAssistToolbarView(AssistViewToolbar view)
        {
            this.assistToolbarView = view;
        }
        /// <summary>
        /// Updates the assist custom views.
        /// </summary>
        /// <param name="view"></param>
        internal async Task UpdateCustomViewProperties(CustomView view)
        {
            this.customViewTemplate.Add(view);
        }
        /// <summary>
        /// Updates the toolbar properties.
        /// </summary>
        /// <param name="view"></param>
        internal async Task UpdatePromptToolbarView(PromptToolbar view)
        {
            this.promptToolbarView = view;
        }

        internal async Task UpdatePromptToolbarViewTemplate(PromptToolbarItem view)
        {
            this.promptToolbarItemViewTemplate.Add(view);
            // Each registered prompt toolbar item rebuilds the prompt toolbar state.
            UpdateToolbarItems("prompt");
        }

        internal async Task UpdateResponseToolbarView(ResponseToolbar view)
        {
            this.responseToolbarView = view;
        }

        internal async Task UpdateResponseToolbarViewTemplate(ResponseToolbarItem view)
        {
            responseToolbarItemViewTemplate.Add(view);
            UpdateToolbarItems("response");
        }

        internal void UpdateSpeechToTextSettings(AssistViewSpeechToText settings)
        {
            this.speechToTextSettings = settings;
            // Footer toolbar items are rebuilt because speech settings add or change footer
            // buttons.
            this.BuildFooterToolbarItems();
        }

        internal void UpdateTextToSpeechSettings(AssistViewTextToSpeech settings)
        {
            this.assistViewTextToSpeech = settings;
        }

        internal async Task UpdateFooterToolbar(AssistViewFooterToolbar view)
        {
            this.footerToolbar = view;
            UpdateFooterPositionClass();
            await RefreshView();
        }

        internal async Task UpdateFooterToolbarItems(AssistViewFooterToolbarItem footerToolbarItem)
        {
            // The order matters here. Items are rebuilt first, then custom item references are
            // mapped onto the rebuilt list, then the send button entry is updated.
            this.customFooterToolbarItems.Add(footerToolbarItem);
            this.BuildFooterToolbarItems();
            this.MapCustomFooterItemReferences();
            this.UpdateSendButtonToolbarItem();
            await RefreshView();
        }

        /// <summary>
        /// Submits a prompt programmatically to the AI Assist View for response generation.
        /// </summary>
        /// <param name="Prompt">The prompt text to be processed. The text may be plain or contain Markdown syntax for rich-text formatting.</param>
        /// <remarks><para>This method returns a <see cref="Task"/> that can be awaited to ensure the prompt submission is complete.</para>
        /// <para>Empty prompt text is ignored.</para>
        /// <para><b>Usage:</b> This method must be invoked after the component rendering is complete, typically within the OnAfterRenderAsync lifecycle method.</para>
        /// </remarks>
        public async Task ExecutePromptAsync(string Prompt)
        {
            // Null or empty prompts do nothing. The upload flags are reset before the prompt is
            // processed and set again afterwards if files remain attached.
            if (!string.IsNullOrEmpty(Prompt))
            {
                isFilesUploadFailure = false;
                isFileUploadedInFooter = false;
                await FindPrompt(Prompt);
                if (UploadedFiles.Count > 0 )
                {
                    isFileUploadedInFooter = true;
                }
            }
        }
        /// <summary>
        /// Scrolls the AI AssistView component to its latest content.
        /// </summary>
        public async Task ScrollToBottomAsync()
        {
            await this.InvokeMethod("sfBlazor.AIAssistView.updateScrollPosition", new object[] { dataId });
        }

        #region Regeneration Handling

        /// <summary>
        /// Ignores out-of-range indexes and any click while another regeneration is in progress, so
        /// only one prompt regenerates at a time.
        /// </summary>
        private async Task HandleRegenerateClick(int promptIndex)
        {
            if (promptIndex < 0 || promptIndex >= Prompts.Count)
            {
                return;
            }

            if (isRegenerating)
            {
                return;
            }

            var prompt = Prompts[promptIndex];

            // On the first regeneration of a prompt, its current response is stored as history
            // entry 0, so the user can page back to the original answer.
            if (!regeneratedResponses.ContainsKey(promptIndex))
            {
                regeneratedResponses[promptIndex] = new List<string> { prompt.Response };
                currentRegeneratedIndex[promptIndex] = 0;
                originalResponses[promptIndex] = prompt.Response;
            }

            isRegenerating = true;
            regeneratingPromptIndex = promptIndex;

            // The response is cleared and the loading and streaming flags are set before the
            // PromptRequested handler runs, so the spinner and stop icon show while the handler
            // works.
            await ResetResponse(promptIndex);
            isLoaded = true;
            isStreaming = true;
            ToggleSendIcon();
            await RefreshView();

            // With no PromptRequested handler, the flags set above stay set and nothing resets
            // them here.
            if (PromptRequested.HasDelegate)
            {
                var eventArgs = new AssistViewPromptRequestedEventArgs
                {
                    Prompt = prompt.Prompt
                };

                await PromptRequested.InvokeAsync(eventArgs);

                // If the handler's work ended or replaced this regeneration, for example through a
                // stop or a streamed update that reset the index to -1, the code returns without
                // touching the shared flags.
                if (regeneratingPromptIndex != promptIndex)
                {
                    return;
                }

                // A cancelled or empty result leaves the cleared response in place, and only the
                // busy state is reset.
                if (!eventArgs.Cancel && !string.IsNullOrEmpty(eventArgs.Response))
                {
                    await UpdateResponseAsync(eventArgs.Response);

                    isStreaming = false;
                    isLoaded = false;
                    isRegenerating = false;
                    regeneratingPromptIndex = -1;
                    ToggleSendIcon();
                    await RefreshView();
                }
                else
                {
                    isRegenerating = false;
                    isStreaming = false;
                    regeneratingPromptIndex = -1;
                    isLoaded = false;
                    ToggleSendIcon();
                    await RefreshView();
                }
            }
        }

        /// <summary>
        /// Out-of-range indexes are ignored.
        /// </summary>
        private async Task ResetResponse(int promptIndex)
        {
            if (promptIndex >= 0 && promptIndex < Prompts.Count)
            {
                Prompts[promptIndex].Response = string.Empty;
                isLoaded = true;
                await RefreshView();
            }
        }

        /// <summary>
        /// Navigates to the next or previous regenerated response for a given prompt.
        /// </summary>
        private async Task NavigateRegeneratedResponse(int promptIndex, int direction)
        {
            if (promptIndex < 0 || promptIndex >= Prompts.Count)
            {
                return;
            }

            // Navigation works only after a history exists, which is created on the first
            // regeneration or from preloaded RegeneratedResponses.
            if (!regeneratedResponses.ContainsKey(promptIndex) || !currentRegeneratedIndex.ContainsKey(promptIndex))
            {
                return;
            }

            var responses = regeneratedResponses[promptIndex];
            var currentIdx = currentRegeneratedIndex[promptIndex];
            var newIndex = currentIdx + direction;

            // Steps past either end are ignored. With 3 entries at index 2, a direction of +1
            // gives 3 and is rejected.
            if (newIndex < 0 || newIndex >= responses.Count)
            {
                return;
            }

            currentRegeneratedIndex[promptIndex] = newIndex;
            var newResponse = responses[newIndex];
            Prompts[promptIndex].Response = newResponse;

            await RefreshView();
        }

        private bool ShouldShowNavigation(int promptIndex)
        {
            // The pager shows only when there are at least two answers, the original plus one
            // regeneration.
            return regeneratedResponses.ContainsKey(promptIndex) && regeneratedResponses[promptIndex].Count >= 2;
        }

        private bool IsNavigationDisabled(int promptIndex, int direction)
        {
            if (!currentRegeneratedIndex.ContainsKey(promptIndex) || !regeneratedResponses.ContainsKey(promptIndex))
            {
                return true;
            }

            var currentIdx = currentRegeneratedIndex[promptIndex];
            var totalCount = regeneratedResponses[promptIndex].Count;

            if (direction < 0)
            {
                return currentIdx <= 0;
            }
            else
            {
                return currentIdx >= totalCount - 1;
            }
        }

        private int GetNavigationTabIndex(int promptIndex, int direction)
        {
            var isDisabled = IsNavigationDisabled(promptIndex, direction);
            // Disabled arrows use a tabindex of -1, which takes them out of keyboard tab order.
            return isDisabled ? -1 : 0;
        }

        private string GetNavigationIndexText(int promptIndex)
        {
            if (!currentRegeneratedIndex.ContainsKey(promptIndex) || !regeneratedResponses.ContainsKey(promptIndex))
            {
                return "";
            }

            var currentIdx = currentRegeneratedIndex[promptIndex];
            var totalCount = regeneratedResponses[promptIndex].Count;
            // Shown one-based. Index 1 of 3 entries reads "2 / 3".
            return $"{currentIdx + 1} / {totalCount}";
        }

        /// <summary>
        /// Rebuilds the history from prompt data. The original response comes first, then the
        /// supplied regenerations, and the latest regeneration is the one displayed. The original
        /// response is overwritten on the prompt but kept in originalResponses.
        /// </summary>
        private void InitializeResponseHistory()
        {
            for (int i = 0; i < Prompts.Count; i++)
            {
                var prompt = Prompts[i];
                if (prompt.RegeneratedResponses != null && prompt.RegeneratedResponses.Count > 0)
                {
                    var history = new List<string> { prompt.Response };
                    history.AddRange(prompt.RegeneratedResponses);

                    regeneratedResponses[i] = history;
                    currentRegeneratedIndex[i] = history.Count - 1;
                    originalResponses[i] = prompt.Response;

                    prompt.Response = history[history.Count - 1];
                }
            }
        }

        private void UpdateRegeneratedResponseState(int promptIndex, string htmlResponse)
        {
            // A null response is stored as an empty entry, so the history count still grows by
            // one.
            var responseContent = htmlResponse ?? string.Empty;

            // If no history exists yet, the current response becomes entry 0 before the new one is
            // appended.
            if (!regeneratedResponses.ContainsKey(promptIndex))
            {
                regeneratedResponses[promptIndex] = new List<string> { Prompts[promptIndex].Response };
            }

            regeneratedResponses[promptIndex].Add(responseContent);
            // The newest entry always becomes the one selected and shown.
            currentRegeneratedIndex[promptIndex] = regeneratedResponses[promptIndex].Count - 1;

            Prompts[promptIndex].Response = responseContent;
            // This also ends the regeneration. Resetting the index to -1 stops any stream still
            // checking against it.
            isRegenerating = false;
            isStreaming = false;
            regeneratingPromptIndex = -1;
        }

        #endregion
        /// <summary>
        /// Update the response property
        /// </summary>
        /// <param name="response"></param>
        public async Task UpdateResponseAsync(string response)
        {
            // Content already detected as HTML is used as is, and anything else goes through the
            // Markdown converter. If MarkdownObj is null, htmlResponse is null, and both the
            // streaming branch and the regeneration record are skipped.
            var htmlResponse = IsHtmlContent(response) ? response : MarkdownObj?.ToHtml(response);

            // Streaming starts only when no stream is already running. StreamResponse calls back
            // into this method with startStreaming set, and those calls fall through to the direct
            // update below instead of recursing into another stream.
            if (EnableStreaming && htmlResponse != null && !startStreaming)
            {
                // The regeneration state is captured before streaming because the stream can
                // outlive it. After a full stream, the final text is recorded as a new history
                // entry only if that regeneration was still active and the user did not stop the
                // response.
                var wasRegenerating = isRegenerating;
                var regeneratingIdx = regeneratingPromptIndex;
                await StreamResponse(htmlResponse);

                if (wasRegenerating && regeneratingIdx >= 0 && !shouldStopResponse)
                {
                    UpdateRegeneratedResponseState(regeneratingIdx, htmlResponse);
                    ToggleSendIcon();
                    await RefreshView();
                }

                return;
            }

            // With no prompts yet, the response is attached to a new prompt with empty text, so
            // the response is not lost.
            if (Prompts.Count == 0)
            {
                var newPrompt = new AssistViewPrompt
                {
                    Prompt = "",
                    Response = htmlResponse ?? string.Empty
                };
                Prompts.Add(newPrompt);
            }
            else
            {
                var lastIndex = Prompts.Count - 1;

                // During regeneration, partial streamed text only overwrites the displayed
                // response. A non-streamed final response is appended to the history instead.
                if (isRegenerating && regeneratingPromptIndex >= 0)
                {
                    if (startStreaming)
                    {
                        Prompts[regeneratingPromptIndex].Response = htmlResponse ?? string.Empty;
                    }
                    else
                    {
                        UpdateRegeneratedResponseState(regeneratingPromptIndex, htmlResponse);
                    }
                }
                else
                {
                    // Outside regeneration, a response always belongs to the most recent prompt.
                    Prompts[lastIndex].Response = htmlResponse ?? string.Empty;
                }
            }

            if (isLoaded)
            {
                isLoaded = false;
            }

            await RefreshView();
        }

        /// <summary>
        /// Updates the text area height and focuses footer prompt editor if it is visible.
        /// </summary>
        /// <remarks>
        /// This method can be called after programmatically updating properties that affect the layout of AIAssistView (for example, promptSuggestions in the default view).
        /// It ensures the text area is resized correctly and the footer prompt editor keeps focus when applicable.
        /// </remarks>
        public async Task RefreshUIAsync()
        {
            // The text area is resized before focus is restored, so focus lands on the resized
            // editor.
            await updateTextAreaHeight(true);
            await HandleFooterFocus();
        }


        #region parameters
        /// <summary>
        /// Specifies the unique identifier for the AIAssistView component.
        /// </summary>
        /// <value>
        /// The <c>ID</c> is a string property that defines the unique identifier for the AIAssistView component.
        /// When you define this property, it is attached to the main div element that wraps the AIAssistView component.
        /// </value>
        /// <remarks>
        /// This property allows you to specify a custom ID for the AIAssistView component, which can be useful for styling, scripting, or identifying the component in the DOM.
        /// </remarks>
        [Parameter]

        public string ID { get; set; }
        /// <summary>
        /// Specifies the list of prompt suggestions to display in the welcome message.
        /// </summary>
        /// <value>
        /// The <c>PromptSuggestions</c> is a list of strings that define the prompt suggestions to display in the welcome message.
        /// </value>
        /// <default value="null"/>
        /// <remarks>
        /// The <c>PromptSuggestions</c> property allows you to specify a list of strings that will be displayed as prompt suggestions in the welcome message of the AIAssistView component.
        /// </remarks>
        [Parameter]
        public List<string> PromptSuggestions { get; set; }
        /// <summary>
        /// Specifies the custom attachment template for the welcome screen of the AIAssistView component.
        /// </summary>
        /// <value>
        /// The <c>AttachmentTemplate</c> is a RenderFragment that defines the custom attachment template for the welcome screen of the AIAssistView component.
        /// </value>
        /// <default value="null"/>
        /// <remarks>
        /// The <c>AttachmentTemplate</c> property allows you to specify a custom RenderFragment that will be displayed as welcome screen of the AIAssistView component.
        /// This can include additional attachments, links, text or other elements that you want to display along with prompt suggestions in the welcome screen.
        /// </remarks>
        [Parameter]
        public RenderFragment<AssistViewAttachmentTemplateContext>? AttachmentTemplate { get; set; }
        /// <summary>
        /// Gets or sets the current active view in the AssistView component.
        /// </summary>
        /// <value>
        /// A numeric value representing the index of the active view.
        /// </value>
        /// <remarks>
        /// Index 0 corresponds to the default AIAssistView UI, and index 1 corresponds to the CustomViewSettings UI.
        /// </remarks>
        /// <default value="0"/>
        [Parameter]
        public int ActiveView { get; set; } = 0;

        /// <summary>
        /// Gets or sets the callback invoked when the active view changes.
        /// </summary>
        /// <remarks>
        /// This callback is triggered whenever the current active view in the AssistView component is updated.
        /// It passes the new active view index as a parameter.
        /// Index 0 corresponds to the default AIAssistView UI, and index 1 corresponds to the CustomViewSettings UI.
        /// </remarks>
        [Parameter]
        public EventCallback<int> ActiveViewChanged { get; set; }
        /// <summary>
        /// Specifies the AIAssistView component should be rendered from right to left.
        /// </summary>
        /// <value>
        ///	<c>true</c> to enable right-to-left rendering; otherwise, <c>false</c>.
        ///	The default value is <c>false</c>.
        /// <c>EnableRtl</c> is a boolean property that configures the AIAssistView component to render its UI elements from right to left,
        /// which is useful for languages that are read from right to left, such as Arabic or Hebrew.
        /// </value>
        /// <default value="false"/>
        /// <remarks>
        /// Setting <c>EnableRtl</c> to <c>true</c> will reverse the direction of the AIAssistView's layout,
        /// ensuring that text and other elements are aligned appropriately for RTL languages. This can help improve the user
        /// experience for users who read and write in RTL languages.
        /// </remarks>
        [Parameter]
        public bool EnableRtl { get; set; } = false;
        /// <summary>
        /// Specifies whether the response of the AIAssistView Component should be streamed.
        /// </summary>
        /// <value>true if streaming is enabled; otherwise, false. Default is false.</value>
        /// <default value="false"/>
        /// <remarks>
        /// When this property is true, the AIAssistView Component will stream the response while processing it in <c>PromptRequested</c> Event
        /// </remarks>
        [Parameter]
        public bool EnableStreaming { get; set; } = false;
        /// <summary>
        /// Specifies the child content of the component.
        /// </summary>  
        /// <value>
        /// The child content of the component.
        /// </value>
        /// <remarks>
        /// This property allows you to define the content that will be rendered inside the component. 
        /// It can be used to bind child elements to the component.
        /// </remarks>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }
        /// <summary>
        /// Triggered when a prompt request is initiated by the AIAssistView Component.
        /// </summary>
        /// <remarks>
        /// Use this event to prepare external resources, such as a chatbot's AI server or other services,
        /// before the AIAssistView Component performs any asynchronous operations.
        /// </remarks>
        [Parameter]
        public EventCallback<AssistViewPromptRequestedEventArgs> PromptRequested { get; set; }

        /// <summary>
        /// Triggers when the prompt text changes.
        /// </summary>
        [Parameter]
        public EventCallback<string> PromptChanged { get; set; }

        /// <summary>
        /// Triggered when the AIAssistView Component is created.
        /// </summary>
        [Parameter]
        public EventCallback<object> Created { get; set; }
        /// <summary>
        /// Triggers when the response rendering is stopped.
        /// </summary>
        [Parameter]
        public EventCallback<ResponseStoppedEventArgs> ResponseStopped { get; set; }

        /// <summary>
        /// Triggers when the file is ready to upload in attachments.
        /// </summary>
        [Parameter]
        public EventCallback<AttachmentUploadReadyEventArgs> OnAttachmentUploadReady { get; set; }

        /// <summary>
        /// Triggers before the attachment is uploaded in the AI AssistView.
        /// </summary>
        [Parameter]
        [Obsolete("This method is deprecated from 2025 Volume 4 release. Use OnAttachmentUploadReady instead.")]
        public EventCallback<UploadingEventArgs> BeforeAttachmentUpload { get; set; }
        /// <summary>
        /// Triggers when the selected file is changed in the AIAssistView UploadedFilesListTemplate.
        /// </summary>
        [Parameter]

        public EventCallback<UploadChangeEventArgs> AttachmentUploadChange { get; set; }

        /// <summary>
        /// Triggers if the file uploads successfully after the file upload process is complete in AIAssistView UploadedFilesListTemplate.
        /// </summary>
        [Parameter]

        public EventCallback<SuccessEventArgs> AttachmentUploadSuccess { get; set; }

        /// <summary>
        /// Triggers if the file upload fails when the file upload process is complete in AIAssistView UploadedFilesListTemplate.
        /// </summary>
        [Parameter]

        public EventCallback<FailureEventArgs> AttachmentUploadFailed { get; set; }

        /// <summary>
        /// Triggers when the file is removed from AIAssistView UploadedFilesListTemplate.
        /// </summary>
        [Parameter]

        public EventCallback<RemovingEventArgs> AttachmentRemoved { get; set; }
        /// <summary>
        /// Triggers when the attachment card is clicked in the AIAssistView UploadedFilesListTemplate.
        /// </summary>
        [Parameter]

        public EventCallback<AttachmentClickEventArgs> AttachmentClick { get; set; }

        #endregion
    }
}
