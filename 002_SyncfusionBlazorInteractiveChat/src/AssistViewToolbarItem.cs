using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Navigations;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    using System;

    /// <summary>
    /// Represents an item within the toolbar rendered inside the AssistView component.
    /// </summary>
    public class AssistViewToolbarItem : SfOwningComponentBase
    {

        /// <summary>
        /// Specifies the icon CSS class to be applied to the toolbar item.
        /// </summary>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the text label displayed for the toolbar button item.
        /// </summary>
        [Parameter]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets a value indicating whether the toolbar item is visible.
        /// </summary>
        [Parameter]
        public bool Visible { get; set; } = true;

        /// <summary>
        /// Holds the parent ToolbarItems component instance (if nested).
        /// Used to manage hierarchical relationships among toolbar items.
        /// </summary>
        [CascadingParameter]
        internal AssistViewToolbar? Parent { get; set; }

        /// <summary>
        /// Specifies the tooltip text displayed when the user hovers over the toolbar button item.
        /// </summary>
        [Parameter]
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Specifies the type of the toolbar button item.
        /// </summary>
        [Parameter]
        public ItemType Type { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the toolbar item is disabled.
        /// </summary>
        [Parameter]
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the custom CSS class name(s) to apply to the toolbar item.
        /// </summary>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the index of the toolbar item within the tab order of the application.
        /// </summary>
        [Parameter]
        public int TabIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the template for customizing the appearance of a toolbar button item.
        /// </summary>
        [Parameter]
        public RenderFragment? Template { get; set; }

        /// <summary>
        /// Holds the parent AssistView component instance.
        /// Used to register the toolbar item with the AssistView.
        /// </summary>
        [CascadingParameter]
        internal SfAIAssistView? BaseParent { get; set; }

        /// <inheritdoc />
        protected override async Task OnInitializedAsync()
        {
            // The base initialization runs first, so the item is fully initialized before the
            // AssistView receives it.
            await base.OnInitializedAsync().ConfigureAwait(true);
            // The item is registered only when it sits inside an SfAIAssistView. Used on its own,
            // it keeps its parameters and nothing is registered.
            if (BaseParent != null)
            {
                // ConfigureAwait(true) keeps the continuation on the renderer's synchronization
                // context, which component code requires.
                await BaseParent.UpdateAssistToolbarItemViewTemplate(this).ConfigureAwait(true);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Releasing the cascaded parents lets the AssistView and the toolbar be collected even
            // if this item is still referenced elsewhere.
            base.Dispose(disposing);
            if (disposing)
            {
                Parent = null;
                BaseParent = null;
            }
        }

        /// <summary>
        /// Updates the visibility or disabled state of the AssistView toolbar item.
        /// </summary>
        /// <param name="IsVisibility">
        /// If <c>true</c>, updates the visibility of the AssistView toolbar item; otherwise, updates its disabled state.
        /// </param>
        /// <param name="Value">
        /// Specifies whether the item should be visible, or whether it should be disabled, depending on the value of <paramref name="IsVisibility"/>.
        /// </param>
        /// <remarks>
        /// This method provides a unified mechanism for controlling both visual presence and interactivity of the toolbar item.
        /// </remarks>
        internal void UpdateAssistViewToolbarVisiblity(bool IsVisibility, bool Value)
        {
            // One flag chooses which state changes. A single call never changes both Visible and
            // Disabled.
            if (IsVisibility)
            {
                // The property is set directly rather than through parameter binding. A later
                // parameter pass from the parent markup can overwrite this value.
                this.Visible = Value;
            }
            else
            {
                this.Disabled = Value;
            }
        }

        /// <summary>
        /// Updates the toolbar item's tooltip text and icon CSS class dynamically.
        /// </summary>
        /// <param name="Tooltip">
        /// The new tooltip text to display when hovering over the toolbar item.
        /// </param>
        /// <param name="IconCss">
        /// The new icon CSS class to apply to the toolbar item's button.
        /// </param>
        internal void UpdateAssistViewToolbar(string Tooltip, string IconCss)
        {
            // Both values are always replaced, including with null or empty strings. No check
            // keeps the current tooltip or icon.
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
        }

        /// <summary>
        /// Dynamically updates the properties of an AssistView toolbar item based on either a predefined toolbar item model or another AssistView toolbar item.
        /// </summary>
        /// <param name="ToolbarItem">
        /// The predefined <see cref="ItemModel"/> that provides configuration data for the AssistView toolbar item (such as tooltip, icon, text, and visibility).
        /// If this value is <c>null</c>, the method attempts to use <paramref name="AssistToolbarItem"/> instead.
        /// </param>
        /// <param name="AssistToolbarItem">
        /// An existing <see cref="AssistViewToolbarItem"/> that provides configuration data for the AssistView toolbar item.  
        /// This parameter is used only when <paramref name="ToolbarItem"/> is <c>null</c>.
        /// </param>
        /// <param name="IconCss">
        /// An optional CSS class name that overrides the icon specified in <paramref name="AssistToolbarItem"/>.  
        /// It is not applied when <paramref name="ToolbarItem"/> is provided.
        /// </param>
        /// <remarks>
        /// This method ensures that an AssistView toolbar item can be updated from either a static model definition 
        /// or another AssistView toolbar item instance — whichever is available first — while still allowing optional
        /// icon overriding through <paramref name="IconCss"/>.
        /// </remarks>
        internal void UpdateAssistViewToolbar(ItemModel ToolbarItem, AssistViewToolbarItem? AssistToolbarItem = null, string IconCss = null)
        {
            // The model takes precedence. When it is set, AssistToolbarItem and IconCss are
            // ignored entirely.
            if (ToolbarItem != null)
            {
                // Every property is copied from the model, so settings on this item that the model
                // does not match are overwritten.
                this.Tooltip = ToolbarItem.TooltipText;
                this.IconCss = ToolbarItem.PrefixIcon;
                this.Type = ToolbarItem.Type;
                this.Text = ToolbarItem.Text;
                this.Visible = ToolbarItem.Visible;
                this.Disabled = ToolbarItem.Disabled;
                this.CssClass = ToolbarItem.CssClass;
                this.Template = ToolbarItem.Template;
                this.TabIndex = ToolbarItem.TabIndex;
            }
            else if (AssistToolbarItem != null)
            {
                this.Tooltip = AssistToolbarItem.Tooltip;
                // Only null falls back to the source item's icon. An empty string is applied as
                // given and clears the icon.
                this.IconCss = IconCss ?? AssistToolbarItem.IconCss;
                this.Type = AssistToolbarItem.Type;
                this.Text = AssistToolbarItem.Text;
                this.Visible = AssistToolbarItem.Visible;
                this.Disabled = AssistToolbarItem.Disabled;
                this.CssClass = AssistToolbarItem.CssClass;
                // The template reference is shared with the source item rather than cloned.
                this.Template = AssistToolbarItem.Template;
                this.TabIndex = AssistToolbarItem.TabIndex;
            }
        }
    }
}
