/*
 * Edits an order item's quantity as a whole number in the item's selected unit, while the item
 * itself stores the quantity in base units. OnParametersSet converts the stored base quantity into
 * the selected unit and raises it to a multiple of the legal step. Typing changes only the shown
 * value. Focus records the current values, and blur runs ComputeCandidate; if the base quantity
 * would change, a modal dialog opens with wording chosen by IsRemoveAction, IsAddAction or
 * IsChangeAction. Confirming writes the new base quantity into SelectedItem. Cancelling, or
 * closing the dialog without a button, restores the shown value. The _original*, _new* and
 * _dialogHandled fields carry the state between these handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Popups;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_SFNUMERICBOX_OBJEDNATv2 : ComponentBase
    {
        [Parameter] public string? sCssClass { get; set; }

        [Parameter] public PRITENIX.DATA.ProductItem SelectedItem { get; set; }

        // Public parameters used by the rendered markup.
        [Parameter] public string Width { get; set; } = "80px";
        [Parameter] public string sId { get; set; } = "";
        [Parameter] public string sPlaceholder { get; set; } = "";

        // Internal UI state
        private int _selInt;              // shown value (units of _selUnit)
        private int _stepInt = 1;         // step (we enforce multiples later too)
        /// <summary>
        /// Unit codes read from the item in OnParametersSet; empty strings when the item has none.
        /// </summary>
        private string _baseUnit = "";
        private string _selUnit = "";
        private decimal _packBase = 1m;   // MUCHAAKTIVBALENI in base units

        /// <summary>
        /// The remove modifier class is added when the pending base quantity is zero.
        /// </summary>
        private string DialogCssClass => "cart-confirm-dialog" + (IsRemoveAction ? " cart-confirm-dialog--remove" : string.Empty);

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Syncfusion.Blazor.Inputs.SfNumericTextBox<int>>(0);
            builder.AddComponentParameter(1, "CssClass", sCssClass);
            // Zero decimals with the "n0" format keep the box to whole numbers, which matches the
            // int value type.
            builder.AddComponentParameter(2, "Decimals", (int?)0);
            builder.AddComponentParameter(3, "Min", 0);
            builder.AddComponentParameter(4, "type", "tel");
            builder.AddComponentParameter(5, "FloatLabelType", Syncfusion.Blazor.Inputs.FloatLabelType.Never);
            builder.AddComponentParameter(6, "Format", "n0");
            builder.AddComponentParameter(7, "ID", sId);
            builder.AddComponentParameter(8, "Placeholder", sPlaceholder);
            builder.AddComponentParameter(9, "ShowSpinButton", false);
            builder.AddComponentParameter(10, "style", "text-align-last:end; margin-right:10px;");
            builder.AddComponentParameter(11, "ValidateDecimalOnType", true);
            builder.AddComponentParameter(12, "Width", "100%");
            // Focus and blur drive the confirmation flow; the stored quantity never changes while
            // the user is typing.
            builder.AddComponentParameter(13, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericFocusHandler));
            builder.AddComponentParameter(14, "onblur", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericBlurHandler));
            builder.AddComponentParameter(15, "Value", _selInt);
            // Typing only updates _selInt, and SelectedItem is changed only when the dialog is
            // confirmed.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _selInt = value));
            builder.AddComponentParameter(17, "ValueExpression", (Expression<Func<int>>)(() => _selInt));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(19);
            builder.AddComponentParameter(20, "Width", "410px");
            builder.AddComponentParameter(21, "IsModal", true);
            builder.AddComponentParameter(22, "ShowCloseIcon", true);
            builder.AddComponentParameter(23, "CssClass", DialogCssClass);
            builder.AddComponentParameter(24, "Visible", isDialogVisible);
            // Two-way binding, so closing the dialog from its own close icon also clears
            // isDialogVisible.
            builder.AddComponentParameter(25, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => isDialogVisible = value));
            builder.AddAttribute(26, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(27);
                // Closed also fires when the dialog is dismissed without a button, and
                // OnConfirmationDialogClosed uses _dialogHandled to tell these cases apart.
                dialog.AddComponentParameter(28, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnConfirmationDialogClosed));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(30);
                dialog.AddAttribute(31, "Header", (RenderFragment)(header =>
                {
                    header.OpenElement(32, "div");
                    header.AddAttribute(33, "class", "cart-confirm-dialog__header");
                    header.OpenElement(34, "span");
                    header.AddAttribute(35, "class", "cart-confirm-dialog__header-icon");
                    header.AddAttribute(36, "aria-hidden", "true");
                    header.OpenElement(37, "i");
                    header.AddAttribute(38, "class", DialogIconCss);
                    header.CloseElement();
                    header.CloseElement();
                    header.OpenElement(40, "span");
                    header.AddAttribute(41, "class", "cart-confirm-dialog__heading");
                    header.OpenElement(42, "strong");
                    header.AddContent(43, DialogTitle);
                    header.CloseElement();
                    header.OpenElement(45, "small");
                    header.AddContent(46, DialogProductName);
                    header.CloseElement();
                    header.CloseElement();
                    header.CloseElement();
                }));
                dialog.AddAttribute(47, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(48, "div");
                    content.AddAttribute(49, "class", "cart-confirm-dialog__body");
                    content.OpenElement(50, "p");
                    content.AddAttribute(51, "class", "cart-confirm-dialog__intro");
                    content.AddContent(52, DialogIntro);
                    content.CloseElement();

                    content.OpenElement(54, "div");
                    content.AddAttribute(55, "class", "cart-confirm-dialog__summary");
                    content.AddMarkupContent(56, "<span class=\"cart-confirm-dialog__summary-icon\" aria-hidden=\"true\"><i class=\"fas fa-box-open\"></i></span>");
                    content.OpenElement(57, "span");
                    content.AddAttribute(58, "class", "cart-confirm-dialog__summary-copy");
                    content.OpenElement(59, "small");
                    content.AddContent(60, DialogQuantityLabel);
                    content.CloseElement();
                    // A change shows the old quantity, an arrow and the new quantity; add and
                    // remove show a single number.
                    if (IsChangeAction)
                    {
                        content.OpenElement(61, "span");
                        content.AddAttribute(62, "class", "cart-confirm-dialog__quantity-change");
                        content.OpenElement(63, "span");
                        content.AddContent(64, DisplayQuantity(_originalSelInt));
                        content.CloseElement();
                        content.AddMarkupContent(65, "<i class=\"fas fa-long-arrow-alt-right\" aria-hidden=\"true\"></i>");
                        content.OpenElement(66, "strong");
                        content.AddContent(67, DisplayQuantity(_newSelInt));
                        content.CloseElement();
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(68, "strong");
                        // A removal has a new quantity of zero, so it shows the original quantity
                        // that is being removed.
                        content.AddContent(69, DisplayQuantity(IsRemoveAction ? _originalSelInt : _newSelInt));
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(71, "div");
                    content.AddAttribute(72, "class", "cart-confirm-dialog__hint");
                    content.OpenElement(73, "i");
                    content.AddAttribute(74, "class", DialogHintIconCss);
                    content.AddAttribute(75, "aria-hidden", "true");
                    content.CloseElement();
                    content.OpenElement(77, "span");
                    content.AddContent(78, DialogHint);
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(80);
                dialog.AddAttribute(81, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(82);
                    buttons.AddComponentParameter(83, "Content", "Zrušit");
                    // The first button cancels and reverts the shown value; the primary button
                    // applies the change.
                    buttons.AddComponentParameter(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmNo));
                    buttons.CloseComponent();
                    buttons.OpenComponent<DialogButton>(86);
                    buttons.AddComponentParameter(87, "Content", ConfirmButtonText);
                    buttons.AddComponentParameter(88, "IsPrimary", true);
                    buttons.AddComponentParameter(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmYes));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            // Keeps a reference to the rendered dialog instance.
            builder.AddComponentReferenceCapture(90, value => confirmationDialog = (SfDialog)value);
            builder.CloseComponent();
        }

        protected override void OnParametersSet()
        {
            // With no item, all earlier state is kept as it is.
            if (SelectedItem == null) return;

            _baseUnit = SelectedItem.ZAKLADNI_Jednotka ?? "";
            // Without a selected unit the quantity is shown and edited in the base unit.
            _selUnit = SelectedItem.SELECTED_Jednotka ?? _baseUnit;
            _packBase = PackSizeBaseOf(SelectedItem);

            _stepInt = StepIntForSelected(SelectedItem, _baseUnit, _selUnit);

            // Base -> selected for display/editing
            _originalBaseQty = SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat;
            // Example: a stored 12 with the pack unit selected and a pack of 6 gives 2.
            decimal shown = BaseToUnitsEx(_originalBaseQty, _baseUnit, _selUnit, _packBase);
            // Fractions from the unit conversion are rounded to a whole number, with midpoints
            // rounded away from zero.
            _selInt = (int)Math.Round(shown, 0, MidpointRounding.AwayFromZero);

            // Snap up to multiples of the step, the same way as on blur
            if (_stepInt > 1 && _selInt % _stepInt != 0)
                _selInt += _stepInt - (_selInt % _stepInt);

            // Keeps a negative stored quantity from showing as a negative value.
            if (_selInt < 0) _selInt = 0;
            // This is the baseline that the blur handler compares against.
            _originalSelInt = _selInt;
        }

        /// <summary>
        /// Base quantity before the edit; it also decides add, change or remove.
        /// </summary>
        private int _originalBaseQty;
        private int _originalSelInt;

        /// <summary>
        /// Just capture the original quantities for comparison.
        /// No dialog shown here to avoid flicker during typing.
        /// </summary>
        private void OnNumericFocusHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs args)
        {
            // Re-read on focus so that edits confirmed earlier become the new baseline.
            _originalBaseQty = SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat;
            _originalSelInt = _selInt;
        }

        /// <summary>
        /// On blur, show the dialog if the value changed.
        /// This avoids showing the dialog while the user is still typing.
        /// </summary>
        private async Task OnNumericBlurHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs args)
        {
            // An untouched shown value keeps the stored quantity as it is.
            if (_selInt == _originalSelInt) return;
            // The typed value is normalized first, so different typed numbers can still give the
            // same base quantity.
            var (nextSel, nextBase) = ComputeCandidate(_selInt);
            // Example: step 3, original 6 and typed 5 gives 6, which leaves the base quantity
            // unchanged; the box just shows the normalized value and no dialog opens.
            if (nextBase == _originalBaseQty)
            {
                _selInt = nextSel;
                await InvokeAsync(StateHasChanged);
                return;
            }
            _newSelInt = nextSel;
            _newBaseQty = nextBase;
            // Reset so that a close without a button press counts as a cancel.
            _dialogHandled = false;
            isDialogVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handle the confirm button click in the confirmation dialog.
        /// This updates the shown/stored quantities to the new values.
        /// </summary>
        private async Task OnDialogConfirmYes()
        {
            // Set before the dialog hides so that the Closed handler does not revert the confirmed
            // value.
            _dialogHandled = true;
            // Only the item is updated; no callback tells the parent about the new quantity.
            SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = _newBaseQty;
            _selInt = _newSelInt;
            isDialogVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Handle the cancel button click in the confirmation dialog.
        /// This reverts the shown quantities back to the original values.
        /// </summary>
        private async Task OnDialogConfirmNo()
        {
            _dialogHandled = true;
            // Only the shown value is restored, because SelectedItem was never changed before
            // confirmation.
            _selInt = _originalSelInt;
            isDialogVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnConfirmationDialogClosed(CloseEventArgs args)
        {
            // A close icon or other dismissal without a button reverts like Zrušit.
            if (!_dialogHandled)
            {
                _selInt = _originalSelInt;
                await InvokeAsync(StateHasChanged);
            }

            // Reset so that the next dialog starts out unhandled.
            _dialogHandled = false;
        }

        /// <summary>
        /// Zero always counts as a removal. An add needs a starting quantity of zero, and a change
        /// needs both quantities to be positive.
        /// </summary>
        private bool IsRemoveAction => _newBaseQty == 0;

        private bool IsAddAction => _newBaseQty > 0 && _originalBaseQty == 0;

        private bool IsChangeAction => _newBaseQty > 0 && _originalBaseQty > 0;

        /// <summary>
        /// Conditions are checked in the order remove, add, then change; the same order is used by
        /// the intro, label, icon and button text.
        /// </summary>
        private string DialogTitle => IsRemoveAction
            ? "Odebrat z košíku"
            : IsAddAction
                ? "Přidat do košíku"
                : "Upravit množství";

        private string DialogIntro => IsRemoveAction
            ? "Tato položka bude z objednávky odebrána."
            : IsAddAction
                ? "Zkontrolujte produkt a množství před vložením do objednávky."
                : "Zkontrolujte nové množství produktu.";

        /// <summary>
        /// Falls back to a generic label when the product has no name.
        /// </summary>
        private string DialogProductName => string.IsNullOrWhiteSpace(SelectedItem?.Pripravek)
            ? "Vybraný produkt"
            : SelectedItem.Pripravek;

        private string DialogQuantityLabel => IsRemoveAction
            ? "Množství k odebrání"
            : IsAddAction
                ? "Množství k přidání"
                : "Změna množství";

        private string DialogIconCss => IsRemoveAction
            ? "fas fa-trash-alt"
            : IsAddAction
                ? "fas fa-cart-plus"
                : "fas fa-edit";

        private string DialogHint => IsRemoveAction
            ? "Položku můžete později znovu přidat zadáním množství."
            : IsAddAction
                ? "Po potvrzení se položka započítá do košíku."
                : "Původní množství bude nahrazeno novou hodnotou.";

        private string DialogHintIconCss => IsRemoveAction
            ? "fas fa-exclamation-triangle"
            : "fas fa-info-circle";

        private string ConfirmButtonText => IsRemoveAction
            ? "Odebrat"
            : IsAddAction
                ? "Přidat do košíku"
                : "Uložit změnu";

        /// <summary>
        /// Formats with group separators in the current culture and joins the unit with a
        /// non-breaking space, so the number and unit stay on one line.
        /// </summary>
        private string DisplayQuantity(int value)
        {
            string quantity = value.ToString("N0", CultureInfo.CurrentCulture);
            return string.IsNullOrWhiteSpace(_selUnit)
                ? quantity
                : $"{quantity}\u00A0{_selUnit}";
        }

        /// <summary>
        /// Example: pack 6 in base units and 4 base units per selected unit gives step 3; typed 4
        /// becomes 6, which is 24 in base units, already a multiple of 6, so the result is (6, 24).
        /// </summary>
        private (int selectedInt, int base500) ComputeCandidate(int typedSel)
        {
            // Negative input is treated as zero.
            int selInt = Math.Max(0, typedSel);

            // enforce +step rule if needed
            if (_stepInt > 1)
                selInt = AdjustUpToLegalInteger(selInt, _stepInt);

            // selected -> base
            decimal perUnit = UnitsToBaseEx(1m, _baseUnit, _selUnit, _packBase);
            decimal candBase = selInt * perUnit;

            // The base quantity is raised to the next whole pack; for example, 10 with a pack of 6
            // becomes 12.
            if (_packBase > 1m)
                candBase = CeilToMultiple(candBase, _packBase);

            // Base units are stored as an int, so any fraction left after conversion is rounded,
            // with midpoints rounded away from zero.
            int base500 = (int)Math.Round(candBase, 0, MidpointRounding.AwayFromZero);
            return (selInt, base500);
        }

        /// <summary>
        /// Raises n to the next multiple of step; for example, 7 with step 3 gives 9. Non-positive
        /// n gives 0.
        /// </summary>
        private static int AdjustUpToLegalInteger(int n, int step)
        {
            if (n <= 0 || step <= 1) return Math.Max(0, n);
            int rem = n % step;
            return rem == 0 ? n : (n + (step - rem));
        }
        /// <summary>
        /// A positive PackToBase is preferred; otherwise the pack size is parsed by GetPackSize,
        /// which falls back to 1.
        /// </summary>
        private static decimal PackSizeBaseOf(PRITENIX.DATA.ProductItem p)
        {
            var valueInBase = p?.PackToBase;
            if (valueInBase.HasValue && valueInBase.Value > 0m)
                return valueInBase.Value;

            return GetPackSize(p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI);
        }
        /// <summary>
        /// With the pack unit selected, each unit is one pack; with a factor k, meaning selected
        /// units per base unit, the value is divided by k. Otherwise the quantity is returned
        /// unchanged. Example: 2 packs of 6 gives 12.
        /// </summary>
        private static decimal UnitsToBaseEx(decimal qtySel, string baseUnit, string selected, decimal packToBase)
        {
            if (PRITENIX.DATA.C.IsBaleni(selected))
                return qtySel * (packToBase > 0 ? packToBase : 1m);

            if (PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var k) && k > 0)
                return qtySel / k;

            return qtySel;
        }

        /// <summary>
        /// Inverse of UnitsToBaseEx; for example, 12 base units with a pack of 6 gives 2 packs, and
        /// factor k multiplies.
        /// </summary>
        private static decimal BaseToUnitsEx(decimal qtyBase, string baseUnit, string selected, decimal packToBase)
        {
            if (PRITENIX.DATA.C.IsBaleni(selected))
                return packToBase > 0 ? qtyBase / packToBase : qtyBase;

            if (PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var k) && k > 0)
                return qtyBase * k;

            return qtyBase;
        }
        /// <summary>
        /// Works with decimals; for example, 10 with a multiple of 6 has a remainder of 4 and gives
        /// 12. A multiple that is zero or negative leaves the value unchanged.
        /// </summary>
        private static decimal CeilToMultiple(decimal value, decimal multiple)
        {
            if (multiple <= 0) return value;
            var rem = value % multiple;
            return rem == 0 ? value : value + (multiple - rem);
        }

        /// <summary>
        /// Euclid's algorithm on decimal remainders; for example, gcd(1.5, 1) goes 1.5 % 1 = 0.5,
        /// then 1 % 0.5 = 0, and gives 0.5.
        /// </summary>
        private static decimal GcdDecimal(decimal a, decimal b)
        {
            a = Math.Abs(a);
            b = Math.Abs(b);

            if (a == 0m) return b;
            if (b == 0m) return a;

            // Caps the loop at 64 iterations and returns whatever a holds at that point.
            int guard = 0;
            while (b != 0m && guard++ < 64)
            {
                var t = a % b;
                a = b;
                b = t;
            }
            return a;
        }
        // MUCHAAKTIVBALENI is always internal for the step calculation,
        // regardless of selected/base unit mode. This way, the UI can
        // show selected-step increments but still snap to the desired
        // pack size (both visually and internally).
        private static int StepIntForSelected(PRITENIX.DATA.ProductItem p, string baseUnit, string selected)
        {
            decimal pack = PackSizeBaseOf(p);
            // A pack of 1 or less puts no restriction on the step.
            if (pack <= 1m) return 1;

            // Each selected pack unit is already a whole pack, so any integer count is legal.
            if (PRITENIX.DATA.C.IsBaleni(selected))
                return 1;

            decimal stepSelected;
            if (PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var k) && k > 0)
                stepSelected = k;   // selected units per 1 base
            else
                stepSelected = 1m;

            // smallest integer number of selected steps to make a multiple of pack
            decimal g = GcdDecimal(pack * stepSelected, 1m);
            // Example: pack 6, stepSelected 1 gives gcd 1 and a step of 6. Pack 6, stepSelected 0.25
            // (4 base per unit) gives gcd 0.5 and a step of 3.
            decimal needed = pack * stepSelected / g;
            // Ceiling guards against a fractional result, and the step is never below 1.
            return Math.Max((int)Math.Ceiling(needed), 1);
        }

        /// <summary>
        /// Input that cannot be parsed, or a value of zero or less, gives 1, which means no pack
        /// restriction.
        /// </summary>
        private static decimal GetPackSize(object? count)
        {
            if (!PRITENIX.DATA.QtyHelpers.TryGetDecimal(count, out var v) || v <= 0m)
                return 1m;
            return v;
        }
        /// <summary>
        /// Candidate values from the last blur, waiting for confirmation in the dialog.
        /// </summary>
        private int _newSelInt;
        private int _newBaseQty;
        private bool isDialogVisible;
        /// <summary>
        /// True once a dialog button has handled the close.
        /// </summary>
        private bool _dialogHandled;
        private SfDialog? confirmationDialog;
    }
}
