/*
 * Lets a user edit an offered quantity in a chosen unit while the product item keeps it in its
 * base unit, and asks for confirmation before the item is changed. OnParametersSet converts the
 * stored base quantity into the selected unit and rounds it up to a legal step. The numeric box
 * edits only a local value. Focus records the starting values; blur turns the typed value into a
 * candidate in both units and, when it differs, opens a modal dialog whose texts switch between
 * add, change and remove. Only the confirm button writes the item, and any other way of closing
 * the dialog restores the recorded value.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_SFNUMERICBOX_NABIDNOUTv2 : ComponentBase
    {
        // ===== Parametry komponenty =====
        [Parameter] public string sCssClass { get; set; }
        [Parameter] public PRITENIX.DATA.ProductItem SelectedItem { get; set; }
        [Parameter] public string Width { get; set; } = "80px";
        [Parameter] public string sId { get; set; } = "";
        [Parameter] public string sPlaceholder { get; set; } = "";

        // ===== Vnitřní stav =====
        private SfDialog confirmationDialog;
        /// <summary>
        /// Drives the dialog's Visible parameter. It is set true on a blur that needs confirmation
        /// and false by either button, and VisibleChanged writes it back when the dialog closes by
        /// itself.
        /// </summary>
        private bool isDialogVisible;
        /// <summary>
        /// Yes and No set this before hiding the dialog, so the Closed handler, which also runs
        /// after them, does not roll back a second time.
        /// </summary>
        private bool _dialogHandled = false;

        /// <summary>
        /// Value shown in the box, in the selected unit. The box binds to this field rather than to
        /// the item, so typing never reaches the item before confirmation.
        /// </summary>
        private int _selInt;
        /// <summary>
        /// Smallest legal increment in the selected unit; 1 allows any whole number.
        /// </summary>
        private int _stepInt = 1;

        private string _baseUnit = "";
        /// <summary>
        /// Falls back to the base unit when the item has no selected unit, and is appended to
        /// quantities shown in the dialog.
        /// </summary>
        private string _selUnit = "";
        /// <summary>
        /// Always positive: PackSizeBaseOf returns a positive PackToBase, else a positive pack
        /// size, else 1.
        /// </summary>
        private decimal _packBase = 1m; // například PackSize / DEFAULT pro dílčí jednotky

        // --- "original" hodnoty pro bezpečné chování při dialogu/zrušení ---
        private int _originalBaseQty;  // původní množství v ZÁKLADNÍ jednotce (v DB)
        /// <summary>
        /// Both originals are refreshed on every parameter set and every focus. They serve the
        /// no-change test on blur and the rollback on cancel.
        /// </summary>
        private int _originalSelInt;   // původní množství v VYBRANÉ jednotce (pro UI rollback)

        // Kandidát změny (z blur)
        private int _newBaseQty;       // normalizovaná hodnota v ZÁKLADNÍ jednotce
        /// <summary>
        /// The candidate pair is filled only when a blur needs confirmation, and is read by the
        /// dialog texts and by the confirm handler.
        /// </summary>
        private int _newSelInt;        // cílové množství v VYBRANÉ jednotce

        /// <summary>
        /// Renders the numeric box first and the confirmation dialog after it. Sequence numbers are
        /// fixed per position so the renderer can diff successive renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfNumericTextBox<int>>(0);
            builder.AddComponentParameter(1, "CssClass", sCssClass);
            builder.AddComponentParameter(2, "Decimals", (int?)0);
            builder.AddComponentParameter(3, "Min", 0);
            builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Never);
            builder.AddComponentParameter(5, "Format", "n0");
            builder.AddComponentParameter(6, "ID", sId);
            builder.AddComponentParameter(7, "Placeholder", sPlaceholder);
            builder.AddComponentParameter(8, "ShowSpinButton", false);
            builder.AddComponentParameter(9, "style", "text-align-last:end; margin-right:10px;");
            builder.AddComponentParameter(10, "ValidateDecimalOnType", true);
            builder.AddComponentParameter(11, "Width", Width);
            // Focus and blur drive the confirmation flow instead of ValueChanged, so the dialog
            // opens once, when the user leaves the box, not on every keystroke.
            builder.AddComponentParameter(12, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericFocusHandler));
            builder.AddComponentParameter(13, "onblur", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericBlurHandler));
            builder.AddComponentParameter(14, "Value", _selInt);
            // Only the local field changes here; the product item is written solely in
            // OnDialogConfirmYes.
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _selInt = value));
            builder.AddComponentParameter(16, "ValueExpression", (Expression<Func<int>>)(() => _selInt));
            builder.CloseComponent();

            builder.OpenComponent<SfDialog>(17);
            builder.AddComponentParameter(18, "Width", "410px");
            builder.AddComponentParameter(19, "IsModal", true);
            builder.AddComponentParameter(20, "ShowCloseIcon", true);
            // Recomputed on each render, so the remove modifier class follows the current
            // candidate.
            builder.AddComponentParameter(21, "CssClass", DialogCssClass);
            builder.AddComponentParameter(22, "Visible", isDialogVisible);
            builder.AddComponentParameter(23, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => isDialogVisible = value));
            // Each nested fragment gets its own builder, which is why its sequence numbers start
            // again at zero.
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogEvents>(0);
                // Closed fires however the dialog closes, including after a button click, so the
                // handler relies on _dialogHandled.
                dialog.AddComponentParameter(1, "Closed", EventCallback.Factory.Create<CloseEventArgs>(this, OnConfirmationDialogClosed));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogTemplates>(2);
                dialog.AddAttribute(3, "Header", (RenderFragment)(header =>
                {
                    header.OpenElement(0, "div");
                    header.AddAttribute(1, "class", "cart-confirm-dialog__header");
                    header.OpenElement(2, "span");
                    header.AddAttribute(3, "class", "cart-confirm-dialog__header-icon");
                    header.AddAttribute(4, "aria-hidden", "true");
                    header.OpenElement(5, "i");
                    header.AddAttribute(6, "class", DialogIconCss);
                    header.CloseElement();
                    header.CloseElement();
                    header.AddMarkupContent(7, "\n");
                    header.OpenElement(8, "span");
                    header.AddAttribute(9, "class", "cart-confirm-dialog__heading");
                    header.OpenElement(10, "strong");
                    header.AddContent(11, DialogTitle);
                    header.CloseElement();
                    header.AddMarkupContent(12, "\n");
                    header.OpenElement(13, "small");
                    header.AddContent(14, DialogProductName);
                    header.CloseElement();
                    header.CloseElement();
                    header.CloseElement();
                }));
                dialog.AddAttribute(4, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "cart-confirm-dialog__body");

                    content.OpenElement(2, "p");
                    content.AddAttribute(3, "class", "cart-confirm-dialog__intro");
                    content.AddContent(4, DialogIntro);
                    content.CloseElement();

                    content.OpenElement(5, "div");
                    content.AddAttribute(6, "class", "cart-confirm-dialog__summary");
                    content.AddMarkupContent(7, "<span class=\"cart-confirm-dialog__summary-icon\" aria-hidden=\"true\"><i class=\"fas fa-box-open\"></i></span>\n");
                    content.OpenElement(8, "span");
                    content.AddAttribute(9, "class", "cart-confirm-dialog__summary-copy");
                    content.OpenElement(10, "small");
                    content.AddContent(11, DialogQuantityLabel);
                    content.CloseElement();
                    // The change layout and the single-quantity layout use separate sequence
                    // numbers, so the diff stays correct when the action type switches between
                    // renders.
                    if (IsChangeAction)
                    {
                        content.OpenElement(12, "span");
                        content.AddAttribute(13, "class", "cart-confirm-dialog__quantity-change");
                        content.OpenElement(14, "span");
                        content.AddContent(15, DisplayQuantity(_originalSelInt));
                        content.CloseElement();
                        content.AddMarkupContent(16, "\n<i class=\"fas fa-long-arrow-alt-right\" aria-hidden=\"true\"></i>\n");
                        content.OpenElement(17, "strong");
                        content.AddContent(18, DisplayQuantity(_newSelInt));
                        content.CloseElement();
                        content.CloseElement();
                    }
                    else
                    {
                        content.OpenElement(19, "strong");
                        // A removal shows the original amount, because the new amount is zero; an
                        // addition shows the new amount.
                        content.AddContent(20, DisplayQuantity(IsRemoveAction ? _originalSelInt : _newSelInt));
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();

                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "cart-confirm-dialog__hint");
                    content.OpenElement(23, "i");
                    content.AddAttribute(24, "class", DialogHintIconCss);
                    content.AddAttribute(25, "aria-hidden", "true");
                    content.CloseElement();
                    content.AddMarkupContent(26, "\n");
                    content.OpenElement(27, "span");
                    content.AddContent(28, DialogHint);
                    content.CloseElement();
                    content.CloseElement();

                    content.CloseElement();
                }));
                dialog.CloseComponent();

                dialog.OpenComponent<DialogButtons>(5);
                dialog.AddAttribute(6, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(0);
                    buttons.AddComponentParameter(1, "Content", "Zrušit");
                    buttons.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmNo));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(3);
                    buttons.AddComponentParameter(4, "Content", ConfirmButtonText);
                    buttons.AddComponentParameter(5, "IsPrimary", true);
                    buttons.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmYes));
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            // Keeps a reference to the rendered dialog instance.
            builder.AddComponentReferenceCapture(25, component => confirmationDialog = (SfDialog)component);
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on every parameter set, so a re-render of the parent resets the shown value from
        /// the item. Example: if C.IsBaleni accepts the selected unit and the pack is 8, a stored
        /// 20 gives 2.5, which rounds away from zero to 3.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (SelectedItem == null) return;

            _baseUnit = SelectedItem.ZAKLADNI_Jednotka ?? "";
            _selUnit = SelectedItem.SELECTED_Jednotka ?? _baseUnit;

            _packBase = PackSizeBaseOf(SelectedItem);
            _stepInt = StepIntForSelected(SelectedItem, _baseUnit, _selUnit);

            // === uložit "original" stavy pro bezpečný rollback
            _originalBaseQty = SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout;
            var origSel = BaseToUnitsEx(_originalBaseQty, _baseUnit, _selUnit, _packBase);
            _selInt = (int)Math.Round(origSel, 0, MidpointRounding.AwayFromZero);

            // On load the value is rounded up to the step, the same way as on blur.
            // Example: with step 3, a stored 7 shows as 9.
            if (_stepInt > 1 && _selInt % _stepInt != 0)
                _selInt += _stepInt - (_selInt % _stepInt);

            // Keeps the shown value from going negative, in line with the box's minimum of zero.
            if (_selInt < 0) _selInt = 0;

            // Becomes the rollback target for cancel and for closing the dialog without a button.
            _originalSelInt = _selInt;
        }

        // ===== Focus/Blur pro dialog =====

        private void OnNumericFocusHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs args)
        {
            if (SelectedItem == null) return;
            // Re-reading the item here picks up a value confirmed since the last parameter set, so
            // each edit is compared against the state at focus.
            _originalBaseQty = SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout;
            _originalSelInt = _selInt;
        }

        // pomocná továrna na věty dialogu (čitelnější copy)
        private bool IsRemoveAction => _newBaseQty == 0;
        /// <summary>
        /// Classification uses base quantities. A new zero means remove whatever the original was,
        /// a positive new value over a zero original means add, and positive on both sides means
        /// change.
        /// </summary>
        private bool IsAddAction => _newBaseQty > 0 && _originalBaseQty == 0;
        private bool IsChangeAction => _newBaseQty > 0 && _originalBaseQty > 0;
        private string DialogCssClass => "cart-confirm-dialog" + (IsRemoveAction ? " cart-confirm-dialog--remove" : string.Empty);
        private string DialogTitle =>
            IsRemoveAction ? "Odebrat z košíku" :
            (IsAddAction ? "Přidat do košíku" : "Upravit množství");
        /// <summary>
        /// Falls back to a generic label when the product name is null, empty or whitespace.
        /// </summary>
        private string DialogProductName =>
            !string.IsNullOrWhiteSpace(SelectedItem?.Pripravek)
                ? SelectedItem.Pripravek
                : "Vybraná komodita";
        private string DialogIconCss =>
            IsRemoveAction ? "fas fa-trash-alt" :
            (IsAddAction ? "fas fa-cart-plus" : "fas fa-edit");
        private string DialogHintIconCss =>
            IsRemoveAction ? "fas fa-exclamation-triangle" : "fas fa-info-circle";
        private string DialogIntro =>
            IsRemoveAction ? "Tato komodita bude z prodejní části košíku odebrána." :
            (IsAddAction ? "Zkontrolujte komoditu a množství před vložením do prodejní části košíku." : "Zkontrolujte nové množství nabízené komodity.");
        private string DialogQuantityLabel =>
            IsRemoveAction ? "Množství k odebrání" :
            (IsAddAction ? "Množství k přidání" : "Změna množství");
        private string DialogHint =>
            IsRemoveAction ? "Komoditu můžete později znovu přidat zadáním množství." :
            (IsAddAction ? "Po potvrzení se komodita započítá do prodejní části košíku." : "Původní množství bude nahrazeno novou hodnotou.");
        private string ConfirmButtonText =>
            IsRemoveAction ? "Odebrat" :
            (IsAddAction ? "Přidat do košíku" : "Uložit změnu");

        /// <summary>
        /// Formats with group separators of the current culture and joins the unit with a
        /// non-breaking space, so the number and the unit never wrap apart. For example, 1234 with
        /// unit kg gives "1,234 kg" in an English culture.
        /// </summary>
        private string DisplayQuantity(int value)
        {
            string number = value.ToString("N0", CultureInfo.CurrentCulture);
            return string.IsNullOrWhiteSpace(_selUnit) ? number : number + "\u00A0" + _selUnit;
        }

        /// <summary>
        /// Normalises the typed value into a candidate and either just shows the normalised value
        /// or opens the confirmation dialog with that candidate.
        /// </summary>
        private async Task OnNumericBlurHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs args)
        {
            if (SelectedItem == null) return;

            // 1) spočítat kandidáta (normalizace dle kroků/dílčí jednotky)
            var (cand, candBase) = ComputeCandidate(_selInt);

            // 2) pokud se nic fakticky nezměnilo, jen uložit UI a hotovo
            if (candBase == _originalBaseQty || _selInt == _originalSelInt)
            {
                // The dialog is skipped if the candidate maps to the stored base quantity or if
                // the typed value equals the value recorded on focus. For example, with step 3 and
                // an original of 9, typing 7 gives 9 and shows it without asking.
                _selInt = cand; // někdy chceme i normalizovat UI
                await InvokeAsync(StateHasChanged);
                return;
            }

            // 3) změna existuje → potvrzení
            _newSelInt = cand;
            // The candidate is kept apart from the item until the user confirms.
            _newBaseQty = candBase;

            // Cleared so that closing this dialog without a button counts as a cancel.
            _dialogHandled = false;
            isDialogVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        // Confirm YES → zapíšeme změnu do ViewModelu a aktuální UI
        private async Task OnDialogConfirmYes()
        {
            // Set before the dialog hides, so the following Closed event skips its rollback.
            _dialogHandled = true;

            // teprve tady se potvrzuje zápis do ViewModelu
            SelectedItem.OBJEDNAVKAPOPTAVKA_Nabidnout = _newBaseQty;
            // The item gets the base quantity and the box the matching selected-unit value, so
            // both stay consistent after the confirmation.
            _selInt = _newSelInt;

            isDialogVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        // Confirm NO → vrátit všechno do stavu "před změnou"
        private async Task OnDialogConfirmNo()
        {
            // Marks the dialog as handled so Closed does not repeat the rollback, then restores
            // the value recorded on focus.
            _dialogHandled = true;

            // === ostrý rollback
            _selInt = _originalSelInt;

            isDialogVisible = false;
            await InvokeAsync(StateHasChanged);
        }

        // Pokud uživatel dialog zavře křížkem nebo klikem mimo → brát to jako "No"
        private async Task OnConfirmationDialogClosed(CloseEventArgs args)
        {
            // Reaching this handler without a button click, through the close icon or a click
            // outside, is treated as cancel.
            if (!_dialogHandled)
            {
                // pořád je to "No" → obnovit UI na původní hodnotu
                _selInt = _originalSelInt;
                await InvokeAsync(StateHasChanged);
            }

            // Reset here, after every close, so the next blur starts from an unhandled state.
            _dialogHandled = false; // připravit na další blur událost
        }

        // ===== Pomocné metody pro jednotky =====

        private static int AdjustUpToLegalInteger(int n, int step)
        {
            // Rounds up to the next multiple of the step. Zero and negatives become 0, and a step
            // of 1 or less keeps n. Example: n 7 and step 3 give r 1, so 7 + 2 = 9.
            if (n <= 0 || step <= 1) return Math.Max(0, n);
            int r = n % step;
            return r == 0 ? n : n + (step - r);
        }

        private (int cand, int candBase) ComputeCandidate(int typedSel)
        {
            // Negative input is clamped to 0 before stepping.
            int cand = Math.Max(0, typedSel);

            // 1) Krokování ve VYBRANÉ jednotce (dílčí: PackSize dle nejmenší jednotky... (např. PO=8) )
            if (_stepInt > 1)
                cand = AdjustUpToLegalInteger(cand, _stepInt);

            // 2) Přepočet VYBRANÉ → ZÁKLADNÍ jednotka
            decimal factAsBase = UnitsToBaseEx(1m, _baseUnit, _selUnit, _packBase); // SEL -> BASE (u dílčích: PackSize/DEFAULT)
            // Trace with pack 8 and a factor of 2 from TryGetFactor, so one selected unit is 0.5
            // base: typing 20 is stepped up to 32, and 32 × 0.5 = 16 base, already a multiple of
            // 8.
            decimal baseExact = cand * factAsBase;                                  // dílčí může být necelé
            // With packs larger than 1, the base amount is rounded up to whole packs. For example,
            // 13 becomes 16 when the pack is 8.
            if (_packBase > 1m)
                baseExact = CeilToMultiple(baseExact, _packBase);                   // B pro dílčí → ceil na násobek PackSize (SKP invariant (SKP se nejdě obejit...))

            // Any fraction left after the pack rounding is rounded away from zero to a whole base
            // quantity.
            int candBase = (int)Math.Round(baseExact, 0, MidpointRounding.AwayFromZero);

            return (cand, candBase);
        }

        private static decimal PackSizeBaseOf(PRITENIX.DATA.ProductItem p)
        {
            // A positive PackToBase takes precedence over the pack count stored on the item.
            if (p?.PackToBase is decimal x && x > 0) return x;
            return GetPackSize(p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI);
        }

        /// <summary>
        /// Converts a selected-unit amount into base units. If C.IsBaleni accepts the unit, it
        /// multiplies by the pack size. Otherwise, when TryGetFactor yields a positive factor, it
        /// divides by that factor, and if neither applies it returns the amount unchanged. It is
        /// the inverse of BaseToUnitsEx for the same inputs.
        /// </summary>
        private static decimal UnitsToBaseEx(decimal qtySel, string baseUnit, string selected, decimal packToBase)
        {
            // PO/KU: 1 SEL = PackSize (BASE)
            if (PRITENIX.DATA.C.IsBaleni(selected))
                return qtySel * (packToBase > 0 ? packToBase : 1m);

            // dílčí: SEL →? BASE přes faktor (pokud known), jinak 1:1
            if (PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var f) && f > 0m)
                return qtySel / f; // BASE = SEL * (BASE/SEL)

            // fallback (O/D atd.)
            return qtySel;
        }

        /// <summary>
        /// Mirror of UnitsToBaseEx: it divides by the pack size, multiplies by the factor, or
        /// passes the amount through.
        /// </summary>
        private static decimal BaseToUnitsEx(decimal qtyBase, string baseUnit, string selected, decimal packToBase)
        {
            // PO/KU: SEL = BASE / PackSize
            if (PRITENIX.DATA.C.IsBaleni(selected))
                return packToBase > 0 ? (qtyBase / packToBase) : qtyBase;

            // dílčí: SEL = BASE * (SEL/BASE)
            if (PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var f) && f > 0m)
                return qtyBase * f;

            // fallback
            return qtyBase;
        }

        /// <summary>
        /// Rounds up to the next multiple and also works for fractional values. A non-positive
        /// multiple returns the input unchanged.
        /// </summary>
        private static decimal CeilToMultiple(decimal value, decimal multiple)
        {
            if (multiple <= 0m) return value;
            decimal r = value % multiple;
            return (r == 0m) ? value : (value + (multiple - r));
        }

        /// <summary>
        /// Euclid's algorithm on decimals, so fractional inputs work: gcd(2.5, 1) goes through 0.5
        /// and returns 0.5. The loop stops after 64 iterations and then returns the current value.
        /// </summary>
        private static decimal GcdDecimal(decimal a, decimal b)
        {
            a = Math.Abs(a); b = Math.Abs(b);
            if (a == 0m) return b;
            if (b == 0m) return a;
            int guard = 0;
            while (b != 0m && guard++ < 64)
            {
                var t = a % b;
                a = b; b = t;
            }
            return a;
        }

        /// <summary>
        /// Smallest selected-unit step whose base equivalent is a whole number of packs. Example:
        /// pack 8, 0.5 base per unit gives a step of 16.
        /// </summary>
        private static int StepIntForSelected(PRITENIX.DATA.ProductItem p, string baseUnit, string selected)
        {
            // PackSize v bazi = p.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI (pokud existuje)
            decimal packBase = PackSizeBaseOf(p);
            // Without packs larger than one base unit, any whole quantity is legal.
            if (packBase <= 1m) return 1;

            // PO/KU → 1
            if (PRITENIX.DATA.C.IsBaleni(selected)) return 1;

            // dílčí: IP/IJ/SA (BASE→SEL = SEL/BASE) → krok_sel = PackSizeBASE / GCD(PackSizeBASE, SEL_na_BASE)
            decimal selPerBase =
                PRITENIX.DATA.C.TryGetFactor(baseUnit, selected, out var fBaseToSel) && fBaseToSel > 0m
                    ? fBaseToSel
                    : 1m;

            // Dividing by the gcd with 1 yields the smallest whole count of selected units that
            // covers whole packs. For example, 2.5 units per pack gives gcd 0.5 and step 5, which
            // is two packs.
            var gcd = GcdDecimal(packBase * selPerBase, 1m);
            return (int)Math.Max(1, Math.Ceiling(packBase * selPerBase / gcd));
        }

        private static decimal GetPackSize(object count)
        {
            // Any value that is not readable as a positive decimal counts as a pack of 1.
            if (PRITENIX.DATA.QtyHelpers.TryGetDecimal(count, out var d) && d > 0m) return d;
            return 1m;
        }
    }
}
