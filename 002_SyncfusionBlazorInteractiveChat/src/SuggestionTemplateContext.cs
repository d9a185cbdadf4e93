namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides context information for suggestion templates, including index and suggestion text.
    /// </summary>
    public class SuggestionTemplateContext
    {
        /// <summary>
        /// Gets or sets the zero-based index of the suggestion.
        /// </summary>
        public int Index { get; set; } = -1;

        /// <summary>
        /// Gets or sets the suggestion text.
        /// </summary>
        public string Suggestions { get; set; } = string.Empty;
    }
}
