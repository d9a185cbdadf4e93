using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Registers itself with the enclosing SfChatUI as its header toolbar, then cascades itself so
    /// nested HeaderToolbarItem components get it as Parent.
    /// </summary>
    public class HeaderToolbar : SfOwningComponentBase
    {
        /// <summary>
        /// content for ChatUI Header Toolbar
        /// </summary>
        [CascadingParameter] internal SfChatUI? Parent { get; set; }

        /// <summary>
        /// Gets or sets the content of the component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; } = null;

        /// <summary>
        /// Gets or sets the event callback invoked when a toolbar item is clicked.
        /// </summary>
        [Parameter] public EventCallback<ChatToolbarItemClickedEventArgs> ItemClicked { get; set; }

        /// <summary>
        /// Gets or sets the width of the header toolbar.
        /// </summary>
        [Parameter] public string? Width { get; set; } = "auto";
        /// <summary>
        /// Handles actions after parameters are set during component initialization.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (Parent != null)
            {
                // Registration runs once at start-up; later parameter changes are not pushed to
                // the parent from this class.
                await Parent.UpdateChatHeaderToolbar(this).ConfigureAwait(true);
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Drops the references to the parent and content when disposed.
                Parent = null;
                ChildContent = null;
            }
        }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Child items receive this instance through the cascade as their Parent.
            __builder.OpenComponent<CascadingValue<HeaderToolbar>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(3, ChildContent);
            }
            ));
            __builder.CloseComponent();
        }
    }
}
