using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Holds the settings of the footer toolbar and registers them with the enclosing
    /// SfAIAssistView. It also cascades itself to the footer toolbar items it contains.
    /// </summary>
    public class AssistViewFooterToolbar : OwningComponentBase
    {
        /// <summary>
        /// Gets or sets a reference to the parent <see cref="SfAIAssistView"/> component.
        /// </summary>
        /// <remarks>
        /// This property is intended for internal use only and allows the child component to access or interact with its parent component.
        /// Do not set this property from application code.
        /// </remarks>
        [CascadingParameter]
        internal SfAIAssistView? BaseParent { get; set; }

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
        /// Gets or sets the position of the toolbar within the component.
        /// </summary>
        /// <remarks>
        /// The toolbar can be positioned either above the input area or below it. By default the toolbar is located below the input.
        /// </remarks>
        /// <include file='../docs/AssistView-doc.xml' path='Root/Members/Member[@name="ToolbarPosition"]/Docs/*' />
        [Parameter]
        public ToolbarPosition ToolbarPosition { get; set; }

        /// <summary>
        /// Occurs when the user clicks a footer toolbar item.
        /// </summary>
        /// <example>
        /// <code>
        /// &lt;AssistView&gt;
        ///     &lt;AssistViewFooterToolbar&gt;
        ///         &lt;AssistViewFooterToolbarItem Type="InputItemType.Button" Tooltip="New Chat" IconCss="bi bi-chat-left-text-fill" Align="ItemAlign.Right"/&gt;
        ///     &lt;/AssistViewFooterToolbar&gt;
        /// &lt;/AssistView&gt;
        /// </code>
        /// </example>
        [Parameter]
        public EventCallback<AssistViewToolbarItemClickedEventArgs> ItemClick { get; set; }

        /// <summary>
        /// Holds the ToolbarPosition last pushed to the parent, so a re-registration only happens
        /// when the position actually changes. Its initial value is the enum default.
        /// </summary>
        private ToolbarPosition lastPosition;

        /// <summary>
        /// Registers the footer toolbar with the parent once, when it is first created.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                // ConfigureAwait(true) keeps the continuation on the Blazor renderer context.
                await BaseParent.UpdateFooterToolbar(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Re-registers only when ToolbarPosition differs from the last value sent. Other parameter
        /// changes, such as ItemClick, are not forwarded from here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            // On the first parameter pass lastPosition still holds the enum default. If a
            // non-default position is set at that point, a second UpdateFooterToolbar call follows
            // the one made during initialization.
            if (BaseParent != null && lastPosition != this.ToolbarPosition)
            {
                // The stored value is updated before awaiting, so a parameter pass arriving during
                // the await sees the new position and does not register again.
                lastPosition = this.ToolbarPosition;
                await BaseParent.UpdateFooterToolbar(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Drops the parent and child content references on an explicit dispose, after the base
        /// class has been disposed.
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
        /// Cascades this toolbar instance to nested items through a typed CascadingValue. The
        /// sequence numbers are fixed literals so the renderer can diff the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            builder.OpenComponent<CascadingValue<AssistViewFooterToolbar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
