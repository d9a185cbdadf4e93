using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the AssistViewFooterToolbarItem component.
    /// </summary>
    public class AssistViewFooterToolbarItem : AssistViewToolbarItem
    {
        /// <summary>
        /// Gets or sets a reference to the parent <see cref="SfAIAssistView"/> component.
        /// </summary>
        /// <remarks>
        /// This property is intended for internal use only and allows the child component to access or interact with its parent component.
        /// Do not set this property from application code.
        /// </remarks>
        [CascadingParameter]
        internal SfAIAssistView? FooterToolbarParent { get; set; }

        /// <summary>
        /// Gets or sets the alignment style of the toolbar item.
        /// </summary>
        /// <remarks>
        /// This property is applicable only if the item is part of a toolbar.
        /// When set to <see cref="ItemAlign.Left"/>, the item is aligned to the left side of the toolbar.
        /// When set to <see cref="ItemAlign.Right"/>, the item is aligned to the right side of the toolbar.
        /// </remarks>
        [Parameter]
        public ItemAlign Align { get; set; } = ItemAlign.Center;

        /// <summary>
        /// Extra HTML attributes supplied through UpdateAssistViewToolbarAttributes. It stays null
        /// until that method is called.
        /// </summary>
        internal Dictionary<string, object>? HtmlAttributes { get; set; }

        /// <summary>
        /// Registers this item with the enclosing SfAIAssistView. Unlike its sibling components it
        /// does not call base.OnInitializedAsync, so any initialization logic in
        /// AssistViewToolbarItem does not run for this type.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The item is registered only when rendered inside an SfAIAssistView; otherwise it is
            // never added to the footer toolbar.
            if (FooterToolbarParent != null)
            {
                await FooterToolbarParent.UpdateFooterToolbarItems(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Clears the footer parent reference on an explicit dispose. The base class handles its
        /// own references first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                FooterToolbarParent = null;
            }
        }

        /// <summary>
        /// Lets the parent overwrite the tooltip, icon and alignment directly. The parameters
        /// shadow the property names, so the assignments must use this-qualified names.
        /// </summary>
        internal void UpdateAssistViewToolbar(string? Tooltip, string? IconCss, ItemAlign Align)
        {
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
            this.Align = Align;
        }

        /// <summary>
        /// Replaces any earlier attribute set with the given dictionary. The reference is stored as
        /// passed in.
        /// </summary>
        internal void UpdateAssistViewToolbarAttributes(Dictionary<string, object> attributes)
        {
            this.HtmlAttributes = attributes;
        }
    }
}
