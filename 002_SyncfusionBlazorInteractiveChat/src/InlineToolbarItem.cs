using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// The InlineToolbarItem component is used to create toolbar
    /// items in the Blazor Inline AI Assist toolbar.
    /// </summary>
    public class InlineToolbarItem : OwningComponentBase
    {
        /// <summary>
        /// Cascading the Inline AI assist as Parent.
        /// </summary>
        [CascadingParameter]
        internal SfInlineAIAssist? FooterToolbarParent { get; set; }

        /// <summary>
        /// Defines the icon with their given space-separated CSS classes to be added to the respective toolbar item.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Sets the type of the toolbar item. The available options are:
        /// <list type="bullet">
        /// <item>
        ///     <description><b>Input</b>: <see cref="ItemType.Input">ItemType.Input</see> type is used to display a Input component in the Toolbar.</description>
        ///  </item>
        /// <item>
        ///     <description><b>Button</b>: <see cref="ItemType.Button">ItemType.Button</see> type is used to display a Button component in the Toolbar.</description>
        ///  </item>
        /// <item>
        ///     <description><b>Separator</b>: <see cref="ItemType.Separator">ItemType.Separator</see> type is used to display a vertical line to group similar items.</description>
        ///  </item>
        /// <item>
        ///     <description><b>Spacer</b>: <see cref="ItemType.Spacer">ItemType.Spacer</see> type is used to enforce the item to floatright and
        ///  created a space between items in a toolbar. It works only with ApSect="right".</description>
        ///  </item>
        /// </list>
        /// </summary>
        [Parameter]
        public ItemType Type { get; set; }

        /// <summary>
        /// Sets the text to be displayed to a toolbar item.
        /// </summary>
        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Sets the visibility state of an item. If <c>true</c>, item will be visible.
        /// If <c>false</c>, item will be hidden.
        /// <!-- {% raw %} -->
        /// <example>
        /// <para>By setting the `visible` value, the respective toolbar item visibility is changed.</para>
        /// </example>
        /// <!-- {% endraw %} -->
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Specifies the tooltip text for a toolbar item. It accepts string value and the default value is empty.
        /// </summary>
        [Parameter]
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Sets css class or multiple css classes separated by space. The classes are used to include an icon, text, and so on to the item.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Specifies a value that indicates whether the toolbar item is enabled or disabled. The default value is <c>false</c>.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; } = false;

        /// <summary>
        /// Specifies a template option for creating toolbar item content.
        /// </summary>
        [Parameter]
        public RenderFragment? Template { get; set; }

        /// <summary>
        /// Specifies the alignment of the toolbar items such as <c>Left</c>, <c>Right</c>, <c>Center</c>.
        /// Please refer to the <see cref="ItemAlign"/> for the available options.
        /// <!-- {% raw %} -->
        /// <example>
        /// <para>By setting the alignment, you can choose the toolbar items’ position in the toolbar.</para>
        /// </example>
        /// <!-- {% endraw %} -->
        /// </summary>
        [Parameter]
        public ItemAlign Align { get; set; } = ItemAlign.Center;

        /// <summary>
        /// Specifies the tabIndex value of the toolbar item element. The default value is -1.
        /// </summary>
        [Parameter]
        public int TabIndex { get; set; } = -1;

        /// <summary>
        /// A property to an Item to specify HTML <c>attributes</c>.
        /// </summary>
        internal Dictionary<string, object>? HtmlAttributes { get; set; }

        /// <summary>
        /// Asynchronously updates the footer toolbar item.
        /// </summary>
        /// <returns>A Task representing the asynchronous operation.</returns>
        protected override async Task OnInitializedAsync()
        {
            // Registers this item with the parent assistant once, on first initialization; later
            // parameter changes are not pushed to the parent from here. Without a cascading parent
            // the item only holds its own values and is never added to any toolbar.
            if (FooterToolbarParent != null)
                await FooterToolbarParent.UpdateFooterToolbarItems(this).ConfigureAwait(true);
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; dropping the parent reference afterwards stops a disposed
            // item from keeping the assistant alive or reporting to it.
            base.Dispose(disposing);
            if (disposing)
            {
                FooterToolbarParent = null;
            }
        }

        /// <summary>
        /// Updates the footer toolbar.
        /// </summary>
        /// <param name="Tooltip">Tooltip</param>
        /// <param name="IconCss">IconCss</param>
        /// <param name="Align">ItemAlign</param>
        internal void UpdateFooterToolbar(string Tooltip, string IconCss, ItemAlign Align)
        {
            // These writes change parameter properties directly, so the parent's next render of
            // this component passes its own parameters and can overwrite them.
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
            this.Align = Align;
        }

        /// <summary>
        /// Update the footer toolbar
        /// </summary>
        /// <param name="attributes"></param>
        internal void UpdateInlineToolbarAttributes(Dictionary<string, object>? attributes)
        {
            // Stores the dictionary by reference, and null clears any earlier attributes.
            HtmlAttributes = attributes;
        }


        /// <summary>
        /// Update the visibility and disabled value
        /// </summary>
        /// <param name="IsVisibility"></param>
        /// <param name="Value"></param>
        internal void UpdateFooterToolbarVisiblity(bool IsVisibility, bool Value)
        {
            // One flag picks which state the value goes to: true sets Visible, false sets
            // Disabled. Passing true for Value with false for the flag therefore disables the item
            // rather than showing it.
            if (IsVisibility)
                Visible = Value;
            else
                Disabled = Value;
        }

        /// <summary>
        /// Updates the footer toolbar.
        /// </summary>
        /// <param name="Tooltip">Tooltip</param>
        /// <param name="IconCss">IconCss</param>
        internal void UpdateFooterToolbar(string Tooltip, string IconCss)
        {
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
        }

        /// <summary>
        /// Copies every display field from one source, preferring the toolbar model over the
        /// assistant item when both are given. If both are null, nothing changes. The toolbar model
        /// wins even when its fields are unset, so its null tooltip, icon or CSS class is copied
        /// across as is.
        /// </summary>
        internal void UpdateFooterToolbar(ItemModel ToolbarItem, InlineToolbarItem AssistToolbarItem = null, string IconCss = null)
        {
            if (ToolbarItem != null)
            {
                Tooltip = ToolbarItem.TooltipText!;
                this.IconCss = ToolbarItem.PrefixIcon!;
                Type = ToolbarItem.Type;
                Text = ToolbarItem.Text;
                Visible = ToolbarItem.Visible;
                // Disabled is a plain bool here, so the null-forgiving operator has no effect on
                // the copied value.
                Disabled = ToolbarItem.Disabled!;
                CssClass = ToolbarItem.CssClass!;
                Template = ToolbarItem.Template;
                TabIndex = ToolbarItem.TabIndex;
            }
            else if (AssistToolbarItem != null)
            {
                Tooltip = AssistToolbarItem.Tooltip;
                // A non-null IconCss argument overrides the source item's icon, so the caller can
                // swap the icon while keeping every other field; passing null keeps the source
                // item's icon.
                this.IconCss = IconCss ?? AssistToolbarItem.IconCss;
                Type = AssistToolbarItem.Type;
                Text = AssistToolbarItem.Text;
                Visible = AssistToolbarItem.Visible;
                Disabled = AssistToolbarItem.Disabled;
                CssClass = AssistToolbarItem.CssClass;
                Template = AssistToolbarItem.Template;
                TabIndex = AssistToolbarItem.TabIndex;
            }
        }
    }
}
