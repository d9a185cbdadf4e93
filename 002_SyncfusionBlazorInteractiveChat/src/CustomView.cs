using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a customizable view within the AI Assist View component.
    /// </summary>
    public class CustomView : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the text that appears in the header of the custom view.
        /// </summary>
        [Parameter]
        public string Header { get; set; } = string.Empty;

        /// <summary>
        /// Holds the parent AssistViews component instance.
        /// </summary>
        [CascadingParameter]
        internal AssistViews? Parent { get; set; }

        /// <summary>
        /// Specifies the custom icon CSS class to be applied to the view.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the template for customizing the content area of the AssistView view.
        /// </summary>
        [Parameter]
        public RenderFragment? ViewTemplate { get; set; }

        [CascadingParameter]
        internal SfAIAssistView? BaseParent { get; set; }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // Base initialization completes before this view is handed to the AssistView for
            // registration.
            await base.OnInitializedAsync().ConfigureAwait(true);
            // The view registers only when an SfAIAssistView cascades down. Otherwise it does
            // nothing.
            if (BaseParent != null)
            {
                await BaseParent.UpdateCustomViewProperties(this).ConfigureAwait(true);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Dropping the parent references lets the AssistView be released after this view is
            // disposed.
            base.Dispose(disposing);
            if (disposing)
            {
                Parent = null;
                BaseParent = null;
            }
        }
    }
}
