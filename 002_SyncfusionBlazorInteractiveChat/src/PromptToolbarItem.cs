/*
 * Registers a prompt toolbar item with the cascaded SfAIAssistView through
 * UpdatePromptToolbarViewTemplate during initialization, and releases its cascaded references on
 * disposal after the base class releases its own.
 */
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.InteractiveChat
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents an item displayed within the AssistView Prompt-Toolbar.
    /// </summary>
    public class PromptToolbarItem : AssistViewToolbarItem
    {
        [CascadingParameter]
        internal PromptToolbar? PromptToolbarParent { get; set; }

        [CascadingParameter]
        internal SfAIAssistView? PromptToolbarBaseParent { get; set; }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // The base initializer is not called, so this item reaches the AssistView only through
            // the prompt-toolbar path, never through UpdateAssistToolbarItemViewTemplate.
            if (PromptToolbarBaseParent != null)
            {
                await PromptToolbarBaseParent.UpdatePromptToolbarViewTemplate(this).ConfigureAwait(true);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                PromptToolbarParent = null;
                PromptToolbarBaseParent = null;
            }
        }
    }
}
