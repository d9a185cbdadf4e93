/*
 * Renders a company information page at /zalvovik: a page title, a modal yes/no confirmation
 * dialog, an info panel fed from shared page state, and a card holding a five-column table of
 * company details read from application settings. The whole tree is built by hand in
 * BuildRenderTree, with RenderConfirmationDialog, RenderCompanyInfo and RenderWideRow supplying
 * nested fragments and a page-wide style block appended last. OnInitializedAsync takes the page
 * state from the injected GlobalData and subscribes to its PropertyChanged event, so a change of
 * the hub connection flag triggers a rerender. Dispose removes that subscription again.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PRITENIX.DATA;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using System;
using System.ComponentModel;


namespace tech.pritenix.portal.Components.Pages;

/// <summary>
/// The page answers the /zalvovik path and renders through its own BuildRenderTree rather than
/// markup. It implements IDisposable so the framework calls Dispose when the page is removed, which
/// is where the event subscription taken in OnInitializedAsync is released.
/// </summary>
[Route("/zalvovik")]
public class Page_T12_ZalvoVik : ProductFunctionsComponent, IDisposable
{
    /// <summary>
    /// Shared state taken from GlobalData in OnInitializedAsync; this page only reads InfoRow1,
    /// InfoRow2 and IsTopPanelVisible from it. Every read uses ?., so while it is null the info
    /// panel gets null rows and stays hidden.
    /// </summary>
    private IPage_ZalvoVik_State? _PageState;

    /// <summary>
    /// Set by dependency injection before OnInitializedAsync runs; default! only silences the
    /// nullable warning. It supplies both the page state and the appSettingsJSON values shown in
    /// the table, and raises the PropertyChanged event this page listens to.
    /// </summary>
    [Inject]
    private GlobalData _globalData { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    private bool IsLoading { get; set; } = true;

    /// <summary>
    /// One-cell table row with an empty bold label; it carries no text and only adds vertical
    /// space. RenderCompanyInfo repeats it four times before description slot 0 and once before
    /// each later description.
    /// </summary>
    private const string SpacerRowMarkup = "<tr><td class=\"column-1\"><strong></strong></td></tr>";

    /// <summary>
    /// Static title block placed above the table inside the grid_header div; it is inserted as raw
    /// markup, so the framework treats it as one unit instead of diffing its elements.
    /// </summary>
    private const string HeaderMarkup =
        "<div class=\"left-text\" style=\"width: 100%; text-align: left;\">" +
        "<div class=\"info-line\" style=\"text-align: left !important;\">INFORMACE O WELROVEL CZECH</div></div>";

    /// <summary>
    /// Defines the five columns of the company table. Because the table uses table-layout: fixed,
    /// the browser takes widths from these col elements: 120 + 150 + 70 + 100 = 440px are fixed and
    /// the fifth column gets whatever width remains. Every row is built to this grid: wide rows use
    /// 1 + 3 cells, the ID row uses four cells, descriptions use colspan 5.
    /// </summary>
    private const string ColumnGroupMarkup =
        "<colgroup><col style=\"width: 120px;\">" +
        "<col style=\"width: 150px;\">" +
        "<col style=\"width: 70px;\">" +
        "<col style=\"width: 100px;\">" +
        "<col style=\"width: auto;\"></colgroup>";

    /// <summary>
    /// Builds the page tree by hand. Each sequence number is a fixed constant per call site, which
    /// is what the framework's diffing uses to match frames between renders; a new frame needs an
    /// unused number rather than a renumbering of existing ones. Child content passed to components
    /// is rendered by those components with their own builder, so numbering inside those lambdas
    /// restarts at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sets the browser document title through the framework's PageTitle component; its child
        // content is the title text.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Informace o WELROVEL CZech")));
        builder.CloseComponent();

        // Modal confirmation dialog 300px wide. It is always part of the tree; whether it shows is
        // driven only by isConfirmationDialogVisible.
        builder.OpenComponent<SfDialog>(2);
        builder.AddComponentParameter(3, "Width", "300px");
        builder.AddComponentParameter(4, "IsModal", true);
        builder.AddComponentParameter(5, "ShowCloseIcon", true);
        builder.AddComponentParameter(6, "Header", "Potvrzení akce");
        // Visible and VisibleChanged form a manual two-way binding: when the dialog closes itself,
        // for example through its close icon, VisibleChanged writes false back into the field so
        // the next render does not reopen it.
        builder.AddComponentParameter(7, "Visible", isConfirmationDialogVisible);
        // Creating the callback with this as receiver makes the framework rerender this page after
        // the assignment runs.
        builder.AddComponentParameter(8, "VisibleChanged",
            EventCallback.Factory.Create<bool>(this, value => isConfirmationDialogVisible = value));
        // Dialog body and buttons come from RenderConfirmationDialog.
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderConfirmationDialog);
        builder.CloseComponent();

        // Outer page container. The mobile-page class is what the style block keys on to give the
        // container a fixed 100dvh height and a flex column layout, so the content area below can
        // fill the rest.
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "page-container mobile-page");

        // Info panel above the content. Its rows and visibility come from _PageState; the
        // lines-per-row counts and the font-size range are constants.
        builder.OpenComponent<COMPONENT_InfoPanel>(12);
        builder.AddComponentParameter(13, "InfoRow1", _PageState?.InfoRow1);
        builder.AddComponentParameter(14, "InfoRow2", _PageState?.InfoRow2);
        builder.AddComponentParameter(15, "Severity", MessageSeverity.Info);
        builder.AddComponentParameter(16, "Variant", MessageVariant.Filled);
        builder.AddComponentParameter(17, "DesktopLinesPerRow", 1);
        builder.AddComponentParameter(18, "TabletLinesPerRow", 2);
        builder.AddComponentParameter(19, "MobileLinesPerRow", 3);
        // The d suffix makes this literal a double instead of an int, giving it the same type as
        // 0.8 on the next line.
        builder.AddComponentParameter(20, "MaxFontSizeRem", 1d);
        builder.AddComponentParameter(21, "MinFontSizeRem", 0.8);
        // Falls back to false so the panel stays hidden when no page state is available.
        builder.AddComponentParameter(22, "IsVisible", _PageState?.IsTopPanelVisible ?? false);
        builder.CloseComponent();

        // The content, grid-wrapper and sfcard_list_top divs nest in this order. The style block
        // gives content and grid-wrapper flex: 1 1 auto with min-height: 0, so they take the
        // height left inside the fixed-height page, and grid-wrapper clips overflow instead of
        // growing past it.
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "content");

        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "grid-wrapper");
        builder.AddAttribute(27, "id", "pwGridWrap");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "sfcard_list_top");

        // Syncfusion card whose content area is filled by RenderCompanyInfo.
        builder.OpenComponent<SfCard>(30);
        builder.AddAttribute(31, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardContent>(0);
            card.AddAttribute(1, "ChildContent", (RenderFragment)RenderCompanyInfo);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        // These four closes end, innermost first, the sfcard_list_top, grid-wrapper, content and
        // page-container divs; dropping or reordering one would misnest everything after it,
        // including the style block.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Added as raw markup after the page container closes, so it is a sibling of the
        // container. It is emitted on every render and its rules apply to the whole document while
        // the page is shown.
        builder.AddMarkupContent(32, StyleMarkup);
    }

    /// <summary>
    /// Dialog content: a paragraph with confirmationMessage and two buttons. Ano is the primary
    /// button and calls OnConfirmYes; Ne calls CloseConfirmationDialog. Both callbacks are bound to
    /// this component, so it rerenders after either handler finishes.
    /// </summary>
    private void RenderConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogTemplates>(0);
        builder.AddAttribute(1, "Content", (RenderFragment)(content =>
        {
            content.OpenElement(0, "p");
            // AddContent renders the message as encoded text, so it is shown literally and not
            // parsed as markup.
            content.AddContent(1, confirmationMessage);
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<DialogButtons>(2);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(buttons =>
        {
            buttons.OpenComponent<DialogButton>(0);
            buttons.AddComponentParameter(1, "Content", "Ano");
            buttons.AddComponentParameter(2, "IsPrimary", true);
            buttons.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmYes));
            buttons.CloseComponent();

            buttons.OpenComponent<DialogButton>(4);
            buttons.AddComponentParameter(5, "Content", "Ne");
            buttons.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConfirmationDialog));
            buttons.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the company table from application settings. Rows come in this order: Firma, the
    /// IČ/DIČ row, Sídlo společnosti, Provozovna, then up to ten description rows. Each value is
    /// read through ?. on settings, so missing settings yield empty cells rather than an exception,
    /// and AddContent renders nothing for a null string.
    /// </summary>
    private void RenderCompanyInfo(RenderTreeBuilder builder)
    {
        // Null when GlobalData or its settings object is absent; every later read null-propagates
        // from here.
        var settings = _globalData?.appSettingsJSON;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "grid_header");
        // The flex column stacks the header markup above the table and aligns both to the left
        // edge.
        builder.AddAttribute(2, "style", "display: flex; flex-direction: column; align-items: flex-start;");
        builder.AddMarkupContent(3, HeaderMarkup);

        // Fixed layout means column widths come from the column group, not from cell contents, so
        // long values do not widen a column.
        builder.OpenElement(4, "table");
        builder.AddAttribute(5, "style", "width: 100%; table-layout: fixed;");
        builder.AddMarkupContent(6, ColumnGroupMarkup);

        // Sequence 7 becomes the region opened inside RenderWideRow, so that helper's own numbers
        // start at 0 without colliding with 8 onward here; the later calls with 16 and 17 follow
        // the same pattern.
        RenderWideRow(builder, 7, "Firma", settings?.OUTPUT_MDB_ZalvoVik_Firma);

        // Four cells in one row: IČ label in column 1, its value in column 2, DIČ label in column
        // 3 and its value in column 4; the fifth, auto-width column stays empty. Labels are fixed
        // markup, while the values go through AddContent and are encoded.
        builder.OpenElement(8, "tr");
        builder.AddMarkupContent(9, "<td class=\"column-1\"><strong>IČ</strong></td>");
        builder.OpenElement(10, "td");
        builder.AddContent(11, settings?.OUTPUT_MDB_ZalvoVik_IC);
        builder.CloseElement();
        builder.AddMarkupContent(12, "<td class=\"column-3\"><strong>DIČ</strong></td>");
        builder.OpenElement(13, "td");
        builder.AddAttribute(14, "class", "column-4");
        builder.AddContent(15, settings?.OUTPUT_MDB_ZalvoVik_DIC);
        builder.CloseElement();
        builder.CloseElement();

        RenderWideRow(builder, 16, "Sídlo společnosti", settings?.OUTPUT_MDB_ZalvoVik_SidloSpolecnosti);
        RenderWideRow(builder, 17, "Provozovna", settings?.OUTPUT_MDB_ZalvoVik_Provozovna);

        // Ten description slots in fixed order; position matters, because only index 0 gets the
        // larger gap below.
        string?[] descriptions =
        {
            settings?.OUTPUT_MDB_ZalvoVik_Popis01,
            settings?.OUTPUT_MDB_ZalvoVik_Popis02,
            settings?.OUTPUT_MDB_ZalvoVik_Popis03,
            settings?.OUTPUT_MDB_ZalvoVik_Popis04,
            settings?.OUTPUT_MDB_ZalvoVik_Popis05,
            settings?.OUTPUT_MDB_ZalvoVik_Popis06,
            settings?.OUTPUT_MDB_ZalvoVik_Popis07,
            settings?.OUTPUT_MDB_ZalvoVik_Popis08,
            settings?.OUTPUT_MDB_ZalvoVik_Popis09,
            settings?.OUTPUT_MDB_ZalvoVik_Popis10
        };

        // Example: if Popis01 is empty and Popis02 and Popis03 are set, index 0 is skipped, index
        // 1 gets one spacer and its row, and index 2 gets one spacer and its row; the four-row gap
        // appears only when slot 0 itself has text.
        for (int i = 0; i < descriptions.Length; i++)
        {
            // Null or empty slots produce nothing, not even a spacer, so blank settings leave no
            // gaps.
            if (string.IsNullOrEmpty(descriptions[i]))
            {
                continue;
            }

            // Opening a region with the same sequence 18 on each pass lets the frames inside
            // restart their numbering at 0, so every iteration uses the same inner numbers.
            builder.OpenRegion(18);

            // The first description is separated from the address rows by a wider gap.
            int spacerRows = i == 0 ? 4 : 1;
            // All spacer rows share sequence 0 inside the region; slot 0 emits four identical
            // rows, later slots one each.
            for (int s = 0; s < spacerRows; s++)
            {
                builder.AddMarkupContent(0, SpacerRowMarkup);
            }

            builder.OpenElement(1, "tr");
            builder.OpenElement(2, "td");
            // colspan 5 lets the description span all five columns, so long text uses the full
            // table width.
            builder.AddAttribute(3, "colspan", "5");
            builder.AddContent(4, descriptions[i]);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        // Closes the table, then the outer grid_header div, in reverse order of opening.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits one label/value row inside its own region at the caller's sequence number, so the
    /// fixed numbers 0 to 7 here never clash with the caller's. The label goes in bold in the
    /// column-1 cell; the value cell spans three columns, so the row covers columns 1 to 4 and
    /// leaves the auto-width fifth column empty. A null value gives an empty cell.
    /// </summary>
    private static void RenderWideRow(RenderTreeBuilder builder, int sequence, string label, string? value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "tr");
        builder.OpenElement(1, "td");
        builder.AddAttribute(2, "class", "column-1");
        builder.OpenElement(3, "strong");
        builder.AddContent(4, label);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(5, "td");
        builder.AddAttribute(6, "colspan", "3");
        builder.AddContent(7, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Runs before the first render. The page state is taken first so the initial render already
    /// has panel data; the event subscription is added last.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // From here on, renders read InfoRow1, InfoRow2 and IsTopPanelVisible from whatever this
        // GlobalData property returns at this point.
        _PageState = _globalData._Page_ZalvoVik_State;

        IsLoading = true;
        IsLoading = false;

        // Requests a render through InvokeAsync, which runs StateHasChanged on the component's
        // renderer context.
        await InvokeAsync(StateHasChanged);

        // From here on, changes in GlobalData can trigger rerenders. This pairs with the removal
        // in Dispose; both must name the same method for the removal to take effect.
        _globalData.PropertyChanged += OnGlobalDataChanged;
    }

    /// <summary>
    /// Only a change of IsConnectedToHub causes a rerender; every other property name is ignored.
    /// The event may be raised outside the renderer's context, so the call goes through
    /// InvokeAsync, and the returned task is discarded because an event handler with a void
    /// signature cannot await it.
    /// </summary>
    private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
        {
            _ = InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Called by the framework when the page leaves the tree. Without the removal, GlobalData's
    /// event would keep a delegate to this page, keeping it reachable and calling its handler after
    /// it is gone.
    /// </summary>
    public void Dispose()
    {
        _globalData.PropertyChanged -= OnGlobalDataChanged;
    }

    /// <summary>
    /// Raw string literal: indentation up to the closing quotes is stripped, and quotes inside the
    /// CSS need no escaping. Most rules are scoped under .mobile-page or .products-page; dialog and
    /// tooltip rules use their own class names without that scope, because those elements are
    /// rendered into the body tag outside the page container. Since the block becomes a style
    /// element, its rules apply to the whole document, not only to this component.
    /// </summary>
    private const string StyleMarkup = """
        <style>
            /* NOVE STYLE */
            /* =========================================================================
                     /poweruser – CSS bez media queries
                     - Fix: stránka má pevnou výšku (100dvh) a grid je plně flex → vyplní zbytek.
                     ======================================================================= */

            /* == 1) Layout a scroll plumbing ======================================= */
            article:has(.mobile-page) {
                display: flex;
                flex-direction: column;
                min-height: 0;
                overflow: hidden !important;
                padding-bottom: 0 !important;
            }
                /* Layoutový prvek z MainLayoutu – jen na stránkách s .mobile-page */
                article:has(.mobile-page) .content-boundary {
                    min-height: 0 !important;
                }

            .mobile-page.page-container {
                height: 100dvh; /* zásadní: „definitivní“ výška pro 100% uvnitř */
                display: flex;
                flex-direction: column;
            }

            .mobile-page .content {
                flex: 1 1 auto;
                min-height: 0;
                display: flex;
                flex-direction: column;
                overflow: hidden;
                gap: 10px;
            }

            /* Grid wrapper je flex sloupec a nese „100% výšku“ až dolů */
            .mobile-page .grid-wrapper {
                flex: 1 1 auto;
                min-height: 0;
                overflow: hidden; /* scroll až uvnitř gridu */
                display: flex;
                flex-direction: column;
            }

                /* Grid = flex sloupec: header auto, content vyplní zbytek */
                .mobile-page .grid-wrapper .e-grid {
                    /* height: 100% !important;  // už není třeba, řeší flex níže */
                    flex: 1 1 auto;
                    min-height: 0;
                    display: flex;
                    flex-direction: column;
                }

                    .mobile-page .grid-wrapper .e-grid .e-gridheader {
                        flex: 0 0 auto;
                    }

                    .mobile-page .grid-wrapper .e-grid .e-gridcontent,
                    .mobile-page .grid-wrapper .e-grid .e-content {
                        flex: 1 1 auto;
                        min-height: 0;
                        overflow: auto !important;
                        -webkit-overflow-scrolling: touch;
                        overscroll-behavior: contain;
                        touch-action: pan-y;
                    }

            /* Centerovaný spinner na stránce */
            .mobile-page .e-spin-center-2 {
                position: absolute;
                top: 50%;
                left: 50%;
                transform: translate(-50%, -50%);
                z-index: 10;
            }

            /* == 2) Toolbar ========================================================= */
            .mobile-page .toolbar {
                position: sticky;
                top: 0;
                z-index: 3;
                display: flex;
                align-items: center;
                gap: 10px;
                padding: 10px 12px;
                margin-block: 6px 10px;
                background: #fff;
                border: 1px solid #e5e7eb;
                border-radius: 12px;
                box-shadow: 0 1px 2px rgba(16,24,40,.05);
            }

            .mobile-page .toolbar__left {
                flex: 0 0 auto;
            }

            .mobile-page .toolbar__label {
                font-size: .8rem;
                letter-spacing: .04em;
                opacity: .8;
            }

            .mobile-page .toolbar__center {
                flex: 1 1 auto;
                min-width: 0;
                display: flex;
                align-items: center;
                gap: 8px;
            }

            .mobile-page .toolbar__icon {
                font-size: .95rem;
                opacity: .6;
            }

            .mobile-page .toolbar__search.e-input-group,
            .mobile-page .toolbar__search.e-input-group.e-control-wrapper {
                flex: 1 1 auto;
                min-width: 0;
            }

            .mobile-page .toolbar__right {
                flex: 0 0 auto;
                display: flex;
                align-items: center;
                gap: 6px;
            }

            /* == 3) Grid – decentní výběr řádku ==================================== */
            .mobile-page .e-grid .e-selectionbackground,
            .mobile-page .e-grid .e-selectionbackground .e-rowcell {
                background-color: transparent !important;
            }

                .mobile-page .e-grid .e-selectionbackground .e-rowcell {
                    box-shadow: inset 0 -1px 0 rgba(0,0,0,.08);
                }

            /* == 4) Akční ikonová tlačítka ========================================= */
            .icon-only-button {
                width: 28px;
                height: 28px;
                border-radius: 50%;
                padding: 0 !important;
                margin: auto;
                display: flex !important;
                align-items: center;
                justify-content: center;
                transition: box-shadow .15s ease, transform .12s ease;
            }

                .icon-only-button .e-btn-icon {
                    margin: 0 !important;
                    padding: 0 !important;
                    font-size: 18px;
                    line-height: 1;
                    width: auto;
                    position: relative;
                    left: -1px;
                }

                .icon-only-button:hover {
                    transform: translateY(-1px);
                }

                .icon-only-button:focus {
                    outline: none;
                }

            /* Soft barevné varianty */
            .icon-btn--soft-primary {
                background: rgba(13,110,253,.12);
                border: 1px solid rgba(13,110,253,.35);
            }

            .icon-btn--soft-secondary {
                background: rgba(108,117,125,.12);
                border: 1px solid rgba(108,117,125,.35);
            }

            .icon-btn--soft-warning {
                background: rgba(255,193,7,.15);
                border: 1px solid rgba(255,193,7,.45);
            }

            .icon-only-button.icon-btn--soft-primary:hover,
            .icon-only-button.icon-btn--soft-primary:focus {
                box-shadow: 0 0 0 .18rem rgba(13,110,253,.18);
            }

            .icon-only-button.icon-btn--soft-secondary:hover,
            .icon-only-button.icon-btn--soft-secondary:focus {
                box-shadow: 0 0 0 .18rem rgba(108,117,125,.22);
            }

            .icon-only-button.icon-btn--soft-warning:hover,
            .icon-only-button.icon-btn--soft-warning:focus {
                box-shadow: 0 0 0 .18rem rgba(255,193,7,.28);
            }

            /* Akce v buňce gridu */
            .mobile-page .e-grid .mobile-actions {
                display: inline-flex;
                align-items: center;
                gap: 4px;
                white-space: nowrap;
            }

                .mobile-page .e-grid .mobile-actions .e-btn,
                .mobile-page .e-grid .mobile-actions .icon-only-button {
                    display: inline-flex;
                    align-items: center;
                    justify-content: center;
                    width: 24px;
                    height: 24px;
                    min-width: 0;
                    padding: 0;
                }

            /* == 5) Sloupce: Firma/Osoba, adresa =================================== */
            .mobile-page .col-entity .entity-title {
                font-weight: 600;
                line-height: 1.2;
            }

            .mobile-page .col-entity .entity-subtle {
                font-size: .85rem;
                color: #6b7280;
            }

            .mobile-page .addr .addr-line {
                line-height: 1.2;
            }

            /* == 6) IČ/DIČ „pilulky“ – použito v gridu i dialogu =================== */
            .mobile-page .id-chip-wrap, .dlg-company-detail .id-chip-wrap {
                display: flex;
                flex-wrap: wrap;
                gap: .25rem;
                align-items: center;
            }

            .mobile-page .id-chip, .dlg-company-detail .id-chip {
                display: inline-flex;
                align-items: center;
                gap: .35rem;
                padding: .1rem .4rem;
                border-radius: .35rem;
                background: #f9fafb;
                border: 1px dashed #e5e7eb;
                line-height: 1.3;
            }

            .mobile-page .id-chip__label, .dlg-company-detail .id-chip__label {
                font-size: .72rem;
                text-transform: uppercase;
                letter-spacing: .02em;
                color: #6b7280;
            }

            .mobile-page .id-chip__value, .dlg-company-detail .id-chip__value {
                font-family: ui-monospace,SFMono-Regular,Menlo,Monaco,Consolas,"Liberation Mono","Courier New",monospace;
                font-size: .85rem;
            }

            /* == 7) E‑mail „chips“ – grid i dialog ================================= */
            .mobile-page .email-chip-wrap, .dlg-company-detail .email-chip-wrap {
                display: flex;
                flex-wrap: wrap;
                gap: .25rem;
                align-items: center;
            }

            .mobile-page .email-chip, .dlg-company-detail .email-chip {
                display: inline-block;
                padding: .15rem .5rem;
                border-radius: 999px;
                background: #f3f4f6;
                border: 1px solid #e5e7eb;
                text-decoration: none;
                font-size: .85rem;
                line-height: 1.6;
                white-space: nowrap;
            }

                .mobile-page .email-chip:hover, .dlg-company-detail .email-chip:hover {
                    text-decoration: underline;
                }

            .mobile-page .email-chip--more, .dlg-company-detail .email-chip--more {
                cursor: default;
                text-decoration: none !important;
                background: #f8f9fa;
                border-style: dashed;
            }

            /* == 8) Status badge (přístup) ========================================= */
            .mobile-page .status-badge {
                display: flex;
                flex-direction: column;
                align-items: center;
                justify-content: center;
                gap: .2rem;
                line-height: 1;
                padding: .15rem .25rem;
                border-radius: .35rem;
                border: 1px solid transparent;
                min-height: 34px;
            }

            .mobile-page .status-badge--ok {
                background: rgba(25,135,84,.08);
                border-color: rgba(25,135,84,.35);
            }

            .mobile-page .status-badge--danger {
                background: rgba(220,53,69,.12);
                border-color: rgba(220,53,69,.45);
                box-shadow: inset 0 0 0 .15rem rgba(220,53,69,.08);
            }

            /* == 9) „Rozpracováno“ – pila (desktop i mobil) ======================== */
            .mobile-page .todo-col {
                display: flex;
                flex-direction: column;
                gap: .25rem;
                padding: .1rem 0;
            }

            .mobile-page .todo-row {
                display: flex;
                gap: .35rem;
            }

            .mobile-page .todo-row--stack {
                align-items: flex-start;
            }

            .mobile-page .todo-row__label {
                width: 28px;
                flex: 0 0 28px;
                font-size: .72rem;
                font-weight: 600;
                letter-spacing: .01em;
                color: #6b7280;
                text-transform: uppercase;
                line-height: 1.4;
            }

            .mobile-page .todo-stack {
                display: flex;
                flex-direction: column;
                gap: .25rem;
            }

            .mobile-page .todo-badge {
                position: relative; /* pro glow ::after */
                display: inline-flex;
                align-items: baseline;
                gap: .35rem;
                padding: .12rem .45rem;
                border-radius: 999px;
                background: #f3f4f6;
                border: 1px solid #e5e7eb;
                font-size: .82rem;
                line-height: 1.2;
                white-space: nowrap;
                transition: box-shadow .15s ease, transform .12s ease;
            }

                .mobile-page .todo-badge:hover {
                    transform: translateY(-1px);
                }

                .mobile-page .todo-badge .todo-line {
                    display: inline-flex;
                    align-items: baseline;
                    gap: .35rem;
                }

                .mobile-page .todo-badge .todo-count {
                    font-weight: 600;
                }

                .mobile-page .todo-badge .todo-date {
                    font-size: .72rem;
                    opacity: .85;
                }

            .mobile-page .todo-dot {
                opacity: .45;
            }

            /* Role barvy */
            .mobile-page .role-oz {
                background: rgba(13,110,253,.12);
                border-color: rgba(13,110,253,.35);
            }

            .mobile-page .role-la {
                background: rgba(32,201,151,.12);
                border-color: rgba(32,201,151,.35);
            }

            .mobile-page .role-lb {
                background: rgba(255,193,7,.15);
                border-color: rgba(255,193,7,.45);
            }

            .mobile-page .role-lc {
                background: rgba(111,66,193,.12);
                border-color: rgba(111,66,193,.35);
            }

            .mobile-page .role-zak {
                background: rgba(25,135,84,.12);
                border-color: rgba(25,135,84,.35);
            }

            .mobile-page .role-obj {
                background: rgba(99,102,241,.12);
                border-color: rgba(99,102,241,.35);
            }

            /* Zvýraznění „mojich“ a kritických */
            .mobile-page .todo-badge--attention {
                background: rgba(255,140,0,.20);
                border-color: rgba(255,140,0,.95) !important;
                box-shadow: 0 0 0 .24rem rgba(255,140,0,.40), 0 0 .85rem .05rem rgba(255,140,0,.55);
            }

            .mobile-page .todo-badge--critical {
                background: rgba(220,53,69,.20);
                border-color: rgba(220,53,69,.95) !important;
                box-shadow: 0 0 0 .26rem rgba(220,53,69,.45), 0 0 1rem .06rem rgba(220,53,69,.60);
            }

            .mobile-page .todo-badge--attention strong,
            .mobile-page .todo-badge--attention .todo-count {
                color: #b54700;
            }

            .mobile-page .todo-badge--critical strong,
            .mobile-page .todo-badge--critical .todo-count {
                color: #8f0e16;
            }

            /* Jemné pulzování glowa (respektuje reduced-motion) */
            .mobile-page .todo-badge--attention::after,
            .mobile-page .todo-badge--critical::after {
                content: "";
                position: absolute;
                inset: -2px;
                border-radius: 999px;
                pointer-events: none;
                animation: glowPulse 1.8s ease-in-out infinite;
            }

            @keyframes glowPulse {
                0% {
                    transform: scale(0.98);
                    opacity: .85;
                }

                50% {
                    transform: scale(1.02);
                    opacity: .45;
                }

                100% {
                    transform: scale(0.98);
                    opacity: .85;
                }
            }

            /* == 10) Dialogy (globální – rendrují se do tagu body) ==================== */
            /* Interní poznámka: šířkové omezení bez media queries */
            .dlg-internal-note .e-dlg-content {
                max-height: 60vh;
                overflow: auto;
            }

            .dlg-internal-note .e-footer-content .e-btn + .e-btn {
                margin-left: 8px;
            }

            .dlg-internal-note .e-dlg-content,
            .dlg-internal-note.e-dialog {
                width: calc(100vw - 2rem) !important;
                max-width: 640px !important;
            }

            /* Detail odběratele: vždy „desktopový“ layout bez překlápění */
            .dlg-company-detail .e-dialog,
            .dlg-company-detail.e-dialog {
                width: calc(100vw - 2rem) !important;
                max-width: 720px !important;
            }

            .dlg-company-detail .e-dlg-content {
                max-height: calc(100dvh - 10rem);
                overflow: auto;
            }

            .dlg-company-detail .e-dialog,
            .dlg-company-detail.e-dialog {
                margin: 0 auto;
            }
            /* centrování */

            /* Fullscreen sheet varianta zůstává vázaná na .dlg--phone (nikoli na šířku) */
            .dlg-company-detail.dlg--phone .e-dialog,
            .dlg-company-detail.dlg--phone.e-dialog {
                width: 100vw !important;
                max-width: 100vw !important;
                height: 100dvh !important;
                max-height: 100dvh !important;
                margin: 0 !important;
                border-radius: 0 !important;
                display: flex;
                flex-direction: column;
                padding: env(safe-area-inset-top) env(safe-area-inset-right) env(safe-area-inset-bottom) env(safe-area-inset-left);
            }

            .dlg-company-detail.dlg--phone .e-dlg-header-content {
                position: sticky;
                top: 0;
                background: #fff;
                z-index: 1;
                border-bottom: 1px solid #eee;
            }

            .dlg-company-detail.dlg--phone .e-dlg-content {
                flex: 1 1 auto;
                overflow: auto;
                -webkit-overflow-scrolling: touch;
            }

            .dlg-company-detail.dlg--phone .e-footer-content {
                position: sticky;
                bottom: 0;
                background: #fff;
                border-top: 1px solid #eee;
            }

            /* Struktura párových řádků v detailu (bez překlápění na 1 sloupec) */
            .dlg-company-detail .detail-card {
                display: flex;
                flex-direction: column;
                gap: .5rem;
                padding-top: .25rem;
            }

            .dlg-company-detail .detail-row {
                display: grid;
                grid-template-columns: 120px 1fr;
                gap: .75rem;
                align-items: start;
            }

            .dlg-company-detail .detail-key {
                font-size: .8rem;
                text-transform: uppercase;
                letter-spacing: .02em;
                color: #6b7280;
                line-height: 1.4;
            }

            .dlg-company-detail .detail-val {
                line-height: 1.35;
            }

            .dlg-company-detail .e-dlg-closeicon-btn {
                min-width: 36px;
                min-height: 36px;
            }

            /* == 11) Tooltip pro interní poznámku (globální) ======================= */
            .tt-note-tooltip .e-tooltip-wrap {
                max-width: 360px;
            }

            .tt-body {
                white-space: pre-wrap;
                overflow: auto;
                max-height: 200px;
                line-height: 1.3;
            }

            .tt-empty {
                opacity: .65;
                font-style: italic;
            }

            .tt-hint {
                font-size: .75rem;
                opacity: .55;
                margin-top: .25rem;
            }


            /* =========================================================================
                         WELROVEL – Products Page (scoped)
                         Většina pravidel je scoped přes .products-page, aby se nešířila globálně.
                         Výjimkou jsou tooltippy (.reg-tt …), které Syncfusion renderuje do tagu body.
                         ======================================================================= */

            /* == 1) Detailní informace v panelu/detail template ===================== */
            .products-page .detail-info-compact p {
                margin: 0.1rem 0;
                font-size: 0.75rem;
                line-height: 1.1;
            }

            .products-page .subdetail-info-compact {
                display: flex;
                flex-wrap: wrap; /* zalamování, pokud se nevejdou */
                align-items: center; /* svislé centrování */
                gap: 0.5rem; /* mezera mezi položkami */
            }

            /* == 2) Syncfusion Grid – kompaktní zobrazení ========================== */
            .products-page .compact-grid .e-row,
            .products-page .compact-grid .e-alt-row {
                height: 14px !important;
            }

            .products-page .compact-grid .e-headercell {
                height: 14px !important;
            }

                .products-page .compact-grid .e-headercell .e-headertext,
                .products-page .compact-grid .e-rowcell {
                    padding: 1px 1px;
                    font-size: 0.75rem;
                }

            /* == 3) Ikony souborů (PDF / IMG) ====================================== */
            .products-page .file-icons {
                display: flex;
                gap: 0.5rem;
                margin-top: 0.5rem;
            }

                .products-page .file-icons .fix-icon img {
                    width: 1.2rem;
                    height: 1.2rem;
                }

            /* == 4) Regulační tooltip (renderuje se do tagu body, bez scopu) =========== */
            .reg-tt .reg-tt__content {
                max-width: 560px;
                font-size: 0.82rem;
                line-height: 1.25;
            }

            .reg-tt .reg-title {
                font-weight: 600;
                margin: 0.25rem 0 0.2rem;
                display: flex;
                align-items: center;
                gap: 0.4rem;
            }

            .reg-tt .reg-subtitle {
                font-weight: 600;
                margin: 0.2rem 0 0.1rem;
                font-size: 0.8rem;
                display: flex;
                align-items: center;
                gap: 0.35rem;
            }

            .reg-tt .reg-note {
                font-size: 0.75rem;
                opacity: 0.75;
                margin: 0.1rem 0 0.3rem;
            }

            .reg-tt .reg-list {
                margin: 0.2rem 0 0.5rem 1rem;
                padding: 0;
            }

            /* == 5) Regulační „chipy“ v gridu ====================================== */
            .products-page .reg-chips {
                display: flex;
                flex-wrap: wrap;
                gap: 0.3rem;
            }

            .products-page .reg-chip {
                display: inline-flex;
                align-items: center;
                gap: 0.35rem;
                padding: 0.12rem 0.5rem;
                border: 1px solid #e0e0e0;
                border-radius: 999px;
                background: #f8f8f8;
                font-size: 0.75rem;
                line-height: 1;
                -webkit-user-select: none; /* Safari */
                user-select: none;
            }

                .products-page .reg-chip i {
                    font-size: 0.9rem;
                    opacity: 0.9;
                }

            .products-page .reg-chip__code {
                font-weight: 600;
                font-size: 0.74rem;
            }

            .products-page .reg-chip__val {
                font-size: 0.72rem;
                opacity: 0.9;
                /* Pro případné zkracování dlouhých textů odkomentujte:
                           min-width: 0;
                           max-width: 36ch;
                           overflow: hidden;
                           text-overflow: ellipsis;
                           white-space: nowrap;
                        */
            }

            .products-page .reg-chip:hover {
                background: #f2f2f2;
                cursor: pointer;
            }

            /* Barevné varianty (aktivní pouze s .reg-chips--colored na wrapperu) */
            .products-page .reg-chips--colored .reg-chip--1 {
                background: #eef3f8;
                border-color: #d5e1ef;
                color: #1f3147;
            }

            .products-page .reg-chips--colored .reg-chip--2 {
                background: #e8f3ff;
                border-color: #c8e0ff;
                color: #0b3f7a;
            }

            .products-page .reg-chips--colored .reg-chip--3A {
                background: #e5f6ff;
                border-color: #b8e5ff;
                color: #0a496f;
            }

            .products-page .reg-chips--colored .reg-chip--3B {
                background: #eaf7ea;
                border-color: #cfe9d0;
                color: #1b5e20;
            }

            .products-page .reg-chips--colored .reg-chip--3C {
                background: #f2eaff;
                border-color: #d9ccff;
                color: #4a148c;
            }

            .products-page .reg-chips--colored .reg-chip--4 {
                background: #fff4e5;
                border-color: #ffe0b2;
                color: #7a4a00;
            }

            .products-page .reg-chips--colored .reg-chip--5 {
                background: #e8f6f2;
                border-color: #c7e7de;
                color: #004d40;
            }

            .products-page .reg-chip--help {
                font-weight: 700;
                width: 1.4rem;
                height: 1.4rem;
                display: inline-flex;
                align-items: center;
                justify-content: center;
                padding: 0;
                min-width: 1.4rem;
            }

            /* == 6) Buňka přepínače měrných jednotek ================================ */
            .products-page .unit-cell {
                /* rezervace místa pro ikonu napravo */
                --unit-icon-w: 22px;
                --unit-icon-h: 22px;
                --unit-gap: 6px;
                position: relative;
                padding-right: calc(var(--unit-icon-w) + var(--unit-gap));
                text-align: right;
                min-width: 0; /* povolí ellipsis */
            }

                .products-page .unit-cell .unit-val {
                    display: inline-block;
                    max-width: 100%;
                    white-space: nowrap;
                    overflow: hidden;
                    text-overflow: ellipsis;
                }

            .products-page .unit-change-btn {
                position: absolute;
                right: 0;
                top: 50%;
                transform: translateY(-50%);
                width: var(--unit-icon-w);
                min-width: var(--unit-icon-w);
                height: var(--unit-icon-h);
                padding: 0; /* přesný rozměr tlačítka */
                line-height: 1;
            }
        </style>
        """;
}
