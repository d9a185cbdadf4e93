using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Navigations;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents an item in the toolbar of the message input toolbar.
    /// </summary>
    public class ChatToolbarItem : HeaderToolbarItem
    {
        /// <summary>
        /// Updates the toolbar item model with the specified properties.
        /// </summary>
        /// <param name="Text">The text to be displayed on the toolbar item.</param>
        /// <param name="Type">The type of the toolbar item (e.g., Separator, Spacer).</param>
        /// <param name="Visible">Indicates whether the toolbar item is visible.</param>
        /// <param name="Disable">Indicates whether the toolbar item is disabled.</param>
        /// <param name="CssClass">The CSS class to be applied to the toolbar item.</param>
        /// <param name="Template">The template to be rendered inside the toolbar item.</param>
        /// <param name="TabIndex">The tab index of the toolbar item.</param>
        /// <param name="Tooltip">The tooltip text of the toolbar item.</param>
        /// <param name="IconCss">The CSS class for the icon of the toolbar item.</param>
        internal void UpdateToolbarItemModel(
                 string Text,
                 ItemType Type,
                 bool Visible,
                 bool Disable,
                 string CssClass,
                 RenderFragment Template,
                 int TabIndex,
                 string Tooltip,
                 string IconCss)
        {
            // Copies every supplied value onto the inherited item properties, overwriting earlier
            // settings; nothing is merged or skipped, so null strings or templates replace
            // existing ones.
            this.Tooltip = Tooltip;
            this.IconCss = IconCss;
            this.Type = Type;
            this.Text = Text;
            this.Visible = Visible;
            // The parameter is named Disable but sets the inherited Disabled property.
            this.Disabled = Disable;
            this.CssClass = CssClass;
            // A non-null Template is rendered by the toolbar in place of the text and icon, so
            // passing one changes how the item looks.
            this.Template = Template;
            this.TabIndex = TabIndex;
        }
    }
}
