using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the command menu of the inline AI assist component.
    /// </summary>
    public class CommandMenu : OwningComponentBase
    {
        /// <summary>
        /// Gets or sets a collection or list of items representing commands when the InlineAIAssist rendered. Each item typically contains
        /// properties such as command name, icon, and description.
        /// </summary>
        [Parameter]
        public List<CommandItem> Commands { get; set; } = new List<CommandItem>();

        /// <summary>
        /// Specifies the width of the popup area where the inline AI assist operates.
        /// </summary>
        [Parameter]
        public string PopupWidth { get; set; } = string.Empty;

        /// <summary>
        /// Sets the height of the popup area where suggestions or assistance are displayed.
        /// </summary>
        [Parameter]
        public string PopupHeight { get; set; } = "auto";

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
        /// Gets or sets a value. It is an EventCallback for when the ItemSelect.
        /// </summary>
        [Parameter]
        public EventCallback<CommandItemSelectEventArgs> ItemSelect { get; set; }

        /// <summary>
        /// Registers this menu with the parent inline assist once on creation; without a cascading
        /// parent the menu has no effect.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                await BaseParent.UpdateCommandSettings(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Pushes settings to the parent on every parameter set, with no change check, so each
        /// parent re-render sends the command settings again.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);

                if (BaseParent != null)
                {
                    await BaseParent.UpdateCommandSettings(this).ConfigureAwait(true);
                }
            }

        /// <summary>
        /// Base disposal runs first; references to the parent and content are dropped afterwards so
        /// a disposed menu holds neither alive.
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
        /// Cascades this menu to child content so nested command items can find and register with
        /// it; sequence numbers must stay fixed for render diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<CommandMenu>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(3, ChildContent)));
            builder.CloseComponent();
        }
    }
}
