using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Inline Toolbar
    /// </summary>
    public class InlineToolbar : OwningComponentBase
    {
        /// <summary>
        /// Gets or sets the position of the toolbar in the inline AI Assist.
        /// </summary>
        [Parameter]
        public ToolbarPosition ToolbarPosition { get; set; }

        /// <summary>
        /// When the item in Inline Toolbar is clicked.
        /// </summary>
        [Parameter]
        public EventCallback<ToolbarItemClickEventArgs> ItemClick { get; set; }

        /// <summary>
        /// Gets or sets a value The inline toolbar that can be called for additionally rendering the modern ui with it.
        /// </summary>
        [CascadingParameter]
        internal SfInlineAIAssist? BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the content to be rendered inside the inline AI assist component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment ChildContent { get; set; } = default!;

        /// <summary>
        /// Starts at the enum default, so a toolbar whose position is the default is not re-sent on
        /// the first parameter set; OnInitializedAsync covers that first registration.
        /// </summary>
        private ToolbarPosition lastPosition;

        /// <summary>
        /// Initial registration with the parent happens regardless of position.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                await BaseParent.UpdateFooterToolbar(this).ConfigureAwait(true);
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            // Re-registers only when the position changes, to avoid updating the parent footer on
            // every parameter pass; changes to other parameters are not pushed here.
            if (BaseParent != null && lastPosition != this.ToolbarPosition)
            {
                 lastPosition = this.ToolbarPosition;
                 await BaseParent.UpdateFooterToolbar(this).ConfigureAwait(true); 
            }
        }

        /// <summary>
        /// Clears the parent and content references after base disposal so the toolbar keeps
        /// neither reachable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                BaseParent = null;
                ChildContent = null;
            }
        }

        /// <summary>
        /// Cascades this toolbar to its child content so nested toolbar items can register against
        /// it.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<InlineToolbar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }
}
