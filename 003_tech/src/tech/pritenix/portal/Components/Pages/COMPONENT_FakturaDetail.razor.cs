/*
 * Renders the detail panel for one invoice. A header shows the invoice number and a close button,
 * a body shows a status badge plus lists of dates and amounts, and a footer holds close, open-PDF
 * and delivery buttons. BuildRenderTree calls the render helpers in document order, and they all
 * share one rising range of sequence numbers. Formatting, status, due text and PDF availability
 * come from FakturaPresentation. Busy and disabled flags come from the parent, and each button
 * click is passed to a parent callback; the PDF and delivery callbacks receive the current Item.
 */
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_FakturaDetail : ComponentBase
{
    /// <summary>
    /// Added with no value to every element, including the ones written as raw markup strings
    /// below, so that styles scoped to this attribute apply to them; each markup string
    /// interpolates it by hand.
    /// </summary>
    private const string Scope = "b-sz5paeewh9";
    /// <summary>
    /// Replaces a button's normal icon only while that button's own action is busy.
    /// </summary>
    private const string SpinnerCss = "fas fa-circle-notch fa-spin";

    /// <summary>
    /// Rendering reads Item.Cislo directly, so a parent that omits Item makes rendering fail;
    /// EditorRequired only produces a design-time warning.
    /// </summary>
    [Parameter, EditorRequired] public FakturaItem Item { get; set; } = null!;
    /// <summary>
    /// PdfBusy means this button's own action is running and switches on the spinner and busy text;
    /// PdfDisabled only blocks the button and leaves its look unchanged.
    /// </summary>
    [Parameter] public bool PdfBusy { get; set; }
    [Parameter] public bool PdfDisabled { get; set; }
    /// <summary>
    /// Works like the PDF pair, but only for the delivery button; the PDF flags never affect the
    /// delivery button.
    /// </summary>
    [Parameter] public bool DeliveryBusy { get; set; }
    [Parameter] public bool DeliveryDisabled { get; set; }
    /// <summary>
    /// These defaults apply only when the parent passes nothing; the parent can relabel the
    /// delivery action along with its busy text and icon.
    /// </summary>
    [Parameter, EditorRequired] public string DeliveryActionText { get; set; } = "Připravit e-mail";
    [Parameter, EditorRequired] public string DeliveryBusyText { get; set; } = "Připravuji…";
    [Parameter, EditorRequired] public string DeliveryIconCss { get; set; } = "fas fa-envelope";
    /// <summary>
    /// If no handler is set, InvokeAsync completes without doing anything, so the buttons still
    /// render and clicking them has no effect.
    /// </summary>
    [Parameter] public EventCallback OnClose { get; set; }
    [Parameter] public EventCallback<FakturaItem> OnOpenPdf { get; set; }
    [Parameter] public EventCallback<FakturaItem> OnDeliverPdf { get; set; }
    /// <summary>
    /// A getter-only property is set once per instance, so the id stays the same across re-renders
    /// and differs between panels on one page; the "N" format gives 32 hex digits with no hyphens.
    /// </summary>
    private string DatesHeadingId { get; } = $"invoice-dates-{Guid.NewGuid():N}";
    private string AmountsHeadingId { get; } = $"invoice-amounts-{Guid.NewGuid():N}";

    /// <summary>
    /// Recomputed on each access; RenderDates reads it twice, once for the emptiness test and once
    /// for the content.
    /// </summary>
    private string DueContext => FakturaPresentation.GetDueContext(Item);
    /// <summary>
    /// Gates both footer action buttons and both of their titles.
    /// </summary>
    private bool PdfAvailable => FakturaPresentation.IsPdfAvailable(Item);
    /// <summary>
    /// The checks run in this order: a missing PDF wins, then busy, then disabled. For example,
    /// with the PDF available, PdfBusy false and PdfDisabled true, the title becomes the "another
    /// action in progress" text. The same string fills both title and aria-label.
    /// </summary>
    private string PdfButtonTitle => PdfAvailable
        ? (PdfBusy ? "Otevírám PDF faktury"
           : PdfDisabled ? "Jiná akce s fakturou právě probíhá"
           : "Otevřít PDF faktury")
        : "PDF faktury není k dispozici";

    /// <summary>
    /// Uses the same order as PdfButtonTitle, keyed to the delivery flags and the parent's texts.
    /// In the idle case it appends the invoice number, so action text "Odeslat" and Cislo "F1" give
    /// "Odeslat: faktura F1". It is still gated on the PDF being available.
    /// </summary>
    private string DeliveryButtonTitle => PdfAvailable
        ? (DeliveryBusy ? DeliveryBusyText
           : DeliveryDisabled ? "Jiná akce s fakturou právě probíhá"
           : $"{DeliveryActionText}: faktura {Item.Cislo}")
        : "PDF faktury není k dispozici";

    /// <summary>
    /// Each call passes a sequence number tied to its place in the code. The numbering runs across
    /// the helpers: header 3–21, here 22, body 23–88, here 89, footer 90–132. A new frame needs a
    /// number that is not already used and keeps this order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "invoice-detail");
        builder.AddAttribute(2, Scope);
        RenderHeader(builder);
        // Whitespace text between sections, numbered 22 and 89 so that it falls between the ranges
        // the helpers use.
        builder.AddMarkupContent(22, "\n\n    ");
        RenderBody(builder);
        builder.AddMarkupContent(89, "\n\n    ");
        RenderFooter(builder);
        builder.CloseElement();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "header");
        builder.AddAttribute(4, "class", "invoice-detail__header");
        builder.AddAttribute(5, Scope);
        // The static icon is a single raw-markup frame; Scope is interpolated so the scoped styles
        // still reach these elements.
        builder.AddMarkupContent(6, $"<span class=\"invoice-detail__icon\" aria-hidden=\"true\" {Scope}><i class=\"fas fa-file-invoice-dollar\" {Scope}></i></span>\n        ");

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "invoice-detail__heading");
        builder.AddAttribute(9, Scope);
        builder.AddMarkupContent(10, $"<small {Scope}>Faktura</small>\n            ");
        builder.OpenElement(11, "strong");
        builder.AddAttribute(12, Scope);
        // AddContent renders the number as encoded text, unlike the AddMarkupContent calls around
        // it.
        builder.AddContent(13, Item.Cislo);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(14, "\n        ");
        builder.OpenElement(15, "button");
        builder.AddAttribute(16, "type", "button");
        builder.AddAttribute(17, "class", "invoice-detail__close");
        builder.AddAttribute(18, "aria-label", "Zavřít detail faktury");
        // The handler belongs to this component and only passes the click to the parent through
        // Close.
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(20, Scope);
        builder.AddMarkupContent(21, $"<i class=\"fas fa-times\" aria-hidden=\"true\" {Scope}></i>");
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "invoice-detail__body");
        builder.AddAttribute(25, Scope);

        // The child badge gets the same Item and renders its own scoped markup.
        builder.OpenComponent<COMPONENT_FakturaStatusBadge>(26);
        builder.AddComponentParameter(27, nameof(COMPONENT_FakturaStatusBadge.Item), Item);
        builder.CloseComponent();

        builder.AddMarkupContent(28, "\n\n        ");
        RenderDates(builder);
        builder.AddMarkupContent(64, "\n\n        ");
        RenderAmounts(builder);

        builder.CloseElement();
    }

    private void RenderDates(RenderTreeBuilder builder)
    {
        builder.OpenElement(29, "section");
        // Points at the h2 below, which carries the same per-instance id.
        builder.AddAttribute(30, "aria-labelledby", DatesHeadingId);
        builder.AddAttribute(31, Scope);
        builder.OpenElement(32, "h2");
        builder.AddAttribute(33, "id", DatesHeadingId);
        builder.AddAttribute(34, Scope);
        builder.AddMarkupContent(35, "Termíny");
        builder.CloseElement();
        builder.AddMarkupContent(36, "\n            ");

        builder.OpenElement(37, "dl");
        builder.AddAttribute(38, "class", "invoice-detail__grid");
        builder.AddAttribute(39, Scope);

        builder.OpenElement(40, "div");
        builder.AddAttribute(41, Scope);
        builder.AddMarkupContent(42, $"<dt {Scope}>Vystaveno</dt>\n                    ");
        builder.OpenElement(43, "dd");
        builder.AddAttribute(44, Scope);
        builder.AddContent(45, FakturaPresentation.FormatDate(Item.DatumFakturace));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(46, "\n                ");

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, Scope);
        builder.AddMarkupContent(49, $"<dt {Scope}>Splatnost</dt>\n                    ");
        builder.OpenElement(50, "dd");
        builder.AddAttribute(51, Scope);
        builder.AddContent(52, FakturaPresentation.FormatDate(Item.DatumSplatnosti));
        // The note is added only when DueContext has visible text; null, empty or whitespace adds
        // nothing under the due date.
        if (!string.IsNullOrWhiteSpace(DueContext))
        {
            builder.OpenElement(53, "small");
            // Gets the same status class the badge uses next to "invoice-status".
            builder.AddAttribute(54, "class", FakturaPresentation.GetStatusCss(Item));
            builder.AddAttribute(55, Scope);
            builder.AddContent(56, DueContext);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n                ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, Scope);
        builder.AddMarkupContent(60, $"<dt {Scope}>Datum uhrazení</dt>\n                    ");
        builder.OpenElement(61, "dd");
        builder.AddAttribute(62, Scope);
        builder.AddContent(63, FakturaPresentation.FormatDate(Item.DatumUhrady));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderAmounts(RenderTreeBuilder builder)
    {
        builder.OpenElement(65, "section");
        builder.AddAttribute(66, "aria-labelledby", AmountsHeadingId);
        builder.AddAttribute(67, Scope);
        builder.OpenElement(68, "h2");
        builder.AddAttribute(69, "id", AmountsHeadingId);
        builder.AddAttribute(70, Scope);
        builder.AddMarkupContent(71, "Částky");
        builder.CloseElement();
        builder.AddMarkupContent(72, "\n            ");

        builder.OpenElement(73, "dl");
        builder.AddAttribute(74, "class", "invoice-detail__grid invoice-detail__grid--amounts");
        builder.AddAttribute(75, Scope);

        builder.OpenElement(76, "div");
        builder.AddAttribute(77, Scope);
        builder.AddMarkupContent(78, $"<dt {Scope}>Celkem s DPH</dt>\n                    ");
        builder.OpenElement(79, "dd");
        builder.AddAttribute(80, Scope);
        // Total including VAT; both amounts go through the same currency formatter.
        builder.AddContent(81, FakturaPresentation.FormatCurrency(Item.CelkemsDPH));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(82, "\n                ");

        builder.OpenElement(83, "div");
        builder.AddAttribute(84, Scope);
        builder.AddMarkupContent(85, $"<dt {Scope}>Neuhrazeno</dt>\n                    ");
        builder.OpenElement(86, "dd");
        builder.AddAttribute(87, Scope);
        // The amount labelled as unpaid comes from HodnotaKLikvidaci.
        builder.AddContent(88, FakturaPresentation.FormatCurrency(Item.HodnotaKLikvidaci));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(90, "footer");
        builder.AddAttribute(91, "class", "invoice-detail__footer");
        builder.AddAttribute(92, Scope);

        builder.OpenElement(93, "button");
        builder.AddAttribute(94, "type", "button");
        builder.AddAttribute(95, "class", "invoice-detail__secondary");
        // Reuses Close, so the header and footer close buttons both raise the same OnClose.
        builder.AddAttribute(96, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(97, Scope);
        builder.AddMarkupContent(98, "\n            Zavřít\n        ");
        builder.CloseElement();
        builder.AddMarkupContent(99, "\n        ");

        builder.OpenElement(100, "button");
        builder.AddAttribute(101, "type", "button");
        builder.AddAttribute(102, "class", "invoice-detail__primary");
        // Disabled when there is no PDF, the PDF action is busy, or another action blocks it; when
        // the expression is false the attribute is left out.
        builder.AddAttribute(103, "disabled", !PdfAvailable || PdfBusy || PdfDisabled);
        builder.AddAttribute(104, "title", PdfButtonTitle);
        builder.AddAttribute(105, "aria-label", PdfButtonTitle);
        builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPdf));
        builder.AddAttribute(107, Scope);
        builder.OpenElement(108, "i");
        // The spinner and the busy label replace the PDF icon and text only while PdfBusy is set.
        builder.AddAttribute(109, "class", PdfBusy ? SpinnerCss : "fas fa-file-pdf");
        builder.AddAttribute(110, "aria-hidden", "true");
        builder.AddAttribute(111, Scope);
        builder.CloseElement();
        builder.AddMarkupContent(112, "\n            ");
        builder.OpenElement(113, "span");
        builder.AddAttribute(114, Scope);
        builder.AddContent(115, PdfBusy ? "Otevírám…" : "Otevřít PDF");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(116, "\n        ");

        builder.OpenElement(117, "button");
        builder.AddAttribute(118, "type", "button");
        builder.AddAttribute(119, "class", "invoice-detail__delivery");
        // Depends on PDF availability and the delivery flags only.
        builder.AddAttribute(120, "disabled", !PdfAvailable || DeliveryBusy || DeliveryDisabled);
        builder.AddAttribute(121, "title", DeliveryButtonTitle);
        builder.AddAttribute(122, "aria-label", DeliveryButtonTitle);
        builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeliverPdf));
        builder.AddAttribute(124, Scope);
        builder.OpenElement(125, "i");
        // When idle, the icon comes from the parent through DeliveryIconCss.
        builder.AddAttribute(126, "class", DeliveryBusy ? SpinnerCss : DeliveryIconCss);
        builder.AddAttribute(127, "aria-hidden", "true");
        builder.AddAttribute(128, Scope);
        builder.CloseElement();
        builder.AddMarkupContent(129, "\n            ");
        builder.OpenElement(130, "span");
        builder.AddAttribute(131, Scope);
        builder.AddContent(132, DeliveryBusy ? DeliveryBusyText : DeliveryActionText);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Passes no Item; the parent decides what closing does.
    /// </summary>
    private Task Close() => OnClose.InvokeAsync();

    /// <summary>
    /// Passes the current Item so that one parent handler can serve several invoices.
    /// </summary>
    private Task OpenPdf() => OnOpenPdf.InvokeAsync(Item);

    private Task DeliverPdf() => OnDeliverPdf.InvokeAsync(Item);
}
