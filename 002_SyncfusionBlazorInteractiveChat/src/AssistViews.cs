using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the container that holds the <see cref="AssistView"/> components of the AI Assist view.
    /// </summary>
    public class AssistViews : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the reference to the parent <see cref="SfAIAssistView"/> component.
        /// </summary>
        /// <remarks>
        /// This property is automatically populated when the component is rendered within a cascading context.
        /// Do not set this property manually; it is intended for internal framework use to establish parent-child relationships.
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
        /// Only calls the base initialization. The container does not register with the parent;
        /// each nested AssistView registers itself instead.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Releases the parent and child content references on an explicit dispose, after the base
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
        /// Cascades this container so nested AssistView components receive it as their Parent. The
        /// sequence numbers are fixed literals so the renderer can diff the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            builder.OpenComponent<CascadingValue<AssistViews>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
