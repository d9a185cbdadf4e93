/*
 * Renders a mobile card for one ProductItem on which the user proposes an offer price and an
 * offered quantity, editing the item object in place. The offer price is written to
 * OBJEDNAVKAPOPTAVKA_nabizena_cena and the quantity to OBJEDNAVKAPOPTAVKA_Nabidnout; the values
 * shown on screen are derived from them through calls to C using SelectedUnit and PackBase.
 * Quantity edits pass through FindNextValidSelectedQuantity and IsValidSelectedQuantity before
 * SaveSelectedQuantity stores them and raises QuantityChanged. Unit choice and detail display
 * happen outside the card, which only raises UnitChangeRequested or DetailRequested with the item.
 */
using System.Globalization;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_MobileCommodityCard : ComponentBase
    {
        /// <summary>
        /// Required. Every computed property dereferences Item without a null check, so rendering
        /// without it throws.
        /// </summary>
        [Parameter, EditorRequired] public ProductItem Item { get; set; } = null!;
        [Parameter] public EventCallback<ProductItem> UnitChangeRequested { get; set; }
        [Parameter] public EventCallback<ProductItem> QuantityChanged { get; set; }
        [Parameter] public EventCallback<ProductItem> DetailRequested { get; set; }

        /// <summary>
        /// Falls back from a non-blank GetText1 to Pripravek, then to "Komodita". Because ?? only
        /// catches null, an empty Pripravek yields an empty title rather than the default.
        /// </summary>
        private string Title => string.IsNullOrWhiteSpace(Item.GetText1()) ? Item.Pripravek ?? "Komodita" : Item.GetText1();
        /// <summary>
        /// With Katalog "AB-12/3" the id is "commodity_AB_12_3". Without a catalog it is
        /// Item.GetHashCode() in hex. TitleId derives from it and must stay identical on the title
        /// span and the article's aria-labelledby.
        /// </summary>
        private string StableId => string.IsNullOrWhiteSpace(Item.Katalog) ? $"commodity_{Item.GetHashCode():X}" : $"commodity_{SanitizeId(Item.Katalog)}";
        private string TitleId => StableId + "_title";
        /// <summary>
        /// Precedence is selected, then default, then base unit. Since Trim turns "  " into ""
        /// rather than null, a whitespace-only SELECTED_Jednotka yields an empty unit instead of
        /// falling through to the default.
        /// </summary>
        private string SelectedUnit => Item.SELECTED_Jednotka?.Trim() ?? Item.VYCHOZI_Jednotka?.Trim() ?? Item.ZAKLADNI_Jednotka?.Trim() ?? string.Empty;
        private decimal PackBase => C.PackSizeBaseOf(Item);
        private decimal SalePricePerBase => Item.CenaNakup;
        /// <summary>
        /// A stored offer of 0 or less means no offer, so the sale price CenaNakup is used for
        /// display and totals.
        /// </summary>
        private decimal EffectivePricePerBase => Item.OBJEDNAVKAPOPTAVKA_nabizena_cena > 0M ? Item.OBJEDNAVKAPOPTAVKA_nabizena_cena : SalePricePerBase;
        private decimal SalePriceSelected => PriceInSelected(SalePricePerBase);
        private decimal OfferPriceSelected => PriceInSelected(EffectivePricePerBase);
        /// <summary>
        /// True once the user has asked to propose a price, or whenever the stored offer differs
        /// from CenaNakup. For example, an offer of 0 against a price of 25 already shows the
        /// input. The button appears only when both are equal and the flag is off.
        /// </summary>
        private bool OfferPriceEnabled => Item.OBJEDNAVKAPOPTAVKA_povolit_nabidku || Item.OBJEDNAVKAPOPTAVKA_nabizena_cena != SalePricePerBase;
        /// <summary>
        /// The C result is rounded half away from zero and clamped at 0, so 2.5 shows as 3 and -0.4
        /// as 0.
        /// </summary>
        private int QuantitySelected => Math.Max(0, (int)Math.Round(C.QtyInSelectedEx(Item.OBJEDNAVKAPOPTAVKA_Nabidnout, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, PackBase), 0, MidpointRounding.AwayFromZero));
        private bool HasQuantity => Item.OBJEDNAVKAPOPTAVKA_Nabidnout > 0;
        /// <summary>
        /// Both factors are per base unit, so the total does not depend on which unit is selected.
        /// </summary>
        private decimal LineTotal => Item.OBJEDNAVKAPOPTAVKA_Nabidnout * EffectivePricePerBase;
        /// <summary>
        /// True when UnitCodes yields at least two distinct units.
        /// </summary>
        private bool CanChangeUnit => UnitCodes().Skip(1).Any();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "article");
            builder.AddAttribute(1, "class", "mobile-product-card mobile-commodity-card " + (HasQuantity ? "has-quantity" : ""));
            builder.AddAttribute(2, "role", "listitem");
            builder.AddAttribute(3, "aria-labelledby", TitleId);

            // Horní část: název, metadata a prodejní cena
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mobile-product-card__top");

            builder.OpenElement(6, "button");
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "class", "mobile-product-card__identity");
            // Tapping the title area raises the same detail request as the bottom "Informace o
            // komoditě" button.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestDetail));

            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "mobile-product-card__title-row");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "id", TitleId);
            builder.AddAttribute(14, "class", "mobile-product-card__title");
            builder.AddContent(15, Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n\n            ");

            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "mobile-product-card__meta");
            if (!string.IsNullOrWhiteSpace(Item.GetText2()))
            {
                builder.OpenElement(19, "span");
                builder.AddContent(20, Item.GetText2());
                builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(Item.GetText3()))
            {
                builder.OpenElement(21, "span");
                builder.AddContent(22, Item.GetText3());
                builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(Item.Katalog))
            {
                builder.OpenElement(23, "span");
                builder.AddAttribute(24, "class", "mobile-product-card__catalog");
                builder.AddContent(25, "Kat. ");
                builder.AddContent(26, Item.Katalog);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n\n        ");

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "mobile-product-card__price");
            builder.AddAttribute(30, "aria-label", "Prodejní cena " + FormatCurrency(SalePriceSelected) + " za " + SelectedUnit);
            // A sale price of zero or less shows the "Cena individuálně" text in place of a value
            // and unit.
            if (SalePriceSelected > 0M)
            {
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "mobile-product-card__price-value");
                builder.AddContent(33, FormatCurrency(SalePriceSelected));
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n                ");
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "class", "mobile-product-card__price-unit");
                builder.AddMarkupContent(37, "prodejní / ");
                builder.AddContent(38, SelectedUnit);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(39, "<span class=\"mobile-product-card__price-unavailable\">Cena individuálně</span>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n\n    ");

            // Nabídková cena
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "mobile-commodity-card__offer");
            builder.OpenElement(43, "span");
            builder.AddAttribute(44, "class", "mobile-commodity-card__offer-label");
            builder.AddMarkupContent(45, "<small>Vaše nabídková cena</small>\n            ");
            builder.OpenElement(46, "span");
            builder.AddMarkupContent(47, "Kč / ");
            builder.AddContent(48, SelectedUnit);
            builder.CloseElement();
            builder.CloseElement();

            // Shows either the editable price input or a single button that turns the input on
            // through EnableOfferPrice.
            if (OfferPriceEnabled)
            {
                builder.OpenElement(49, "label");
                builder.AddAttribute(50, "class", "mobile-commodity-card__offer-field");
                builder.OpenElement(51, "span");
                builder.AddAttribute(52, "class", "mobile-product-card__sr-only");
                builder.AddMarkupContent(53, "Nabídková cena: ");
                builder.AddContent(54, Title);
                builder.CloseElement();
                builder.AddMarkupContent(55, "\n                ");
                builder.OpenElement(56, "input");
                builder.AddAttribute(57, "type", "number");
                builder.AddAttribute(58, "min", "0");
                builder.AddAttribute(59, "step", "0.01");
                builder.AddAttribute(60, "inputmode", "decimal");
                // Formatted with the invariant culture so the number input gets a dot decimal
                // separator whatever the UI culture. "0.##" drops trailing zeros and keeps at most
                // two decimals, e.g. 12.5 becomes "12.5" and 12.3456 becomes "12.35".
                builder.AddAttribute(61, "value", _typedPrice ?? OfferPriceSelected.ToString("0.##", CultureInfo.InvariantCulture));
                builder.AddAttribute(62, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetOfferPrice));
                builder.AddAttribute(63, "aria-label", "Nabídková cena komodity " + Title + " v korunách za " + SelectedUnit);
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(64, "button");
                builder.AddAttribute(65, "type", "button");
                builder.AddAttribute(66, "class", "mobile-commodity-card__offer-button");
                builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, EnableOfferPrice));
                builder.AddMarkupContent(68, "<i class=\"fas fa-pen\" aria-hidden=\"true\"></i>\n                ");
                builder.AddMarkupContent(69, "<span>Navrhnout cenu</span>");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(70, "\n\n    ");

            // Množství, jednotka a celková cena
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "mobile-product-card__order");
            builder.AddAttribute(73, "aria-label", "Nabízené množství");

            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "mobile-product-card__qty-control");

            builder.OpenElement(76, "button");
            builder.AddAttribute(77, "type", "button");
            builder.AddAttribute(78, "class", "mobile-product-card__qty-button");
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DecreaseQuantity));
            // Disabled while the stored base quantity is 0, because MoveQuantity would have
            // nothing lower to reach.
            builder.AddAttribute(80, "disabled", !HasQuantity);
            builder.AddAttribute(81, "aria-label", "Snížit nabízené množství komodity " + Title);
            builder.AddMarkupContent(82, "<i class=\"fas fa-minus\" aria-hidden=\"true\"></i>");
            builder.CloseElement();
            builder.AddMarkupContent(83, "\n\n            ");

            builder.OpenElement(84, "label");
            builder.AddAttribute(85, "class", "mobile-product-card__qty-field");
            builder.OpenElement(86, "span");
            builder.AddAttribute(87, "class", "mobile-product-card__sr-only");
            builder.AddMarkupContent(88, "Nabízené množství: ");
            builder.AddContent(89, Title);
            builder.CloseElement();
            builder.AddMarkupContent(90, "\n                ");
            builder.OpenElement(91, "input");
            builder.AddAttribute(92, "type", "number");
            builder.AddAttribute(93, "min", "0");
            builder.AddAttribute(94, "step", "1");
            builder.AddAttribute(95, "inputmode", "numeric");
            // The int is boxed to object so both sides of ?? share a type when the raw text is
            // shown instead.
            builder.AddAttribute(96, "value", _typedQuantity ?? (object)QuantitySelected);
            builder.AddAttribute(97, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, SetQuantityFromInput));
            builder.AddAttribute(98, "aria-label", "Nabízené množství komodity " + Title + " v jednotce " + SelectedUnit);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(99, "\n\n            ");

            builder.OpenElement(100, "button");
            builder.AddAttribute(101, "type", "button");
            builder.AddAttribute(102, "class", "mobile-product-card__qty-button is-plus");
            builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, IncreaseQuantity));
            builder.AddAttribute(104, "aria-label", "Zvýšit nabízené množství komodity " + Title);
            builder.AddMarkupContent(105, "<i class=\"fas fa-plus\" aria-hidden=\"true\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, "\n\n        ");

            builder.OpenElement(107, "button");
            builder.AddAttribute(108, "type", "button");
            // With a single unit the button stays in place as a disabled label showing the unit,
            // without the action hint.
            builder.AddAttribute(109, "class", "mobile-product-card__unit " + (CanChangeUnit ? "is-action" : ""));
            builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestUnitChange));
            builder.AddAttribute(111, "disabled", !CanChangeUnit);
            builder.AddAttribute(112, "aria-label", CanChangeUnit ? "Změnit měrnou jednotku, nyní " + SelectedUnit : "Měrná jednotka " + SelectedUnit);
            builder.OpenElement(113, "span");
            builder.AddAttribute(114, "class", "mobile-product-card__unit-value");
            builder.AddContent(115, SelectedUnit);
            builder.CloseElement();
            if (CanChangeUnit)
            {
                builder.AddMarkupContent(116, "<span class=\"mobile-product-card__unit-action\"><i class=\"fas fa-exchange-alt\" aria-hidden=\"true\"></i>\n                    <span>vybrat</span></span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(117, "\n\n        ");

            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "mobile-product-card__line-total");
            builder.AddMarkupContent(120, "<span>Celkem</span>\n            ");
            builder.OpenElement(121, "strong");
            // A dash replaces the total unless a quantity is set and the effective price is
            // positive.
            builder.AddContent(122, HasQuantity && EffectivePricePerBase > 0M ? FormatCurrency(LineTotal) : "—");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(123, "\n\n    ");

            builder.OpenElement(124, "button");
            builder.AddAttribute(125, "type", "button");
            builder.AddAttribute(126, "class", "mobile-product-card__detail-toggle");
            builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestDetail));
            builder.AddAttribute(128, "aria-label", "Zobrazit informace o komoditě " + Title);
            builder.AddMarkupContent(129, "<span>Informace o komoditě</span>\n        <i class=\"fas fa-chevron-right\" aria-hidden=\"true\"></i>");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Passes Item.PackToBase to C, whereas the quantity paths and PriceToBase use PackBase.
        /// </summary>
        private decimal PriceInSelected(decimal pricePerBase)
            => C.PricePerSelectedEx(pricePerBase, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, Item.PackToBase);

        /// <summary>
        /// Maps a price typed in the selected unit back to the stored per-base value. If C.IsBaleni
        /// accepts the unit, the price is divided by a positive PackBase, e.g. 120 with PackBase 12
        /// gives 10. Otherwise it is multiplied by the factor C.TryGetFactor returns. With neither,
        /// the price is kept as typed.
        /// </summary>
        private decimal PriceToBase(decimal selectedPrice)
        {
            if (C.IsBaleni(SelectedUnit))
                return PackBase > 0M ? selectedPrice / PackBase : selectedPrice;

            return C.TryGetFactor(Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, out var factor)
                ? selectedPrice * factor
                : selectedPrice;
        }

        /// <summary>
        /// Yields distinct non-blank units case-insensitively, in order: base, default, then
        /// alternatives. Base "ks", default "KS" and alternatives ["bal"] yield "ks", "bal". The
        /// iterator is lazy and is re-run every time CanChangeUnit is read.
        /// </summary>
        private IEnumerable<string> UnitCodes()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (!string.IsNullOrWhiteSpace(Item.ZAKLADNI_Jednotka) && seen.Add(Item.ZAKLADNI_Jednotka))
                yield return Item.ZAKLADNI_Jednotka;

            if (!string.IsNullOrWhiteSpace(Item.VYCHOZI_Jednotka) && seen.Add(Item.VYCHOZI_Jednotka))
                yield return Item.VYCHOZI_Jednotka;

            foreach (var unit in Item.AlternativniJednotky ?? Enumerable.Empty<string>())
                if (!string.IsNullOrWhiteSpace(unit) && seen.Add(unit))
                    yield return unit;
        }

        /// <summary>
        /// The flag is written to the shared item, so it persists across re-renders and survives
        /// the card being rebuilt for the same item.
        /// </summary>
        private Task EnableOfferPrice()
        {
            Item.OBJEDNAVKAPOPTAVKA_povolit_nabidku = true;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Raw text is rendered first and only then parsed. Invariant culture is tried before the
        /// current culture, so a dot-separated value is read even under a comma-decimal culture.
        /// </summary>
        private async Task SetOfferPrice(ChangeEventArgs args)
        {
            var raw = args.Value?.ToString();
            _typedPrice = raw ?? string.Empty;
            StateHasChanged();
            await Task.Yield();
            _typedPrice = null;
            // On unparsable input the stored offer is left unchanged, and the re-render puts the
            // field back to the stored value.
            if (!decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out var selectedPrice)
                && !decimal.TryParse(raw, NumberStyles.Number, CultureInfo.CurrentCulture, out selectedPrice))
            {
                await InvokeAsync(StateHasChanged);
                return;
            }

            // A negative converted price is stored as 0, which EffectivePricePerBase then treats
            // as "no offer" and replaces with the sale price.
            Item.OBJEDNAVKAPOPTAVKA_nabizena_cena = Math.Max(0M, PriceToBase(selectedPrice));
            await InvokeAsync(StateHasChanged);
        }

        private Task IncreaseQuantity() => MoveQuantity(1);
        private Task DecreaseQuantity() => MoveQuantity(-1);

        /// <summary>
        /// Steps from the displayed quantity, not the stored base amount, so each click moves to
        /// the next selected-unit value that passes validation.
        /// </summary>
        private async Task MoveQuantity(int direction)
        {
            var next = FindNextValidSelectedQuantity(QuantitySelected, direction);
            await SaveSelectedQuantity(next);
        }

        // The raw text is rendered once before the stored value, so the value attribute always
        // changes and the field is rewritten.
        private string? _typedPrice;
        /// <summary>
        /// Works like _typedPrice for the quantity field and is null except during the first render
        /// inside SetQuantityFromInput.
        /// </summary>
        private string? _typedQuantity;

        /// <summary>
        /// Parsed as an integer in the current culture, and negatives become 0. If only 6, 12, …
        /// were valid and 6 is displayed, typing 8 searches upward from 7 and lands on 12. Typing 4
        /// searches downward and reaches 0, which is always accepted.
        /// </summary>
        private async Task SetQuantityFromInput(ChangeEventArgs args)
        {
            _typedQuantity = args.Value?.ToString() ?? string.Empty;
            StateHasChanged();
            await Task.Yield();
            _typedQuantity = null;
            if (!int.TryParse(args.Value?.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var requested))
            {
                await InvokeAsync(StateHasChanged);
                return;
            }

            requested = Math.Max(0, requested);
            // Typing the displayed value again counts as upward, so it is saved unchanged if
            // valid, or otherwise moves to the next higher valid value.
            var direction = requested >= QuantitySelected ? 1 : -1;
            var valid = requested == 0 || IsValidSelectedQuantity(requested)
                ? requested
                : FindNextValidSelectedQuantity(requested - direction, direction);

            await SaveSelectedQuantity(valid);
        }

        /// <summary>
        /// Checks start one step past current. Zero always qualifies, so a downward search ends at
        /// 0 at the latest. An upward search that finds nothing within 5000 candidates returns
        /// current, clamped to 0, leaving the quantity unchanged.
        /// </summary>
        private int FindNextValidSelectedQuantity(int current, int direction)
        {
            if (direction == 0)
                return Math.Max(0, current);

            var step = Math.Sign(direction);
            var candidate = Math.Max(0, current + step);

            // Velmi bezpečné omezení proti nekonečnému cyklu v případě poškozeného přepočtového faktoru.
            for (var i = 0; i < 5000; i++)
            {
                if (candidate == 0 || IsValidSelectedQuantity(candidate))
                    return candidate;

                candidate += step;
                if (candidate <= 0)
                    return 0;
            }

            return Math.Max(0, current);
        }

        /// <summary>
        /// Zero and negatives, a PackBase of 0 or less, and units accepted by C.IsBaleni all pass.
        /// Otherwise the base amount from C.UnitsToBaseEx must be a multiple of PackBase within
        /// 1e-7 on either side, so with PackBase 6 a remainder of 5.99999999 also passes.
        /// </summary>
        private bool IsValidSelectedQuantity(int selectedQuantity)
        {
            if (selectedQuantity <= 0 || PackBase <= 0M || C.IsBaleni(SelectedUnit))
                return true;

            var baseQuantity = C.UnitsToBaseEx(selectedQuantity, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, PackBase);
            var remainder = baseQuantity % PackBase;
            return remainder == 0M || Math.Abs(remainder) <= 0.0000001M || Math.Abs(remainder - PackBase) <= 0.0000001M;
        }

        /// <summary>
        /// Stores the base amount rounded half away from zero, e.g. 2.5 becomes 3, before notifying
        /// the parent, so the QuantityChanged handler already sees the new value on Item.
        /// </summary>
        private async Task SaveSelectedQuantity(int selectedQuantity)
        {
            var baseQuantity = C.UnitsToBaseEx(
                Math.Max(0, selectedQuantity),
                Item.ZAKLADNI_Jednotka ?? string.Empty,
                SelectedUnit,
                PackBase);

            Item.OBJEDNAVKAPOPTAVKA_Nabidnout = Math.Max(0, (int)Math.Round(baseQuantity, 0, MidpointRounding.AwayFromZero));

            if (QuantityChanged.HasDelegate)
                await QuantityChanged.InvokeAsync(Item);

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Checks CanChangeUnit again, although the button is already disabled, so a stale click
        /// with only one unit raises nothing.
        /// </summary>
        private async Task RequestUnitChange()
        {
            if (CanChangeUnit && UnitChangeRequested.HasDelegate)
                await UnitChangeRequested.InvokeAsync(Item);
        }

        private async Task RequestDetail()
        {
            if (DetailRequested.HasDelegate)
                await DetailRequested.InvokeAsync(Item);
        }

        /// <summary>
        /// Uses the current UI culture's grouping and decimal separator with two decimals and
        /// appends " Kč", e.g. 1234.5 becomes "1,234.50 Kč" under en-US.
        /// </summary>
        private static string FormatCurrency(decimal value)
            => value.ToString("N2", CultureInfo.CurrentCulture) + " Kč";

        /// <summary>
        /// Replaces every character that is not a letter or digit with an underscore and keeps the
        /// length. char.IsLetterOrDigit also keeps non-ASCII letters.
        /// </summary>
        private static string SanitizeId(string value)
            => new(value.Select(ch => char.IsLetterOrDigit(ch) ? ch : '_').ToArray());
    }
}
