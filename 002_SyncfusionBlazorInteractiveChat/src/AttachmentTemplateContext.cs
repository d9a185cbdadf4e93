using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// A context for rendering an attached file in a template.
    /// </summary>
    public class AttachmentTemplateContext
    {
        /// <summary>
        /// Provides the information of the attached file to render in the template.
        /// </summary>
        public FileInfo? SelectedFile { get; set; }

        /// <summary>
        /// Provides the index value of the attached file.
        /// </summary>
        public int Index { get; set; } = -1;
    }
}
