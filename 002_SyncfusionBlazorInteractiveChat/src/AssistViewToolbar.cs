using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Holds the header toolbar settings and registers them with the enclosing SfAIAssistView. It
    /// also cascades itself to the toolbar items nested inside it.
    /// </summary>
    public class AssistViewToolbar : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets a reference to the parent <see cref="SfAIAssistView"/> component.
        /// </summary>
        /// <remarks>
        /// This property is intended for internal use only and allows the child component to access or interact with its parent component.
        /// Do not set this property from application code.
        /// </remarks>
        [CascadingParameter]
        internal SfAIAssistView? Parent { get; set; }

        /// <summary>
        /// Gets or sets the content to be rendered inside the component.
        /// </summary>
        /// <remarks>
        /// This property is typically used to specify additional markup or content within the component's root element. If no content is provided, the component may render with its default appearance.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the action to be performed when a toolbar item is clicked.
        /// </summary>
        /// <value>Returns the click action of a toolbar item.</value>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClicked { get; set; }

        /// <summary>
        /// Registers the toolbar with the parent only once, at initialization. A later change to
        /// ItemClicked is not forwarded from here.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (Parent != null)
            {
                // ConfigureAwait(true) keeps the continuation on the Blazor renderer context.
                await Parent.UpdateAIAssistToolbarView(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Clears the parent and child content references on an explicit dispose, after the base
        /// class has been disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                Parent = null;
                ChildContent = null;
            }
        }

        /// <summary>
        /// Cascades this toolbar instance so nested items can reach it. The sequence numbers are
        /// fixed literals so the renderer can diff the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            builder.OpenComponent<CascadingValue<AssistViewToolbar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
