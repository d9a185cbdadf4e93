/*
 * Renders one invoice as a compact card in a list. The whole upper part of the card is a
 * toggle-style button that reports selection, and a footer below it holds details, open-PDF and
 * delivery buttons. Selected comes from the parent and only drives the is-selected class and
 * aria-pressed; both the card button and the details button raise OnSelected with Item, so the
 * parent owns selection. Dates, amounts, status and PDF availability come from
 * FakturaPresentation. BuildRenderTree, RenderMain and RenderFooter share one rising range of
 * sequence numbers.
 */
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_FakturaMobileCard : ComponentBase
{
    /// <summary>
    /// Added with no value to each element, including those inside raw markup strings, so that this
    /// card's scoped styles apply to them.
    /// </summary>
    private const string Scope = "b-wy75h6lejf";
    private const string SpinnerCss = "fas fa-circle-notch fa-spin";

    /// <summary>
    /// Item.Cislo is read directly, so a missing Item makes rendering fail; EditorRequired only
    /// warns at design time.
    /// </summary>
    [Parameter, EditorRequired] public FakturaItem Item { get; set; } = null!;
    /// <summary>
    /// Owned by the parent; the card never changes it itself and only reports clicks.
    /// </summary>
    [Parameter] public bool Selected { get; set; }
    /// <summary>
    /// Busy flags show a spinner and busy text on their own button; disabled flags only block that
    /// button.
    /// </summary>
    [Parameter] public bool PdfBusy { get; set; }
    [Parameter] public bool PdfDisabled { get; set; }
    [Parameter] public bool DeliveryBusy { get; set; }
    [Parameter] public bool DeliveryDisabled { get; set; }
    [Parameter, EditorRequired] public string DeliveryActionText { get; set; } = "Připravit e-mail";
    [Parameter, EditorRequired] public string DeliveryBusyText { get; set; } = "Připravuji…";
    [Parameter, EditorRequired] public string DeliveryIconCss { get; set; } = "fas fa-envelope";
    /// <summary>
    /// Raised by both the main card button and the details button; there is no separate details
    /// callback.
    /// </summary>
    [Parameter] public EventCallback<FakturaItem> OnSelected { get; set; }
    [Parameter] public EventCallback<FakturaItem> OnOpenPdf { get; set; }
    [Parameter] public EventCallback<FakturaItem> OnDeliverPdf { get; set; }
    /// <summary>
    /// Set once per card instance, so the article's aria-labelledby stays tied to this card's own
    /// invoice number across re-renders.
    /// </summary>
    private string TitleId { get; } = $"invoice-card-{Guid.NewGuid():N}";

    /// <summary>
    /// Recomputed on each access; RenderDates reads it twice.
    /// </summary>
    private string DueContext => FakturaPresentation.GetDueContext(Item);
    private bool PdfAvailable => FakturaPresentation.IsPdfAvailable(Item);
    /// <summary>
    /// A missing PDF wins, then busy, then disabled; the string fills both title and aria-label.
    /// </summary>
    private string PdfButtonTitle => PdfAvailable
        ? (PdfBusy ? "Otevírám PDF faktury"
           : PdfDisabled ? "Jiná akce s fakturou právě probíhá"
           : "Otevřít PDF faktury")
        : "PDF faktury není k dispozici";

    /// <summary>
    /// Uses the same order with the delivery flags. In the idle case, action text "Odeslat" and
    /// Cislo "F1" give "Odeslat: faktura F1".
    /// </summary>
    private string DeliveryButtonTitle => PdfAvailable
        ? (DeliveryBusy ? DeliveryBusyText
           : DeliveryDisabled ? "Jiná akce s fakturou právě probíhá"
           : $"{DeliveryActionText}: faktura {Item.Cislo}")
        : "PDF faktury není k dispozici";

    /// <summary>
    /// Sequence numbers by section: article 0–4, main 5–61 (dates 25–44, amounts 46–61), here 62,
    /// footer 63–105. A new frame must get a number that is not used yet and keeps this order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "article");
        // When not selected, null is appended and the result is "invoice-mobile-card " with a
        // trailing space; when selected it is "invoice-mobile-card is-selected".
        builder.AddAttribute(1, "class", "invoice-mobile-card " + (Selected ? "is-selected" : null));
        // Under ARIA, listitem only has meaning when an ancestor has the list role.
        builder.AddAttribute(2, "role", "listitem");
        builder.AddAttribute(3, "aria-labelledby", TitleId);
        builder.AddAttribute(4, Scope);
        RenderMain(builder);
        builder.AddMarkupContent(62, "\n\n    ");
        RenderFooter(builder);
        builder.CloseElement();
    }

    private void RenderMain(RenderTreeBuilder builder)
    {
        // The heading, dates and amounts all sit inside this button, so they use span, strong,
        // small and em rather than div or dl, since a button may only contain phrasing content.
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "invoice-mobile-card__main");
        // Passed as strings so that the attribute is present even when unselected; a bool false
        // would drop the attribute and with it the toggle role.
        builder.AddAttribute(8, "aria-pressed", Selected ? "true" : "false");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectItem));
        builder.AddAttribute(10, Scope);

        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "invoice-mobile-card__heading");
        builder.AddAttribute(13, Scope);
        builder.OpenElement(14, "span");
        builder.AddAttribute(15, Scope);
        builder.AddMarkupContent(16, $"<span class=\"invoice-mobile-card__eyebrow\" {Scope}>Faktura</span>\n                ");
        builder.OpenElement(17, "strong");
        // The target of the article's aria-labelledby.
        builder.AddAttribute(18, "id", TitleId);
        builder.AddAttribute(19, Scope);
        builder.AddContent(20, Item.Cislo);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n            ");
        // The badge sits in the heading next to the invoice number.
        builder.OpenComponent<COMPONENT_FakturaStatusBadge>(22);
        builder.AddComponentParameter(23, nameof(COMPONENT_FakturaStatusBadge.Item), Item);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(24, "\n\n        ");
        RenderDates(builder);
        builder.AddMarkupContent(45, "\n\n        ");
        RenderAmounts(builder);

        builder.CloseElement();
    }

    private void RenderDates(RenderTreeBuilder builder)
    {
        builder.OpenElement(25, "span");
        builder.AddAttribute(26, "class", "invoice-mobile-card__dates");
        builder.AddAttribute(27, Scope);

        builder.OpenElement(28, "span");
        builder.AddAttribute(29, Scope);
        builder.AddMarkupContent(30, $"<small {Scope}>Vystaveno</small>\n                ");
        builder.OpenElement(31, "strong");
        builder.AddAttribute(32, Scope);
        builder.AddContent(33, FakturaPresentation.FormatDate(Item.DatumFakturace));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(34, "\n            ");

        builder.OpenElement(35, "span");
        builder.AddAttribute(36, Scope);
        builder.AddMarkupContent(37, $"<small {Scope}>Splatnost</small>\n                ");
        builder.OpenElement(38, "strong");
        builder.AddAttribute(39, Scope);
        builder.AddContent(40, FakturaPresentation.FormatDate(Item.DatumSplatnosti));
        builder.CloseElement();
        // The em note is added only when DueContext has visible text; its class matches the
        // badge's status class.
        if (!string.IsNullOrWhiteSpace(DueContext))
        {
            builder.OpenElement(41, "em");
            builder.AddAttribute(42, "class", FakturaPresentation.GetStatusCss(Item));
            builder.AddAttribute(43, Scope);
            builder.AddContent(44, DueContext);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderAmounts(RenderTreeBuilder builder)
    {
        builder.OpenElement(46, "span");
        builder.AddAttribute(47, "class", "invoice-mobile-card__amounts");
        builder.AddAttribute(48, Scope);

        builder.OpenElement(49, "span");
        builder.AddAttribute(50, Scope);
        builder.AddMarkupContent(51, $"<small {Scope}>Celkem s DPH</small>\n                ");
        builder.OpenElement(52, "strong");
        builder.AddAttribute(53, Scope);
        builder.AddContent(54, FakturaPresentation.FormatCurrency(Item.CelkemsDPH));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n            ");

        builder.OpenElement(56, "span");
        builder.AddAttribute(57, Scope);
        builder.AddMarkupContent(58, $"<small {Scope}>Neuhrazeno</small>\n                ");
        // The amount labelled as unpaid comes from HodnotaKLikvidaci.
        builder.OpenElement(59, "strong");
        builder.AddAttribute(60, Scope);
        builder.AddContent(61, FakturaPresentation.FormatCurrency(Item.HodnotaKLikvidaci));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "invoice-mobile-card__footer");
        builder.AddAttribute(65, Scope);

        builder.OpenElement(66, "button");
        builder.AddAttribute(67, "type", "button");
        builder.AddAttribute(68, "class", "invoice-mobile-card__detail");
        builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectItem));
        builder.AddAttribute(70, Scope);
        // The label and chevron icon are written as raw markup, with Scope interpolated by hand.
        builder.AddMarkupContent(71, $"\n            Podrobnosti\n            <i class=\"fas fa-chevron-right\" aria-hidden=\"true\" {Scope}></i>");
        builder.CloseElement();
        builder.AddMarkupContent(72, "\n        ");

        builder.OpenElement(73, "button");
        builder.AddAttribute(74, "type", "button");
        builder.AddAttribute(75, "class", "invoice-mobile-card__pdf");
        // Disabled when there is no PDF, the PDF action is busy, or another action blocks it; when
        // false the attribute is left out.
        builder.AddAttribute(76, "disabled", !PdfAvailable || PdfBusy || PdfDisabled);
        builder.AddAttribute(77, "title", PdfButtonTitle);
        builder.AddAttribute(78, "aria-label", PdfButtonTitle);
        builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPdf));
        builder.AddAttribute(80, Scope);
        builder.OpenElement(81, "i");
        // The spinner replaces the PDF icon only while PdfBusy is set.
        builder.AddAttribute(82, "class", PdfBusy ? SpinnerCss : "fas fa-file-pdf");
        builder.AddAttribute(83, "aria-hidden", "true");
        builder.AddAttribute(84, Scope);
        builder.CloseElement();
        builder.AddMarkupContent(85, "\n            ");
        builder.OpenElement(86, "span");
        builder.AddAttribute(87, Scope);
        builder.AddContent(88, PdfBusy ? "Otevírám…" : "Otevřít PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(89, "\n        ");

        builder.OpenElement(90, "button");
        builder.AddAttribute(91, "type", "button");
        builder.AddAttribute(92, "class", "invoice-mobile-card__delivery");
        // Gated only by PDF availability and the delivery flags.
        builder.AddAttribute(93, "disabled", !PdfAvailable || DeliveryBusy || DeliveryDisabled);
        builder.AddAttribute(94, "title", DeliveryButtonTitle);
        builder.AddAttribute(95, "aria-label", DeliveryButtonTitle);
        builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeliverPdf));
        builder.AddAttribute(97, Scope);
        builder.OpenElement(98, "i");
        // When idle, the icon class comes from the parent.
        builder.AddAttribute(99, "class", DeliveryBusy ? SpinnerCss : DeliveryIconCss);
        builder.AddAttribute(100, "aria-hidden", "true");
        builder.AddAttribute(101, Scope);
        builder.CloseElement();
        builder.AddMarkupContent(102, "\n            ");
        builder.OpenElement(103, "span");
        builder.AddAttribute(104, Scope);
        builder.AddContent(105, DeliveryBusy ? DeliveryBusyText : DeliveryActionText);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Passes Item; what selection means, such as toggling or opening a detail panel, is up to the
    /// parent.
    /// </summary>
    private Task SelectItem() => OnSelected.InvokeAsync(Item);

    private Task OpenPdf() => OnOpenPdf.InvokeAsync(Item);

    private Task DeliverPdf() => OnDeliverPdf.InvokeAsync(Item);
}
