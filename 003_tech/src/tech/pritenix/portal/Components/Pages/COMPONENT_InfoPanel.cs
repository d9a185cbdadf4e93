/*
 * Renders a Syncfusion message box that holds up to two text rows, plus a style block that lays
 * the box out as icon, content and close columns. BuildRenderTree decides whether the box appears
 * and passes it the severity, variant and computed CSS class. RenderRows supplies the box's body
 * as a div with per-row ids. Those ids come from the code-behind part of the class, which hands
 * them to a JS module after render to size the row fonts, so the markup and the JS call must use
 * the same fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Notifications;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_InfoPanel
{
    /// <summary>
    /// The style markup sits outside the if, so it is emitted on every render, even when the
    /// message box itself is hidden.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The box needs IsVisible and at least one row with non-whitespace text. If IsVisible is
        // true but both rows are null, empty or blank, only the style block is rendered.
        if (IsVisible && (!string.IsNullOrWhiteSpace(InfoRow1) || !string.IsNullOrWhiteSpace(InfoRow2)))
        {
            builder.OpenComponent<SfMessage>(0);
            builder.AddComponentParameter(1, "Severity", Severity);
            builder.AddComponentParameter(2, "Variant", Variant);
            builder.AddComponentParameter(3, "ShowIcon", true);
            builder.AddComponentParameter(4, "CssClass", ComputedCssClass);
            // RenderRows is converted to a RenderFragment and given as ChildContent, so SfMessage
            // places the rows inside its own content area.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderRows);
            builder.CloseComponent();
        }

        // The rules target the welrovel-info-panel class, which ComputedCssClass always includes,
        // and the nip-content and nip-row classes set in RenderRows. Renaming either side breaks
        // the layout.
        builder.AddMarkupContent(6, """
            <style>
                .welrovel-info-panel {
                    /* necháme prostor pro ikonu zprávy a přirozené paddingy Message */
                    display: block;
                }

                .nip-content {
                    display: grid;
                    grid-auto-rows: min-content;
                    row-gap: 0.15rem;
                    width: 100%;
                }

                .nip-row {
                    /* klíčové pro robustní zalamování */
                    overflow: hidden; /* brání „roztékání“ */
                    word-break: break-word; /* dělí dlouhé tokeny */
                    hyphens: auto; /* pomůže češtině i EN */
                    text-wrap: pretty; /* lepší rozložení řádků (podporované pro nové prohlížeče) */
                    line-height: 1.2; /* stabilní metrika pro výpočet výšky (JS ji čte) */
                    /* font-size nastaví dynamicky JS; inicializačně přiměřená velikost: */
                    font-size: 1rem;
                }

                /* Jemnější typografická úprava na menších zařízeních (bez barev) */
                @media (max-width: 767.98px) {
                    .nip-content

                {
                    row-gap: 0.2rem;
                }

                }



                /* --- Ikona vlevo, text vpravo, svislé centrování --- */
                .welrovel-info-panel.e-message {
                    display: grid;
                    grid-template-columns: auto 1fr auto; /* [ikona] [obsah] [close] */
                    grid-template-areas: "icon content close";
                    align-items: center; /* vertikální centrování v řádku */
                    column-gap: 0.6rem; /* mezera mezi ikonou a textem */
                }

                /* Ikona – do levého sloupce, svisle na střed */
                .welrovel-info-panel .e-msg-icon {
                    grid-area: icon;
                    align-self: center;
                    position: static; /* zajistí, že ikona vstoupí do gridu */
                    margin: 0;
                }

                /* Obsah – do prostředního sloupce; min-width:0 je důležité pro gridy, aby nepřetékal */
                .welrovel-info-panel .e-msg-content {
                    grid-area: content;
                    min-width: 0; /* dovolí zmenšit řádky v gridu */
                    margin: 0;
                    padding: 0; /* zruší případné implicitní odsazení pro ikonu */
                }

                /* Zavírací křížek (pokud jej aktivujete) – pravý sloupec */
                .welrovel-info-panel .e-msg-close-icon {
                    grid-area: close;
                    align-self: start; /* nebo 'center', podle preference */
                }

                /* (Volitelné) Na velmi úzkých telefonech malinko zvětšit mezeru mezi řádky */
                @media (max-width: 575.98px) {
                    .welrovel-info-panel.e-message {
                        column-gap: 0.5rem;
                    }
                }

            </style>
            """);
    }

    /// <summary>
    /// Builds the message body: one grouping div whose id is _rootId, holding one div for each
    /// non-blank row, with ids _row1Id and _row2Id.
    /// </summary>
    private void RenderRows(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "nip-content");
        builder.AddAttribute(2, "id", _rootId);
        builder.AddAttribute(3, "role", "group");
        builder.AddAttribute(4, "aria-label", "Informace panel");

        // A blank row is left out entirely. With only InfoRow2 set, the container holds a single
        // div whose id is _row2Id, and no element carries _row1Id.
        if (!string.IsNullOrWhiteSpace(InfoRow1))
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "nip-row");
            builder.AddAttribute(7, "id", _row1Id);
            builder.AddContent(8, InfoRow1);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(InfoRow2))
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "nip-row");
            builder.AddAttribute(11, "id", _row2Id);
            builder.AddContent(12, InfoRow2);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
