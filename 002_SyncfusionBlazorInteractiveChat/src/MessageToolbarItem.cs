using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Navigations;
using static System.Net.Mime.MediaTypeNames;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Message toolbar item. It registers with the top-level SfChatUI, and the chat control can
    /// later change its fields through UpdateToolbarItemModel.
    /// </summary>
    public class MessageToolbarItem : SfOwningComponentBase
    {
        /// <summary>
        /// content for ChatUI Header Toolbar
        /// </summary>
        [CascadingParameter] internal MessageToolbar? Parent { get; set; }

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
                // Only BaseParent is used for registration; a missing chat control leaves the item
                // unregistered.
                await BaseParent.UpdateMessageToolbarItem(this).ConfigureAwait(true);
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
        /// <summary>
        /// Changes only the icon and tooltip and leaves the other fields as they are. The chat
        /// control calls it without going through the Blazor parameters.
        /// </summary>
        internal void UpdateToolbarItemModel(string IconCss, string Tooltip)
        {
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
        }
        /// <summary>
        /// Replaces every field of the item. The Disable argument sets the Disabled property.
        /// </summary>
        internal void UpdateToolbarItemModel(string Text, ItemType Type, bool Visible, bool Disable, string CssClass, RenderFragment? Template, int TabIndex, string Tooltip, string IconCss)
        {
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
            this.Type = Type;
            this.Text = Text;
            this.Visible = Visible;
            this.Disabled = Disable;
            this.CssClass = CssClass;
            this.Template = Template;
            this.TabIndex = TabIndex;
        }
        /// <summary>
        /// Changes only the text, disabled state and icon; the tooltip and other fields keep their
        /// values.
        /// </summary>
        internal void UpdateToolbarItemModel(string Text, bool Disable, string IconCss)
        {
            this.IconCss = IconCss;
            this.Text = Text;
            this.Disabled = Disable;
        }

    }
}
