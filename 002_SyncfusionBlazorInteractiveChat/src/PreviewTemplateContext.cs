using System;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    ///  A context for preview of file in AIAssistView.
    /// </summary>
    public class PreviewTemplateContext
    {
        /// <summary>
        /// Provides preview file information to render a preview file in template.
        /// </summary>
        public FileInfo? SelectedFile { get; set; }

        /// <summary>
        /// Provides the index value the selected file.
        /// </summary>
        public int Index { get; set; } = -1;
    }
}
