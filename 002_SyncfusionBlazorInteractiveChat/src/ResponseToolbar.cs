using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// This component holds response toolbar settings and cascades itself to nested items. It
    /// renders only its child content.
    /// </summary>
    public class ResponseToolbar : SfOwningComponentBase
    {
        [CascadingParameter]
        internal AssistView? Parent { get; set; }

        [CascadingParameter]
        internal SfAIAssistView? BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="RenderFragment"/> used to render its child content.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Fires after click action on assist view toolbar item.
        /// </summary>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClicked { get; set; }

        /// <summary>
        /// Gets or sets the width of the AssistView response-Toolbar.
        /// Default: "auto"
        /// </summary>
        [Parameter]
        public string Width { get; set; } = "auto";

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // The toolbar registers with the AssistView after its own initialization. It does
            // nothing when there is no enclosing SfAIAssistView.
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                await BaseParent.UpdateResponseToolbarView(this).ConfigureAwait(true);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Clearing these references drops links to the parent tree and the child markup
                // once the component is disposed.
                Parent = null!;
                BaseParent = null;
                ChildContent = null!;
            }
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The toolbar cascades itself to nested items. The sequence numbers 0 to 3 must stay
            // fixed for render diffing.
            builder.OpenComponent<CascadingValue<ResponseToolbar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)((RenderTreeBuilder childBuilder) =>
            {
                childBuilder.AddContent(3, ChildContent);
            }));
            builder.CloseComponent();
        }
    }
}
