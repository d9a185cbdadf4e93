/*
 * Renders the same integer numeric box bound to SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat, but
 * confirms changes with the browser's built-in confirm box through JS interop instead of a Blazor
 * dialog. Focus records the quantity, ValueChanged commits each edit into SelectedItem, and blur
 * compares the two values. If they differ, the user is asked once, and a cancel restores the
 * focus-time value. The prompt uses the same wording for every change, quoting only the current
 * quantity.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using PRITENIX.DATA;
using Microsoft.JSInterop;

namespace tech.pritenix.portal.Components.Pages
{
    /// <summary>
    /// SelectedItem must be non-null before the first render, because BuildRenderTree dereferences
    /// it.
    /// </summary>
    public class COMPONENT_SFNUMERICBOX_OBJEDNAT_FUNGUJE_Potvrzeni_zmeny_cisla_jscriptem : ComponentBase
    {

        [Parameter]
        public string Width { get; set; } = "80px";
        [Parameter]
        public string? sCssClass { get; set; }
        [Parameter]
        public ProductItem SelectedItem { get; set; }

        [Parameter]
        public string sId { get; set; } = "";

        [Parameter]
        public string sPlaceholder { get; set; } = "";

        /// <summary>
        /// Holds the quantity seen at the last focus; it is 0 until the first focus event.
        /// </summary>
        private int _originalQuantity;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfNumericTextBox<int>>(0);
            builder.AddComponentParameter(1, "CssClass", sCssClass);
            builder.AddComponentParameter(2, "Decimals", (int?)0);
            builder.AddComponentParameter(3, "Field", "OBJEDNAVKAPOPTAVKA_Objednat");
            builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Never);
            builder.AddComponentParameter(5, "Format", "n0");
            builder.AddComponentParameter(6, "ID", sId);
            builder.AddComponentParameter(7, "Min", 0);
            builder.AddComponentParameter(8, "Placeholder", sPlaceholder);
            builder.AddComponentParameter(9, "ShowSpinButton", false);
            builder.AddComponentParameter(10, "style", "text-align-last:end; margin-right:10px;");
            builder.AddComponentParameter(11, "ValidateDecimalOnType", true);
            builder.AddComponentParameter(12, "Width", Width);
            builder.AddComponentParameter(13, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericFocus));
            builder.AddComponentParameter(14, "onblur", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericBlur));
            builder.AddComponentParameter(15, "Value", SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat);
            // Updates the item immediately, so on blur SelectedItem already holds the typed value.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) =>
            {
                SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = value;
            }));
            builder.AddComponentParameter(17, "ValueExpression", (Expression<Func<int>>)(() => SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat));
            builder.CloseComponent();
        }

        /// <summary>
        /// Must run before OnNumericBlur for the comparison to use the right baseline.
        /// </summary>
        private void OnNumericFocus(Microsoft.AspNetCore.Components.Web.FocusEventArgs e)
        {
            // Store original value at focus
            _originalQuantity = SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat;
        }

        private async Task OnNumericBlur(Microsoft.AspNetCore.Components.Web.FocusEventArgs e)
        {
            // For example 3 on focus and 3 on blur asks nothing.
            if (SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat != _originalQuantity)
            {
                // Awaits window.confirm in the browser, which returns true for OK and false for
                // Cancel.
                bool confirmed = await JSRuntime.InvokeAsync<bool>(
                    "confirm",
                    $"Skutečně přidat do objednávky {SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat} m.j.?");

                // On cancel the item gets its old value back, and the EventCallback that invoked
                // this handler re-renders the component, so the box shows it again.
                if (!confirmed)
                {
                    SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = _originalQuantity;
                }
            }
        }

        /// <summary>
        /// Supplied by Blazor dependency injection before the handlers can run.
        /// </summary>
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

    }
}
