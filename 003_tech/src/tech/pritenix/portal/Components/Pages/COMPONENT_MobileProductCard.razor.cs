/*
 * Renders one product as a mobile card with a title, meta lines, a price in the selected unit, a
 * quantity stepper with a typed field, a unit button, a line total and a detail button. The
 * ordered amount lives on the passed-in Item in its stored form (OBJEDNAVKAPOPTAVKA_Objednat).
 * Each render converts it to the selected unit for display, and each edit converts back through
 * SaveSelectedQuantity. Both the plus/minus buttons and the typed field snap to a quantity that
 * IsValidSelectedQuantity accepts before saving and raising QuantityChanged. Unit changes and
 * detail views are not handled here: the card only raises UnitChangeRequested or DetailRequested
 * with the Item.
 */
#pragma warning disable 1591

namespace tech.pritenix.portal.Components.Pages
{
    #line default
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;

#line default
#line hidden
    using global::Syncfusion.Blazor;

    /// <summary>
    /// Item is read without null checks by nearly every property below, so the card can only render
    /// once a parent has supplied it.
    /// </summary>
    public class COMPONENT_MobileProductCard : ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// Each sequence number belongs to one position in the markup, and branches such as
        /// PrimaryMeta versus PackText use different numbers so the renderer diffs them as separate
        /// nodes. When editing, keep the numbers unique and in source order.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "article");
            // The has-quantity class keys off the stored amount being positive, not off the
            // rounded QuantitySelected shown in the field.
            __builder.AddAttribute(1, "class", "mobile-product-card " + (
#nullable restore
#line 52 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                              HasQuantity ? "has-quantity" : ""

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(2, "role", "listitem");
            // This must match the id given to the title span below, since both read TitleId.
            __builder.AddAttribute(3, "aria-labelledby", 
#nullable restore
#line 53 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                  TitleId

#line default
#line hidden
#nullable disable
            );
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "mobile-product-card__top");
            __builder.OpenElement(6, "button");
            __builder.AddAttribute(7, "type", "button");
            __builder.AddAttribute(8, "class", "mobile-product-card__identity");
            // Tapping the identity block raises the same detail request as the toggle button at
            // the bottom of the card.
            __builder.AddAttribute(9, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 55 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                      RequestDetail

#line default
#line hidden
#nullable disable
            ));
            __builder.OpenElement(10, "span");
            __builder.AddAttribute(11, "class", "mobile-product-card__title-row");
            __builder.OpenElement(12, "span");
            __builder.AddAttribute(13, "id", 
#nullable restore
#line 59 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                 TitleId

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(14, "class", "mobile-product-card__title");
            __builder.AddContent(15, 
#nullable restore
#line 60 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                 Title

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(16, "\n\n            ");
            __builder.OpenElement(17, "span");
            __builder.AddAttribute(18, "class", "mobile-product-card__meta");
            // PackText appears only when PrimaryMeta is blank. Secondary and tertiary meta appear
            // whenever they are non-blank, independent of this choice.
            if (!string.IsNullOrWhiteSpace(PrimaryMeta))
            {
                __builder.OpenElement(19, "span");
                __builder.AddContent(20, 
#nullable restore
#line 64 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                      PrimaryMeta

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            else if (!string.IsNullOrWhiteSpace(PackText))
            {
                __builder.OpenElement(21, "span");
                __builder.AddContent(22, 
#nullable restore
#line 67 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                      PackText

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(SecondaryMeta))
            {
                __builder.OpenElement(23, "span");
                __builder.AddContent(24, 
#nullable restore
#line 69 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                      SecondaryMeta

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(TertiaryMeta))
            {
                __builder.OpenElement(25, "span");
                __builder.AddContent(26, 
#nullable restore
#line 70 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                      TertiaryMeta

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            // The catalog tag needs both ShowCatalog, which defaults to true, and a non-blank
            // Katalog.
            if (ShowCatalog && !string.IsNullOrWhiteSpace(Item.Katalog))
            {
                __builder.OpenElement(27, "span");
                __builder.AddAttribute(28, "class", "mobile-product-card__catalog");
                __builder.AddContent(29, "Kat. ");
                __builder.AddContent(30, 
#nullable restore
#line 71 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                              Item.Katalog

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(31, "\n\n        ");
            __builder.OpenElement(32, "div");
            __builder.AddAttribute(33, "class", "mobile-product-card__price");
            __builder.AddAttribute(34, "aria-label", 
#nullable restore
#line 76 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                      PriceAriaLabel

#line default
#line hidden
#nullable disable
            );
            // HasPrice is false when the effective price in the selected unit is zero or less. The
            // fixed text in the else branch then replaces both the price and the unit.
            if (HasPrice)
            {
                // In the action case the base price, converted to the selected unit, is shown as
                // the old price next to the action price.
                if (HasActionPrice)
                {
                    __builder.OpenElement(35, "span");
                    __builder.AddAttribute(36, "class", "mobile-product-card__old-price");
                    __builder.AddContent(37, 
#nullable restore
#line 79 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                          FormatCurrency(BasePriceSelected)

#line default
#line hidden
#nullable disable
                    );
                    __builder.CloseElement();
                    __builder.AddMarkupContent(38, "\n                    ");
                    __builder.OpenElement(39, "span");
                    __builder.AddAttribute(40, "class", "mobile-product-card__price-value is-action");
                    __builder.AddContent(41, 
#nullable restore
#line 80 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                              FormatCurrency(EffectivePriceSelected)

#line default
#line hidden
#nullable disable
                    );
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(42, "span");
                    __builder.AddAttribute(43, "class", "mobile-product-card__price-value");
                    __builder.AddContent(44, 
#nullable restore
#line 82 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                              FormatCurrency(EffectivePriceSelected)

#line default
#line hidden
#nullable disable
                    );
                    __builder.CloseElement();
                }
                __builder.OpenElement(45, "span");
                __builder.AddAttribute(46, "class", "mobile-product-card__price-unit");
                __builder.AddContent(47, "za ");
                __builder.AddContent(48, 
#nullable restore
#line 85 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                  SelectedUnit

#line default
#line hidden
#nullable disable
                );
                __builder.CloseElement();
            }
            else
            {
                __builder.AddMarkupContent(49, "<span class=\"mobile-product-card__price-unavailable\">Cena na dotaz</span>");
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(50, "\n\n    ");
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "mobile-product-card__order");
            __builder.AddAttribute(53, "aria-label", 
#nullable restore
#line 92 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                    QuantityAriaLabel

#line default
#line hidden
#nullable disable
            );
            __builder.OpenElement(54, "div");
            __builder.AddAttribute(55, "class", "mobile-product-card__qty-control");
            __builder.OpenElement(56, "button");
            __builder.AddAttribute(57, "type", "button");
            __builder.AddAttribute(58, "class", "mobile-product-card__qty-button");
            __builder.AddAttribute(59, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 94 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                          DecreaseQuantity

#line default
#line hidden
#nullable disable
            ));
            // The minus button is disabled when the stored amount is not positive.
            // DecreaseQuantity also clamps at zero through FindNextValidSelectedQuantity.
            __builder.AddAttribute(60, "disabled", 
#nullable restore
#line 95 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                               !HasQuantity

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(61, "aria-label", "Snížit množství položky " + 
#nullable restore
#line 96 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                           Title

#line default
#line hidden
#nullable disable
            );
            __builder.AddMarkupContent(62, "<i class=\"fas fa-minus\" aria-hidden=\"true\"></i>");
            __builder.CloseElement();
            __builder.AddMarkupContent(63, "\n\n            ");
            __builder.OpenElement(64, "label");
            __builder.AddAttribute(65, "class", "mobile-product-card__qty-field");
            __builder.OpenElement(66, "span");
            __builder.AddAttribute(67, "class", "mobile-product-card__sr-only");
            __builder.AddMarkupContent(68, "Množství: ");
            __builder.AddContent(69, 
#nullable restore
#line 100 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                 Title

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.AddMarkupContent(70, "\n                ");
            __builder.OpenElement(71, "input");
            __builder.AddAttribute(72, "type", "number");
            __builder.AddAttribute(73, "min", "0");
            __builder.AddAttribute(74, "step", "1");
            __builder.AddAttribute(75, "inputmode", "numeric");
            // While _typedQuantity is non-null, which only happens between the two renders inside
            // SetQuantityFromInput, the raw typed text is shown instead of the rounded stored
            // quantity.
            __builder.AddAttribute(76, "value", 
#nullable restore
#line 103 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                _typedQuantity ?? (object)QuantitySelected

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(77, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, 
#nullable restore
#line 104 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                    SetQuantityFromInput

#line default
#line hidden
#nullable disable
            ));
            // Pointer-down on the field does not propagate, so pressing into the input does not
            // reach handlers on enclosing elements.
            global::Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 78, "onpointerdown", true);
            __builder.AddAttribute(79, "aria-label", "Množství položky " + 
#nullable restore
#line 107 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                 Title

#line default
#line hidden
#nullable disable
            + " v jednotce " + 
#nullable restore
#line 107 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                    SelectedUnit

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(80, "\n\n            ");
            __builder.OpenElement(81, "button");
            __builder.AddAttribute(82, "type", "button");
            __builder.AddAttribute(83, "class", "mobile-product-card__qty-button is-plus");
            __builder.AddAttribute(84, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 110 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                       IncreaseQuantity

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(85, "aria-label", "Zvýšit množství položky " + 
#nullable restore
#line 112 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                Title

#line default
#line hidden
#nullable disable
            );
            __builder.AddMarkupContent(86, "<i class=\"fas fa-plus\" aria-hidden=\"true\"></i>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(87, "\n\n        ");
            __builder.OpenElement(88, "button");
            __builder.AddAttribute(89, "type", "button");
            // The unit button is styled and enabled only when UnitCodes yields at least two
            // distinct codes.
            __builder.AddAttribute(90, "class", "mobile-product-card__unit " + (
#nullable restore
#line 119 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                CanChangeUnit ? "is-action" : ""

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(91, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 120 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                             RequestUnitChange

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(92, "disabled", 
#nullable restore
#line 121 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                               !CanChangeUnit

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(93, "aria-label", 
#nullable restore
#line 122 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                 CanChangeUnit ? "Změnit měrnou jednotku, nyní " + SelectedUnit : "Měrná jednotka " + SelectedUnit

#line default
#line hidden
#nullable disable
            );
            __builder.OpenElement(94, "span");
            __builder.AddAttribute(95, "class", "mobile-product-card__unit-value");
            __builder.AddContent(96, 
#nullable restore
#line 124 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                                          SelectedUnit

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            if (CanChangeUnit)
            {
                // The switch hint is added only when another unit can be chosen, so a single-unit
                // product shows just its unit.
                __builder.AddMarkupContent(97, "<span class=\"mobile-product-card__unit-action\"><i class=\"fas fa-exchange-alt\" aria-hidden=\"true\"></i>\n                    <span>vybrat</span></span>");
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(98, "\n\n        ");
            __builder.OpenElement(99, "div");
            __builder.AddAttribute(100, "class", "mobile-product-card__line-total");
            __builder.AddMarkupContent(101, "<span>Celkem</span>\n            ");
            __builder.OpenElement(102, "strong");
            // A dash replaces the total when there is no stored amount or no price, so a product
            // without a price never shows a zero total.
            __builder.AddContent(103, 
#nullable restore
#line 128 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                 HasQuantity && HasPrice ? FormatCurrency(LineTotal) : "—"

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(104, "\n\n    ");
            __builder.OpenElement(105, "button");
            __builder.AddAttribute(106, "type", "button");
            __builder.AddAttribute(107, "class", "mobile-product-card__detail-toggle");
            __builder.AddAttribute(108, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 133 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                 RequestDetail

#line default
#line hidden
#nullable disable
            ));
            __builder.AddAttribute(109, "aria-label", "Zobrazit všechny informace: " + 
#nullable restore
#line 134 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                                                    Title

#line default
#line hidden
#nullable disable
            );
            __builder.OpenElement(110, "span");
            __builder.AddContent(111, 
#nullable restore
#line 135 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
                            DetailLabel

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.AddMarkupContent(112, "\n        <i class=\"fas fa-chevron-right\" aria-hidden=\"true\"></i>");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
#nullable restore
#line 138 "H:\Welrovel.Portal-Dev\Components\Pages\MAIN_Eshop.razor.cs"
 
    /// <summary>
    /// SaveSelectedQuantity mutates this object in place, so the parent sees the new amount on the
    /// same instance it passed in.
    /// </summary>
    [Parameter, EditorRequired]
    public PRITENIX.DATA.ProductItem Item { get; set; }

    [Parameter]
    public bool ShowActionPrices { get; set; }
    [Parameter]
    public bool ShowCatalog { get; set; } = true;
    [Parameter]
    public string? DisplayTitle { get; set; }
    [Parameter]
    public string DetailLabel { get; set; } = "Všechny informace";
    [Parameter]
    public string QuantityAriaLabel { get; set; } = "Objednávané množství";
    [Parameter]
    public string? PrimaryMeta { get; set; }
    [Parameter]
    public string? SecondaryMeta { get; set; }
    [Parameter]
    public string? TertiaryMeta { get; set; }

    [Parameter]
    public EventCallback<PRITENIX.DATA.ProductItem> UnitChangeRequested { get; set; }

    [Parameter]
    public EventCallback<PRITENIX.DATA.ProductItem> QuantityChanged { get; set; }

    [Parameter]
    public EventCallback<PRITENIX.DATA.ProductItem> DetailRequested { get; set; }

    /// <summary>
    /// The id comes from the catalog code when there is one, for example "AB-12/3" becomes
    /// "product_AB_12_3". Otherwise it uses the item's hash code in hex.
    /// </summary>
    string StableId => !string.IsNullOrWhiteSpace(Item.Katalog)
        ? "product_" + SanitizeId(Item.Katalog)
        : $"product_{Item.GetHashCode():X}";

    string TitleId => StableId + "_title";

    /// <summary>
    /// The title falls back from a non-blank DisplayTitle to Pripravek and then to the fixed
    /// "Položka".
    /// </summary>
    string Title => !string.IsNullOrWhiteSpace(DisplayTitle) ? DisplayTitle! : (Item.Pripravek ?? "Položka");

    /// <summary>
    /// Only null falls through to the next unit. A whitespace-only selected unit trims to an empty
    /// string and is used as is.
    /// </summary>
    string SelectedUnit => Item.SELECTED_Jednotka?.Trim()
                           ?? Item.VYCHOZI_Jednotka?.Trim()
                           ?? Item.ZAKLADNI_Jednotka?.Trim()
                           ?? string.Empty;

    decimal PackBase => PRITENIX.DATA.C.PackSizeBaseOf(Item);

    /// <summary>
    /// The stored amount goes through QtyHelpers.ToUi with 1. SaveSelectedQuantity uses
    /// QtyHelpers.ToInternal with 1 on the way back, so the two calls form a pair.
    /// </summary>
    decimal QuantityBaseUi => PRITENIX.DATA.QtyHelpers.ToUi(Item, Item.OBJEDNAVKAPOPTAVKA_Objednat, 1);

    /// <summary>
    /// The converted amount is rounded half away from zero and clamped at zero: 2.5 becomes 3, and
    /// -0.4 rounds to 0.
    /// </summary>
    int QuantitySelected => Math.Max(0, (int)Math.Round(
        PRITENIX.DATA.C.QtyInSelectedEx(QuantityBaseUi, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, PackBase),
        0,
        MidpointRounding.AwayFromZero));

    /// <summary>
    /// This tests the stored amount directly, so it can be true while the rounded display shows 0
    /// when the stored value is tiny.
    /// </summary>
    bool HasQuantity => Item.OBJEDNAVKAPOPTAVKA_Objednat > 0;

    /// <summary>
    /// Needs ShowActionPrices, a positive MojeCena and a MojeCena different from Cena. With Cena
    /// 100, MojeCena 80 counts as an action price, but MojeCena 100 or 0 does not.
    /// </summary>
    bool HasActionPrice => ShowActionPrices && Item.MojeCena > 0 && Item.MojeCena != Item.Cena;

    decimal BasePriceSelected => PriceInSelected(Item.Cena);

    /// <summary>
    /// All displayed prices and the line total go through PriceInSelected, so they follow the
    /// selected unit rather than the base unit.
    /// </summary>
    decimal EffectivePriceSelected => PriceInSelected(HasActionPrice ? Item.MojeCena : Item.Cena);

    bool HasPrice => EffectivePriceSelected > 0;

    /// <summary>
    /// Uses the rounded display quantity, for example 3 × 12.50 = 37.50.
    /// </summary>
    decimal LineTotal => QuantitySelected * EffectivePriceSelected;

    /// <summary>
    /// UnitCodes already skips blanks and duplicates, and Skip(1).Any() is true exactly when at
    /// least two codes remain.
    /// </summary>
    bool CanChangeUnit
    {
        get
        {
            var codes = UnitCodes().Where(x => !string.IsNullOrWhiteSpace(x)).Distinct(StringComparer.OrdinalIgnoreCase);
            return codes.Skip(1).Any();
        }
    }

    /// <summary>
    /// A non-blank Baleni text always wins. Otherwise a pack size above 1 is shown with G29, which
    /// drops trailing zeros, so 12.000 prints as "12". A pack size of 1 or less gives an empty
    /// string, which hides the meta line.
    /// </summary>
    string PackText
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(Item.Baleni))
                return Item.Baleni;
            var pack = PackBase;
            return pack > 1 ? $"Balení {pack:G29} {Item.ZAKLADNI_Jednotka}" : string.Empty;
        }
    }

    /// <summary>
    /// Mirrors the visible price branch, so screen readers hear the same price and unit or the same
    /// on-request text.
    /// </summary>
    string PriceAriaLabel => HasPrice
        ? $"Cena {FormatCurrency(EffectivePriceSelected)} za {SelectedUnit}"
        : "Cena na dotaz";

    /// <summary>
    /// Prices convert with Item.PackToBase, whereas quantity conversions below use PackBase from
    /// C.PackSizeBaseOf.
    /// </summary>
    decimal PriceInSelected(decimal pricePerBase) =>
        PRITENIX.DATA.C.PricePerSelectedEx(
            pricePerBase,
            Item.ZAKLADNI_Jednotka ?? string.Empty,
            SelectedUnit,
            Item.PackToBase);

    /// <summary>
    /// Yields the base unit, then the default unit, then the alternatives, skipping blanks. The
    /// first spelling of a code wins case-insensitively, so "ks", "KS", "bal" yields "ks" and
    /// "bal". SELECTED_Jednotka itself is not included.
    /// </summary>
    IEnumerable<string> UnitCodes()
    {
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (!string.IsNullOrWhiteSpace(Item.ZAKLADNI_Jednotka) && seen.Add(Item.ZAKLADNI_Jednotka))
            yield return Item.ZAKLADNI_Jednotka;
        if (!string.IsNullOrWhiteSpace(Item.VYCHOZI_Jednotka) && seen.Add(Item.VYCHOZI_Jednotka))
            yield return Item.VYCHOZI_Jednotka;
        foreach (var extra in Item.AlternativniJednotky ?? Enumerable.Empty<string>())
        {
            if (!string.IsNullOrWhiteSpace(extra) && seen.Add(extra))
                yield return extra;
        }
    }

    async Task IncreaseQuantity() => await MoveQuantity(1);

    async Task DecreaseQuantity() => await MoveQuantity(-1);

    /// <summary>
    /// Steps from the quantity currently shown, not the stored one. For example, if 7 to 11 fail
    /// IsValidSelectedQuantity and 12 passes, a plus from 6 saves 12. A minus with no valid value
    /// below ends at 0.
    /// </summary>
    async Task MoveQuantity(int direction)
    {
        var current = QuantitySelected;
        var next = FindNextValidSelectedQuantity(current, direction);
        await SaveSelectedQuantity(next);
    }

    // The raw text is rendered once before the stored quantity, so the value attribute always
    // changes and the field is rewritten.
    string? _typedQuantity;

    async Task SetQuantityFromInput(ChangeEventArgs args)
    {
        // The raw text has to be set and rendered before it is cleared; Task.Yield gives the
        // renderer that chance.
        _typedQuantity = args.Value?.ToString() ?? string.Empty;
        StateHasChanged();
        await Task.Yield();
        _typedQuantity = null;
        // Text that is not an integer in the current culture, such as an empty field or a decimal,
        // leaves the stored amount alone. The re-render puts the stored quantity back into the
        // field.
        if (!int.TryParse(args.Value?.ToString(), NumberStyles.Integer, CultureInfo.CurrentCulture, out var value))
        {
            await InvokeAsync(StateHasChanged);
            return;
        }

        // Negative input becomes 0. Direction is +1 when the typed value is at least the shown
        // one, otherwise -1.
        value = Math.Max(0, value);
        var direction = value >= QuantitySelected ? 1 : -1;
        // Passing value - direction makes the search begin at the typed value itself. Typed 8 over
        // a shown 6 therefore rounds up to the next valid quantity, while typed 4 rounds down,
        // possibly to 0.
        var validValue = value == 0 || IsValidSelectedQuantity(value) ? value : FindNextValidSelectedQuantity(value - direction, direction);
        await SaveSelectedQuantity(validValue);
    }

    /// <summary>
    /// A direction of zero returns the clamped current value. Any other direction moves one step by
    /// its sign, not by its size.
    /// </summary>
    int FindNextValidSelectedQuantity(int current, int direction)
    {
        if (direction == 0)
            return Math.Max(0, current);

        var next = Math.Max(0, current + Math.Sign(direction));
        // Zero is always accepted, so a downward search always ends. An upward search that finds
        // no valid value in 5000 steps returns the clamped start unchanged.
        for (var guard = 0; guard < 5000; guard++)
        {
            if (next == 0 || IsValidSelectedQuantity(next))
                return next;
            next += Math.Sign(direction);
            if (next <= 0)
                return 0;
        }

        return Math.Max(0, current);
    }

    bool IsValidSelectedQuantity(int selectedQuantity)
    {
        // Zero or negative counts, a non-positive pack size and units for which C.IsBaleni returns
        // true are all accepted without a pack check.
        if (selectedQuantity <= 0 || PackBase <= 0 || PRITENIX.DATA.C.IsBaleni(SelectedUnit))
            return true;

        // Otherwise the count is converted to base units and must be a multiple of PackBase within
        // 0.0000001 either side. With pack 6, a base value of 11.9999999 leaves remainder
        // 5.9999999, which is within tolerance of 6 and is accepted.
        var baseValue = PRITENIX.DATA.C.UnitsToBaseEx(selectedQuantity, Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, PackBase);
        var remainder = baseValue % PackBase;
        return remainder == 0 || Math.Abs(remainder) <= 0.0000001m || Math.Abs(remainder - PackBase) <= 0.0000001m;
    }

    async Task SaveSelectedQuantity(int selectedQuantity)
    {
        // The write to Item happens before QuantityChanged fires, so a handler reading Item sees
        // the new amount.
        var baseValue = PRITENIX.DATA.C.UnitsToBaseEx(Math.Max(0, selectedQuantity), Item.ZAKLADNI_Jednotka ?? string.Empty, SelectedUnit, PackBase);
        Item.OBJEDNAVKAPOPTAVKA_Objednat = PRITENIX.DATA.QtyHelpers.ToInternal(Item, baseValue, 1);

        // The callback is optional. Without one the change stays on Item and only this card
        // re-renders.
        if (QuantityChanged.HasDelegate)
            await QuantityChanged.InvokeAsync(Item);

        await InvokeAsync(StateHasChanged);
    }

    async Task RequestUnitChange()
    {
        // Repeats the button's disabled condition, so a call for a product with a single unit does
        // nothing.
        if (CanChangeUnit && UnitChangeRequested.HasDelegate)
            await UnitChangeRequested.InvokeAsync(Item);
    }

    async Task RequestDetail()
    {
        if (DetailRequested.HasDelegate)
            await DetailRequested.InvokeAsync(Item);
    }

    /// <summary>
    /// Formats with two decimals and group separators of the current culture plus " Kč". For 1234.5
    /// that is "1,234.50 Kč" under en-US.
    /// </summary>
    static string FormatCurrency(decimal value) => value.ToString("N2", CultureInfo.CurrentCulture) + " Kč";

    /// <summary>
    /// Keeps the length and replaces every character that is not a Unicode letter or digit with an
    /// underscore, so "Č-12" becomes "Č_12".
    /// </summary>
    static string SanitizeId(string value) => new(value.Select(ch => char.IsLetterOrDigit(ch) ? ch : '_').ToArray());
#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
