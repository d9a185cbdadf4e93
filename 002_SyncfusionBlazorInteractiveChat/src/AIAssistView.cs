using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;

using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor.Spinner;
using Syncfusion.Office.Markdown;

using ItemType = Syncfusion.Blazor.Navigations.ItemType;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the Blazor AIAssistView component.
    /// The AIAssistView in Blazor provides a rich interactive chat interface that enables users to send prompts to an AI assistant and view responses in a conversational format. It includes features like model selection(can be achieved by customizing with template option), prompt suggestions, multiple toolbar items. Built with accessibility and customization in mind, the component enables you to create conversational applications effortlessly and interactively. By default basic features are available, more features can be configured by injecting and using module services or endpoints can be used to enable features support in separate files. It is also highly responsive and touch-friendly, ensuring an optimal user experience across devices of all sizes.
    /// <br />
    /// </summary>
    public partial class SfAIAssistView : SfBaseComponent
    {
        /// <summary>
        /// Provides String localizer.
        /// </summary>
        [Inject]
        ISyncfusionStringLocalizer Localizer { get; set; }//For localization purpose

        /// <summary>
        /// Per-view templates collected from child components; the render code reads these lists
        /// rather than child parameters directly.
        /// </summary>
        internal List<CustomView> customViewTemplate { get; set; } = new List<CustomView>();
        internal List<AssistViewToolbarItem> assistToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();
        internal List<AssistViewToolbarItem> promptToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();
        internal List<AssistViewToolbarItem> responseToolbarItemViewTemplate { get; set; } = new List<AssistViewToolbarItem>();
        /// <summary>
        /// State kept per key so each prompt's toolbar items can differ from the shared default
        /// list.
        /// </summary>
        private Dictionary<string, List<AssistViewToolbarItem>> promptToolbarItemsState = new Dictionary<string, List<AssistViewToolbarItem>>();
        private Dictionary<string, List<AssistViewToolbarItem>> responseToolbarItemsState = new Dictionary<string, List<AssistViewToolbarItem>>();
        internal List<AssistViewToolbarItem> defaultPromptToolbarItem { get; set; } = new List<AssistViewToolbarItem>();
        internal List<AssistViewToolbarItem> defaultResponseToolbarItem { get; set; } = new List<AssistViewToolbarItem>();
        private List<AssistViewFooterToolbarItem> footerToolbarItems { get; set; } = new List<AssistViewFooterToolbarItem>();
        private List<AssistViewFooterToolbarItem> customFooterToolbarItems { get; set; } = new List<AssistViewFooterToolbarItem>();
        /// <summary>
        /// One converter instance is reused for every markdown response instead of being created
        /// per render.
        /// </summary>
        private MarkdownToHtmlConverter MarkdownObj = new MarkdownToHtmlConverter();
        private string containerClass = string.Empty;
        private string dataId = string.Empty;
        private string attachmentID = string.Empty;
        private string viewContainerID = string.Empty;
        private string fabTargetID = string.Empty;
        private string aiAssistStyles = string.Empty;

        /// <summary>
        /// Gets or sets the prompt which is displayed in the component.
        /// You can show the prompt value by using this property and also you can set the prompt value to the AI AssistView dynamically by changing this value.
        /// </summary>
        [Parameter]
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Backing copy of Prompt, so a changed parameter can be told apart from the value already
        /// shown.
        /// </summary>
        private string _prompt = string.Empty;
        private List<AssistViewPrompt> _promptsData { get; set; } = new List<AssistViewPrompt>();

        /// <summary>
        /// Specifies the placeholder for the prompt text area.It will show only if no prompt already.
        /// </summary>
        [Parameter]
        public string PromptPlaceholder { get; set; } = "Type prompt for assistance...";

        /// <summary>
        /// Provides the prompt list to the AIAssistView.
        /// </summary>
        [Parameter]
        public List<AssistViewPrompt> Prompts { get; set; } = new List<AssistViewPrompt>();

        /// <summary>
        /// Gets or sets the header text for the list of suggestions.
        /// </summary>
        [Parameter]
        public string PromptSuggestionsHeader { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the height of the AIAssistView component.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the width of the AIAssistView component.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the additional CSS class(es) to be applied to the AIAssistView component root element.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the configuration settings for file upload.
        /// </summary>
        [Parameter]
        public AssistViewAttachmentSettings AttachmentSettings { get; set; } = new AssistViewAttachmentSettings();

        private string textAreaValue = string.Empty;
        private string FooterClass = "e-footer";
        private string ClearIconClass = "e-icons e-assist-clear-icon";
        private Dictionary<string, AttachmentDetails> fileUploadProgress = new Dictionary<string, AttachmentDetails>();
        private List<FileInfo> UploadedFiles { get; set; } = new List<FileInfo>();
        private string failureMessage { get; set; } = string.Empty;
        private string failureType { get; set; } = string.Empty;
        private string scrollbarDisplay { get; set; } = "hide-scrollbar";

        /// <summary>
        /// Gets or sets the css class for prompt icon.
        /// </summary>
        [Parameter]
        public string PromptIconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the css class for response icon.
        /// </summary>
        [Parameter]
        public string ResponseIconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the header section of the AIAssistView is visible or hidden.
        /// </summary>
        [Parameter]
        public bool ShowHeader { get; set; } = true;

        /// <summary>
        /// Gets or sets a value indicating whether scrolling to the bottom of the conversation is enabled.
        /// </summary>
        [Parameter]
        public bool EnableScrollToBottom { get; set; } = true;

        private string liveTranscript { get; set; } = string.Empty;
        /// <summary>
        /// A value of -1 means no response is being read aloud; both indexes go back to -1 when
        /// reading stops.
        /// </summary>
        private int currentTTSResponseIndex = -1;
        private int currentTTSItemIndex = -1;

        private AssistViewToolbarItem editToolbarItem { get; set; } = new AssistViewToolbarItem();
        private AssistViewToolbarItem copyToolbarItem { get; set; } = new AssistViewToolbarItem();
        private AssistViewToolbarItem likeToolbarItem { get; set; } = new AssistViewToolbarItem();
        private AssistViewToolbarItem disLikeToolbarItem { get; set; } = new AssistViewToolbarItem();
        private AssistViewToolbarItem readAloudToolbarItem { get; set; } = new AssistViewToolbarItem();
        private AssistViewFooterToolbarItem attachmentToolbarItem { get; set; } = new AssistViewFooterToolbarItem();
        private AssistViewFooterToolbarItem clearButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();
        private AssistViewFooterToolbarItem sendButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();
        private AssistViewFooterToolbarItem sttButtonToolbarItem { get; set; } = new AssistViewFooterToolbarItem();


        /// <summary>
        /// Keyed by prompt index: the alternative responses, which one is shown, and the first
        /// response for that prompt.
        /// </summary>
        private Dictionary<int, List<string>> regeneratedResponses = new Dictionary<int, List<string>>();
        private Dictionary<int, int> currentRegeneratedIndex = new Dictionary<int, int>();
        private Dictionary<int, string> originalResponses = new Dictionary<int, string>();
        /// <summary>
        /// A value of -1 means no prompt is being regenerated at the moment.
        /// </summary>
        private int regeneratingPromptIndex = -1;

        /// <summary>
        /// Matches a paired tag with the same name on both ends (the \1 backreference) or a
        /// self-closing tag. Singleline lets the content span line breaks, and IgnoreCase lets the
        /// [a-z] name also match upper-case tags.
        /// </summary>
        private static Regex HtmlTagRegex = new Regex(
            @"<([a-z][a-z0-9]*)\b[^>]*>(.*?)</\1>|<([a-z][a-z0-9]*)\b[^>]*/>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// Requests a re-render of the component through its dispatcher.
        /// </summary>
        internal async Task StateHasChanged()
        {
            // Sends the base re-render through InvokeAsync so it runs on the renderer's dispatcher
            // even when called from a JS interop or upload callback thread.
            await InvokeAsync(base.StateHasChanged).ConfigureAwait(true);
        }

        /// <summary>
        /// Builds one attachment chip. fileData may be null; the default index of -1 means no
        /// position, and isForFooter adds the remove icon used in the input area.
        /// </summary>
        private RenderFragment FileContent(FileInfo fileData = null, int index = -1, bool isForFooter = false) => builder =>
                {
                    // Sequence numbers come from a running counter, so they stay stable only while
                    // the branches below emit the same elements in the same order for a given
                    // state.
                    int fileModeIndex = 0;
                    string Id = fileData?.Id ?? string.Empty;
                    AttachmentDetails? attachment;
                    // A file with no progress entry leaves attachment null and keeps the plain
                    // progress style.
                    fileUploadProgress.TryGetValue(Id, out attachment);
                    string progressClass = attachment?.IsFailed == true ? "e-assist-progress-fill e-assist-upload-failed" : "e-assist-progress-fill";
                    builder.OpenElement(fileModeIndex++, "div");
                    builder.AddAttribute(fileModeIndex++, "class", "e-assist-uploaded-file-item");
                    // The null-forgiving operator only quiets the compiler; with a null fileData
                    // the click handler still gets null.
                    builder.AddAttribute(fileModeIndex++, "onclick", EventCallback.Factory.Create(this, () => HandleAttachmentClick(fileData!, index)));

                    // The custom template is used only when a file is present; otherwise the
                    // default icon, name and size markup renders.
                    if (AttachmentTemplate != null && fileData != null)
                    {
                        AssistViewAttachmentTemplateContext context = new AssistViewAttachmentTemplateContext()
                        {
                            SelectedFile = fileData
                        };
                        builder.AddContent(fileModeIndex++, AttachmentTemplate(context));
                    }
                    else
                    {
                        builder.OpenElement(fileModeIndex++, "div");
                        builder.AddAttribute(fileModeIndex++, "class", "e-assist-file-icon-svg");
                        builder.AddContent(fileModeIndex++, interactiveChatBase.RenderFileTypeSvg(fileData?.Name));
                        builder.CloseElement();
                        builder.OpenElement(fileModeIndex++, "div");
                        builder.AddAttribute(fileModeIndex++, "class", "e-assist-file-details");
                        builder.OpenElement(fileModeIndex++, "span");
                        builder.AddAttribute(fileModeIndex++, "class", "e-assist-file-name");
                        builder.AddContent(fileModeIndex++, fileData?.Name ?? string.Empty);
                        builder.CloseElement();
                        builder.OpenElement(fileModeIndex++, "span");
                        builder.AddAttribute(fileModeIndex++, "class", "e-assist-file-size");
                        // Size is in bytes, shown in KB with two decimals: 2560 bytes gives "2.50
                        // KB". A null file gives " KB".
                        builder.AddContent(fileModeIndex++, $"{(fileData is null ? null : fileData.Size / 1024d):F2} KB");
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // The progress bar shows only while the file has an entry in
                    // fileUploadProgress; an empty Id never gets one.
                    if (!string.IsNullOrEmpty(Id) && fileUploadProgress.TryGetValue(Id, out var details))
                    {
                        builder.OpenElement(fileModeIndex++, "div");
                        builder.AddAttribute(fileModeIndex++, "class", "e-assist-progress-bar");
                        builder.OpenElement(fileModeIndex++, "div");
                        builder.AddAttribute(fileModeIndex++, "id", $"e-assist-progress-{fileData?.Name}");
                        builder.AddAttribute(fileModeIndex++, "class", progressClass);
                        // Width is passed through data-sf-style, not a style attribute, and is
                        // applied on the client. For example, 40 renders "width: 40%;".
                        builder.AddAttribute(fileModeIndex++, "data-sf-style", $"width: {details.ProgressPercent}%;");
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // The remove icon appears only on footer chips, never on chips already sent
                    // with a message.
                    if (isForFooter)
                    {
                        builder.OpenElement(fileModeIndex++, "span");
                        builder.AddAttribute(fileModeIndex++, "class", "e-icons e-assist-clear-icon");
                        builder.AddAttribute(fileModeIndex++, "role", "button");
                        builder.AddAttribute(fileModeIndex++, "aria-label", "Clear file");
                        builder.AddAttribute(fileModeIndex++, "tabindex", "-1");
                        builder.AddAttribute(fileModeIndex++, "onclick", EventCallback.Factory.Create(this, () => RemoveFile(fileData!)));
                        // Stopping propagation keeps the click on the remove icon from also firing
                        // the chip's attachment click. It also keeps mousedown and touchstart from
                        // reaching the parent.
                        builder.AddEventStopPropagationAttribute(fileModeIndex++, "onclick", true);
                        builder.AddEventStopPropagationAttribute(fileModeIndex++, "onmousedown", true);
                        builder.AddEventStopPropagationAttribute(fileModeIndex++, "ontouchstart", true);
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                };
    }

    /// <summary>
    /// Represents the object that holds the attachment settings for AIAssistView.
    /// </summary>
    public class AssistViewAttachmentSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether the file upload will be enabled or not.
        /// </summary>
        [Parameter] public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the URL endpoint to which the uploaded files will be saved.
        /// </summary>
        [Parameter]
        public string SaveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the URL endpoint from which the uploaded files will be removed.
        /// </summary>
        [Parameter]
        public string RemoveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the allowed file extensions for attachment.
        /// </summary>
        [Parameter]
        public string AllowedFileTypes { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the maximum file size (in bytes) for attachments.
        /// </summary>
        [Parameter] public double MaxFileSize { get; set; } = 2000000;

        /// <summary>
        /// Gets or sets the maximum number of attachments that can be added to a message.
        /// </summary>
        /// <remarks>Use this property to limit the number of attachments a user can include in a single
        /// message.</remarks>
        [Parameter] public int MaximumCount { get; set; } = 10;

        /// <summary>
        /// Used inside the component to override MaximumCount without a parameter round-trip.
        /// </summary>
        internal void UpdateAttachmentCount(int Count)
        {
            MaximumCount = Count;
        }
    }

    /// <summary>
    /// Defines the context available in the AttachmentSettings Template.
    /// </summary>
    public class AssistViewAttachmentTemplateContext
    {
        /// <summary>
        /// Gets or sets the file that the user has selected...
        /// </summary>
        public FileInfo? SelectedFile { get; set; }
    }

    /// <summary>
    /// Defines the properties of a prompt.
    /// </summary>
    public class AssistViewPrompt
    {
        /// <summary>
        /// Gets or sets the prompt for an AI Assist View
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the response for an AI Assist View
        /// </summary>
        public string Response { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the feedback of the users response for the prompt of the AIAssistview.
        /// </summary>
        public bool? IsResponseHelpful { get; set; } = null;

        /// <summary>
        /// Gets or sets the list of attachments for the current prompt of the AIAssistView.
        /// </summary>
        public List<FileInfo>? AttachedFiles { get; set; }

        /// <summary>
        /// Gets or sets the collection of alternative responses generated for a given input prompt when Response Regeneration and
        /// Multiple Response Navigation are configured.
        /// </summary>
        public List<string>? RegeneratedResponses { get; set; }
    }

    /// <summary>
    /// Provides context information for rendering a prompt item template.
    /// </summary>
    /// <remarks>Use this type to supply data to custom prompt item templates when rendering lists or menus
    /// that display prompt suggestions with optional attachments and actions.</remarks>
    public class PromptItemTemplateContext
    {
        /// <summary>
        /// Toolbar items to render for this prompt; null when none are supplied.
        /// </summary>
        public List<AssistViewToolbarItem>? ToolbarItems { get; set; }

        /// <summary>
        /// Gets or sets the prompt text to display to the user.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the index position of the item within its parent collection.
        /// </summary>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the collection of files that have been attached to the current item.
        /// </summary>
        public List<FileInfo>? AttachedFiles { get; set; }
    }

    /// <summary>
    /// Provides context information for rendering a response item template within the AIAssistView component.
    /// </summary>
    public class ResponseItemTemplateContext
    {
        /// <summary>
        /// Gets or sets the toolbar items associated with the current AI response.
        /// </summary>
        public List<AssistViewToolbarItem>? ToolbarItems { get; set; }

        /// <summary>
        /// Gets or sets the prompt text used to generate the AI response.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the AI assistant's response to the current prompt.
        /// </summary>
        public string Response { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the zero-based index of the current response within the conversation history.
        /// </summary>
        public int Index { get; set; } = -1;
    }

    /// <summary>
    /// Provides context information for rendering a template for a prompt suggestion item in the AIAssistView component.
    /// </summary>
    public class PromptSuggestionItemTemplateContext
    {
        /// <summary>
        /// Gets or sets the zero-based index of the current item within the prompt suggestions collection.
        /// </summary>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the text of the current prompt suggestion.
        /// </summary>
        public string PromptSuggestion { get; set; } = string.Empty;
    }

    /// <summary>
    /// Defines event data for the attachment item click event.
    /// </summary>
    public class AttachmentClickEventArgs
    {
        /// <summary>
        /// Gets the info of the selected file.
        /// </summary>
        public FileInfo? SelectedFile { get; set; }
    }

    /// <summary>
    /// Defines event data for the upload action beginning event.
    /// </summary>
    public class AttachmentUploadReadyEventArgs : BeforeUploadEventArgs
    {
        /// <summary>
        /// Copies the fields of the base event args. A null source gives null data with Cancel and
        /// WithCredentials false.
        /// </summary>
        public AttachmentUploadReadyEventArgs(BeforeUploadEventArgs src)
        {
            FilesData = src?.FilesData;
            CustomFormData = src?.CustomFormData;
            Cancel = src?.Cancel ?? false;
            WithCredentials = src?.WithCredentials ?? false;
            CurrentRequest = src?.CurrentRequest;
        }
    }

    /// <summary>
    /// Represents the data associated with a prompt request event in the AIAssistView component.
    /// </summary>
    public class AssistViewPromptRequestedEventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the prompt request should be canceled before execution.
        /// Set this property to <see langword="true"/> to prevent the operation from proceeding.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets the response returned by the AIAssistView after processing the current prompt.
        /// </summary>
        /// <remarks>Use this property to access the assistant's reply to the most recent prompt during
        /// an interaction. The value may be null or empty if no response has been received yet.</remarks>
        public string? Response { get; set; }

        /// <summary>
        /// Gets the collection of toolbar items that are included in the response returned by the AIAssistView.
        /// </summary>
        public List<AssistViewToolbarItem>? ResponseToolbarItems { get; set; }

        /// <summary>
        /// Gets the prompt text associated with the current AI assist interaction.
        /// </summary>
        /// <remarks>Use this property to retrieve the prompt that will be provided to the AI assistant
        /// for generating a response. The value can be null if no prompt has been set for the interaction.</remarks>
        public string? Prompt { get; set; }
        /// <summary>
        /// Gets the collection of prompt suggestions to display in the AIAssistView.
        /// </summary>
        public List<string>? PromptSuggestions { get; set; }

        /// <summary>
        /// Gets or sets the collection of files that should be attached to the current prompt request.
        /// </summary>
        public List<FileInfo>? AttachedFiles { get; set; }
    }

    /// <summary>
    /// Represents the event data for a toolbar item click event in the AIAssistView component.
    /// </summary>
    public class AssistViewToolbarItemClickedEventArgs
    {
        /// <summary>
        /// Gets or sets the AssistViewToolbarItem that was clicked.
        /// </summary>
        public AssistViewToolbarItem? Item { get; set; }

        /// <summary>
        /// Gets the index of the response or prompt associated with the toolbar item click event.
        /// </summary>
        public int DataIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the mouse event information raised for the current operation.
        /// </summary>
        public MouseEventArgs? Event { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the operation should be canceled.
        /// </summary>
        public bool Cancel { get; set; } = false;
    }
    /// <summary>
    /// Defines event data for the ResponseStopped event.
    /// </summary>
    public class ResponseStoppedEventArgs
    {
        /// <summary>
        /// Gets or sets the prompt associated with the ChatUI.
        /// </summary>
        public string? Prompt { get; set; }

        /// <summary>
        /// Gets the index of the prompt associated with the event.
        /// </summary>
        public int DataIndex { get; set; } = -1;
    }

    /// <summary>
    /// Child settings component that passes its attachment options to the enclosing SfChatUI. It
    /// also cascades itself to its own children.
    /// </summary>
    public class ChatUIAttachment : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the parent ChatUI component instance.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI? Parent { get; set; }

        /// <summary>
        /// Gets or sets the content of the component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the component is enabled.
        /// </summary>
        [Parameter] public bool Enable { get; set; } = false;

        /// <summary>
        /// Gets or sets the URL for saving the uploaded files.
        /// </summary>
        [Parameter] public string SaveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the URL for removing the uploaded files.
        /// </summary>
        [Parameter] public string RemoveUrl { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the physical path of the uploaded files.
        /// </summary>
        [Parameter] public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the format in which the file to be saved.
        /// </summary>
        [Parameter] public SaveFormat SaveFormat { get; set; }

        /// <summary>
        /// Gets or sets the maximum file size in bytes.
        /// </summary>
        [Parameter] public double MaxFileSize { get; set; } = 30000000;

        /// <summary>
        /// Gets or sets the allowed file types for upload.
        /// </summary>
        [Parameter] public string AllowedFileTypes { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether drag and drop is allowed.
        /// </summary>
        [Parameter] public bool AllowDragAndDrop { get; set; } = true;

        /// <summary>
        /// Gets or sets the maximum number of files that can be uploaded.
        /// </summary>
        [Parameter] public int MaximumCount { get; set; } = 10;

        /// <summary>
        /// Gets or sets the attachment template that defines how each uploaded file is displayed within the Chat UI.
        /// This template allows you to customize the presentation of attachments such as file name, icon, thumbnail, or additional metadata.
        /// </summary>
        [Parameter] public RenderFragment<AttachmentTemplateContext>? AttachmentTemplate { get; set; }

        /// <summary>
        /// Last settings snapshot sent to the parent; null until the first OnParametersSet.
        /// </summary>
        private AttachmentSettingsModelState? lastAttachmentSettingsState;

        /// <summary>
        /// Updates the maximum number of attachments that can be added to a message.
        /// </summary>
        /// <param name="Count">&gt;The maximum number of attachments allowed per message. </param>
        internal void UpdateAttachmentCount(int Count)
        {
            MaximumCount = Count;
        }

        /// <summary>
        /// Handles actions after parameters are set during component initialization.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // Null strings become empty, so null and "" count as the same setting and cause no
            // extra update.
            var currentState = new AttachmentSettingsModelState(
                Enable, SaveUrl ?? string.Empty, RemoveUrl ?? string.Empty, Path ?? string.Empty,
                SaveFormat, MaxFileSize, AllowedFileTypes ?? string.Empty, AllowDragAndDrop, MaximumCount);

            // The parent is notified only when some value changed, so a re-render with the same
            // parameters does not push the same settings again.
            if (!EqualityComparer<AttachmentSettingsModelState>.Default.Equals(lastAttachmentSettingsState, currentState))
            {
                lastAttachmentSettingsState = currentState;
                Parent?.UpdateAttachmentSettingsFromChild(this, currentState);
            }
        }

        /// <summary>
        /// Registers this instance with the parent once at start-up. Later changes go through
        /// OnParametersSet.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (Parent != null)
            {
                await Parent.UpdateAttachmentSettings(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Releases the resources used by the component when it is being disposed.
        /// </summary>
        /// <param name="disposing">&gt;Indicates whether the method is called from Dispose. </param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Clears references to the parent and content so a disposed child holds nothing
                // alive.
                Parent = null;
                ChildContent = null;
            }
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Cascades this instance so nested components can reach their settings container.
            __builder.OpenComponent<CascadingValue<ChatUIAttachment>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(3, ChildContent);
            }
            ));
            __builder.CloseComponent();
        }
    }
}
