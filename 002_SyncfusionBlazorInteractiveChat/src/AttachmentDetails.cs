namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Per-file upload state; IsFailed and IsUploadSuccess are separate flags, so both can be false
    /// while an upload is still in progress.
    /// </summary>
    internal class AttachmentDetails
    {
        /// <summary>
        /// Gets or sets the progress percent of the attachment details.
        /// </summary>
        public double ProgressPercent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Attachment is failed uploading.
        /// </summary>
        public bool IsFailed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the upload is successful.
        /// </summary>
        public bool IsUploadSuccess { get; set; }
    }
}
