/*
 * Renders one Syncfusion integer numeric box bound two-way to the selected product item's offered
 * quantity, so each value the box reports is written straight into that item, with no confirmation
 * and no unit conversion. Display settings are fixed to whole numbers, a minimum of zero and no
 * spin buttons, while the CSS class, width and placeholder come from the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
using System;
using System.Linq.Expressions;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_SFNUMERICBOX_NABIDNOUT : ComponentBase
    {
        [Parameter] public string sCssClass { get; set; }
        [Parameter] public PRITENIX.DATA.ProductItem SelectedItem { get; set; }
        [Parameter] public string Width { get; set; } = "80px";
        [Parameter] public string sPlaceholder { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // SelectedItem must be set before rendering, because its property is read further down
            // without a null check and a null item throws there.
            builder.OpenComponent<SfNumericTextBox<int>>(0);
            builder.AddComponentParameter(1, "Field", "OBJEDNAVKAPOPTAVKA_Nabidnout");
            builder.AddComponentParameter(2, "CssClass", sCssClass);
            builder.AddComponentParameter(3, "Decimals", (int?)0);
            builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Never);
            builder.AddComponentParameter(5, "Format", "n0");
            builder.AddComponentParameter(6, "Min", 0);
            builder.AddComponentParameter(7, "Placeholder", sPlaceholder);
            builder.AddComponentParameter(8, "ShowSpinButton", false);
            builder.AddComponentParameter(9, "style", "text-align-last:end; margin-right:10px;");
            builder.AddComponentParameter(10, "ValidateDecimalOnType", true);
            builder.AddComponentParameter(11, "Width", Width);
            builder.AddComponentParameter(12, "Value", SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout);
            builder.AddComponentParameter(13, "ValueChanged",
                EventCallback.Factory.Create<int>(this, value => SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout = value));
            // The expression points at the same property as Value, so validation in an enclosing
            // form can identify the bound field.
            builder.AddComponentParameter(14, "ValueExpression",
                (Expression<Func<int>>)(() => SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout));
            builder.CloseComponent();
        }
    }
}
