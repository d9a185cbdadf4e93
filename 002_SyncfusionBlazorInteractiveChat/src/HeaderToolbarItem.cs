using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;
using static System.Net.Mime.MediaTypeNames;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Header toolbar item. It registers with the top-level SfChatUI (BaseParent), not with the
    /// HeaderToolbar it sits in; the HeaderToolbar only arrives as Parent.
    /// </summary>
    public class HeaderToolbarItem : SfOwningComponentBase
    {
        /// <summary>
        /// content for ChatUI Header Toolbar
        /// </summary>
        [CascadingParameter] internal HeaderToolbar? Parent { get; set; }

        /// <summary>
        /// ChatToolbar instance
        /// </summary>
        [CascadingParameter] internal SfChatUI? BaseParent { get; set; }

        /// <summary>
        /// css class for icon
        /// </summary>
        [Parameter] public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// ChatToolbar item text
        /// </summary>
        [Parameter] public string Text { get; set; } = string.Empty;

        /// <summary>
        /// ChatToolbar item type
        /// </summary>
        [Parameter] public ItemType Type { get; set; }

        /// <summary>
        /// ChatToolbar item Visible property
        /// </summary>
        [Parameter] public bool Visible { get; set; } = true;

        /// <summary>
        /// ChatToolbar item Disable property
        /// </summary>
        [Parameter] public bool Disabled { get; set; } = false;

        /// <summary>
        /// ChatToolbar item tooltip property
        /// </summary>
        [Parameter] public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// ChatToolbar item tabIndex property
        /// </summary>
        [Parameter] public int TabIndex { get; set; } = -1;

        /// <summary>
        /// ChatToolbar item Css property
        /// </summary>
        [Parameter] public string? CssClass { get; set; } = string.Empty;

        /// <summary>
        /// ChatToolbar item template property
        /// </summary>
        [Parameter] public RenderFragment? Template { get; set; }
        /// <summary>
        /// Handles actions after parameters are set during component initialization.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                // Registration happens only once here, so later changes to these parameters do not
                // reach the chat control from this class.
                await BaseParent.UpdateChatToolbarItem(this).ConfigureAwait(true);
            }
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Drops both cascaded references when disposed.
                Parent = null;
                BaseParent = null;
            }
        }
    }
}
