/*
 * Registers a response toolbar item with the cascaded SfAIAssistView through
 * UpdateResponseToolbarViewTemplate during initialization, and releases its cascaded references on
 * disposal after the base class releases its own.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents an item displayed within the AssistView Response-Toolbar.
    /// </summary>
    public class ResponseToolbarItem : AssistViewToolbarItem
    {
        [CascadingParameter]
        internal PromptToolbar? ResponseToolbarParent { get; set; }

        [CascadingParameter]
        internal SfAIAssistView? ResponseToolbarBaseParent { get; set; }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // The base initializer is not called, so this item reaches the AssistView only through
            // the response-toolbar path, never through UpdateAssistToolbarItemViewTemplate.
            if (ResponseToolbarBaseParent != null)
            {
                await ResponseToolbarBaseParent.UpdateResponseToolbarViewTemplate(this).ConfigureAwait(true);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                ResponseToolbarParent = null;
                ResponseToolbarBaseParent = null;
            }
        }
    }
}
