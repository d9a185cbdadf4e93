using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the chat UI component.
    /// </summary>
    public partial class SfChatUI : SfBaseComponent
    {
        #region Fields

        /// <summary>
        /// Stores the identifier of the current attachment.
        /// </summary>
        private string attachmentID = string.Empty;

        /// <summary>
        /// Gets or sets the toolbar items shown in the header.
        /// </summary>
        internal List<HeaderToolbarItem> chatToolbarItems { get; set; } = new List<HeaderToolbarItem>();

        /// <summary>
        /// Gets or sets the toolbar items shown for message options.
        /// </summary>
        internal List<MessageToolbarItem> messageOptionsToolbarItems { get; set; } = new List<MessageToolbarItem>();

        private string containerClass = string.Empty;

        /// <summary>
        /// Stores the text shown while users are typing.
        /// </summary>
        private string typingUsersTemplate = string.Empty;

        private string textAreaValue = string.Empty;
        private string dataId = string.Empty;
        private string chatUiStyles = string.Empty;

        /// <summary>
        /// Represents the typing suggestions element identifier.
        /// </summary>
        private string typingSuggestionsID = string.Empty;

        private string fabTargetID = string.Empty;

        /// <summary>
        /// Stores the messages grouped for rendering.
        /// </summary>
        private List<System.Collections.Generic.List<ChatMessage>> groupedMessages = new List<List<ChatMessage>>();

        private string dropdownButtonClass = "e-arrowdown-hide";
        private string suggestionsClass = "e-show-suggestions";

        /// <summary>
        /// Stores the messages rendered by the component.
        /// </summary>
        private List<ChatMessage> messages { get; set; } = new List<ChatMessage>();

        /// <summary>
        /// Stores the CSS class of the footer.
        /// </summary>
        private string FooterClass { get; set; } = "e-footer";

        /// <summary>
        /// Stores the model of the currently replied message.
        /// </summary>
        private MessageReplyModel footerRepliedMessage { get; set; } = new MessageReplyModel();

        /// <summary>
        /// Stores the state of the previously pinned toolbar.
        /// </summary>
        private MessageToolbarItem previousPinnedToolbar { get; set; } = new MessageToolbarItem();

        /// <summary>
        /// Grouped Tool bar items that are displayed for each message.
        /// </summary>
        private List<System.Collections.Generic.List<System.Collections.Generic.List<MessageToolbarItem>>> GroupedToolbarItems { get; set; } = new();

        /// <summary>
        /// Represents a collection of chat messages along with their corresponding toolbar item groups.
        /// </summary>
        private ChatData LoadingGroupedMessageAndToolbar { get; set; } = new ChatData();

        /// <summary>
        /// Collection of files selected for attachment.
        /// </summary>
        private List<Syncfusion.Blazor.Inputs.FileInfo> UploadedFiles { get; set; } = new List<Syncfusion.Blazor.Inputs.FileInfo>();

        /// <summary>
        /// Tracks the upload progress for each attachment.
        /// </summary>
        private Dictionary<string, AttachmentDetails> attachmentProgressMap = [];

        /// <summary>
        /// Stores the file upload failure text.
        /// </summary>
        private string uploadFailureText { get; set; } = string.Empty;

        /// <summary>
        /// Stores the multiplier value for calculating virtual row height.
        /// </summary>
        private int multiplier { get; set; } = 3;

        private int messageItemSize = 60;

        /// <summary>
        /// Gets or sets a unique identifier for the InteractiveChat component.
        /// </summary>
        [Parameter]
        public string ID { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the collection of chat messages to display in the chat area.
        /// </summary>
        [Parameter]
        public List<ChatMessage> Messages { get; set; } = new List<ChatMessage>();

        /// <summary>
        /// Gets or sets the current user sending messages.
        /// </summary>
        [Parameter]
        public UserModel User { get; set; } = new UserModel();

        /// <summary>
        /// Gets or sets the list of users currently typing.
        /// </summary>
        [Parameter]
        public List<UserModel> TypingUsers { get; set; } = new List<UserModel>();

        /// <summary>
        /// Gets or sets the timestamp format for message display.
        /// </summary>
        [Parameter]
        public string TimestampFormat { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the timestamp should be shown on messages.
        /// </summary>
        [Parameter]
        public bool ShowTimestamp { get; set; } = true;

        /// <summary>
        /// Gets or sets a value that defines the component's main text.
        /// This property is represented by the <see cref="HeaderText"/> property.
        /// </summary>
        /// <value>Defines header as text</value>
        [Parameter]
        public string HeaderText { get; set; } = "Chat";

        /// <summary>
        /// Gets or sets the height of the chat ui component.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the width of the chat ui component.
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets a CSS class for adding an icon into the component header.
        /// This can also be used for other button icon additions.
        /// </summary>
        [Parameter]
        public string HeaderIconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the placeholder text for the Chat UI.
        /// </summary>
        [Parameter]
        public string Placeholder { get; set; } = "Type your message…";

        /// <summary>
        /// Gets or sets a value that defines the CSS class of the chatUI root element.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a field to show header pane.
        /// The default value is true.
        /// </summary>
        [Parameter]
        public bool ShowHeader { get; set; } = true;

        /// <summary>
        /// Gets or sets a field to show footer pane.
        /// The default value is true.
        /// </summary>
        [Parameter]
        public bool ShowFooter { get; set; } = true;

        /// <summary>
        /// Gets or sets the list of suggestion messages available for quick responses in the chat interface.
        /// </summary>
        [Parameter]
        public List<string> Suggestions { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the character that triggers mention suggestions in the chat/footer editor.
        /// The default value is '@'.
        /// </summary>
        [Parameter]
        public char MentionChar { get; set; } = '@';

        /// <summary>
        /// Represents the data for a chat conversation, including the messages and toolbar items.
        /// </summary>
        private class ChatData
        {
            /// <summary>
            /// Gets or sets grouped message/toolbar pairs.
            /// </summary>
            public List<(List<ChatMessage> Messages, List<List<MessageToolbarItem>>? toolbarItems)> Data { get; set; } = new();
        }
        #endregion

        #region Attachment and Preview Functions

        /// <summary>
        /// Asynchronously loads and processes the selected files.
        /// </summary>
        /// <param name="FilesData">The collection file info.</param>
        private async Task LoadFiles(List<Inputs.FileInfo> FilesData)
        {
            for (int i = 0; i < FilesData.Count; i++)
            {
                //  Disable upload for files that fail size validation.
                if (IsSelectedFile(FilesData[i]) || IsFileMaxSizeFailure(FilesData[i]))
                {
                    // Skips files already in the selection and files that fail the size check.
                    // Such a file does not set isFilesSelected, gets no source and is never added
                    // to UploadedFiles.
                    continue;
                }
                isFilesSelected = true;
                var attachment = FilesData[i];
                if (!string.IsNullOrEmpty(chatAttachmentSettings?.Path))
                {
                    // With a configured path, the source is built as "path/name" with no browser
                    // call. For example, a path of "uploads" and a name of "a.png" give
                    // "uploads/a.png". The name is used as it stands.
                    attachment.FileSource = $"{chatAttachmentSettings.Path}/{attachment.Name}";
                }
                else
                {
                    // The script receives the component's dataId, the file's index in FilesData,
                    // the save format (Blob when no settings or format are given) and the file
                    // itself. It builds a URL from these.
                    var args = new Dictionary<string, object>
                    {
                        { "dataId", dataId },
                        { "currentFilePosition", i },
                        { "saveFormat", (chatAttachmentSettings?.SaveFormat ?? SaveFormat.Blob).ToString() },
                        { "fileData", attachment }
                    };

                    // One awaited interop call per file keeps the files in order. Each URL is
                    // assigned to its own file before the next call starts.
                    string? fileSourceUrl = await InvokeMethod<string>("sfBlazor.ChatUI.getURL", false, new object[] { args });

                    // When the script returns null or empty, FileSource keeps its earlier value,
                    // and the file is still added to UploadedFiles below.
                    if (!string.IsNullOrEmpty(fileSourceUrl))
                    {
                        attachment.FileSource = fileSourceUrl;
                    }
                }
                UploadedFiles.Add(attachment);
            }
        }

        private async Task ShowMediaPreviewFromKeyboardAsync(Inputs.FileInfo attachment,
                               int attachmentIndex,
                               bool fromFooter,
                               bool isKeyBoard)
        {
            // A click on an icon inside the attachment sets this flag so the same event does not
            // also open the preview. The flag is cleared here, so it suppresses only one call.
            if (_iconClickedWithinRender)
            {
                _iconClickedWithinRender = false;
                return;
            }
            showMediaPreview = true;
            previewingAttachment = attachment;
            previewingIndex = attachmentIndex;
            previewFromFooter = fromFooter;
            // Asks the next render to move focus into the preview overlay. This lets keyboard
            // users reach it without a pointer.
            shouldFocusOverlay = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Shows the upload limit failure text and closes the notice after a delay.
        /// </summary>
        private async Task ShowFileLimitFailure()
        {
            isFileFailure = true;
            uploadFailureText = Localizer?.GetText("ChatUI_FileUploadFailure") ?? $"Upload limit reached: Maximum {chatAttachmentSettings?.MaximumCount} files allowed. Remove extra files to proceed uploading.";
            // Fills the "{0}" placeholder with the configured maximum count. The fallback text has
            // no "{0}" because it interpolates the count directly, so this replace only changes
            // localized text.
            uploadFailureText = uploadFailureText.Replace("{0}", chatAttachmentSettings?.MaximumCount.ToString(CultureInfo.CurrentCulture), StringComparison.Ordinal);
            if (chatAttachmentSettings?.MaximumCount == 1)
            {
                // Singularizes the notice when exactly one file is allowed, for example "Maximum 1
                // files" becomes "Maximum 1 file". The ordinal replace acts on every "files"
                // substring in the text, not only the one after the count.
                uploadFailureText = uploadFailureText.Replace("files", "file", StringComparison.Ordinal);
            }
            // Keeps the notice visible for three seconds before it is closed. The caller's await
            // does not finish until this delay and the close have run.
            await Task.Delay(3000);
            HandleFileFailureClose();
        }

        /// <summary>
        /// Waits and finally removes the file failure modal.
        /// </summary>
        /// <param name="delayMs">The delay in milliseconds before the modal is removed.</param>
        private async Task CloseFileFailureAfterDelay(int delayMs)
        {
            // The finally block clears the notice even when the delay throws, for example a
            // negative delayMs other than -1. Without it the notice could stay on screen after a
            // failure.
            try
            {
                await Task.Delay(delayMs);
            }
            finally
            {
                isFileFailure = false;
                // Goes through InvokeAsync because this line can run after an await, off the
                // renderer's dispatcher.
                await InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region UI Event Handlers

        /// <summary>
        /// Method will invoke while clicking the copy button.
        /// </summary>
        /// <param name="currentMessage">The current chat message containing text or attachment to copy.</param>
        /// <returns>A task.</returns>
        private async Task OnToolbarItemClicked(ChatMessage currentMessage)
        {
            var args = new Dictionary<string, object>
            {
                { "dataId", dataId },
                { "attachment", currentMessage.AttachedFile! },
                { "textToCopy", GetMessageText(currentMessage, null!) },
            };

            await InvokeMethod("sfBlazor.ChatUI.handleCopySupport", new[] { args });
            // Sets the copied flag only after the copy script returns. The toolbar is rebuilt from
            // GetToolbarItems so the copy button shows its copied state.
            currentMessage.IsCopied = true;
            CurrentToolbarItems = GetToolbarItems();
            await InvokeAsync(StateHasChanged);
            // Shows the copied state for one second, then resets the flag and rebuilds the
            // toolbar. Each click runs its own timer, so two quick clicks reset the flag at
            // separate times.
            await Task.Delay(1000);
            currentMessage.IsCopied = false;
            CurrentToolbarItems = GetToolbarItems();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Pins the given message, unpinning any previously pinned message.
        /// </summary>
        /// <param name="currentMessage">The chat message being pinned.</param>
        /// <returns>A task.</returns>
        private async Task PinMessage(ChatMessage currentMessage)
        {
            IsPinned = true;

            // Unpin the previously pinned message
            if (PinnedMessageModel != null)
            {
                // The earlier message is unpinned before the new one is pinned, so at most one
                // message has IsPinned set. Pinning the message that is already pinned clears it
                // first, then sets it again.
                PinnedMessageModel.IsPinned = false;
            }

            // Pin the new message
            currentMessage.IsPinned = true;
            // Keeps a reference to the pinned message object itself. Later changes to that message
            // are visible through PinnedMessageModel.
            PinnedMessageModel = currentMessage;

            // Refresh TB
            CurrentToolbarItems = GetToolbarItems();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Unpins the currently pinned message.
        /// </summary>
        /// <returns>A task.</returns>
        private async Task UnpinMessage()
        {
            // Unpin the message (revert to default).
            IsPinned = false;
            // Checks for null so unpinning when nothing is pinned only resets the component flag
            // and the toolbar.
            if (PinnedMessageModel != null)
            {
                PinnedMessageModel.IsPinned = false;
            }
            // Drops the reference so the next PinMessage call has nothing left to unpin.
            PinnedMessageModel = null;
            CurrentToolbarItems = GetToolbarItems();
            await InvokeAsync(StateHasChanged);
        }

        #endregion
    }
}
