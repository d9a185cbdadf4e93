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
    /// Registers itself with the enclosing SfChatUI as its message toolbar, then cascades itself to
    /// nested MessageToolbarItem components.
    /// </summary>
    public class MessageToolbar : SfOwningComponentBase
    {
        /// <summary>
        /// Gets or sets the content of the component.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; } = null;

        [CascadingParameter] internal SfChatUI? Parent { get; set; }
        /// <summary>
        /// Gets or sets the event callback invoked when a message toolbar item is clicked.
        /// </summary>
        [Parameter] public EventCallback<MessageToolbarItemClickedEventArgs> ItemClicked { get; set; }

        /// <summary>
        /// Gets or sets the width of the message toolbar.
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
                // Called once at start-up; parameter changes after that are not sent again from
                // here.
                await Parent.UpdateMessageToolbar(this).ConfigureAwait(true);
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Releases the parent and content references on dispose.
                Parent = null;
                ChildContent = null;
            }
        }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Nested items get this instance as their Parent through the cascade.
            __builder.OpenComponent<CascadingValue<MessageToolbar>>(0);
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
