using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Internal;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.Popups;
using Syncfusion.Office.Markdown;
using System.Text;
using System.Text.RegularExpressions;
#nullable enable
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The Inline AI Assist component provides an AI-powered assistant that you can embed directly into any area of your application, enabling users to get suggestions and generate content based on their input within a popup.
    /// </summary>
    /// <example>
    /// <code lang="cshtml" title="Razor">
    /// <![CDATA[
    /// @using Syncfusion.Blazor.InteractiveChat
    /// @using Syncfusion.Blazor.Buttons
    /// @using Syncfusion.Blazor.Navigations
    /// <SfInlineAIAssist ID="inlineAIAssist" Target="#footer" Prompt="Summarize the content" PopupHeight="auto" PopupWidth="450px">
    ///     <SfToolbar>
    ///         <ToolbarItems>
    ///             <ToolbarItem ID="toolItem1" Type="@ItemType.Button" Text="Header1" Tooltip="Header1"></ToolbarItem>
    ///             <ToolbarItem ID="toolItem2" Type="@ItemType.Button" Icon="e-text-italic" Tooltip="Italic"></ToolbarItem>
    ///             <ToolbarItem ID="toolItem3" Type="@ItemType.Button" Icon="e-align-left" Tooltip="Align Left"></ToolbarItem>
    ///             <ToolbarItem ID="toolItem4" Type="@ItemType.Button" Icon="e-align-justify" Tooltip="Justify"></ToolbarItem>
    ///             <ToolbarItem ID="toolItem5" Type="@ItemType.Button" Icon="e-insert-link" Tooltip="Insert Link"></ToolbarItem>
    ///             <ToolbarItem ID="toolItem6" Type="@ItemType.Button" Icon="e-comment-show" Tooltip="View Comments"></ToolbarItem>
    ///         </ToolbarItems>
    ///     </SfToolbar>
    ///     <PromptRequested TValue="PromptRequestedEventArgs" OnPromptRequested="@OnPromptRequested"></PromptRequested>
    /// </SfInlineAIAssist>
    /// 
    /// @code{
    ///     List<ResponseItem> dataSource2 = new List<ResponseItem>()
    ///     {
    ///         new ResponseItem(){ Label = "Item 1", IconCss="e-icons e-nonprintable" },
    ///         new ResponseItem(){ Label = "Item 2", IconCss="e-icons e-bullets" },
    ///         new ResponseItem(){ Label = "Item 3", IconCss="e-icons e-numbering" },
    ///     };
    /// 
    ///     public void OnPromptRequested(PromptRequestedEventArgs args){
    ///          Task.Delay(2000);
    ///          _ = assist.UpdateResponseAsync($"Generated content for: {args.Prompt}");
    ///     }
    /// }
    /// ]]>
    /// </code>
    /// </example>
    /// <seealso cref="InlineToolbar" />
    /// <seealso cref="CommandMenu" />
    /// <seealso cref="ResponseActions" />
    public class SfInlineAIAssist : SfBaseComponent
    {
        [Inject]
        private ISyncfusionStringLocalizer? Localizer { get; set; }

        private string containerClass = string.Empty;
        private const string CONTAINER = "e-control e-inlineaiassist e-lib";
        private const string SPACE = " ";
        private const string RTL = "e-rtl";

        /// <summary>
        /// Gets or sets a unique identifier for the inline AI assist component.
        /// The ID will be auto-generated based on the format "inline-ai-assist" + GUID if not specified manually.
        /// </summary>
        /// <remarks>
        /// The <see cref="ID"/> is commonly used to reference the Inline AI Assist instance for interaction or binding.
        /// This helps maintain unique sources when multiple instances of Inline AI Assist exist on the same page.
        /// </remarks>
        /// <seealso cref="Target"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the selector of the element the popup is positioned against.
        /// </summary>
        [Parameter]
        public string Target { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the selector of the element the popup is related to.
        /// </summary>
        [Parameter]
        public string RelateTo { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a CSS class string that is applied to the container element of the inline AI assist component.
        /// You can add your own classes to the container for custom styling.
        /// </summary>
        /// <remarks>
        /// The <see cref="CssClass"/> is useful when you want to apply custom styling or override the default appearance of the container element.
        /// You can specify one or more class names to customize the look and feel of the component based on your design requirements.
        /// </remarks>
        /// <seealso cref="ID"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Enables or disables streaming mode for response generation.
        /// When enabled, the response will be streamed word-by-word as it's generated.
        /// When disabled, the complete response will be displayed at once.
        /// </summary>
        [Parameter]
        public bool EnableStreaming { get; set; }

        /// <summary>
        /// Gets or sets the content to be rendered inside the component.
        /// </summary>
        /// <remarks>
        /// The <see cref="ChildContent"/> is typically used to include elements or components that should be displayed inside the container of the inline AI assist component.
        /// This allows you to customize the content within the component.
        /// </remarks>
        /// <seealso cref="ID"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets a value to bind the prompt content.
        /// </summary>
        /// <remarks>
        /// The <see cref="Prompt"/> is useful when you want to update or set the prompt content of the inline AI assist for the first time.
        /// </remarks>
        /// <seealso cref="ID"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the placeholder text shown in the footer input.
        /// </summary>
        [Parameter]
        public string Placeholder { get; set; } = "Ask or generate AI content..";

        /// <summary>
        /// Gets or sets defines the collection of prompts displayed in the conversation area.
        /// Each <see cref="PromptResponse"/> item represents a user question along with its corresponding AI response.
        /// This data is rendered sequentially in the conversation view to support interactive chat-style experiences.
        /// </summary>
        /// <remarks>
        /// The <see cref="Prompts"/> is useful when you want to update or set multiple prompts and their responses at once.
        /// </remarks>
        /// <seealso cref="ID"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        public List<PromptResponse> Prompts { get; set; } = new List<PromptResponse>();

        /// <summary>
        /// Gets or sets the custom template content for the response.
        /// </summary>
        /// <remarks>
        /// Use this property to define a custom layout or appearance for AI response items in the inline AI assist component.
        /// The template provides a <see cref="ResponseTemplateContext"/> that exposes the current response data.
        /// This is useful when you want to render responses differently from the default template.
        /// </remarks>
        /// <seealso cref="ID"/>
        /// <seealso cref="RelateTo"/>
        [Parameter]
        public RenderFragment<ResponseTemplateContext>? ResponseTemplate { get; set; }

        private List<CommandItem> commandItems { get; set; } = new List<CommandItem>();

        private List<ResponseItem> responseItems { get; set; } = new List<ResponseItem>();
        
        private List<ResponseItem> customResponseItems { get; set; } = new List<ResponseItem>();

        private InlineToolbarItem sendButtonToolbarItem { get; set; } = new InlineToolbarItem();

        private List<InlineToolbarItem> footerToolbarItems { get; set; } = new List<InlineToolbarItem>();
        
        private List<InlineToolbarItem> customFooterToolbarItems { get; set; } = new List<InlineToolbarItem>();

        /// <summary>
        /// Gets or sets a user prompt that updates the prompt value.
        /// </summary>
        /// <remarks>
        /// <see cref="_prompt"/> is useful when you want to update the current prompt.
        /// </remarks>
        private string textAreaValue = string.Empty;
        private string _prompt = string.Empty;
        internal InlineToolbar footerToolbar { get; set; } = null!;
        internal CommandMenu commandSettingsModel { get; set; } = null!;

        internal ResponseActions responseSettingsModel { get; set; } = null!;

        private List<PromptResponse> _promptsData { get; set; } = new List<PromptResponse>();
        
        /// <summary>
        /// Gets or sets a value to bind the popup height of the inline AI assist component.
        /// </summary>
        [Parameter]
        public string PopupHeight { get; set; } = "auto";

        /// <summary>
        /// Gets or sets a value to bind the popup width of the inline AI assist component.
        /// </summary>
        [Parameter]
        public string PopupWidth { get; set; } = "400px";

        /// <summary>
        /// Gets or sets the z-index of the popup.
        /// </summary>
        [Parameter]
        public double ZIndex { get; set; } = 1000;

        /// <summary>
        /// Gets or sets a value indicating whether the response generation should stop.
        /// </summary>
        private bool shouldStopResponse { get; set; }

        /// <summary>
        /// Gets or sets the reference to the Mention component for command actions.
        /// </summary>
        private SfMention<CommandItem>? commandActionsMentionRef { get; set; }

        /// <summary>
        /// Gets or sets the reference to the Mention component for response actions.
        /// </summary>
        private SfMention<ResponseItem>? responseActionsMentionRef { get; set; }

        /// <summary>
        /// CSS class names of the footer element.
        /// </summary>
        private string FooterClass = "e-footer";

        private string dataId = string.Empty;
        private string scrollbarDisplay { get; set; } = "hide-scrollbar";
        
        /// <summary>
        /// Gets or sets the current response content.
        /// </summary>
        private string currentResponse { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the isFocused of user focused on textarea
        /// </summary>
        private bool isFocused { get; set; } = false;

        /// <summary>
        /// Gets or sets whether the typing indicator is visible in the textarea.
        /// </summary>
        private bool isTypingIndicatorVisible { get; set; } = false;

        /// <summary>
        /// Gets or sets the text displayed in the typing indicator.
        /// </summary>
        private string typingIndicatorText { get; set; } = string.Empty;

        /// <summary>
        /// Event is raised when the user clicks the send icon in the Inline AI Assist footer.
        /// </summary>
        /// <remarks>The <see cref="PromptRequested"/> is triggered to execute the user query and update popup content.
        /// <br/>This event allows in sending the user prompt to the AI for processing and response.</remarks>
        [Parameter]
        public EventCallback<PromptRequestedEventArgs> PromptRequested { get; set; }

        private bool isResponseRequested { get; set; } = false;

        private bool hasCommandGroupBy { get; set; } = false;
        
        private bool hasResponseGroupBy { get; set; } = false;
        
        private MarkdownToHtmlConverter MarkdownObj = new MarkdownToHtmlConverter();

        /// <summary>
        /// Gets or sets a value to trigger the inline AI assist creation event
        /// </summary>
        [Parameter]
        public EventCallback<object> Created { get; set; }

        /// <summary>
        /// Gets or sets a value to trigger the Open event.
        /// </summary>
        /// <remarks>
        /// The <see cref="Opened"/> event is triggered when the Dialog popup is opened.
        /// </remarks>
        [Parameter]
        public EventCallback<OpenEventArgs> Opened { get; set; }

        /// <summary>
        /// Gets or sets a value to trigger the Close event.
        /// </summary>
        /// <remarks>
        /// The <see cref="Closed"/> event is triggered when the Dialog popup is closed.
        /// </remarks>
        [Parameter]
        public EventCallback<CloseEventArgs> Closed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the component is loading.
        /// </summary>
        private bool isLoaded { get; set; } = false;

        private bool isStreaming { get; set; } = false;
        private bool startStreaming { get; set; } = false;

        private bool isResponseGenerated { get; set; } = false;

        /// <summary>
        /// True from pointer down on the toolbar area until 75 ms after pointer up, and while the
        /// toolbar holds focus.
        /// </summary>
        private bool preventBlurRefresh;
        private bool isFooterToolbarFocused;
        /// <summary>
        /// Set and cleared only by the client open and close callbacks.
        /// </summary>
        private bool isInlinePopupOpen;
        
        /// <summary>
        /// Gets or sets the mode in which the response is displayed.
        /// </summary>
        /// <remarks>
        /// The <see cref="ResponseMode"/> property allows you to choose whether the AI response
        /// is rendered directly inside the popup or within the editor component.
        /// </remarks>
        [Parameter]
        public ResponseDisplayMode ResponseMode { get; set; } = ResponseDisplayMode.Popup;

        private Microsoft.AspNetCore.Components.ElementReference inlineAIAssist;
        private bool shouldRestrictValueUpdate { get; set; } = false;

        /// <summary>
        /// Custom editor template content can be used when extra content is required in inline AI assist.
        /// </summary>
        [Parameter]
        public RenderFragment? EditorTemplate { get; set; }

        /// <summary>
        /// Initializes the component.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // An ID is always generated for the client instance. The public ID falls back to
                // it only when none was given.
                dataId = SfBaseUtils.GenerateID("inline-ai-assist");
                await base.OnInitializedAsync();
                ScriptModules = SfScriptModules.InlineAIAssist;
                ID = !string.IsNullOrEmpty(this.ID) ? this.ID : this.dataId;
                this.textAreaValue = this._prompt = this.Prompt;
                previousPrompt = this.Prompt;
                // This copy of the initial prompts is separate from Prompts. Later requests and
                // responses change only Prompts.
                this._promptsData = new List<PromptResponse>(this.Prompts);
                // No footer toolbar is registered at this point, so the Inline class is applied.
                // It is recomputed after the first render.
                UpdateFooterPositionClass();
                BuildResponseSettingsItems();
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
        /// Matches either a paired element whose closing tag repeats the opening name through the
        /// back-reference, or a self-closing element. Matching ignores case. For example,
        /// "&lt;b&gt;x&lt;/b&gt;" and "&lt;br/&gt;" match, while "&lt;br&gt;" and "a &lt; b" do
        /// not.
        /// </summary>
        private static Regex HtmlTagRegex =
        new Regex(
        @"<([a-z][a-z0-9]*)\b[^>]*>(.*?)</\1>|<([a-z][a-z0-9]*)\b[^>]*/>", RegexOptions.IgnoreCase | RegexOptions.Singleline);


        /// <summary>
        /// Gets or sets the last applied prompt value.
        /// </summary>
        private string? previousPrompt;
        /// <summary>
        /// Starts unset, so the first comparison always differs and records the arguments. No
        /// interop runs then, because the component is not rendered yet, and initialize sends the
        /// same values.
        /// </summary>
        private PopupArgs previousPopupArgs = default!;
        protected override async Task OnParametersSetAsync()
        {
            try
            {
                await base.OnParametersSetAsync();
                if (!string.IsNullOrEmpty(this.CssClass))
                {
                    containerClass = CONTAINER + " " + this.CssClass;
                }
                else
                {
                    containerClass = CONTAINER;
                }

                PopupArgs currentPopupArgs = new PopupArgs(PopupWidth, PopupHeight, Target, RelateTo, SyncfusionService.options.EnableRtl, ZIndex);
                // Popup settings are pushed to the client only when one of them actually changed
                // since the last parameters pass.
                if (!currentPopupArgs.Equals(previousPopupArgs))
                {
                    previousPopupArgs = currentPopupArgs;
                    if (!string.IsNullOrEmpty(dataId) && IsRendered)
                    {
                        var popupArgs = new { PopupWidth = @PopupWidth, PopupHeight = @PopupHeight, Target = @Target, RelateTo = @RelateTo, EnableRtl = @SyncfusionService.options.EnableRtl, ZIndex = @ZIndex };
                        if (IsDisposed)
                        {
                            return;
                        }
                        await InvokeMethod("sfBlazor.InlineAIAssist.updatePopupProperties", dataId, popupArgs);
                    }
                }

                // On the first pass this is skipped, because OnInitializedAsync already recorded
                // Prompt.
                if (previousPrompt != Prompt)
                {
                    previousPrompt = Prompt;
                    this.textAreaValue = this._prompt = Prompt;
                    await UpdateFooterValue(Prompt);
                }
            }
            catch (InvalidOperationException ex)
            {
                Console.WriteLine("Invalid operation error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Initializes the client-side script and footer toolbar after the first render.
        /// </summary>
        /// <param name="firstRender">The first render.</param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            try
            {
                await base.OnAfterRenderAsync(firstRender);
                if (firstRender)
                {
                    var inlineAIAssistArgs = new { PopupHeight = @PopupHeight, PopupWidth = @PopupWidth, ZIndex = @ZIndex, Target = @Target, RelateTo = @RelateTo, EnableRtl = @SyncfusionService.options.EnableRtl};
                    var interopOptions = new
                    {
                        dataId = dataId,
                        popupArgs = inlineAIAssistArgs,
                        element = inlineAIAssist,
                        textAreaID = "assistTextContainer-" + ID,
                        dotNetRef = this.DotnetObjectReference,
                        value = this.Prompt,
                        stopResponseText = Localizer?.GetText("InlineAIAssist_StopResponseText") ?? "Stop Responding",
                        enableRtl = SyncfusionService.options.EnableRtl,
                    };
                    // Interop is skipped if the component was disposed before its first render
                    // completed.
                    if (IsDisposed)
                    {
                        return;
                    }
                    await InvokeMethod("sfBlazor.InlineAIAssist.initialize", interopOptions);
                    if (Created.HasDelegate)
                    {
                        await Created.InvokeAsync(null);
                    }
                    // The order matters here. The send item is mapped from the custom items before
                    // its state is set, so the enabled state lands on the item actually shown.
                    UpdateFooterPositionClass();
                    BuildFooterToolbarItems();
                    MapCustomFooterItemReferences();
                    await InvokeMethod("sfBlazor.InlineAIAssist.bindMentionKeyHandler", dataId);
                    UpdateSendButtonToolbarItem();
                    await this.RefreshView();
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
        /// Releases the resources used by the component.
        /// </summary>
        /// <param name="disposing">A value indicating whether managed resources are released.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // After disposal EndToolbarInteractionAsync sees a null source and uses
                // CancellationToken.None.
                toolbarInteractionCts?.Dispose();
                toolbarInteractionCts = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Destroys the client-side instance of the component.
        /// </summary>
        internal override async void ComponentDispose()
        {
            try
            {
                base.ComponentDispose();
                // The client instance is destroyed only if initialize could have run.
                if (IsRendered && !IsDisposed)
                {
                    await InvokeMethod("sfBlazor.InlineAIAssist.destroy", dataId);
                }
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("Null reference error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the icon css class without state modifiers.
        /// </summary>
        /// <param name="iconCss">The original icon css value.</param>
        /// <returns>The normalized icon css value.</returns>
        private static string BaseIconCss(string iconCss)
        {
            // Strips the state suffix so comparisons see the bare icon. For example, "e-icons
            // e-inline-send disabled" becomes "e-icons e-inline-send". Empty or whitespace input
            // yields an empty string.
            if (string.IsNullOrWhiteSpace(iconCss))
            {
                return string.Empty;
            }

            string normalizedIconCss = iconCss.Trim();
            if (normalizedIconCss.StartsWith("e-icons e-inline-send", StringComparison.Ordinal))
            {
                return "e-icons e-inline-send";
            }
            if (normalizedIconCss.StartsWith("e-icons e-inline-stop", StringComparison.Ordinal))
            {
                return "e-icons e-inline-stop";
            }

            return normalizedIconCss;
        }

        private static bool IsHtmlContent(string content)
        {
            if (string.IsNullOrWhiteSpace(content))
                return false;

            // Tags inside inline code blocks: `...`
            if (Regex.IsMatch(content, @"`[^`]*<[^`]*`"))
                return false;

            // Tags inside fenced code blocks ```...```
            if (Regex.IsMatch(content, @"```[\s\S]*?<[\s\S]*?```"))
                return false;

            return HtmlTagRegex.IsMatch(content);
        }

        /// <summary>
        /// Gets the footer toolbar position from <see cref="InlineToolbar"/> settings.
        /// </summary>
        /// <returns>The configured toolbar position; defaults to <see cref="ToolbarPosition.Inline"/>.</returns>
        private ToolbarPosition GetFooterPosition()
        {
            // Falls back to Inline when no footer toolbar is registered yet, which is always the
            // case during initialization.
            if (footerToolbar != null && footerToolbar.ToolbarPosition != ToolbarPosition.Inline)
            {
                return footerToolbar.ToolbarPosition;
            }

            return ToolbarPosition.Inline;
        }

        /// <summary>
        /// Updates the footer root class based on the resolved footer toolbar position.
        /// </summary>
        private void UpdateFooterPositionClass()
        {
            // Both position classes are removed first, so switching position never leaves both on
            // the footer.
            FooterClass = string.Join(
                " ",
                FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Where(c =>
                        !string.Equals(c, "e-toolbar-bottom", StringComparison.Ordinal) &&
                        !string.Equals(c, "e-toolbar-inline", StringComparison.Ordinal)));

            var position = GetFooterPosition();
            if (position == ToolbarPosition.Bottom)
            {
                UpdateFooterClass("e-toolbar-bottom");
            }
            else if (position == ToolbarPosition.Inline)
            {
                UpdateFooterClass("e-toolbar-inline");
            }
        }

        /// <summary>
        /// Adds a footer root class when it is not already present.
        /// </summary>
        /// <param name="className">The class to append.</param>
        private void UpdateFooterClass(string className)
        {
            // This is a substring check on the whole class string. A longer class that contains
            // className also counts as present.
            if (!FooterClass.Contains(className, StringComparison.Ordinal))
            {
                FooterClass = string.IsNullOrWhiteSpace(FooterClass) ? className : $"{FooterClass} {className}";
            }
        }

        /// <summary>
        /// Handles footer toolbar focus gain.
        /// </summary>
        private void HandleFooterToolbarFocusIn()
        {
            isFooterToolbarFocused = true;
            preventBlurRefresh = true;
        }

        /// <summary>
        /// Handles footer toolbar focus loss.
        /// </summary>
        private async Task HandleFooterToolbarFocusOut()
        {
            isFooterToolbarFocused = false;
            preventBlurRefresh = false;
            // isFocused is still true when only the toolbar lost focus, so the blur handler runs
            // only after the textarea has also lost focus.
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur();
            }
        }

        private async Task HandleFooterFocus()
        {
            if (!isFocused)
            {
                isFocused = true;
                if (!FooterClass.Contains("e-footer-focused", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass) ? "e-footer-focused" : $"{FooterClass} e-footer-focused";
                }
            }
        }

        /// <summary>
        /// Handles the blur event for footer textarea and removes the focused style.
        /// </summary>
        /// <remarks>
        /// This helper method runs when focus leaves the footer input so that styling and focus state stay in sync.
        /// </remarks>
        /// <returns>A task that resolves when the footer blur state handling runs.</returns>
        private async Task HandleFooterBlur()
        {
            // Blur is ignored while a toolbar press is in progress or the toolbar has focus. The
            // focused style then stays until focus truly leaves the footer.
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
            }
        }

        /// <summary>
        /// Adds or removes footer expanded CSS class compatibility for external occurrences.
        /// </summary>
        /// <param name="isExpanded">A value indicating whether the footer should be expanded style.</param>
        private void SetFooterExpandedState(bool isExpanded)
        {
            if (isExpanded)
            {
                if (!FooterClass.Contains("e-footer-expanded", StringComparison.Ordinal))
                {
                    FooterClass = string.IsNullOrWhiteSpace(FooterClass)
                        ? "e-footer-expanded"
                        : $"{FooterClass} e-footer-expanded";
                }

                return;
            }

            FooterClass = string.Join(
                " ",
                FooterClass.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Where(cls => !string.Equals(cls, "e-footer-expanded", StringComparison.Ordinal)));
        }

        private async Task HandleKeyDownAction(KeyboardEventArgs e, string value)
        {
            if (e.Key == "Enter" && !e.ShiftKey)
            {
                // Enter without Shift sends from the textarea only when not loading and the text
                // is non-blank. Shift+Enter is ignored here.
                if (!isLoaded && value == "textarea" && RecomputeSendEnabled())
                {
                    // Execute the generate action
                    await GenerateContent();
                }

                if (value == "sendicon")
                {
                    // Execute the generate action
                    await GenerateContent();
                }

                if (value == "stopresponse")
                {
                    // Execute the stop response function
                    await StopResponse();
                }
            }
        }

        /// <summary>
        /// Called from JavaScript to update footer state based on interactive chat expansion changes.
        /// </summary>
        /// <param name="value">The current textarea value. Can be <see langword="null"/> or <see cref="string.Empty"/>.</param>
        /// <param name="isExpanded">A value indicating whether the footer is expanded.</param>
        /// <param name="isScrollbarNeeded">A value indicating whether textarea content should be scrollable.</param>
        /// <returns>A task that resolves when the footer state has been synchronized.</returns>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task UpdateFooterState(string value, bool isExpanded, bool isScrollbarNeeded, bool isFromInput)
        {
            if (IsDisposed) return;
            SetFooterExpandedState(isExpanded);

            string normalizedValue = value ?? string.Empty;
            bool textChanged = !string.Equals(textAreaValue, normalizedValue, StringComparison.Ordinal);

            // Runs before textAreaValue is updated. The command popup opens for an empty textarea
            // and is hidden otherwise.
            await UpdateMentionPopupVisibility(normalizedValue);

            if (textChanged)
            {
                // Prompt is written from inside the component as well, so the bound parameter
                // follows what the user typed.
                _ = this.textAreaValue = this._prompt = Prompt = normalizedValue;
                ToggleSendIcon();
                // Re-rendering is skipped while a toolbar press or toolbar focus is active, so the
                // footer does not re-render during the click.
                if (!preventBlurRefresh)
                {
                    await RefreshView();
                }
            }

            // An expanded footer closes both mention popups.
            if (isExpanded)
            {
                await HideMentionPopupsAsync();
            }
        }

        private void ToggleSendIcon()
        {
            if (isStreaming)
            {
                sendButtonToolbarItem.UpdateFooterToolbar(Localizer?.GetText("InlineAIAssist_StopResponseText") ?? "Stop Responding", "e-icons e-inline-stop");
                // While streaming, the send item is relabelled with the stop text and icon, so
                // clicking it routes to StopResponse through HandleFooterToolbarItemClick.
                sendButtonToolbarItem.UpdateFooterToolbarVisiblity(false, false);
            }
            else
            {
                UpdateSendButtonToolbarItem();
            }
        }

        private async Task ToggleFooterTemplateSendIcon()
        {
            if (EditorTemplate != null)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.toggleCustomSendIcon", dataId);
            }
        }

        private void UpdateSendButtonToolbarItem()
        {
            bool isSendEnabled = RecomputeSendEnabled();
            // The enabled or disabled suffix is only a state marker. BaseIconCss strips it before
            // click routing compares icons.
            string enabledState = isSendEnabled ? "enabled" : "disabled";
            string sendIconCss = "e-icons e-inline-send " + enabledState;
            sendButtonToolbarItem.UpdateFooterToolbar(
                Localizer?.GetText("InlineAIAssist_Send") ?? "Send",
                sendIconCss);
            sendButtonToolbarItem.UpdateFooterToolbarVisiblity(false, !isSendEnabled);
        }

        private async Task FindPrompt(string userPrompt)
        {
            currentResponse = string.Empty;
            PromptRequestedEventArgs eventArgs = new PromptRequestedEventArgs();
            if (PromptRequested.HasDelegate)
            {
                isResponseRequested = true;
                shouldStopResponse = false;
                isStreaming = true;
                if (ResponseMode == ResponseDisplayMode.Inline)
                {
                    // show typing indicator
                    // Use 'Thinking...' for requesting execution state
                    var indicatorText = Localizer?.GetText("InlineAIAssist_ThinkingIndicatorText") ?? "Thinking";
                    await ShowTypingIndicatorAsync(indicatorText);
                }
                else
                {
                    // Popup mode shows the skeleton loader, and inline mode shows the typing
                    // indicator instead. isLoaded also blocks GenerateContent and Enter-to-send
                    // until the request ends.
                    isLoaded = true;
                }
                ToggleSendIcon();
                await ToggleFooterTemplateSendIcon();
                this.shouldRestrictValueUpdate = true;

                eventArgs = new PromptRequestedEventArgs()
                {
                    Cancel = false,
                    Prompt = userPrompt
                };

                var promptResponse = new PromptResponse
                {
                    Prompt = userPrompt
                };
                // The entry is appended to the Prompts parameter list itself. UpdateResponseAsync
                // later fills in its Response as the last item.
                this.Prompts.Add(promptResponse);
                await this.RefreshView();  // If we remove this, the old page content is displayed
                // The handler is awaited. The lines below reset the loading and streaming state as
                // soon as it returns, whether or not a response has arrived.
                await PromptRequested.InvokeAsync(eventArgs);
            }
            // This reset also runs when no handler is attached. In that case nothing else in the
            // method changes state.
            isLoaded = false;
            isStreaming = false;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon();
            this.shouldRestrictValueUpdate = false;
            shouldStopResponse = false;
        }

        private CancellationTokenSource? toolbarInteractionCts;

        private void BeginToolbarInteraction()
        {
            // Set on pointer down so the textarea blur caused by pressing a toolbar button does
            // not remove the focused footer style.
            preventBlurRefresh = true;
            // Cancelling the earlier source ends any pending 75 ms wait from a previous press
            // before the new one starts.
            toolbarInteractionCts?.Cancel();
            toolbarInteractionCts = new CancellationTokenSource();
        }

        /// <summary>
        /// Completes a toolbar press and restores blur behavior.
        /// </summary>
        private async Task EndToolbarInteractionAsync()
        {
            var token = toolbarInteractionCts?.Token ?? CancellationToken.None;
            try
            {
                // A press is held for 75 ms after pointer release, so the focus changes caused by
                // the click settle before blur handling resumes. A new press cancels the wait
                // early. After Dispose the token is None, and the full delay runs.
                await Task.Delay(75, token);
            }
            catch (TaskCanceledException)
            {
            }

            // Cleared whether the wait finished or was cancelled. The footer then drops its
            // focused style only if neither the textarea nor the toolbar holds focus.
            preventBlurRefresh = false;
            if (!isFocused && !isFooterToolbarFocused)
            {
                await HandleFooterBlur();
            }
        }

        private async Task OnFooterToolbarClicked(ClickEventArgs args)
        {
            using var toolbarItem = new InlineToolbarItem();
            toolbarItem.UpdateFooterToolbar(args.Item);

            if (footerToolbar != null && footerToolbar.ItemClick.HasDelegate)
            {
                var eventArgs = new ToolbarItemClickEventArgs
                {
                    Cancel = false,
                    Item = toolbarItem,
                    Event = args.OriginalEvent
                };

                await footerToolbar.ItemClick.InvokeAsync(eventArgs);
                if (eventArgs.Cancel)
                {
                    return;
                }

                await HandleFooterToolbarItemClick(toolbarItem);
                return;
            }

            await HandleFooterToolbarItemClick(toolbarItem);
        }

        /// <summary>
        /// Executes default action for the selected footer toolbar item.
        /// </summary>
        /// <param name="item">The clicked footer toolbar item.</param>
        private async Task HandleFooterToolbarItemClick(InlineToolbarItem item)
        {
            // Compares the bare icon, so the send and stop items are recognised in either state.
            var iconCss = BaseIconCss(item.IconCss);
            if (IsSendIcon(iconCss))
            {
                await GenerateContent();
            }
            else if (iconCss == "e-icons e-inline-stop")
            {
                await StopResponse();
            }

            await RefreshView();
        }

        /// <summary>
        /// Whitespace-only input counts as empty, which keeps the send button disabled.
        /// </summary>
        private bool RecomputeSendEnabled()
            => !string.IsNullOrWhiteSpace(this.textAreaValue);

        /// <summary>
        /// Stops response generation.
        /// </summary>
        private async Task StopResponse()
        {
            shouldStopResponse = true;
            if (ResponseMode == ResponseDisplayMode.Inline)
            {
                // hide typing indicator
                await HideTypingIndicatorAsync();
            }
            isLoaded = false;
            isStreaming = false;
            startStreaming = false;
            currentResponse = string.Empty;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon();
            await this.RefreshView();
        }

        private async Task GenerateContent()
        {
            //Default user input action
            if (!isLoaded)
            {
                // The prompt is captured before the textarea is cleared below.
                string userPrompt = this.textAreaValue;
                // Clear the textarea content after generation
                _ = this.textAreaValue = this._prompt = Prompt = string.Empty;
                // The client-side editable element is cleared as well, because textAreaValue only
                // mirrors it.
                await InvokeMethod("sfBlazor.InlineAIAssist.emptyFooterValue", dataId);
                SetFooterExpandedState(false);
                ToggleSendIcon();
                await updateTextAreaHeight();

                await FindPrompt(userPrompt);
            }
        }

        /// <summary>
        /// Updates the height of the footer text area based on the scroll height of the textarea element.
        /// </summary>
        /// <param name="toUpdateServer">
        /// If <c>true</c>, the updated metrics are sent back to .NET via <see cref="UpdateFooterState(string, bool, bool, bool)"/> after resizing.
        /// If <c>false</c>, no server update is performed and only local/visual resizing occurs.
        /// </param>
        /// <remarks>
        /// This method invokes the JavaScript function <c>sfBlazor.InlineAIAssist.updateTextArea</c> dynamically,
        /// passing both the component ID and the update flag.  
        /// It ensures the text area visually expands or collapses as needed (used in AI response updates, collapse, or user edits).
        /// </remarks>
        private async Task updateTextAreaHeight(bool toUpdateServer = false)
        {
            var options = new Dictionary<string, object>
            {
                ["dataId"] = dataId,
                ["toRefresh"] = !toUpdateServer  // Pass both ID and refresh flag
            };
            bool isScrollPresent = await this.InvokeMethod<bool>("sfBlazor.InlineAIAssist.updateTextArea", false, options);
            scrollbarDisplay = isScrollPresent ? "show-scrollbar" : "hide-scrollbar";
        }
        private async Task UpdateFooterValue(string prompt)
        {
            var options = new Dictionary<string, object>
            {
                ["dataId"] = dataId,
                ["value"] = prompt
            };
            await this.InvokeMethod("sfBlazor.InlineAIAssist.updateFooterValue", options);
            ToggleSendIcon();
            await updateTextAreaHeight();
            await HandleFooterFocus();
            await this.RefreshView();
        }
        internal async Task UpdateFooterToolbar(InlineToolbar view)
        {
            footerToolbar = view;
            UpdateFooterPositionClass();
            await this.RefreshView();
        }
        internal async Task UpdateCommandSettings(CommandMenu view)
        {
            commandSettingsModel = view;
            // If the view has no commands, the previous command list and grouping flag stay
            // unchanged.
            if (view?.Commands != null && view.Commands.Count > 0)
            {
                commandItems = new List<CommandItem>(view.Commands);
                hasCommandGroupBy = commandItems.Any(cmd => !string.IsNullOrEmpty(cmd.GroupBy));
            }
        }

        /// <summary>
        /// Stores response settings and updates the available mention items.
        /// </summary>
        /// <param name="view">The response actions settings.</param>
        internal async Task UpdateResponseSettings(ResponseActions view)
        {
            responseSettingsModel = view;
            if (view?.Items != null && view.Items.Count > 0)
            {
                // If the view has no items, the earlier custom items are kept.
                customResponseItems = new List<ResponseItem>(view.Items);
            }
            BuildResponseSettingsItems();
        }

        /// <summary>
        /// Builds the default response actions (Accept/Discard) first,
        /// follows them with customized custom response items
        /// and updates GroupBy availability flag.
        /// </summary>
        private void BuildResponseSettingsItems()
        {
            ResponseItem acceptItem = new ResponseItem
            {
                Label = "Accept",
                IconCss = "e-icons e-inline-accept"
            };
            
            ResponseItem discardItem = new ResponseItem
            {
                Label = "Discard",
                IconCss = "e-icons e-inline-discard"
            };
            responseItems.Clear();
            // Accept and Discard always come first, and custom items follow. A list with no custom
            // items yields just the two defaults.
            if (responseSettingsModel != null && customResponseItems.Count > 0)
            {
                // Add default response actions for the footer
                responseItems.Add(acceptItem);
                responseItems.Add(discardItem);
                foreach (var item in customResponseItems)
                {
                    responseItems.Add(item);
                }
            }
            else
            {
                // Add default response actions for the footer
                responseItems.Add(acceptItem);
                responseItems.Add(discardItem);
            }
            // Determine if any command has GroupBy
            hasResponseGroupBy = responseItems.Any(item => !string.IsNullOrEmpty(item.GroupBy));
        }

        internal async Task UpdateFooterToolbarItems(InlineToolbarItem footerToolbarItem)
        {
            // Each registration appends an item. The same item registered twice appears twice.
            customFooterToolbarItems.Add(footerToolbarItem);
            BuildFooterToolbarItems();
            MapCustomFooterItemReferences();
            UpdateSendButtonToolbarItem();
            await this.RefreshView();
        }

        private async Task StreamResponse(string response)
        {
            // Splitting on single spaces keeps runs of spaces. For example, "a  b" gives the words
            // "a", "" and "b", and the buffer grows as "a", "a " and then "a  b". The text is
            // split as a plain string, so markup tags are not treated as units.
            var words = response.Split(' ');
            var responseBuffer = new StringBuilder(response.Length);
            foreach (var word in words)
            {
                // Set again before every word because each UpdateResponseAsync call below passes
                // isFinalUpdate: true, which resets startStreaming to false. While it is true,
                // UpdateResponseAsync skips its own call into StreamResponse, so the stream does
                // not re-enter itself once per word.
                startStreaming = true;
                // Checked before each word, so StopResponse ends the stream within one step. This
                // early return also skips hiding the indicator and showing the response actions
                // popup.
                if (shouldStopResponse)
                {
                    return;
                }

                if (responseBuffer.Length > 0)
                {
                    responseBuffer.Append(' ');
                }

                responseBuffer.Append(word);
                await InvokeAsync(async () =>
                {
                    await UpdateResponseAsync(responseBuffer.ToString(), isFinalUpdate: true);
                });

                // Sets the pace between words. Fifty words take at least about 0.5 s, plus render
                // and interop time.
                await Task.Delay(10);
            }

            startStreaming = false;
            if (ResponseMode == ResponseDisplayMode.Inline)
            {
                // hide typing indicator
                await HideTypingIndicatorAsync();
            }

            // In streaming mode this is where the response actions popup appears.
            // UpdateResponseAsync shows it only when EnableStreaming is off.
            await ShowResponseActionPopup();
        }

        /// <summary>
        /// Due to the asynchronous pattern, the UI does not get updated; thus, StateHaschanged is used to refresh the component.
        /// </summary>
        private async Task RefreshView()
        {
            // Marshals the re-render onto the renderer's context, because callers include
            // JS-invoked methods and tasks that are not awaited.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Maps send button to the footer toolbar item object.
        /// </summary>
        private void MapCustomFooterItemReferences()
        {
            if (footerToolbar == null || customFooterToolbarItems.Count == 0)
            {
                return;
            }

            var sendButton = customFooterToolbarItems.FirstOrDefault(i => IsSendIcon(i.IconCss));
            if (sendButton != null)
            {
                // A custom send item replaces the built-in one. ToggleSendIcon and
                // UpdateSendButtonToolbarItem then update the custom item's text and icon instead.
                sendButtonToolbarItem = sendButton;
            }
        }

        /// <summary>
        /// Builds the component-managed footer visibility and tracks stop separately.
        /// </summary>
        private void BuildFooterToolbarItems()
        {
            // Rebuilt from scratch on each call, so repeated registration passes do not duplicate
            // the built-in send item.
            footerToolbarItems.Clear();
            if (footerToolbar != null && customFooterToolbarItems.Count > 0)
            {
                foreach (var item in customFooterToolbarItems)
                {
                    footerToolbarItems.Add(item);
                }
                // The built-in send item is appended only when no custom item already acts as
                // send, so exactly one send button is shown.
                if (!HasCustomSendItem())
                {
                    footerToolbarItems.Add(sendButtonToolbarItem);
                }
            }
            else
            {
                footerToolbarItems.Add(sendButtonToolbarItem);
            }
        }

        private bool HasCustomSendItem()
        {
            return customFooterToolbarItems.Any(i => IsSendIcon(i.IconCss));
        }

        /// <summary>
        /// This is a substring test, so any item whose IconCss contains "e-inline-send" counts as
        /// the send button.
        /// </summary>
        private static bool IsSendIcon(string? iconCss)
            => !string.IsNullOrWhiteSpace(iconCss) && iconCss.Contains("e-inline-send", StringComparison.Ordinal);

        /// <summary>
        /// Controls mention popup visibility based on textarea content.
        /// </summary>
        /// <param name="textAreaContent">Current textarea content.</param>
        /// <returns>A task that resolves after mention popup visibility is updated.</returns>
        private async Task UpdateMentionPopupVisibility(string textAreaContent)
        {
            // Commands are offered only for an empty textarea, before any response was generated,
            // outside streaming, and when commands exist.
            if (string.IsNullOrEmpty(textAreaContent) && 
                !isResponseGenerated && 
                !isStreaming && 
                commandActionsMentionRef != null && 
                commandItems.Count > 0)
            {
                await commandActionsMentionRef.ShowPopupAsync();
                string popupId = $"{commandActionsMentionRef.ID}_popup";
                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId);
            }
            else
            {
                await HideMentionPopupsAsync();
            }
        }

        /// <summary>
        /// Handles popup show behavior specifically for command action mention.
        /// </summary>
        /// <returns>A task that resolves when the command mention popup is shown.</returns>
        private async Task ShowCommandActionPopup()
        {
            // Shows only after OnPopupOpenAsync has marked the popup open. A call made before the
            // client reports the popup as open does nothing.
            if (!isInlinePopupOpen)
            {
                return;
            }
            if (commandActionsMentionRef != null && commandItems.Count > 0)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId);
                await commandActionsMentionRef.ShowPopupAsync();
                string popupId = $"{commandActionsMentionRef.ID}_popup";
                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId);
            }
        }

        /// <summary>
        /// Handles popup show behavior specifically for response action mention.
        /// </summary>
        /// <returns>A task that resolves when the response mention popup is shown.</returns>
        private async Task ShowResponseActionPopup()
        {
            if (!isInlinePopupOpen)
            {
                return;
            }
            if (responseActionsMentionRef != null && responseItems.Count > 0)
            {
                await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId);
                await responseActionsMentionRef.ShowPopupAsync();
                string popupId = $"{responseActionsMentionRef.ID}_popup";
                await InvokeMethod("sfBlazor.InlineAIAssist.positionMentionPopup", dataId, popupId);
            }
        }

        /// <summary>
        /// Triggered when the actual popup element is closed (JS callback).
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnPopupCloseAsync()
        {
            if (IsDisposed) return;
            isInlinePopupOpen = false;

            // Closing resets the prompt, response and loading state, but keeps the Prompts
            // history.
            this.textAreaValue = this._prompt = Prompt = string.Empty;
            currentResponse = string.Empty;
            isResponseGenerated = false;
            isLoaded = false;
            isStreaming = false;
            await HideTypingIndicatorAsync();
            await InvokeMethod("sfBlazor.InlineAIAssist.emptyFooterValue", dataId);
            ToggleSendIcon();
            // Raise Closed event for parent to handle
            if (Closed.HasDelegate)
            {
                await Closed.InvokeAsync();
            }
        }

        /// <summary>
        /// Triggered when the popup is actually opened (JS callback).
        /// Ensures mentions behave in the same frame as the popup opening.
        /// </summary>
        [JSInvokable]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task OnPopupOpenAsync()
        {
            if (IsDisposed) return;
            isInlinePopupOpen = true;
            // Clears any popup-mode response left from the previous opening.
            currentResponse = string.Empty;
            // Raise Opened event for parent to handle
            if (Opened.HasDelegate)
            {
                await Opened.InvokeAsync();
            }
        }

        /// <summary>
        /// Handles the selection of a command item in the command mention popup.
        /// </summary>
        /// <param name="args">Mention value selecting event arguments for sender command item.</param>
        /// <remarks>
        /// This method executes when the user chooses a command item in the mention popup.
        /// </remarks>
        /// <returns>A task that resolves when command item selection processing completes.</returns>
        private async Task OnCommandItemSelecting(MentionValueSelectingEventArgs<CommandItem> args)
        {
            // Handle command item selection here
            args.Cancel = true;
            if (args?.ItemData != null)
            {
                CommandItem selectedCommand = args.ItemData;
                var commandItemSelectEventArgs = new CommandItemSelectEventArgs
                {
                    Command = selectedCommand,
                    Cancel = false
                };
                if (commandSettingsModel?.ItemSelect.HasDelegate == true)
                {
                    await commandSettingsModel.ItemSelect.InvokeAsync(commandItemSelectEventArgs);
                }

                // The command's prompt is sent unless the ItemSelect handler cancels it or the
                // prompt is empty.
                if (!commandItemSelectEventArgs.Cancel && !string.IsNullOrEmpty(selectedCommand.Prompt))
                {
                    // Trigger PromptRequested event with the selected command's prompt
                    await ExecutePromptAsync(selectedCommand.Prompt);
                }
            }
            await InvokeMethod("sfBlazor.InlineAIAssist.setTextAreaFocus", dataId);
            if (commandActionsMentionRef != null)
            {
                await commandActionsMentionRef.HidePopupAsync();
                await Task.Delay(5);
            }
        }

        /// <summary>
        /// Handles the selection of a response item in the response mention popup.
        /// </summary>
        /// <param name="args">Mention value selecting event arguments for sender response item.</param>
        /// <remarks>
        /// This method executes when the user chooses a response item in the mention popup.
        /// </remarks>
        /// <returns>A task that resolves when response item selection processing completes.</returns>
        private async Task OnResponseItemSelecting(MentionValueSelectingEventArgs<ResponseItem> args)
        {
            // Handle response item selection here
            args.Cancel = true;
            if (args?.ItemData != null)
            {
                ResponseItem selectedCommand = args.ItemData;
                var responseItemSelectEventArgs = new ResponseItemSelectEventArgs
                {
                    Item = selectedCommand,
                    Cancel = false
                };
                if (responseSettingsModel?.ItemSelect.HasDelegate == true)
                {
                    await responseSettingsModel.ItemSelect.InvokeAsync(responseItemSelectEventArgs);
                }
            }
            
            if (responseActionsMentionRef != null)
            {
                await responseActionsMentionRef.HidePopupAsync();
                await Task.Delay(5);
            }
        }

        /// <summary>
        /// Shows the typing indicator with the specified text.
        /// </summary>
        /// <param name="text">Indicator text to render.</param>
        /// <returns>A task that resolves when indicator state is updated.</returns>
        private async Task ShowTypingIndicatorAsync(string text)
        {
            isTypingIndicatorVisible = true;
            typingIndicatorText = text;
        }

        /// <summary>
        /// Hides the typing indicator.
        /// </summary>
        /// <returns>A task that resolves when indicator state is updated.</returns>
        private async Task HideTypingIndicatorAsync()
        {
            isTypingIndicatorVisible = false;
            typingIndicatorText = string.Empty;
        }

        /// <summary>
        /// Hides both mention popups.
        /// </summary>
        /// <returns>A task that resolves when mention popups are hidden.</returns>
        private async Task HideMentionPopupsAsync()
        {
            if (commandActionsMentionRef != null)
            {
                await commandActionsMentionRef.HidePopupAsync();
            }
            if (responseActionsMentionRef != null)
            {
                await responseActionsMentionRef.HidePopupAsync();
            }

            await Task.Delay(15);
        }

        /// <summary>
        /// Popup settings that are passed to the client-side script.
        /// </summary>
        private record PopupArgs(
            string PopupWidth,
            string PopupHeight,
            string Target,
            string RelateTo,
            bool EnableRtl,
            double ZIndex);

        /// <summary>
        /// Executes the prompt request.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task ExecutePromptAsync(string prompt)
        {
            // Only null or empty prompts are ignored. Whitespace-only prompts are still sent.
            if (!string.IsNullOrEmpty(prompt))
            {
                await FindPrompt(prompt);
            }
        }

        /// <summary>
        /// Updates the response content.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task UpdateResponseAsync(string response, bool isFinalUpdate = true)
        {
            // After StopResponse, updates that still arrive from the handler are dropped. The flag
            // is cleared again when FindPrompt finishes and when the next request starts.
            if (shouldStopResponse)
            {
                return;
            }

            // Content that already holds HTML tags is passed through unchanged. Anything else is
            // converted from Markdown. If the converter yields null, popup mode falls back to the
            // raw text and the prompt list stores an empty string.
            string? htmlResponse = IsHtmlContent(response) ? response : MarkdownObj?.ToHtml(response);
            if (ResponseMode == ResponseDisplayMode.Inline)
            {
                // In inline mode currentResponse is never set, so the popup body stays empty and
                // the text goes only into the prompt list. Any update, partial or final, marks the
                // response as generated.
                isResponseGenerated = true;
                if (isFinalUpdate)
                {
                    // hide typing indicator
                    await HideTypingIndicatorAsync();
                }
                else
                {
                    // Use 'Editing...' as the indicator text for other interactions action messages
                    var indicatorText = Localizer?.GetText("InlineAIAssist_EditingIndicatorText") ?? "Editing";
                    await ShowTypingIndicatorAsync(indicatorText);
                }
            }
            else
            {
                currentResponse = htmlResponse ?? response;
                // Only the first update of a response starts streaming. Later updates arrive while
                // startStreaming is true and fall through to store the text directly.
                if (EnableStreaming && htmlResponse != null && !startStreaming)
                {
                    await StreamResponse(htmlResponse);
                    return;
                }
            }

            // If no prompt entry exists yet, for example when UpdateResponseAsync is called
            // without a request, an entry with an empty prompt is created. Otherwise the last
            // entry's Response is overwritten, not appended to. Callers therefore pass the full
            // text so far on each update.
            if (Prompts.Count == 0)
            {
                var promptResponse = new PromptResponse
                {
                    Prompt = "",
                    Response = htmlResponse ?? string.Empty
                };
                this.Prompts.Add(promptResponse);
            }
            else
            {
                int lastIndex = Prompts.Count - 1;
                Prompts[lastIndex].Response = htmlResponse ?? string.Empty;
            }

            if (isLoaded)
            {
                isLoaded = false;
            }
            if (isFinalUpdate)
            {
                isStreaming = false;
                startStreaming = false;
                isResponseGenerated = true;
            }
            await this.RefreshView();

            // Show response action mention popup after the response is generated
            if (isFinalUpdate && !EnableStreaming)
            {
                await ShowResponseActionPopup();
            }
        }

        /// <summary>
        /// Shows the popup.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task ShowPopupAsync(int? x = 0, int? y = 0)
        {
            await InvokeMethod("sfBlazor.InlineAIAssist.showPopup", dataId, RelateTo, x, y);
            // The command popup depends on isInlinePopupOpen, which is set by the client's open
            // callback, not by this call.
            await ShowCommandActionPopup();
        }

        /// <summary>
        /// Hides the popup.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task HidePopupAsync()
        {
            await HideMentionPopupsAsync();
            // Hiding resets the request flags so the next opening can offer commands again.
            isResponseRequested = false;
            isResponseGenerated = false;
            ToggleSendIcon();
            await ToggleFooterTemplateSendIcon();
            await InvokeMethod("sfBlazor.InlineAIAssist.hidePopup", dataId);
        }

        /// <summary>
        /// Shows the command action popup.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task ShowCommandPopupAsync()
        {
            if (!isInlinePopupOpen)
            {
                return;
            }
            if (responseActionsMentionRef != null)
            {
                await responseActionsMentionRef.HidePopupAsync();
            }
            await ShowCommandActionPopup();
        }

        /// <summary>
        /// Hides the command action popup.
        /// </summary>
        /// <returns>The Task.</returns>
        public async Task HideCommandPopupAsync()
        {
            if (commandActionsMentionRef != null)
            {
                await commandActionsMentionRef.HidePopupAsync();
            }
        }

        /// <summary>
        /// Builds the markup of the inline AI assist component.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CspStyleSourceProvider>(0);
            builder.CloseComponent();
            builder.OpenComponent<CascadingValue<SfInlineAIAssist>>(1);
            builder.AddComponentParameter(2, "Value", this);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
            {
                content.AddContent(4, ChildContent);
                content.OpenElement(5, "div");
                content.AddAttribute(6, "id", ID);
                content.AddAttribute(7, "class", containerClass);
                content.AddAttribute(8, "style", "display: none");
                content.AddElementReferenceCapture(9, reference => inlineAIAssist = reference);
                content.OpenElement(10, "div");
                content.AddAttribute(11, "class", "e-inline-assist-container");
                content.OpenElement(12, "div");
                content.AddAttribute(13, "class", "e-content");
                // Only popup mode renders the response body, and only once some response text
                // exists.
                if (ResponseMode == ResponseDisplayMode.Popup && !string.IsNullOrEmpty(currentResponse))
                {
                    content.OpenElement(14, "div");
                    content.AddAttribute(15, "class", "e-output-container");
                    if (ResponseTemplate != null)
                    {
                        content.AddContent(16, ResponseTemplate(new ResponseTemplateContext { Response = currentResponse, ResponseItems = responseItems }));
                    }
                    else
                    {
                        content.OpenElement(17, "div");
                        content.AddAttribute(18, "class", "e-response-text");
                        // Rendered as markup, not as escaped text. The value holds HTML from the
                        // response or from the Markdown conversion.
                        content.AddContent(19, (MarkupString)currentResponse);
                        content.CloseElement();
                    }
                    content.CloseElement();
                }
                // The skeleton loader stands in for the response while a popup-mode request is
                // pending.
                if (isLoaded)
                {
                    content.AddMarkupContent(20,
                        "<div class=\"e-output-container\"><div class=\"e-output\" data-sf-style=\"width: 70%\"><div class=\"e-loading-body\">" +
                        "<div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 100%;\"></div>\r\n" +
                        "<div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 75%;\"></div>\r\n" +
                        "<div class=\"e-skeleton e-skeleton-text e-shimmer-wave\" data-sf-style=\"height: 15px; width: 50%;\"></div></div></div></div>");
                }
                content.CloseElement();

                content.OpenElement(21, "div");
                content.AddAttribute(22, "class", FooterClass + SPACE + (EditorTemplate != null ? "e-footer-template" : "e-footer-focus-wave-effect"));
                if (EditorTemplate != null)
                {
                    content.AddContent(23, EditorTemplate);
                }
                else
                {
                    content.OpenElement(24, "div");
                    content.AddAttribute(25, "class", "e-textarea-icons-wrapper");
                    content.OpenElement(26, "div");
                    content.AddAttribute(27, "class", "e-assist-textarea" + (isTypingIndicatorVisible ? " e-response-indicator-active" : ""));
                    content.AddAttribute(28, "id", "assistTextContainer-" + ID);
                    // Typing is blocked while the inline Thinking or Editing indicator is shown.
                    content.AddAttribute(29, "contenteditable", !isTypingIndicatorVisible);
                    content.AddAttribute(30, "placeholder", Placeholder);
                    content.AddAttribute(31, "role", "textbox");
                    content.AddAttribute(32, "aria-multiline", "true");
                    content.AddAttribute(33, "aria-label", Placeholder);
                    content.AddAttribute(34, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => HandleKeyDownAction(e, "textarea")));
                    content.AddAttribute(35, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterFocus));
                    content.AddAttribute(36, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterBlur));
                    if (isTypingIndicatorVisible)
                    {
                        content.OpenElement(37, "span");
                        content.AddAttribute(38, "class", "e-assist-response-indicator");
                        content.OpenElement(39, "span");
                        content.AddAttribute(40, "class", "e-assist-indicator-text");
                        content.AddContent(41, typingIndicatorText);
                        content.CloseElement();
                        content.AddMarkupContent(42,
                            "<span class=\"e-assist-indicator\"></span>\r\n" +
                            "<span class=\"e-assist-indicator\"></span>\r\n" +
                            "<span class=\"e-assist-indicator\"></span>");
                        content.CloseElement();
                    }
                    content.CloseElement();

                    content.OpenElement(43, "textarea");
                    content.AddAttribute(44, "class", "e-hidden-textarea");
                    content.AddAttribute(45, "name", "userPrompt");
                    content.AddAttribute(46, "value", Prompt);
                    content.CloseElement();

                    content.OpenElement(47, "div");
                    content.AddAttribute(48, "class", "e-footer-icons-wrapper");
                    content.AddAttribute(49, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, BeginToolbarInteraction));
                    content.AddAttribute(50, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, EndToolbarInteractionAsync));
                    content.AddAttribute(51, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterToolbarFocusIn));
                    content.AddAttribute(52, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFooterToolbarFocusOut));
                    content.OpenComponent<SfToolbar>(53);
                    content.AddComponentParameter(54, "Width", "100%");
                    content.AddComponentParameter(55, "aria-label", "assist-footer-toolbar");
                    content.AddComponentParameter(56, "ChildContent", (RenderFragment)(toolbar =>
                    {
                        // Each nested fragment has its own builder scope, so sequence numbers
                        // restart at 0 here.
                        toolbar.OpenComponent<Syncfusion.Blazor.Navigations.ToolbarItems>(0);
                        toolbar.AddComponentParameter(1, "ChildContent", (RenderFragment)(items =>
                        {
                            for (int index = 0; index < footerToolbarItems.Count; index++)
                            {
                                InlineToolbarItem item = footerToolbarItems[index];
                                items.OpenComponent<Syncfusion.Blazor.Navigations.ToolbarItem>(0);
                                items.AddComponentParameter(1, "Align", item.Align);
                                items.AddComponentParameter(2, "Text", item.Text);
                                items.AddComponentParameter(3, "PrefixIcon", item.IconCss);
                                items.AddComponentParameter(4, "Type", item.Type);
                                items.AddComponentParameter(5, "Visible", item.Visible);
                                items.AddComponentParameter(6, "Disabled", item.Disabled);
                                items.AddComponentParameter(7, "TooltipText", item.Tooltip);
                                items.AddComponentParameter(8, "CssClass", item.CssClass);
                                // The first item always gets tab index 0 so keyboard focus can
                                // enter the toolbar. The other items use their own TabIndex.
                                items.AddComponentParameter(9, "TabIndex", index == 0 ? 0 : item.TabIndex);
                                items.AddComponentParameter(10, "HtmlAttributes", item.HtmlAttributes);
                                // The click handling is started without being awaited, so the
                                // toolbar's callback completes at once.
                                items.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<ClickEventArgs>(this, args => { _ = OnFooterToolbarClicked(args); }));
                                if (item.Template != null)
                                {
                                    items.AddComponentParameter(12, "Template", (RenderFragment)(template => template.AddContent(0, item.Template)));
                                }
                                items.CloseComponent();
                            }
                        }));
                        toolbar.CloseComponent();
                    }));
                    content.CloseComponent();
                    content.CloseElement();
                    content.CloseElement();
                }
                content.CloseElement();
                content.CloseElement();

                // The command mention exists only when commands were registered. The response
                // mention is always rendered, because Accept and Discard are always present.
                if (commandItems != null && commandItems.Count > 0)
                {
                    content.OpenComponent<SfMention<CommandItem>>(57);
                    content.AddComponentParameter(58, "ID", "command-mention-" + ID);
                    content.AddComponentParameter(59, "Target", "#assistTextContainer-" + ID);
                    content.AddComponentParameter(60, "DataSource", (IEnumerable<CommandItem>)commandItems);
                    // This character differs from the response mention's character, so the two
                    // mentions sharing one target each keep their own trigger. Both popups are
                    // opened from code through ShowPopupAsync.
                    content.AddComponentParameter(61, "MentionChar", '\uE001');
                    // commandSettingsModel is set whenever commandItems is non-empty, because only
                    // UpdateCommandSettings fills that list.
                    content.AddComponentParameter(62, "PopupWidth", commandSettingsModel.PopupWidth);
                    content.AddComponentParameter(63, "PopupHeight", commandSettingsModel.PopupHeight);
                    content.AddComponentParameter(64, "ValueSelecting", EventCallback.Factory.Create<MentionValueSelectingEventArgs<CommandItem>>(this, OnCommandItemSelecting));
                    content.AddComponentParameter(65, "ChildContent", (RenderFragment)(fields => RenderMentionFields(fields, hasCommandGroupBy)));
                    content.AddComponentReferenceCapture(66, reference => commandActionsMentionRef = (SfMention<CommandItem>)reference);
                    content.CloseComponent();
                }

                content.OpenComponent<SfMention<ResponseItem>>(67);
                content.AddComponentParameter(68, "ID", "response-mention-" + ID);
                content.AddComponentParameter(69, "Target", "#assistTextContainer-" + ID);
                content.AddComponentParameter(70, "DataSource", (IEnumerable<ResponseItem>)responseItems);
                content.AddComponentParameter(71, "MentionChar", '\uE002');
                content.AddComponentParameter(72, "ValueSelecting", EventCallback.Factory.Create<MentionValueSelectingEventArgs<ResponseItem>>(this, OnResponseItemSelecting));
                content.AddComponentParameter(73, "ChildContent", (RenderFragment)(fields => RenderMentionFields(fields, hasResponseGroupBy)));
                content.AddComponentReferenceCapture(74, reference => responseActionsMentionRef = (SfMention<ResponseItem>)reference);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the field mapping of a mention popup.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="hasGroupBy">A value indicating whether the items are grouped.</param>
        private static void RenderMentionFields(RenderTreeBuilder builder, bool hasGroupBy)
        {
            builder.OpenComponent<MentionFieldSettings>(0);
            builder.AddComponentParameter(1, "Text", "Label");
            // GroupBy is mapped only when at least one item has a group, so ungrouped lists render
            // without group headers.
            if (hasGroupBy)
            {
                builder.AddComponentParameter(2, "GroupBy", "GroupBy");
            }
            builder.AddComponentParameter(3, "Disabled", "Disabled");
            builder.AddComponentParameter(4, "IconCss", "IconCss");
            builder.CloseComponent();
        }
    }

}
