/*
 * Renders one Syncfusion decimal numeric box for the selected product item's offered price and
 * writes each changed value straight into that item. The box keeps two decimals with a minimum of
 * zero, and its label floats, unlike the quantity boxes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_SFNUMERICBOX_NABIZENACENA : ComponentBase
    {
        [Parameter] public string sCssClass { get; set; }
        [Parameter] public PRITENIX.DATA.ProductItem SelectedItem { get; set; }
        [Parameter] public string sPlaceholder { get; set; } = "";

        /// <summary>
        /// SelectedItem is read without a null check, so the parent must supply it before the first
        /// render. No ValueExpression is passed, so only Value and ValueChanged carry the binding.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfNumericTextBox<decimal>>(0);
            builder.AddComponentParameter(1, "Field", "OBJEDNAVKAPOPTAVKA_nabizena_cena");
            // The width is a bare number here, while the quantity boxes pass a CSS length such as
            // 80px.
            builder.AddComponentParameter(2, "Width", "80");
            builder.AddComponentParameter(3, "Min", 0.0m);
            builder.AddComponentParameter(4, "Value", SelectedItem.OBJEDNAVKAPOPTAVKA_nabizena_cena);
            builder.AddComponentParameter(5, "ValueChanged",
                EventCallback.Factory.Create<decimal>(this, val => SelectedItem.OBJEDNAVKAPOPTAVKA_nabizena_cena = val));
            builder.AddComponentParameter(6, "ValidateDecimalOnType", true);
            builder.AddComponentParameter(7, "Decimals", (int?)2);
            builder.AddComponentParameter(8, "Format", "N2");
            builder.AddComponentParameter(9, "Placeholder", sPlaceholder);
            builder.AddComponentParameter(10, "style", "text-align-last:end; margin-right:10px;");
            builder.AddComponentParameter(11, "ShowSpinButton", false);
            builder.AddComponentParameter(12, "FloatLabelType", FloatLabelType.Auto);
            builder.AddComponentParameter(13, "CssClass", sCssClass);
            builder.CloseComponent();
        }
    }
}
