/*
 * Wraps a Syncfusion decimal numeric box around an item's ordered quantity, converting between the
 * value stored on the item and a UI value through QtyHelpers. OnParametersSet works out the
 * decimal places, display format, spin step and shown value, and writes a snapped value back to
 * the item when pack multiples are enforced. OnUiValueChanged snaps each edit the same way, stores
 * it on SelectedItem and then passes the item to OnQtyChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PRITENIX.DATA;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_SFNUMERICBOX_OBJEDNAT_DESETINY : ComponentBase
    {
        [Parameter] public ProductItem SelectedItem { get; set; }
        [Parameter] public string? sCssClass { get; set; }
        [Parameter] public string? sId { get; set; }

        [Parameter] public EventCallback<ProductItem> OnQtyChanged { get; set; }
        [Parameter] public QtyHelpers.PackRounding PackRoundingMode { get; set; }

        /// <summary>
        /// Value shown in the box, in UI units and not in the item's stored units.
        /// </summary>
        private decimal _uiValue;
        private int _decimals;
        /// <summary>
        /// Spin step in UI units; it is a decimal despite its name.
        /// </summary>
        private decimal _stepDouble;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<decimal>>(0);
            builder.AddComponentParameter(1, "ID", sId);
            builder.AddComponentParameter(2, "CssClass", sCssClass);
            builder.AddComponentParameter(3, "Value", _uiValue);
            // Every edit goes through OnUiValueChanged, which may change the typed value before it
            // is stored.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<decimal>(this, OnUiValueChanged));
            // Cast to int? so the value passed matches the nullable Decimals parameter instead of
            // a plain int.
            builder.AddComponentParameter(5, "Decimals", (int?)_decimals);
            builder.AddComponentParameter(6, "Step", _stepDouble);
            builder.AddComponentParameter(7, "Min", 0m);
            builder.AddComponentParameter(8, "Format", _format);
            builder.AddComponentParameter(9, "ShowSpinButton", true);
            builder.AddComponentParameter(10, "Width", "90px");
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // The decimal places also drive the format, so 2 gives "N2" and the box shows two
            // places.
            _decimals = QtyHelpers.Decimals(SelectedItem, 1);
            _format = $"N{_decimals}";

            // base pack size (already “pack-forced” only if enabled)
            decimal ui = QtyHelpers.PackUi(SelectedItem);

            // Step: prefer pack-size steps (2→2→2 etc.). If forcing off, step = 1 UI.
            _stepDouble = (SelectedItem.EnforcePackMultiples && ui > 0)
                ? ui
                : 1m / QtyHelpers.GetEffectiveScale(SelectedItem, 1);

            // Recomputed from the item on every parameter set, so a parent that changes
            // OBJEDNAVKAPOPTAVKA_Objednat is reflected here.
            _uiValue = QtyHelpers.ToUi(SelectedItem, SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat, 1);

            // Snapping here changes SelectedItem while parameters are set, and OnQtyChanged is not
            // raised for that change.
            if (SelectedItem.EnforcePackMultiples && ui > 0)
            {
                var snapped = QtyHelpers.QuantizeToPack(SelectedItem, _uiValue, PackRoundingMode);
                // Rounding after quantizing keeps the value at the shown precision; with one
                // decimal, 2.25 becomes 2.3 because midpoints round away from zero.
                snapped = Math.Round(snapped, _decimals, MidpointRounding.AwayFromZero);

                // The item is written only when snapping moved the value, so a value that is
                // already legal leaves it untouched.
                if (snapped != _uiValue)
                {
                    _uiValue = snapped;
                    SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = QtyHelpers.ToInternal(SelectedItem, _uiValue, defaultScale: 1);
                }
            }
        }

        private async Task OnUiValueChanged(decimal newVal)
        {
            decimal ui = QtyHelpers.PackUi(SelectedItem);

            decimal snapped = newVal;

            if (SelectedItem.EnforcePackMultiples && ui > 0)
            {
                snapped = QtyHelpers.QuantizeToPack(SelectedItem, newVal, PackRoundingMode);
                snapped = Math.Round(snapped, _decimals, MidpointRounding.AwayFromZero);
            }

            _uiValue = snapped;
            // The item is updated before the callback runs, so the handler already sees the new
            // stored quantity.
            SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = QtyHelpers.ToInternal(SelectedItem, snapped, defaultScale: 1);

            // Without a bound handler the edit only changes SelectedItem.
            if (OnQtyChanged.HasDelegate)
                await OnQtyChanged.InvokeAsync(SelectedItem);
        }
        /// <summary>
        /// "N0" is only the format until the first OnParametersSet sets it from the item's
        /// decimals.
        /// </summary>
        string _format = "N0";
        [Inject] private GlobalData _globalData { get; set; }


    }
}
