/*
 * Renders a collapsible information panel that shows up to two text rows inside a Syncfusion card,
 * with a toggle button beneath them. BuildRenderTree emits the panel only when IsVisible is true
 * and at least one row has text, but it emits the style block in every case. The only mutable
 * state is the private _expanded flag. Toggle flips it, and the event callback bound to this
 * component triggers the re-render that updates the card class, aria-expanded and the button
 * label. The embedded CSS clips collapsed rows to one line on narrow screens and hides the button
 * on wide screens.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Cards;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_InfoPanelMobil : ComponentBase
    {
        /// <summary>
        /// Per-instance state that is not a parameter, so each panel starts collapsed, a parent can
        /// neither set nor read it, and it is kept when parameters change.
        /// </summary>
        private bool _expanded = false;

        /// <summary>
        /// Either row may be null or empty, and such a row renders no element at all. A
        /// whitespace-only row still counts as text and renders.
        /// </summary>
        [Parameter] public string InfoRow1 { get; set; }
        [Parameter] public string InfoRow2 { get; set; }
        /// <summary>
        /// Defaults to false, so the parent must set it to true explicitly before anything but the
        /// style block appears.
        /// </summary>
        [Parameter] public bool IsVisible { get; set; }

        // Text pro tlačítko (volitelné parametry)
        [Parameter] public string ExpandLabel { get; set; } = "Více";
        [Parameter] public string CollapseLabel { get; set; } = "Méně";
        [Parameter] public string AriaLabel { get; set; } = "Informační panel";

        // ID pro ARIA atributy: aria-controls a id contentu
        private readonly string _contentId = $"infopanel-content-{Guid.NewGuid():N}";

        /// <summary>
        /// The selectors depend on the class names emitted in BuildRenderTree (infopanel-card with
        /// expanded or collapsed, custom-info-sfgrid on the card, info-lines, info-line,
        /// info-toggle), so renaming a class in one place means renaming it in the other. At 768px
        /// and below, the collapsed state clamps each line and hides overflow. The expanded state
        /// lifts both, using !important against the card's own content styles.
        /// </summary>
        private const string PanelStyles = "<style>\r\n    /* Základ – karta a obsah */\r\n    .infopanel-card {\r\n        width: 100%;\r\n        margin: 12px 0;\r\n    }\r\n\r\n    .custom-info-sfgrid .e-card-content {\r\n        display: flex;\r\n        flex-direction: column; /* text nad tlačítkem */\r\n        align-items: center; /* horizontální centrování */\r\n        justify-content: center;\r\n        gap: 8px;\r\n        padding: 12px 16px;\r\n        text-align: center; /* centrování textu */\r\n        box-sizing: border-box;\r\n        max-width: 100%;\r\n    }\r\n\r\n    /* Textové řádky */\r\n    .info-lines {\r\n        width: 100%;\r\n        min-width: 0;\r\n        text-align: center;\r\n        max-width: 100%;\r\n        box-sizing: border-box;\r\n    }\r\n\r\n    .info-line {\r\n        margin: 0 auto;\r\n        line-height: 1.35;\r\n        /* výchozí velikost (desktop/tablet) – zůstává rozumná */\r\n        font-size: clamp(12px, 0.95rem + 0.25vw, 18px);\r\n        word-break: break-word;\r\n        overflow-wrap: anywhere;\r\n        hyphens: auto;\r\n    }\r\n\r\n    /* Tlačítko */\r\n    .info-toggle {\r\n        appearance: none;\r\n        border: 0;\r\n        background: transparent;\r\n        font-weight: 600;\r\n        padding: 4px 6px;\r\n        line-height: 1;\r\n        cursor: pointer;\r\n    }\r\n\r\n    /* Desktop (šířka ≥ 769px) */\r\n    @media (min-width: 769px) {\r\n        /* Na desktopu tlačítko neukazujeme */\r\n        .info-toggle {\r\n            display: none;\r\n        }\r\n        /* Na desktopu typicky zobrazujeme plný text (bez omezování řádků) */\r\n        .info-line {\r\n            /* pokud chcete na desktopu také zkracovat, odkomentujte:\r\n        white-space: nowrap;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        */\r\n        }\r\n    }\r\n\r\n    /* Mobil (šířka ≤ 768px) */\r\n    @media (max-width: 768px) {\r\n        /* Na mobilu menší písmo (cca polovina oproti desktopu) */\r\n        .info-line {\r\n            font-size: clamp(10px, 2.8vw, 13px);\r\n        }\r\n        /* V collapsed režimu: zkrať každý řádek na 1 řádek a schovej přetékající obsah karty */\r\n        .infopanel-card.collapsed .info-line {\r\n            display: -webkit-box;\r\n            -webkit-box-orient: vertical;\r\n            -webkit-line-clamp: 1; /* 1 řádek */\r\n            overflow: hidden;\r\n        }\r\n\r\n        .infopanel-card.collapsed .custom-info-sfgrid .e-card-content {\r\n            overflow: hidden; /* zabrání “vytečení” textu z karty */\r\n        }\r\n        /* V expanded režimu: zruš clamping a povol overflow, ať se karta zvětší */\r\n        .infopanel-card.expanded .info-line {\r\n            display: block; /* přepíše -webkit-box */\r\n            -webkit-line-clamp: unset;\r\n            overflow: visible;\r\n            white-space: normal;\r\n            max-height: none;\r\n        }\r\n\r\n        .infopanel-card.expanded .custom-info-sfgrid .e-card-content {\r\n            overflow: visible !important; /* Syncfusion někdy drží overflow – proto !important */\r\n            height: auto !important; /* pro jistotu, pokud by byla nějaká výška */\r\n            max-height: none !important;\r\n        }\r\n    }\r\n\r\n</style>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // This uses IsNullOrEmpty, not IsNullOrWhiteSpace, so InfoRow1 = "  " with InfoRow2 =
            // null still shows the panel.
            var hasText = !string.IsNullOrEmpty(InfoRow1) || !string.IsNullOrEmpty(InfoRow2);

            if (hasText && IsVisible)
            {
                builder.OpenElement(0, "div");
                // Exactly one of expanded or collapsed is always appended, and the stylesheet
                // switches clamping on that class alone.
                builder.AddAttribute(1, "class", "infopanel-card " + (_expanded ? "expanded" : "collapsed"));
                builder.AddAttribute(2, "role", "region");
                builder.AddAttribute(3, "aria-label", AriaLabel);

                // Sequence numbers are fixed per source position and must stay unique and constant
                // between renders so Blazor's diff can match nodes. New elements need new numbers
                // rather than reused ones.
                builder.OpenComponent<SfCard>(4);
                builder.AddComponentParameter(5, "CssClass", "custom-info-sfgrid center-layout");
                // Card content is supplied as nested RenderFragment lambdas, each with its own
                // builder, and their sequence numbers simply continue the outer range.
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<CardContent>(7);
                    card.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(9, "div");
                        content.AddAttribute(10, "class", "info-lines");
                        // Because _contentId is generated once per instance, the id stays stable
                        // across re-renders and differs between several panels on one page, which
                        // keeps the aria-controls link on the button pointing at this panel's
                        // rows.
                        content.AddAttribute(11, "id", _contentId);

                        if (!string.IsNullOrEmpty(InfoRow1))
                        {
                            content.OpenElement(12, "div");
                            content.AddAttribute(13, "class", "info-line line-1");
                            content.AddContent(14, InfoRow1);
                            content.CloseElement();
                        }

                        if (!string.IsNullOrEmpty(InfoRow2))
                        {
                            content.OpenElement(15, "div");
                            content.AddAttribute(16, "class", "info-line line-2");
                            content.AddContent(17, InfoRow2);
                            content.CloseElement();
                        }

                        content.CloseElement();
                        content.AddMarkupContent(18, "\r\n\r\n                \r\n                ");

                        content.OpenElement(19, "button");
                        content.AddAttribute(20, "type", "button");
                        content.AddAttribute(21, "class", "info-toggle");
                        // The callback is created with this component as receiver, so Blazor
                        // re-renders the component after Toggle runs. That is why Toggle itself
                        // never calls StateHasChanged.
                        content.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
                        content.AddAttribute(23, "aria-expanded", _expanded ? "true" : "false");
                        content.AddAttribute(24, "aria-controls", _contentId);
                        // The label names the action, not the state: while collapsed the button
                        // shows ExpandLabel, and after a click it shows CollapseLabel.
                        content.AddContent(25, _expanded ? CollapseLabel : ExpandLabel);
                        content.CloseElement();
                    }));
                    card.CloseComponent();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }

            // This sits outside the visibility check, so a hidden panel still outputs its style
            // element, and every panel instance on a page outputs its own copy.
            builder.AddMarkupContent(26, PanelStyles);
        }

        private void Toggle() => _expanded = !_expanded;
    }
}
