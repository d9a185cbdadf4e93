/*
 * Runs a chat-style assistant view: Blazor lifecycle methods set up identifiers, CSS classes,
 * styles and default toolbar items, and keep the prompt text in step with the Prompt parameter. On
 * the first render it initializes the client-side module keyed by dataId, localizes the built-in
 * toolbar items and assembles the footer toolbar. On any later render where the Prompts list
 * differs from its saved snapshot, it rebinds the copy handlers for code blocks. The attachment
 * handlers connect uploader events to two shared stores: UploadedFiles, which lists the attached
 * files, and fileUploadProgress, which holds per-file state keyed by file Id. CreateFileItem reads
 * both stores to render each attachment chip. Disposal stops speech, clears the regeneration
 * caches and tears down the client-side instance.
 */
namespace Syncfusion.Blazor.InteractiveChat
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.Blazor.Internal;
    using Syncfusion.Blazor.InteractiveChat.Internal;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Reflection.Metadata;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// AIAssistView is a rich user interface component that enables developers to build interactive conversational AI assistance chat interfaces within web applications. It provides a structured and intuitive platform for users to engage in dialogue with AI agents, submit prompts, and receive contextual responses in a conversational format.
    /// </summary>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Base class list for the root element; OnParametersSetAsync appends CssClass and the RTL
        /// class to it on every parameter update.
        /// </summary>
        private const string CONTAINER = "e-control e-aiassistview e-lib";
        private const string SPACE = " ";
        private const string RTL = "e-rtl";
        private const string HEADERTOOLBARKEY = "e-assist-header-toolbar";
        private const string PROMPTTOOLBARKEY = "e-assist-prompt-toolbar";
        private const string RESPONSETOOLBARKEY = "e-assist-response-toolbar";
        private const string FOOTERTOOLBARKEY = "e-assist-footer-toolbar";

        /// <summary>
        /// Cleared whenever Prompts is null or empty; while it is false, OnAfterRenderAsync
        /// compares Prompts with the saved snapshot after each render.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Returned by GetSuggestionHiddenState, so prompt suggestions stay hidden while it is
        /// true; it is reset when Prompts is cleared.
        /// </summary>
        private bool isStreaming = false;
        /// <summary>
        /// Reset together with isStreaming when Prompts becomes empty, so a new conversation does
        /// not start in a streaming state.
        /// </summary>
        private bool startStreaming = false;
        /// <summary>
        /// Root element reference, passed as "element" to the client-side initialize call on the
        /// first render.
        /// </summary>
        private ElementReference aiAssistView;
        private bool preventBlurRefresh = false;

        /// <summary>
        /// Disposed and set to null in Dispose(bool), so nothing can use it after managed disposal.
        /// </summary>
        private CancellationTokenSource? toolbarInteractionCts;

        private bool isFooterToolbarFocused = false;
        /// <summary>
        /// Pixel height applied only to the newest response by GetMinHeightStyle; a value of 0 or
        /// less turns that styling off.
        /// </summary>
        private int latestResponseMinHeight = 0;
        /// <summary>
        /// Cleared both when Prompts becomes empty and during ComponentDispose, together with the
        /// regeneration caches.
        /// </summary>
        private bool isRegenerating = false;

        /// <summary>
        /// Represents the UI template used to display and interact with AI assistant messages in the view.
        /// </summary>
        internal AssistView? assistviewTemplate { get; set; }

        /// <summary>
        /// Represents the toolbar view component that displays assistant-related toolbar actions alongside the
        /// conversation UI.
        /// </summary>
        internal AssistViewToolbar? assistToolbarView { get; set; }

        /// <summary>
        /// Represents the toolbar view used to display prompt-related actions and controls for the AI assistant.
        /// </summary>
        internal PromptToolbar? promptToolbarView { get; set; }

        /// <summary>
        /// Configures speech-to-text behavior for the assistant view, including recognition settings and UI affordances.
        /// </summary>
        internal AssistViewSpeechToText? speechToTextSettings { get; set; }

        /// <summary>
        /// Represents the response toolbar component displayed with AI assistant responses.
        /// </summary>
        /// <remarks>
        /// Use this property to access or customize the toolbar actions for the current response.
        /// The property may be <c>null</c> when no toolbar is rendered.
        /// </remarks>
        internal ResponseToolbar? responseToolbarView { get; set; }

        /// <summary>
        /// Gets or sets the footer toolbar displayed at the bottom of the component. Can be null when no toolbar is rendered.
        /// </summary>
        internal AssistViewFooterToolbar footerToolbar { get; set; } = default!;

        /// <summary>
        /// Gets or sets the pre-tag utilities used to read pre tag values.
        /// </summary>
        private InteractiveChatBase? interactiveChatBase { get; set; }

        /// <summary>
        /// Holds the same list reference as PromptSuggestions. OnParametersSetAsync compares the
        /// two by reference, so a new list instance is picked up, but in-place edits to the same
        /// list are not treated as a change.
        /// </summary>
        private List<string>? providedSuggestions { get; set; }

        /// <summary>
        ///  Gets or sets a value indicating whether to stop the response.
        /// </summary>
        private bool shouldStopResponse { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether the current value should be restricted from being updated.
        /// </summary>
        private bool shouldRestrictValueUpdate { get; set; } = false;
        /// <summary>
        /// While true, OnParametersSetAsync does not copy a changed Prompt parameter into the text
        /// area.
        /// </summary>
        private bool isEditIconClicked { get; set; } = false;
        /// <summary>
        /// Focus flag for the prompt input.
        /// </summary>
        private bool isFocused { get; set; } = false;
        /// <summary>
        /// When true, a Prompt parameter that differs from _prompt is overwritten with _prompt, so
        /// the clicked suggestion text wins over the parent's value.
        /// </summary>
        private bool isSuggestionClicked { get; set; }
        /// <summary>
        /// Set to true when attachments are added or uploaded. Set back to false only when a
        /// removal or a failed upload leaves UploadedFiles empty.
        /// </summary>
        private bool isFileUploadedInFooter { get; set; } = false;

        /// <summary>
        /// Gets or sets the instance of the SfUploader component used to upload files in the AI assist interface.
        /// </summary>
        private SfUploader UploaderInstance { get; set; } = new SfUploader();
        /// <summary>
        /// Set to true by OnAttachmentSelelcted on a count or size failure, and reset by
        /// HandleFailureClose after a three-second delay.
        /// </summary>
        private bool isFilesUploadFailure { get; set; } = false;

        private int prevActiveView { get; set; }
        /// <summary>
        /// Local copy of EnableScrollToBottom, compared with the parameter in OnParametersSetAsync
        /// to detect a change.
        /// </summary>
        private bool enableScrollToBottom { get; set; }
        /// <summary>
        /// Holds the result of the client-side checkIsScrollable call, made on the first render and
        /// whenever scroll-to-bottom is switched on.
        /// </summary>
        private bool showScrollDownBtn {  get; set; }
        private SfSpeechToText speechToTextRef { get; set; }
        private bool recognitionStarted { get; set; } = false;
        private AssistViewTextToSpeech assistViewTextToSpeech { get; set; }

        /// <summary>
        /// Called when the component is initialized. Generates a unique identifier for the AI assist view.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Only null-reference and invalid-operation exceptions are caught, and they are
            // written to the console. A failure skips the remaining assignments, and
            // initialization carries on with whatever was already set.
            try
            {
                // Generated before base initialization. Every interop call in this class uses this
                // value to address the client-side instance.
                this.dataId = Syncfusion.Blazor.Internal.SfBaseUtils.GenerateID("ai-assist");

                await base.OnInitializedAsync().ConfigureAwait(true);

                // Selects the client-side script modules to load for this component: the assist
                // view, split buttons and tooltip.
                this.ScriptModules = Syncfusion.Blazor.Internal.SfScriptModules.AssistView | Syncfusion.Blazor.Internal.SfScriptModules.Splitbuttons | Syncfusion.Blazor.Internal.SfScriptModules.Tooltip;

                //// Assign the ID
                this.ID = !string.IsNullOrEmpty(this.ID) ? this.ID : this.dataId;

                // Derived from the final ID; for example, ID "chat" gives
                // "chat-assist-upload-btn". It becomes the id attribute of the attachment toolbar
                // item and is passed to the client as attachBtnID.
                this.attachmentID = this.ID + "-assist-upload-btn";

                // For ID "chat", viewContainerID is "e-assist-fab-chat" and fabTargetID is the CSS
                // selector "#e-assist-fab-chat".
                this.viewContainerID = $"e-assist-fab-{this.ID}";
                this.fabTargetID = $"#{this.viewContainerID}";

                // _prompt records the last Prompt value the component synced. OnParametersSetAsync
                // compares it with the incoming parameter to spot changes made by the parent.
                this.textAreaValue = this._prompt = this.Prompt;

                this.enableScrollToBottom = this.EnableScrollToBottom;

                //// Handle PromptSuggestions
                if (this.PromptSuggestions != null)
                {
                    // Stores the reference, not a copy; see providedSuggestions.
                    this.providedSuggestions = this.PromptSuggestions;
                }

                // A new list is taken so later changes to Prompts can be detected by AreListsEqual
                // in OnAfterRenderAsync.
                this._promptsData = new List<AssistViewPrompt>(this.Prompts);
                this.interactiveChatBase = new InteractiveChatBase();
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// This method is invoked when the component receives parameters from its parent or container. It updates internal state based on the provided parameters, such as dynamically applying CSS classes to the root element.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                // Base processing runs first; the class and style strings are then rebuilt from
                // scratch on every parameter update.
                await base.OnParametersSetAsync().ConfigureAwait(true);
                //// CSS class for root container including dynamic CssClass from parameter
                if (!string.IsNullOrEmpty(this.CssClass))
                {
                    // For example, CssClass "dark" gives "e-control e-aiassistview e-lib dark".
                    this.containerClass = CONTAINER + SPACE + this.CssClass;
                }
                else
                {
                    this.containerClass = CONTAINER;
                }

                // RTL applies when either the component or the global service options enable it.
                if (this.EnableRtl || this.SyncfusionService.options.EnableRtl)
                {
                    this.containerClass += SPACE + RTL;
                }

                // For example, Width "100%" and Height "500px" give "width:100%;height:500px".
                this.aiAssistStyles = "width:" + this.Width + ";height:" + this.Height;

                // The returned value becomes the new local copy. The block below reads
                // PropertyChanges for this key to decide whether the client must be told about the
                // change.
                this.enableScrollToBottom = this.NotifyPropertyChanges<bool>(nameof(this.EnableScrollToBottom), this.EnableScrollToBottom, this.enableScrollToBottom);

                if (this.PropertyChanges.Count > 0 && this.PropertyChanges.ContainsKey(nameof(this.EnableScrollToBottom)))
                {
                    // Passes the names of the changed properties to the client. When
                    // scroll-to-bottom has just been switched on, it asks whether the content
                    // overflows so the scroll-down button can be shown.
                    await this.ClientSideHandler(new List<string>(this.PropertyChanges.Keys)).ConfigureAwait(true);
                    if (this.enableScrollToBottom)
                    {
                        var result = await InvokeMethod<bool>("sfBlazor.AIAssistView.checkIsScrollable", false, this.dataId).ConfigureAwait(true);
                        this.showScrollDownBtn = result;
                    }
                }

                //// Normalize AttachmentSettings
                if (this.AttachmentSettings != null && this.AttachmentSettings.Enable && this.AttachmentSettings.MaximumCount < 1)
                {
                    // Attachments that are enabled with a MaximumCount of 0 or less are raised to
                    // 1, so the count check in OnAttachmentSelelcted always allows at least one
                    // file.
                    this.AttachmentSettings.UpdateAttachmentCount(1);
                }

                //// Handle toolbars - initialize defaults if needed
                this.UpdateFooterPositionClass();

                // The built-in edit and copy items are used when there is no prompt toolbar child
                // or it supplies no item templates.
                if (this.promptToolbarView == null || this.promptToolbarItemViewTemplate == null || this.promptToolbarItemViewTemplate.Count == 0)
                {
                    this.defaultPromptToolbarItem = new List<AssistViewToolbarItem> { this.editToolbarItem, this.copyToolbarItem };
                }

                // An empty or null Prompts list resets the regeneration caches, the regenerating
                // index and all streaming flags. This way a fresh conversation starts without
                // stale response history.
                if (this.Prompts == null || this.Prompts.Count == 0)
                {
                    // Resetting this lets OnAfterRenderAsync take a new snapshot and rebind the
                    // copy handlers once prompts arrive again.
                    this.isLoaded = false;

                    //// Clear regenerated responses cache when Prompts is cleared
                    this.regeneratedResponses.Clear();
                    this.currentRegeneratedIndex.Clear();
                    this.originalResponses.Clear();
                    this.isRegenerating = false;
                    this.regeneratingPromptIndex = -1;

                    //// Clear streaming
                    this.startStreaming = false;
                    this.isStreaming = false;
                    this.shouldStopResponse = false;
                }

                //// Handle toolbars - initialize defaults if needed
                this.UpdateToolbarItems("prompt");

                // The built-in response items, in order, are copy, read aloud, like and dislike.
                // They are used when there is no response toolbar child or it has no item
                // templates.
                if (this.responseToolbarView == null || this.responseToolbarItemViewTemplate == null || this.responseToolbarItemViewTemplate.Count == 0)
                {
                    this.defaultResponseToolbarItem = new List<AssistViewToolbarItem>
                {
                    this.copyToolbarItem,
                    this.readAloudToolbarItem,
                    this.likeToolbarItem,
                    this.disLikeToolbarItem
                };
                }

                // Runs after the default response items are chosen, so the update sees the current
                // default list.
                this.UpdateToolbarItems("response");

                // A restricted pass skips prompt and suggestion syncing entirely. The else branch
                // clears the flag, so the restriction covers only a single parameter update.
                if (!this.shouldRestrictValueUpdate)
                {
                    if (!this.shouldStopResponse)
                    {
                        // Suggestions are not replaced while a stop-response is pending.
                        if (this.PromptSuggestions != null && this.providedSuggestions != this.PromptSuggestions)
                        {
                            //// Update providedSuggestions if PromptSuggestions change
                            this.providedSuggestions = this.PromptSuggestions;
                        }
                    }

                    //// Check parameter change on model update
                    if (!this.isEditIconClicked && this._prompt != this.Prompt)
                    {
                        // Writing Prompt back here keeps the suggestion text that was clicked,
                        // instead of adopting the parent's older value.
                        if (this.isSuggestionClicked)
                        {
                            this.Prompt = this._prompt;
                        }
                        else
                        {
                            // The parent's new Prompt replaces both the text area value and the
                            // synced copy, and the footer input is updated to match.
                            this.textAreaValue = this._prompt = this.Prompt;
                            await this.UpdateFooterValue(this.Prompt).ConfigureAwait(true);
                        }
                    }
                }
                else
                {
                    // Resets flag for subsequent prompt changes
                    this.shouldRestrictValueUpdate = false;
                }
            }

            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Invoked after the component has rendered. Used to initialize JS interop only once.
        /// </summary>
        /// <param name="firstRender">Indicates whether this is the first render of the component.</param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                await base.OnAfterRenderAsync(firstRender).ConfigureAwait(true);
                // The first render is when the root element reference exists, so the client-side
                // instance is created here. The options carry the element, ids, the .NET
                // reference, the initial prompt and the localized stop text, which falls back to
                // "Stop Responding".
                if (firstRender)
                {
                    //// Initialize the AIAssistView component
                    Dictionary<string, object?> options = new Dictionary<string, object?>
                    {
                        { "dataId", this.dataId },
                        { "element", this.aiAssistView },
                        { "textAreaID", this.ID + "-assistTextContainer" },
                        { "dotNetRef", this.DotnetObjectReference },
                        { "value", this.Prompt },
                        { "attachBtnID", this.attachmentID },
                        { "stopResponseText", this.Localizer.GetText("AIAssistView_StopResponseText") ?? "Stop Responding" },
                        { "uploaderID", this.ID + "-fileUpload" },
                        { "enableScrollToBottom", this.EnableScrollToBottom }
                    };

                    // Initialization comes before the scroll check and before the Created
                    // callback, so both run against a client instance that already exists.
                    await this.InvokeMethod("sfBlazor.AIAssistView.initialize", options).ConfigureAwait(true);

                    var result = await InvokeMethod<bool>("sfBlazor.AIAssistView.checkIsScrollable", false, this.dataId).ConfigureAwait(true);
                    this.showScrollDownBtn = result;

                    // Created fires only after client initialization and the first scrollability
                    // check.
                    if (this.Created.HasDelegate)
                    {
                        await this.Created.InvokeAsync(null).ConfigureAwait(true);
                    }

                    // Recomputed here as well as in OnParametersSetAsync, using the footerToolbar
                    // that is present at this point.
                    this.UpdateFooterPositionClass();

                    // Each built-in item gets localized text and an icon class; when the localizer
                    // returns null, the English fallback is used.
                    this.editToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Edit") ?? "Edit", "e-icons e-assist-edit");
                    this.copyToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Copy") ?? "Copy", "e-icons e-assist-copy");
                    this.readAloudToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_ReadAloud") ?? "Read Aloud", "e-icons e-assist-audio");
                    this.likeToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Like") ?? "Like", "e-icons e-assist-like");
                    this.disLikeToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Dislike") ?? "Dislike", "e-icons e-assist-dislike");
                    this.attachmentToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Attachments") ?? "Attach File", "e-icons e-assist-attachment-icon");
                    // This id must match the attachBtnID sent to the client during initialization.
                    this.attachmentToolbarItem.UpdateAssistViewToolbarAttributes(new Dictionary<string, object?> { ["id"] = attachmentID });
                    this.sttButtonToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_SpeechToText") ?? "Speech to Text", "e-icons e-assist-speech-to-text");
                    this.clearButtonToolbarItem.UpdateAssistViewToolbar(this.Localizer.GetText("AIAssistView_Clear") ?? "Clear", this.ClearIconClass);
                    // The clear icon is visible only when the initial prompt is non-empty.
                    this.UpdateClearIconVisibility(this.Prompt.Length > 0);
                    // Order matters: the footer list is built first, then the built-in fields are
                    // pointed at any matching custom items, and only then is the send item
                    // updated, so that update reaches the item actually in use.
                    this.BuildFooterToolbarItems();
                    this.MapCustomFooterItemReferences();
                    this.UpdateSendButtonToolbarItem();

                    // Response history is set up before the view is refreshed, so the first
                    // refresh includes it.
                    this.InitializeResponseHistory();

                    await this.RefreshView().ConfigureAwait(true);
                }

                // Checked on every render. When Prompts no longer equals the snapshot and isLoaded
                // is false, a new snapshot is taken. Unbinding before binding keeps each code
                // block with a single set of copy handlers.
                if (!AreListsEqual(this._promptsData, this.Prompts) && !this.isLoaded)
                {
                    this._promptsData = new List<AssistViewPrompt>(this.Prompts);
                    await this.InvokeMethod("sfBlazor.AIAssistView.unBindPreTagCopy", this.dataId).ConfigureAwait(true);
                    await this.InvokeMethod("sfBlazor.AIAssistView.bindPreTagCopy", this.dataId).ConfigureAwait(true);
                }
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
            catch (TimeoutException ex)
            {
                Console.WriteLine("TimeoutException occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Disposes the AI Assist View managed resources.
        /// </summary>
        /// <param name="disposing"> Indicates whether to dispose managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on the disposing path; base disposal always runs
            // afterwards.
            if (disposing)
            {
                this.toolbarInteractionCts?.Dispose();
                this.toolbarInteractionCts = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases component resources by detaching JS-side handlers and invoking the base dispose logic.
        /// </summary>
        internal override async void ComponentDispose()
        {
            try
            {
                // Any speech still playing is stopped while the instance is still rendered and not
                // yet marked disposed.
                if (this.IsRendered && !this.IsDisposed)
                {
                    await this.InvokeMethod("sfBlazor.AIAssistView.stopSpeech").ConfigureAwait(true);
                }

                // Base disposal runs before the local regeneration caches are cleared; the
                // null-conditional calls tolerate caches that were never created.
                base.ComponentDispose();

                this.regeneratedResponses?.Clear();
                this.currentRegeneratedIndex?.Clear();
                this.originalResponses?.Clear();
                this.isRegenerating = false;
                this.regeneratingPromptIndex = -1;

                //// Invoke the method to dispose the component
                if (this.IsRendered && !this.IsDisposed)
                {
                    // The rendered/disposed check is evaluated again after base disposal, so
                    // destroy runs only if the flags still allow it at this point.
                    await this.InvokeMethod("sfBlazor.AIAssistView.destroy", this.dataId).ConfigureAwait(true);
                }
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// A toolbar is rendered when it has no child component (so the default items are used), or
        /// when the child has an ItemClicked handler, a Width other than "auto", or item templates.
        /// For example, "prompt" with a child that has no handler, Width "auto" and no templates
        /// returns false. Any name other than "prompt" or "response" also returns false.
        /// </summary>
        private bool ShouldRenderToolbar(string toolbar)
        {
            bool hasItemClickedHandler = toolbar == "prompt"
                ? this.promptToolbarView != null && (this.promptToolbarView.ItemClicked.HasDelegate || this.promptToolbarView.Width != "auto")
                : toolbar == "response" && this.responseToolbarView != null && (this.responseToolbarView.ItemClicked.HasDelegate || this.responseToolbarView.Width != "auto");

            bool hasCustomTemplate = toolbar == "prompt" && this.promptToolbarView != null && this.promptToolbarItemViewTemplate != null && this.promptToolbarItemViewTemplate.Count > 0 ||
                                     toolbar == "response" && this.responseToolbarView != null && this.responseToolbarItemViewTemplate != null && this.responseToolbarItemViewTemplate.Count > 0;

            // Render if the corresponding toolbar is absent (default items) or has ItemClicked, Width != auto or a custom template
            return toolbar == "prompt" && this.promptToolbarView == null ||
                   toolbar == "response" && this.responseToolbarView == null ||
                   hasItemClickedHandler ||
                   hasCustomTemplate;
        }

        /// <summary>
        /// Example: with 3 prompts and latestResponseMinHeight 240, index 2 gets "min-height:
        /// 240px;" and indexes 0 and 1 get "min-height: auto;".
        /// </summary>
        private string GetMinHeightStyle(int responseIndex)
        {
            // Apply the measured min-height ONLY to the most recent response
            // that is currently generating or has just finished
            bool shouldApplyMinHeight = responseIndex == this.Prompts.Count - 1 &&
                                        this.latestResponseMinHeight > 0;

            if (shouldApplyMinHeight)
            {
                return $"min-height: {this.latestResponseMinHeight}px;";
            }

            // Earlier responses: let them shrink naturally
            return "min-height: auto;";
        }

        /// <summary>
        /// Suggestions are hidden exactly while a response is streaming.
        /// </summary>
        private bool GetSuggestionHiddenState()
        {
            return this.isStreaming;
        }

        /// <summary>
        /// Handler for the scroll-down button; it simply scrolls the view to the bottom.
        /// </summary>
        private async Task scrollBtnClick()
        {
            await this.ScrollToBottomAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Each built-in field (send, clear, attach) is replaced by the first custom footer item
        /// whose IconCss carries the matching marker. Later updates, such as localization, the
        /// send/stop toggle and clear visibility, then act on the user's item. Nothing happens
        /// without a footer toolbar or without custom items.
        /// </summary>
        private void MapCustomFooterItemReferences()
        {
            if (this.footerToolbar == null || this.customFooterToolbarItems.Count == 0)
            {
                return;
            }

            AssistViewFooterToolbarItem sendItem = this.customFooterToolbarItems.FirstOrDefault(i => IsSendIcon(i.IconCss));
            if (sendItem != null)
            {
                this.sendButtonToolbarItem = sendItem;
            }

            AssistViewFooterToolbarItem clearItem = this.customFooterToolbarItems.FirstOrDefault(i => IsClearIcon(i.IconCss));
            if (clearItem != null)
            {
                this.clearButtonToolbarItem = clearItem;
            }

            AssistViewFooterToolbarItem attachItem = this.customFooterToolbarItems.FirstOrDefault(i => IsAttachIcon(i.IconCss));
            if (attachItem != null)
            {
                this.attachmentToolbarItem = attachItem;
                // The custom attributes are copied into a new dictionary before the id is forced
                // to attachmentID, so the item's own dictionary is left unchanged.
                var customAttributes = attachItem.HtmlAttributes != null
                    ? new Dictionary<string, object?>(attachItem.HtmlAttributes)
                    : new Dictionary<string, object?>();
                customAttributes["id"] = this.attachmentID;
                this.attachmentToolbarItem.UpdateAssistViewToolbarAttributes(customAttributes);
            }
        }

        /// <summary>
        /// Rebuilds footerToolbarItems from scratch. With a footer toolbar and custom items, the
        /// custom items keep their order and any missing built-ins are appended in the order
        /// attach, speech-to-text, clear, send. Otherwise the built-ins are added in that same
        /// order, and send is always included. Example: custom items [send] with attachments
        /// enabled gives [custom send, attach].
        /// </summary>
        private void BuildFooterToolbarItems()
        {
            // Clearing first prevents duplicate items when this method runs more than once.
            this.footerToolbarItems.Clear();

            // If footer toolbar component exists, use its items plus any custom footer items
            if (this.footerToolbar != null && this.customFooterToolbarItems.Count > 0)
            {
                foreach (var item in this.customFooterToolbarItems)
                {
                    this.footerToolbarItems.Add(item);
                }

                // Add default attach if not provided
                if (this.AttachmentSettings.Enable && !this.HasCustomAttachItem())
                {
                    this.footerToolbarItems.Add(this.attachmentToolbarItem);
                }

                // Add default stt button if not provided
                if (this.speechToTextSettings != null && this.speechToTextSettings.Enable && !this.HasCustomSTTItem())
                {
                    this.footerToolbarItems.Add(this.sttButtonToolbarItem);
                }

                // Add clear button if not provided
                if (this.assistviewTemplate != null && this.assistviewTemplate.ShowClearButton && !this.HasCustomClearItem())
                {
                    this.footerToolbarItems.Add(this.clearButtonToolbarItem);
                }

                // Add send button if not provided
                if (!this.HasCustomSendItem())
                {
                    // A custom send item takes the place of the built-in one, so only one send
                    // button appears.
                    this.footerToolbarItems.Add(this.sendButtonToolbarItem);
                }
            }
            else
            {
                // No footer toolbar component or no custom items, add defaults
                if (this.AttachmentSettings.Enable)
                {
                    this.footerToolbarItems.Add(this.attachmentToolbarItem);
                }

                if (this.speechToTextSettings != null && this.speechToTextSettings.Enable)
                {
                    this.footerToolbarItems.Add(this.sttButtonToolbarItem);
                }

                if (this.assistviewTemplate != null && this.assistviewTemplate.ShowClearButton)
                {
                    this.footerToolbarItems.Add(this.clearButtonToolbarItem);
                }

                // Always add send button
                this.footerToolbarItems.Add(this.sendButtonToolbarItem);
            }
        }

        /// <summary>
        /// Ordinal substring test: any class list containing "e-assist-send" counts, including
        /// longer names that start with it. Null or whitespace returns false.
        /// </summary>
        private static bool IsSendIcon(string? iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-send", StringComparison.Ordinal);
        }

        private static bool IsClearIcon(string? iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-clear-icon", StringComparison.Ordinal);
        }

        private static bool IsAttachIcon(string? iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-attachment-icon", StringComparison.Ordinal);
        }

        private static bool IsSTTIcon(string? iconCss)
        {
            return !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-assist-speech-to-text", StringComparison.Ordinal);
        }

        /// <summary>
        /// Normalizes an icon class to its base form. Send and stop must start with "e-icons
        /// e-assist-..." after trimming, while clear and attachment match anywhere in the string.
        /// For example, " e-icons e-assist-send e-disabled " becomes "e-icons e-assist-send", and
        /// "x e-assist-clear-icon" becomes "e-icons e-assist-clear-icon". Any other value is
        /// returned trimmed.
        /// </summary>
        private static string BaseIconCss(string? iconCss)
        {
            if (string.IsNullOrWhiteSpace(iconCss))
            {
                return string.Empty;
            }

            string value = iconCss.Trim();
            if (value.StartsWith("e-icons e-assist-send", StringComparison.Ordinal))
            {
                return "e-icons e-assist-send";
            }

            if (value.StartsWith("e-icons e-assist-stop", StringComparison.Ordinal))
            {
                return "e-icons e-assist-stop";
            }

            if (value.Contains("e-assist-clear-icon", StringComparison.Ordinal))
            {
                return "e-icons e-assist-clear-icon";
            }

            if (value.Contains("e-assist-attachment-icon", StringComparison.Ordinal))
            {
                return "e-icons e-assist-attachment-icon";
            }

            return value;
        }

        /// <summary>
        /// Content counts as HTML only when it is not empty, has no backtick span or fenced block
        /// containing "&lt;", and matches HtmlTagRegex. For example, "use `&lt;div&gt;` here"
        /// returns false before the tag regex is tried.
        /// </summary>
        private static bool IsHtmlContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return false;

            // Check if it's a markdown code block (e.g., ```html ... ```) - treat as code, not HTML
            if (Regex.IsMatch(content, @"`[^`]*<[^`]*`"))
                return false;

            // Check for fenced code blocks (```lang\n...\n```)
            if (Regex.IsMatch(content, @"```[\s\S]*?<[\s\S]*?```"))
                return false;

            return HtmlTagRegex.IsMatch(content);
        }

        /// <summary>
        /// Falls back to Inline when there is no footer toolbar or when it is itself set to Inline.
        /// </summary>
        private ToolbarPosition GetFooterPosition()
        {
            if (this.footerToolbar != null && this.footerToolbar.ToolbarPosition != ToolbarPosition.Inline)
            {
                return this.footerToolbar.ToolbarPosition;
            }

            return ToolbarPosition.Inline;
        }

        /// <summary>
        /// Removes any existing position class and then adds exactly one. For example, "custom
        /// e-toolbar-inline" with a Bottom position becomes "custom e-toolbar-bottom". Splitting
        /// with RemoveEmptyEntries also collapses repeated spaces. A position other than Bottom or
        /// Inline leaves no position class at all.
        /// </summary>
        private void UpdateFooterPositionClass()
        {
            this.FooterClass = string.Join(
                " ",
                this.FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Where(c => !string.Equals(c, "e-toolbar-bottom", StringComparison.Ordinal) &&
                                !string.Equals(c, "e-toolbar-inline", StringComparison.Ordinal)));

            ToolbarPosition footerPosition = this.GetFooterPosition();
            if (footerPosition == ToolbarPosition.Bottom)
            {
                this.UpdateFooterClass("e-toolbar-bottom");
            }
            else if (footerPosition == ToolbarPosition.Inline)
            {
                this.UpdateFooterClass("e-toolbar-inline");
            }
        }

        /// <summary>
        /// Used by BuildFooterToolbarItems so a built-in item is not added next to a custom one
        /// with the same role.
        /// </summary>
        private bool HasCustomSendItem()
        {
            return this.customFooterToolbarItems.Any(i => IsSendIcon(i.IconCss));
        }

        private bool HasCustomClearItem()
        {
            return this.customFooterToolbarItems.Any(i => IsClearIcon(i.IconCss));
        }

        private bool HasCustomAttachItem()
        {
            return this.customFooterToolbarItems.Any(i => IsAttachIcon(i.IconCss));
        }

        private bool HasCustomSTTItem()
        {
            return this.customFooterToolbarItems.Any(i => IsSTTIcon(i.IconCss));
        }

        /// <summary>
        /// The progress entry is read once, when the fragment is created, so a change in progress
        /// shows only after the fragment is rebuilt on a later render. Sizes below
        /// AttachmentSizeThreshold show one decimal with "KB". Larger sizes are divided by the
        /// threshold squared: with threshold T, 0.5·T² shows "0.5 MB" and 2.6·T² shows "3 MB".
        /// Math.Round rounds halves to even, so 2.5·T² shows "2 MB".
        /// </summary>
        private RenderFragment CreateFileItem(Syncfusion.Blazor.Inputs.FileInfo fileData, int index, bool isForFooter)
        {
            fileUploadProgress.TryGetValue(fileData.Id, out var attachmentFileData);

            return builder =>
            {
                // View size
                string sizeView;
                double size = fileData.Size;
                if (size < AttachmentSizeThreshold)
                {
                    sizeView = size.ToString("F1", CultureInfo.InvariantCulture) + " KB";
                }
                else
                {
                    size /= AttachmentSizeThreshold * AttachmentSizeThreshold;
                    sizeView = (size < 1 ? size.ToString("F1", CultureInfo.InvariantCulture) : Math.Round(size).ToString(CultureInfo.InvariantCulture)) + " MB";
                }

                //// Main container - has click handler for file selection
                builder.OpenElement(0, "div");
                // e-success-file follows IsUploadSuccess. e-error-file needs both ProgressPercent
                // exactly 100 and IsFailed, which OnAttachmentUploadFailure sets together.
                builder.AddAttribute(1, "class", $"e-uploaded-file-data" + (attachmentFileData?.IsUploadSuccess ?? false ? SPACE + "e-success-file" : string.Empty) + (attachmentFileData?.ProgressPercent == 100.0 && attachmentFileData.IsFailed ? SPACE + "e-error-file" : string.Empty));
                // The literal sequence numbers in this fragment let the renderer match elements
                // between renders; each must stay unique and unchanged within the fragment.
                builder.AddAttribute(2, "data-index", index);
                builder.AddAttribute(3, "role", "listitem");
                builder.AddAttribute(4, "aria-label", fileData.Name);
                builder.AddAttribute(5, "tabindex", "0");
                // The chip and its remove button share HandleAttachmentKeyDown; the extra true
                // argument marks calls coming from the remove button.
                builder.AddAttribute(6, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs args) => this.HandleAttachmentKeyDown(args, fileData, index)));
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.HandleAttachmentClick(fileData, index)));

                // A null or empty MIME type falls back to the generic file icon; any other type
                // goes through FileTypeCssClass.
                builder.AddMarkupContent(8, $"<div class=\"e-file-type-icon e-icons {(fileData.Type == null || fileData.Type == string.Empty ? "e-file-others-icon" : FileTypeCssClass(fileData.Type))}\"></div>");

                //// Content wrapper with file info
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "e-assist-uploaded-file-info");

                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "e-file-name");
                builder.AddAttribute(13, "title", fileData.Name);
                builder.AddContent(14, fileData.Name);
                builder.CloseElement();

                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "e-file-size");
                builder.AddContent(17, $"({sizeView})");
                builder.CloseElement();


                // Error state
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", $"e-upload-fails");
                builder.CloseElement();

                // Progress bar section (only visible during upload)
                builder.OpenElement(20, "div");
                // At 100 percent the section gets e-remove-progress. Without a progress entry,
                // neither this class nor e-file-progress is added.
                builder.AddAttribute(21, "class", $"e-progress-section{(attachmentFileData?.ProgressPercent == 100 ? SPACE + "e-remove-progress" : string.Empty)}");

                builder.OpenElement(22, "div");
                // e-file-progress appears only while a tracked file is below 100 percent.
                builder.AddAttribute(23, "class", $"e-upload-progress-bar {(attachmentFileData != null && attachmentFileData.ProgressPercent < 100.0 ? "e-file-progress" : string.Empty)}");
                builder.CloseElement(); // Close e-upload-progress-bar



                builder.CloseElement(); // Close e-progress-section
                builder.CloseElement(); // Close e-assist-uploaded-file-info

                //// Built-in Remove Button - placed directly inside e-uploaded-file-data, NOT inside content wrapper
                builder.OpenElement(24, "button");
                builder.AddAttribute(25, "type", "button");
                builder.AddAttribute(26, "class", "e-assist-attachment-remove-btn e-btn e-assist-hover");
                builder.AddAttribute(27, "title", "Remove file");
                builder.AddAttribute(28, "tabindex", "0");
                builder.AddAttribute(29, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, (KeyboardEventArgs args) => this.HandleAttachmentKeyDown(args, fileData, index, true)));
                // Stopping propagation keeps a click on the remove button from also firing the
                // chip's AttachmentClick handler.
                builder.AddAttribute(30, "onclick:stopPropagation", true);
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.RemoveFile(fileData)));

                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "e-assist-attachment-remove-icon e-icons e-close");
                builder.CloseElement();

                builder.CloseElement();// Close e-uploaded-file-data
            };
        }

        /// <summary>
        /// Forwards the clicked file to AttachmentClick when a handler is subscribed; otherwise the
        /// click does nothing.
        /// </summary>
        private async Task HandleAttachmentClick(Syncfusion.Blazor.Inputs.FileInfo attachment, int index)
        {
            if ((this.AttachmentClick.HasDelegate))
            {
                AttachmentClickEventArgs eventArgs = new() { SelectedFile = attachment };
                await this.AttachmentClick.InvokeAsync(eventArgs).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// The file is removed from the uploader, the attachment list and the progress store. The
        /// send icon is then re-evaluated, and the footer flag is cleared once no files remain.
        /// </summary>
        private async Task RemoveFile(Syncfusion.Blazor.Inputs.FileInfo fileData)
        {
            if (UploaderInstance != null)
            {
                await UploaderInstance.RemoveAsync(new Syncfusion.Blazor.Inputs.FileInfo[] { fileData }).ConfigureAwait(true);
            }

            this.UploadedFiles.Remove(fileData);

            //// Clear the progress tracking for this file
            if (!string.IsNullOrEmpty(fileData.Id))
            {
                fileUploadProgress.Remove(fileData.Id);
            }

            this.ToggleSendIcon();
            if (this.UploadedFiles.Count == 0)
            {
                this.isFileUploadedInFooter = false;
            }
        }

        private async Task OnAttachmentUpload(BeforeUploadEventArgs args)
        {
            // The uploader's arguments are wrapped so a subscriber can change them. The changed
            // values are copied back so the uploader sees cancellation, form data, credentials and
            // request changes.
            AttachmentUploadReadyEventArgs eventArgs = new AttachmentUploadReadyEventArgs(args);

            if (this.OnAttachmentUploadReady.HasDelegate)
            {
                await this.OnAttachmentUploadReady.InvokeAsync(eventArgs).ConfigureAwait(true);
                args.CustomFormData = eventArgs.CustomFormData;
                args.Cancel = eventArgs.Cancel;
                args.WithCredentials = eventArgs.WithCredentials;
                args.CurrentRequest = eventArgs.CurrentRequest;
                args.FilesData = eventArgs.FilesData;

                // A file is tracked only if the subscriber did not cancel; with no subscriber, it
                // is always tracked.
                if (!eventArgs.Cancel)
                {
                    this.HandleAttachmentUpload(eventArgs);
                }
            }
            else
            {
                this.HandleAttachmentUpload(eventArgs);
            }
        }

        /// <summary>
        /// Without a SaveUrl nothing is tracked. Otherwise each file is added to UploadedFiles,
        /// even one without an Id, and a file that has an Id starts at 0 percent progress. The send
        /// icon is re-evaluated after each file.
        /// </summary>
        private void HandleAttachmentUpload(AttachmentUploadReadyEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(this.AttachmentSettings?.SaveUrl))
            {
                return;
            }

            foreach (var fileData in args.FilesData)
            {
                //// Initialize progress tracking for this file by its ID
                if (!string.IsNullOrEmpty(fileData.Id))
                {
                    // The indexer overwrites any earlier entry for the same Id, so a re-upload
                    // restarts at 0 percent.
                    this.fileUploadProgress[fileData.Id] = new() { ProgressPercent = 0, IsFailed = false, IsUploadSuccess = false };
                }

                this.UploadedFiles.Add(fileData);
                this.isFileUploadedInFooter = true;
                this.ToggleSendIcon();
            }
        }

        private async Task OnAttachmentUploadSuccess(SuccessEventArgs args)
        {
            // Only the "upload" operation is handled; other operations reported as success are
            // ignored.
            if (args.Operation == "upload")
            {
                if (this.AttachmentUploadSuccess.HasDelegate)
                {
                    await this.AttachmentUploadSuccess.InvokeAsync(args).ConfigureAwait(true);
                }

                //// Clear progress tracking for this file
                if (!string.IsNullOrEmpty(args.File.Id))
                {
                    // Dropping the entry after the event means CreateFileItem renders no progress
                    // classes for this file from then on.
                    this.fileUploadProgress.Remove(args.File.Id);
                }

                this.isFileUploadedInFooter = true;
                this.ToggleSendIcon();
            }
        }

        /// <summary>
        /// Returns at once when Files is null. New files are added only while an
        /// AttachmentUploadChange handler is subscribed, and names already present are skipped;
        /// with no handler, this method changes nothing.
        /// </summary>
        private async Task OnAttachmentValueChange(UploadChangeEventArgs args)
        {
            if (args.Files == null)
            {
                return;
            }

            if (this.AttachmentUploadChange.HasDelegate)
            {
                await this.AttachmentUploadChange.InvokeAsync(args).ConfigureAwait(true);
                foreach (UploadFiles file in args.Files)
                {
                    if (!this.IsSelectedFile(file.FileInfo))
                    {
                        this.UploadedFiles.Add(file.FileInfo);
                    }
                }

                this.isFileUploadedInFooter = true;
            }
        }

        /// <summary>
        /// The subscriber is notified first. Then the progress entry of every removed file that has
        /// an Id is dropped, and the send icon is re-evaluated for each one.
        /// </summary>
        private async Task OnAttachmentRemove(RemovingEventArgs args)
        {
            if (this.AttachmentRemoved.HasDelegate)
            {
                await this.AttachmentRemoved.InvokeAsync(args).ConfigureAwait(true);
            }

            if (args?.FilesData != null)
            {
                foreach (var file in args.FilesData)
                {
                    //// Clean up progress tracking for removed file by its ID
                    if (!string.IsNullOrEmpty(file.Id))
                    {
                        this.fileUploadProgress.Remove(file.Id);
                        this.ToggleSendIcon();
                    }
                }
            }
        }

        /// <summary>
        /// A failed file stays in UploadedFiles. Its entry is forced to 100 percent and marked
        /// failed so the chip shows the error style; a missing entry is created in that state.
        /// </summary>
        private async Task OnAttachmentUploadFailure(FailureEventArgs args)
        {
            if (this.AttachmentUploadFailed.HasDelegate)
            {
                await this.AttachmentUploadFailed.InvokeAsync(args).ConfigureAwait(true);
            }

            if (!string.IsNullOrEmpty(args.File.Id))
            {
                //// Mark as failed for UI display - file will remain visible but show error state
                if (this.fileUploadProgress.TryGetValue(args.File.Id, out var fileData))
                {
                    fileData.IsFailed = true;
                    fileData.ProgressPercent = 100;
                }
                else
                {
                    this.fileUploadProgress[args.File.Id] = new() { ProgressPercent = 100, IsFailed = true };
                }
            }

            this.ToggleSendIcon();
            if (this.UploadedFiles.Count == 0)
            {
                this.isFileUploadedInFooter = false;
            }
        }

        /// <summary>
        /// Progress is Loaded times 100 divided by Total; for example, Loaded 512 of Total 2048
        /// gives 25. The entry is created if the file was not yet tracked, and the send icon is
        /// re-evaluated on every progress event.
        /// </summary>
        private async Task OnAttachmentUploading(Inputs.ProgressEventArgs args)
        {
            //// Calculate the progress percentage
            double progressPercent = (double)(args.Loaded * 100 / args.Total);

            //// Update the progress dictionary to track this file's progress
            if (!string.IsNullOrEmpty(args.File.Id))
            {
                if (this.fileUploadProgress.TryGetValue(args.File.Id, out var fileData))
                {
                    fileData.ProgressPercent = progressPercent;
                }
                else
                {
                    this.fileUploadProgress[args.File.Id] = new() { ProgressPercent = progressPercent, IsFailed = false };
                }
            }

            this.ToggleSendIcon();
        }

        /// <summary>
        /// Selection is checked in stages. An empty selection or any file whose status equals the
        /// localized invalid-type text is cancelled. Exceeding the attachment limit is cancelled
        /// and shows a banner. Files over the size limit only show a banner; that branch leaves
        /// Cancel unchanged. Each banner closes after three seconds.
        /// </summary>
        private async Task OnAttachmentSelelcted(SelectedEventArgs args)
        {
            if (args?.FilesData == null || args.FilesData.Count == 0)
            {
                args.Cancel = true;
                return;
            }

            if (args.FilesData.Any(file => file.Status == (this.Localizer.GetText("Uploader_InvalidFileType") ?? "File type is not allowed")))
            {
                args.Cancel = true;
                return;
            }

            // Example: MaximumCount 3 with 2 files attached and 2 selected gives 4 > 3, so the
            // selection is rejected with "Maximum 3 files allowed".
            if (this.UploadedFiles.Count + args.FilesData.Count > this.AttachmentSettings.MaximumCount)
            {
                this.isFilesUploadFailure = true;
                this.failureMessage = this.Localizer.GetText("AIAssistView_FileCountFailure") ?? "Upload limit reached: Maximum {0} files allowed. Remove extra files to proceed uploading";
                this.failureType = "e-count-failure";
                this.failureMessage = this.failureMessage.Replace("{0}", this.AttachmentSettings.MaximumCount.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
                if (this.AttachmentSettings.MaximumCount == 1)
                {
                    // With a limit of 1, the plural "files" in the message is changed to "file" by
                    // an ordinal replace; localized text without that word stays as it is.
                    this.failureMessage = this.failureMessage.Replace("files", "file", StringComparison.Ordinal);
                }

                args.Cancel = true;
                // The banner stays visible during this delay, and HandleFailureClose then hides
                // it.
                await Task.Delay(3000).ConfigureAwait(true);
                this.HandleFailureClose();
                return;
            }

            // Counts the selected files whose status equals the localized maximum-size text; for
            // example, 2 such files give "Upload failed: 2 files size is too large".
            int invalidFileSizeFileCount = args.FilesData.Count(file => this.IsFileSizeFailure(file));
            if (invalidFileSizeFileCount > 0)
            {
                this.isFilesUploadFailure = true;
                this.failureType = "e-size-failure";
                string message = this.Localizer.GetText("AIAssistView_FileSize_Failure") ?? "Upload failed: {0} files size is too large";
                this.failureMessage = message.Replace("{0}", invalidFileSizeFileCount.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
                if (invalidFileSizeFileCount == 1)
                {
                    this.failureMessage = this.failureMessage.Replace("files", "file", StringComparison.Ordinal);
                }

                await Task.Delay(3000).ConfigureAwait(true);
                this.HandleFailureClose();
                return;
            }
        }

        /// <summary>
        /// Matches on file name only, with a case-sensitive comparison, and stops at the first hit.
        /// </summary>
        private bool IsSelectedFile(Syncfusion.Blazor.Inputs.FileInfo newFile)
        {
            bool fileExists = false;
            foreach (var item in this.UploadedFiles)
            {
                if (item.Name == newFile.Name)
                {
                    fileExists = true;
                    break;
                }
            }

            return fileExists;
        }

        /// <summary>
        /// A file fails the size check when its status text equals the localized maximum-size
        /// message.
        /// </summary>
        private bool IsFileSizeFailure(Syncfusion.Blazor.Inputs.FileInfo file)
        {
            return file.Status == this.Localizer.GetText("Uploader_InvalidMaxFileSize");
        }

        private void HandleFailureClose()
        {
            this.isFilesUploadFailure = false;
        }

        /// <summary>
        /// Appends the class only when FooterClass does not already contain it, so repeated calls
        /// do not duplicate it. For example, an empty FooterClass with "e-toolbar-inline" becomes
        /// "e-toolbar-inline".
        /// </summary>
        private void UpdateFooterClass(string className)
        {
            if (!this.FooterClass.Contains(className, StringComparison.Ordinal))
            {
                this.FooterClass = string.IsNullOrWhiteSpace(this.FooterClass) ? className : this.FooterClass + " " + className;
            }
        }
    }
}
