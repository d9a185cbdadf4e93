/*
 * Renders the invoice overview page as a hand-built render tree with a search and status-filter
 * toolbar, a sortable grid, a card list, a detail panel and a recipient picker dialog. Invoices
 * come from the active company in the shared GlobalData. ReloadInvoicesAsync asks the SignalR
 * service to refresh them and copies them into the page state's LIST_Items, and ApplyFilterAsync
 * then derives LIST_FilteredItems, which the grid and the card list both display. Opening or
 * delivering a PDF goes through DecryptAndExtractPdfAsync, which downloads a blob, classifies it
 * by its leading bytes and decrypts it through a JavaScript module, or reads a cached local file
 * and decrypts it in process when that module can't be imported. The fields _pdfLoadingItem,
 * _deliveryLoadingItem and _recipientSelection act as one lock that lets only one PDF action run
 * at a time, and _disposed stops renders that would arrive after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Sentry;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.Service;
using PRITENIX.ReturnValues;
using U = PRITENIX.U;
using KeyboardEventArgs = Microsoft.AspNetCore.Components.Web.KeyboardEventArgs;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace tech.pritenix.portal.Components.Pages
{
    [Route("/faktury")]
    public partial class Page_T08_FakturyPrehled : ComponentBase, IDisposable
    {
        /// <summary>
        /// Captured by RenderGrid through a component reference. It stays null until the grid has
        /// rendered, and ResetGridOrder checks for that before calling it.
        /// </summary>
        private SfGrid<FakturaItem>? GRID_List;
        /// <summary>
        /// Taken from GlobalData in OnInitializedAsync, so the search text, the lists and the
        /// selection belong to GlobalData rather than to this component instance. Many members
        /// still null-check it because it is unset until initialization runs.
        /// </summary>
        private IPage_Faktury_State _PageState = default!;
        /// <summary>
        /// Non-null only when the page state is the shared info-state type. It is kept so Dispose
        /// can unsubscribe the same handler that OnInitializedAsync attached.
        /// </summary>
        private DATA_Page_default_info_State? _infoState;
        /// <summary>
        /// JS module imported after the first render or, lazily, by PreferJsCryptoAsync. While it
        /// is null, DecryptAndExtractPdfAsync uses the local-file path instead.
        /// </summary>
        private IJSObjectReference? _cryptoJs;
        /// <summary>
        /// Debounce token for info-text changes. Each change cancels, disposes and replaces it, so
        /// only the last change in a burst is applied.
        /// </summary>
        private CancellationTokenSource? _infoUpdateDebounceCancellation;
        /// <summary>
        /// Debounce token for search input. It follows the same replace-on-each-event pattern with
        /// a 275 ms delay.
        /// </summary>
        private CancellationTokenSource? _searchDebounceCancellation;
        private FakturaStatusFilter _statusFilter = FakturaStatusFilter.All;
        /// <summary>
        /// The file's single-action lock is made of this field, _deliveryLoadingItem and
        /// _recipientSelection. While any of them is non-null, the buttons are disabled and
        /// DownloadPdf and PrepareLocalDeliveryAsync return without doing anything. Busy spinners
        /// compare these fields by reference with each rendered invoice.
        /// </summary>
        private FakturaItem? _pdfLoadingItem;
        private FakturaItem? _deliveryLoadingItem;
        private RecipientSelectionState? _recipientSelection;
        /// <summary>
        /// Set by SelectInvoiceAsync and PrepareLocalDeliveryAsync. The focus itself runs in
        /// OnAfterRenderAsync, because the element references are filled only after the panel or
        /// dialog has rendered.
        /// </summary>
        private bool _focusDetailRequested;
        private bool _focusRecipientDialogRequested;
        private ElementReference _detailPanelRef;
        private ElementReference _recipientDialogRef;
        /// <summary>
        /// Re-entry guard for ReloadInvoicesAsync. It also disables the refresh and retry buttons
        /// and switches the refresh icon to a spinner.
        /// </summary>
        private bool _isRefreshing;
        /// <summary>
        /// Set once by Dispose. Async paths check it after awaits so they don't render a component
        /// that is already gone.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set when a cloud refresh fails and cleared at the start of each reload. While it is not
        /// blank, an alert with a retry button is shown above the content.
        /// </summary>
        private string? _loadError;
        [Inject] private IInvoiceLocalDeliveryService _invoiceLocalDeliveryService { get; set; } = default!;
        [Inject] private FileViewerService FileViewer { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private ToastService _toastService { get; set; } = default!;
        /// <summary>
        /// Starts as true so the skeleton shows until the first reload finishes. Only the initial
        /// load sets it back to true, so a later refresh keeps the list visible.
        /// </summary>
        private bool IsLoading { get; set; } = true;
        [Inject] private IPathsService _pathService { get; set; } = default!;
        [Inject] private GlobalData _globalData { get; set; } = default!;
        [Inject] private SignalRService _signalRService { get; set; } = default!;

        /// <summary>
        /// Null-safe so render code can read it before OnInitializedAsync has assigned the page
        /// state.
        /// </summary>
        private FakturaItem? SelectedInvoice => _PageState?.SELECTED_Item;

        /// <summary>
        /// Categories that DetectKind returns for downloaded or decoded bytes, used by
        /// DecryptAndExtractPdfAsync to choose between returning, unzipping, base64-decoding or
        /// decrypting.
        /// </summary>
        private enum BlobKind { Unknown, Pdf, Zip, JsonOrHtml, Base64Text, EncryptedIvCipher }

        private const string DismissedInfoPreferenceKey = "welrovel.faktury.dismissed-info-signature";

        /// <summary>
        /// The info note has content when either row is not blank. If both rows are blank,
        /// UpdateInfoPanelVisibility hides the note whatever was dismissed before.
        /// </summary>
        private bool HasInfoPanelContent =>
            (!string.IsNullOrWhiteSpace(_PageState?.InfoRow1))
            || (!string.IsNullOrWhiteSpace(_PageState?.InfoRow2));

        /// <summary>
        /// The note shows only when it has text and the page state marks it visible. A missing page
        /// state counts as not visible.
        /// </summary>
        private bool ShouldShowInfoPanel => HasInfoPanelContent && (_PageState?.IsTopPanelVisible ?? false);

        /// <summary>
        /// True when there is non-blank search text or any status other than All. It decides
        /// whether the "clear filters" button appears and is passed to the empty-state component.
        /// </summary>
        private bool HasActiveFilter =>
            !string.IsNullOrWhiteSpace(_PageState?.SearchText) ||
            _statusFilter != FakturaStatusFilter.All;

        /// <summary>
        /// On the WinUI platform, delivery saves the PDF locally. Elsewhere it prepares an e-mail.
        /// The three text and icon properties below switch on the same test, as does
        /// PrepareLocalDeliveryAsync.
        /// </summary>
        private bool UsesWindowsLocalSave =>
            Microsoft.Maui.Devices.DeviceInfo.Current.Platform == DevicePlatform.WinUI;

        private string LocalDeliveryActionText =>
            UsesWindowsLocalSave ? "Uložit PDF" : "Připravit e-mail";

        private string LocalDeliveryBusyText =>
            UsesWindowsLocalSave ? "Ukládám…" : "Připravuji…";

        private string LocalDeliveryIconCss =>
            UsesWindowsLocalSave ? "fas fa-download" : "fas fa-envelope";

        /// <summary>
        /// Builds the page by hand. The sequence numbers must stay fixed per call site for Blazor's
        /// diffing. Each helper is wrapped in OpenRegion/CloseRegion so it has its own sequence
        /// space and can start again from 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Faktury")));
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "invoices-page page-container mobile-page");
            // Marks the page busy during the initial load and while a PDF is being opened or
            // delivered.
            builder.AddAttribute(4, "aria-busy", IsLoading || _pdfLoadingItem != null || _deliveryLoadingItem != null);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "invoices-shell");

            builder.OpenRegion(7);
            RenderToolbar(builder);
            builder.CloseRegion();

            builder.OpenComponent<COMPONENT_DismissibleInfoNote>(8);
            builder.AddComponentParameter(9, "InfoRow1", _PageState?.InfoRow1);
            builder.AddComponentParameter(10, "InfoRow2", _PageState?.InfoRow2);
            builder.AddComponentParameter(11, "IsVisible", ShouldShowInfoPanel);
            builder.AddComponentParameter(12, "AriaLabel", "Informace k fakturám");
            builder.AddComponentParameter(13, "OnDismiss", EventCallback.Factory.Create(this, DismissInfoPanel));
            builder.CloseComponent();

            // The error alert sits between the info note and the content, and only while the last
            // refresh has failed.
            if (!string.IsNullOrWhiteSpace(_loadError))
            {
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "invoices-error");
                builder.AddAttribute(16, "role", "alert");
                builder.AddMarkupContent(17, "<i class=\"fas fa-exclamation-circle\" aria-hidden=\"true\"></i>");
                builder.OpenElement(18, "span");
                builder.AddContent(19, _loadError);
                builder.CloseElement();
                builder.OpenElement(20, "button");
                builder.AddAttribute(21, "type", "button");
                // Retry is disabled during a refresh. ReloadInvoicesAsync also ignores calls that
                // overlap a running reload.
                builder.AddAttribute(22, "disabled", _isRefreshing);
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshInvoicesAsync));
                builder.AddContent(24, "Zkusit znovu");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(25, "main");
            builder.AddAttribute(26, "class", "invoices-content");
            builder.OpenRegion(27);
            RenderContent(builder);
            builder.CloseRegion();
            builder.CloseElement();

            // The field is copied to a local so the null check and the call that renders the
            // dialog see the same selection object.
            var selection = _recipientSelection;
            if (selection != null)
            {
                builder.OpenRegion(28);
                RenderRecipientDialog(builder, selection);
                builder.CloseRegion();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the search box, the sort-reset and refresh buttons, and the status filter group.
        /// The clear-filters button is added only while a filter is active.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            var refreshTitle = _isRefreshing ? "Probíhá obnova faktur" : "Obnovit faktury";

            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "invoices-toolbar");
            builder.AddAttribute(2, "aria-label", "Vyhledávání a filtrování faktur");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "invoices-search");
            builder.AddMarkupContent(5, "<label for=\"invoice-search\">Hledat podle čísla faktury</label>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "invoices-search__control");
            builder.AddMarkupContent(8, "<i class=\"fas fa-search\" aria-hidden=\"true\"></i>");
            builder.OpenComponent<SfTextBox>(9);
            builder.AddComponentParameter(10, "ID", "invoice-search");
            builder.AddComponentParameter(11, "Value", _PageState?.SearchText ?? string.Empty);
            builder.AddComponentParameter(12, "ShowClearButton", true);
            builder.AddComponentParameter(13, "Placeholder", "Např. 24FP02734");
            builder.AddComponentParameter(14, "Width", "100%");
            // Input fires on every keystroke. FilterGridAsync debounces it, so the list is
            // filtered once typing pauses.
            builder.AddComponentParameter(15, "Input", EventCallback.Factory.Create<InputEventArgs>(this, FilterGridAsync));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "invoices-toolbar__actions");

            builder.OpenElement(18, "button");
            builder.AddAttribute(19, "type", "button");
            builder.AddAttribute(20, "class", "invoices-icon-button invoices-sort-button");
            builder.AddAttribute(21, "title", "Nastavit výchozí řazení");
            builder.AddAttribute(22, "aria-label", "Nastavit výchozí řazení");
            // Restores ascending order by invoice number, both in the list and in the grid's own
            // sort state.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetGridOrder));
            builder.AddMarkupContent(24, "<i class=\"fas fa-sort-amount-down-alt\" aria-hidden=\"true\"></i>");
            builder.CloseElement();

            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "type", "button");
            builder.AddAttribute(27, "class", "invoices-icon-button invoices-refresh-button");
            builder.AddAttribute(28, "disabled", _isRefreshing);
            builder.AddAttribute(29, "title", refreshTitle);
            builder.AddAttribute(30, "aria-label", refreshTitle);
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshInvoicesAsync));
            builder.OpenElement(32, "i");
            builder.AddAttribute(33, "class", _isRefreshing ? "fas fa-circle-notch fa-spin" : "fas fa-sync-alt");
            builder.AddAttribute(34, "aria-hidden", "true");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "invoices-filters");
            builder.AddAttribute(37, "role", "group");
            builder.AddAttribute(38, "aria-label", "Filtrovat podle stavu");

            builder.OpenRegion(39);
            RenderFilterButton(builder, FakturaStatusFilter.All, "Vše");
            builder.CloseRegion();
            builder.OpenRegion(40);
            RenderFilterButton(builder, FakturaStatusFilter.Unpaid, "Neuhrazené");
            builder.CloseRegion();
            builder.OpenRegion(41);
            RenderFilterButton(builder, FakturaStatusFilter.Overdue, "Po splatnosti");
            builder.CloseRegion();
            builder.OpenRegion(42);
            RenderFilterButton(builder, FakturaStatusFilter.Paid, "Uhrazené");
            builder.CloseRegion();

            if (HasActiveFilter)
            {
                builder.OpenElement(43, "button");
                builder.AddAttribute(44, "type", "button");
                builder.AddAttribute(45, "class", "invoices-filters__clear");
                builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearFiltersAsync));
                builder.AddMarkupContent(47, "<i class=\"fas fa-times\" aria-hidden=\"true\"></i> Zrušit filtry");
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// One toggle button per status. The active one gets the "is-active" class and
        /// aria-pressed="true". The lambda captures this button's filter value, so each button sets
        /// its own status.
        /// </summary>
        private void RenderFilterButton(RenderTreeBuilder builder, FakturaStatusFilter filter, string label)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", GetFilterButtonClass(filter));
            builder.AddAttribute(3, "aria-pressed", _statusFilter == filter ? "true" : "false");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStatusFilterAsync(filter)));
            builder.AddContent(5, label);
            builder.CloseElement();
        }

        /// <summary>
        /// Has three exclusive outcomes: a skeleton while loading, the empty-state component when
        /// the filtered list is empty, and otherwise the master-detail layout with the grid, the
        /// card list and an optional detail panel.
        /// </summary>
        private void RenderContent(RenderTreeBuilder builder)
        {
            if (IsLoading)
            {
                builder.AddMarkupContent(0, "<p class=\"invoices-sr-only\" role=\"status\">Načítám faktury…</p>");
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "invoices-skeleton");
                builder.AddAttribute(3, "aria-hidden", "true");
                // Seven placeholder rows. Reusing sequence 4 inside the loop is allowed for markup
                // frames, which hold no diff state.
                for (var row = 0; row < 7; row++)
                    builder.AddMarkupContent(4, "<div><span></span><span></span><span></span><span></span></div>");
                builder.CloseElement();
                return;
            }

            // Also catches a null page state, because the null count falls back to 0. That makes
            // the null-forgiving access in the card loop below valid.
            if ((_PageState?.LIST_FilteredItems.Count ?? 0) == 0)
            {
                builder.OpenComponent<COMPONENT_FakturyEmptyState>(5);
                builder.AddComponentParameter(6, "HasActiveFilter", HasActiveFilter);
                builder.AddComponentParameter(7, "NoCompanySelected", _globalData.ACTIVE_CompanyItem == null);
                builder.AddComponentParameter(8, "OnClearFilters", EventCallback.Factory.Create(this, ClearFiltersAsync));
                builder.CloseComponent();
                return;
            }

            // Computed once per render and passed to every card and to the detail panel, so all
            // PDF and delivery buttons are disabled while any action or the recipient dialog is
            // open.
            var actionInProgress = _pdfLoadingItem != null || _deliveryLoadingItem != null || _recipientSelection != null;

            builder.OpenElement(9, "div");
            // Adds "has-detail" only when an invoice is selected. With no selection, null is
            // concatenated and the class string ends with a space.
            builder.AddAttribute(10, "class", "invoices-master-detail " + (SelectedInvoice == null ? null : "has-detail"));

            builder.OpenElement(11, "section");
            builder.AddAttribute(12, "class", "invoices-list");
            builder.AddAttribute(13, "aria-label", "Seznam faktur");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "invoices-grid");
            builder.OpenRegion(16);
            RenderGrid(builder);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "invoices-mobile-list");
            builder.AddAttribute(19, "role", "list");
            // The same filtered list feeds the grid and these cards, so both views always show the
            // same invoices.
            foreach (var invoice in _PageState!.LIST_FilteredItems)
            {
                builder.OpenComponent<COMPONENT_FakturaMobileCard>(20);
                builder.AddComponentParameter(21, "Item", invoice);
                builder.AddComponentParameter(22, "Selected", IsSelected(invoice));
                builder.AddComponentParameter(23, "PdfBusy", ReferenceEquals(_pdfLoadingItem, invoice));
                builder.AddComponentParameter(24, "PdfDisabled", actionInProgress);
                builder.AddComponentParameter(25, "DeliveryBusy", ReferenceEquals(_deliveryLoadingItem, invoice));
                builder.AddComponentParameter(26, "DeliveryDisabled", actionInProgress);
                builder.AddComponentParameter(27, "DeliveryActionText", LocalDeliveryActionText);
                builder.AddComponentParameter(28, "DeliveryBusyText", LocalDeliveryBusyText);
                builder.AddComponentParameter(29, "DeliveryIconCss", LocalDeliveryIconCss);
                builder.AddComponentParameter(30, "OnSelected", EventCallback.Factory.Create<FakturaItem>(this, SelectInvoiceAsync));
                builder.AddComponentParameter(31, "OnOpenPdf", EventCallback.Factory.Create<FakturaItem>(this, DownloadPdf));
                builder.AddComponentParameter(32, "OnDeliverPdf", EventCallback.Factory.Create<FakturaItem>(this, PrepareLocalDeliveryAsync));
                // Keys each card by its invoice object, so diffing keeps card components matched
                // to their invoices when filtering or sorting changes the order.
                builder.SetKey(invoice);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();

            var selectedInvoice = SelectedInvoice;
            // The backdrop and panel exist only while an invoice is selected. Clicking the
            // backdrop or pressing Escape in the panel goes to CloseDetail.
            if (selectedInvoice != null)
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "invoices-detail-backdrop");
                builder.AddAttribute(35, "aria-hidden", "true");
                builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDetail));
                builder.CloseElement();

                builder.OpenElement(37, "aside");
                builder.AddAttribute(38, "class", "invoices-detail-panel");
                builder.AddAttribute(39, "aria-label", "Detail vybrané faktury");
                // A tabindex of -1 lets OnAfterRenderAsync focus the panel from code while leaving
                // it out of the Tab order.
                builder.AddAttribute(40, "tabindex", "-1");
                builder.AddAttribute(41, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleDetailKeyDown));
                builder.AddElementReferenceCapture(42, element => _detailPanelRef = element);

                builder.OpenComponent<COMPONENT_FakturaDetail>(43);
                builder.AddComponentParameter(44, "Item", selectedInvoice);
                builder.AddComponentParameter(45, "PdfBusy", ReferenceEquals(_pdfLoadingItem, selectedInvoice));
                builder.AddComponentParameter(46, "PdfDisabled", actionInProgress);
                builder.AddComponentParameter(47, "DeliveryBusy", ReferenceEquals(_deliveryLoadingItem, selectedInvoice));
                builder.AddComponentParameter(48, "DeliveryDisabled", actionInProgress);
                builder.AddComponentParameter(49, "DeliveryActionText", LocalDeliveryActionText);
                builder.AddComponentParameter(50, "DeliveryBusyText", LocalDeliveryBusyText);
                builder.AddComponentParameter(51, "DeliveryIconCss", LocalDeliveryIconCss);
                builder.AddComponentParameter(52, "OnClose", EventCallback.Factory.Create(this, CloseDetail));
                builder.AddComponentParameter(53, "OnOpenPdf", EventCallback.Factory.Create<FakturaItem>(this, DownloadPdf));
                builder.AddComponentParameter(54, "OnDeliverPdf", EventCallback.Factory.Create<FakturaItem>(this, PrepareLocalDeliveryAsync));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The grid is bound to LIST_FilteredItems. ApplyFilterAsync and ResetGridOrder replace
        /// that collection rather than change it in place, and the new instance reaches the grid on
        /// the next render. Paging is off, so all filtered rows are in one scrolling grid.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfGrid<FakturaItem>>(0);
            builder.AddComponentParameter(1, "DataSource", _PageState.LIST_FilteredItems);
            builder.AddComponentParameter(2, "AllowSorting", true);
            builder.AddComponentParameter(3, "AllowResizing", true);
            builder.AddComponentParameter(4, "AllowSelection", true);
            builder.AddComponentParameter(5, "EnableHover", true);
            builder.AddComponentParameter(6, "AllowTextWrap", true);
            builder.AddComponentParameter(7, "AllowPaging", false);
            builder.AddComponentParameter(8, "Width", "100%");
            builder.AddComponentParameter(9, "Height", "100%");
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderGridContent);
            // The reference is reassigned on each render. ResetGridOrder uses it to clear and set
            // the grid's sort state.
            builder.AddComponentReferenceCapture(11, grid => GRID_List = (SfGrid<FakturaItem>)grid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Configures single-row selection and wires the grid events to this component: selection
        /// opens or closes the detail, row binding marks overdue rows, and a double click opens the
        /// PDF.
        /// </summary>
        private void RenderGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridSelectionSettings>(0);
            builder.AddComponentParameter(1, "Mode", Syncfusion.Blazor.Grids.SelectionMode.Row);
            builder.AddComponentParameter(2, "Type", SelectionType.Single);
            // With toggling on, clicking the selected row again deselects it, which reaches
            // List_OnRowDeselected and closes the detail.
            builder.AddComponentParameter(3, "EnableToggle", true);
            builder.CloseComponent();

            builder.OpenComponent<GridEvents<FakturaItem>>(4);
            builder.AddComponentParameter(5, "RowSelected",
                EventCallback.Factory.Create<RowSelectEventArgs<FakturaItem>>(this, List_OnRowSelected));
            builder.AddComponentParameter(6, "RowDeselected",
                EventCallback.Factory.Create<RowDeselectEventArgs<FakturaItem>>(this, List_OnRowDeselected));
            builder.AddComponentParameter(7, "RowDataBound",
                EventCallback.Factory.Create<RowDataBoundEventArgs<FakturaItem>>(this, RowDataBound));
            builder.AddComponentParameter(8, "OnRecordDoubleClick",
                EventCallback.Factory.Create<RecordDoubleClickEventArgs<FakturaItem>>(this, OnRecordDoubleClick));
            builder.CloseComponent();

            builder.OpenComponent<GridColumns>(9);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderGridColumns);
            builder.CloseComponent();
        }

        /// <summary>
        /// Defines the status, number, issued, due, total, unpaid and actions columns. Only the
        /// columns with a Field are sortable. The status and actions columns have no field and
        /// can't be sorted or resized.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "HeaderText", "Stav");
            builder.AddComponentParameter(2, "Width", "118");
            builder.AddComponentParameter(3, "MinWidth", "118");
            builder.AddComponentParameter(4, "AllowSorting", false);
            builder.AddComponentParameter(5, "AllowResizing", false);
            // Column templates receive the row as an untyped context and cast it to FakturaItem.
            builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => badge =>
            {
                badge.OpenComponent<COMPONENT_FakturaStatusBadge>(0);
                badge.AddComponentParameter(1, "Item", (FakturaItem)context);
                badge.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(7);
            builder.AddComponentParameter(8, "Field", nameof(FakturaItem.Cislo));
            builder.AddComponentParameter(9, "HeaderText", "Číslo faktury");
            builder.AddComponentParameter(10, "Width", "120");
            builder.AddComponentParameter(11, "MinWidth", "112");
            builder.AddComponentParameter(12, "AllowSorting", true);
            builder.AddAttribute(13, "Template", (RenderFragment<object>)(context => number =>
            {
                number.OpenElement(0, "strong");
                number.AddAttribute(1, "class", "invoice-number");
                number.AddContent(2, ((FakturaItem)context).Cislo);
                number.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(14);
            builder.AddComponentParameter(15, "Field", nameof(FakturaItem.DatumFakturace));
            builder.AddComponentParameter(16, "HeaderText", "Vystaveno");
            builder.AddComponentParameter(17, "Width", "108");
            builder.AddComponentParameter(18, "MinWidth", "102");
            // The issue-date column is hidden at viewport widths of 960px or less.
            builder.AddComponentParameter(19, "HideAtMedia", "(max-width: 960px)");
            builder.AddComponentParameter(20, "AllowSorting", true);
            builder.AddAttribute(21, "Template", (RenderFragment<object>)(context => issued =>
            {
                issued.OpenElement(0, "span");
                issued.AddAttribute(1, "class", "invoice-date");
                issued.AddContent(2, FakturaPresentation.FormatDate(((FakturaItem)context).DatumFakturace));
                issued.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(22);
            builder.AddComponentParameter(23, "Field", nameof(FakturaItem.DatumSplatnosti));
            builder.AddComponentParameter(24, "HeaderText", "Splatnost");
            builder.AddComponentParameter(25, "Width", "142");
            builder.AddComponentParameter(26, "MinWidth", "132");
            builder.AddComponentParameter(27, "AllowSorting", true);
            builder.AddAttribute(28, "Template", (RenderFragment<object>)(context => due =>
            {
                var invoice = (FakturaItem)context;
                // The optional due note goes under the due date and uses the invoice's status CSS
                // class. When GetDueContext returns blank text, the small element is left out.
                var dueContext = FakturaPresentation.GetDueContext(invoice);

                due.OpenElement(0, "span");
                due.AddAttribute(1, "class", "invoice-due");
                due.OpenElement(2, "strong");
                due.AddContent(3, FakturaPresentation.FormatDate(invoice.DatumSplatnosti));
                due.CloseElement();
                if (!string.IsNullOrWhiteSpace(dueContext))
                {
                    due.OpenElement(4, "small");
                    due.AddAttribute(5, "class", FakturaPresentation.GetStatusCss(invoice));
                    due.AddContent(6, dueContext);
                    due.CloseElement();
                }
                due.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(29);
            builder.AddComponentParameter(30, "Field", nameof(FakturaItem.CelkemsDPH));
            builder.AddComponentParameter(31, "HeaderText", "Celkem s DPH");
            builder.AddComponentParameter(32, "Width", "122");
            builder.AddComponentParameter(33, "MinWidth", "112");
            builder.AddComponentParameter(34, "TextAlign", TextAlign.Center);
            builder.AddComponentParameter(35, "HeaderTextAlign", TextAlign.Center);
            builder.AddComponentParameter(36, "AllowSorting", true);
            builder.AddAttribute(37, "Template", (RenderFragment<object>)(context => total =>
            {
                total.OpenElement(0, "span");
                total.AddAttribute(1, "class", "invoice-amount");
                total.AddContent(2, FakturaPresentation.FormatCurrency(((FakturaItem)context).CelkemsDPH));
                total.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(38);
            builder.AddComponentParameter(39, "Field", nameof(FakturaItem.HodnotaKLikvidaci));
            builder.AddComponentParameter(40, "HeaderText", "Neuhrazeno");
            builder.AddComponentParameter(41, "Width", "122");
            builder.AddComponentParameter(42, "MinWidth", "112");
            builder.AddComponentParameter(43, "TextAlign", TextAlign.Center);
            builder.AddComponentParameter(44, "HeaderTextAlign", TextAlign.Center);
            builder.AddComponentParameter(45, "AllowSorting", true);
            builder.AddAttribute(46, "Template", (RenderFragment<object>)(context => unpaid =>
            {
                unpaid.OpenElement(0, "span");
                unpaid.AddAttribute(1, "class", "invoice-amount");
                unpaid.AddContent(2, FakturaPresentation.FormatCurrency(((FakturaItem)context).HodnotaKLikvidaci));
                unpaid.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(47);
            builder.AddComponentParameter(48, "HeaderText", "Akce");
            builder.AddComponentParameter(49, "Width", "112");
            builder.AddComponentParameter(50, "MinWidth", "112");
            builder.AddComponentParameter(51, "AllowSorting", false);
            builder.AddComponentParameter(52, "AllowResizing", false);
            builder.AddComponentParameter(53, "TextAlign", TextAlign.Justify);
            builder.AddComponentParameter(54, "HeaderTextAlign", TextAlign.Justify);
            // The actions cell reuses RenderInvoiceActions, which shares its busy and disabled
            // rules with the detail panel and the cards.
            builder.AddAttribute(55, "Template", (RenderFragment<object>)(context => actions =>
                RenderInvoiceActions(actions, (FakturaItem)context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the per-row PDF and delivery buttons. Both are disabled when the invoice has no
        /// PDF or another action is running, and the icon of the one acting on this row turns into
        /// a spinner.
        /// </summary>
        private void RenderInvoiceActions(RenderTreeBuilder builder, FakturaItem item)
        {
            var pdfAvailable = FakturaPresentation.IsPdfAvailable(item);
            var pdfBusy = ReferenceEquals(_pdfLoadingItem, item);
            var deliveryBusy = ReferenceEquals(_deliveryLoadingItem, item);
            var actionInProgress = _pdfLoadingItem != null || _deliveryLoadingItem != null || _recipientSelection != null;
            // The title is chosen by priority: no PDF, then this row is opening, then some other
            // action is running, then ready. For example, while another invoice is opening, this
            // row shows the "other action" text.
            var pdfTitle = !pdfAvailable
                ? "PDF faktury není k dispozici"
                : pdfBusy
                    ? "Otevírám PDF faktury"
                    : actionInProgress
                        ? "Jiná akce s fakturou právě probíhá"
                        : "Otevřít PDF faktury";
            var deliveryTitle = GetDeliveryButtonTitle(item, pdfAvailable, deliveryBusy);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invoice-grid-actions");

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "class", "invoice-grid-pdf");
            builder.AddAttribute(5, "disabled", !pdfAvailable || actionInProgress);
            builder.AddAttribute(6, "title", pdfTitle);
            builder.AddAttribute(7, "aria-label", pdfTitle);
            // Stops the click from bubbling to the grid row, so pressing a button doesn't also act
            // as a row click.
            builder.AddEventStopPropagationAttribute(8, "onclick", true);
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadPdf(item)));
            builder.OpenElement(10, "i");
            builder.AddAttribute(11, "class", pdfBusy ? "fas fa-circle-notch fa-spin" : "fas fa-file-pdf");
            builder.AddAttribute(12, "aria-hidden", "true");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "invoice-grid-delivery");
            builder.AddAttribute(16, "disabled", !pdfAvailable || actionInProgress);
            builder.AddAttribute(17, "title", deliveryTitle);
            builder.AddAttribute(18, "aria-label", deliveryTitle);
            builder.AddEventStopPropagationAttribute(19, "onclick", true);
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PrepareLocalDeliveryAsync(item)));
            builder.OpenElement(21, "i");
            builder.AddAttribute(22, "class", deliveryBusy ? "fas fa-circle-notch fa-spin" : LocalDeliveryIconCss);
            builder.AddAttribute(23, "aria-hidden", "true");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Modal dialog for internal users who have more than one allowed recipient. Closing it
        /// through the backdrop, the header X, the Cancel button or Escape all calls
        /// CancelRecipientSelectionAsync.
        /// </summary>
        private void RenderRecipientDialog(RenderTreeBuilder builder, RecipientSelectionState selection)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invoice-recipient-backdrop");
            builder.AddAttribute(2, "aria-hidden", "true");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRecipientSelectionAsync));
            builder.CloseElement();

            builder.OpenElement(4, "section");
            builder.AddAttribute(5, "class", "invoice-recipient-dialog");
            builder.AddAttribute(6, "role", "dialog");
            builder.AddAttribute(7, "aria-modal", "true");
            builder.AddAttribute(8, "aria-labelledby", "invoice-recipient-title");
            builder.AddAttribute(9, "aria-describedby", "invoice-recipient-description");
            builder.AddAttribute(10, "tabindex", "-1");
            builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleRecipientDialogKeyDown));
            // Captured so OnAfterRenderAsync can move focus into the dialog once it has rendered.
            builder.AddElementReferenceCapture(12, element => _recipientDialogRef = element);

            builder.OpenElement(13, "header");
            builder.AddAttribute(14, "class", "invoice-recipient-dialog__header");
            builder.AddMarkupContent(15, "<span aria-hidden=\"true\"><i class=\"fas fa-envelope\"></i></span>");
            builder.OpenElement(16, "div");
            builder.OpenElement(17, "small");
            builder.AddContent(18, "Faktura ");
            builder.AddContent(19, selection.Invoice.Cislo);
            builder.CloseElement();
            builder.AddMarkupContent(20, "<h2 id=\"invoice-recipient-title\">Kam připravit e-mail?</h2>");
            builder.CloseElement();
            builder.OpenElement(21, "button");
            builder.AddAttribute(22, "type", "button");
            builder.AddAttribute(23, "aria-label", "Zavřít výběr příjemce");
            builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRecipientSelectionAsync));
            builder.AddMarkupContent(25, "<i class=\"fas fa-times\" aria-hidden=\"true\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(26, "<p id=\"invoice-recipient-description\">Vyberte jeden z povolených e-mailů. Adresu bude možné zkontrolovat v e-mailovém klientu.</p>");

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "invoice-recipient-dialog__options");
            builder.OpenRegion(29);
            // The signed-in user's own address is listed first, then the company addresses.
            // RenderRecipientGroup skips a group that has no options.
            RenderRecipientGroup(builder, selection.Options, true, "invoice-recipient-self", "Můj e-mail", "fas fa-user", "Připravit pro mě");
            builder.CloseRegion();
            builder.OpenRegion(30);
            RenderRecipientGroup(builder, selection.Options, false, "invoice-recipient-customer", "Zákazník", "fas fa-building", "Připravit zákazníkovi");
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(31, "footer");
            builder.OpenElement(32, "button");
            builder.AddAttribute(33, "type", "button");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelRecipientSelectionAsync));
            builder.AddContent(35, "Zrušit");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders one labelled section with a button per option whose IsSelf matches, or nothing
        /// when no option matches. The heading id ties the section to its heading for assistive
        /// technology.
        /// </summary>
        private void RenderRecipientGroup(
            RenderTreeBuilder builder,
            IReadOnlyList<InvoiceRecipientOption> options,
            bool isSelf,
            string headingId,
            string heading,
            string iconCss,
            string actionText)
        {
            if (!options.Any(option => option.IsSelf == isSelf))
                return;

            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "aria-labelledby", headingId);
            builder.OpenElement(2, "h3");
            builder.AddAttribute(3, "id", headingId);
            builder.AddContent(4, heading);
            builder.CloseElement();

            foreach (var option in options.Where(option => option.IsSelf == isSelf))
            {
                builder.OpenElement(5, "button");
                builder.AddAttribute(6, "type", "button");
                // Each button captures its own option's address. ConfirmRecipientAsync checks that
                // address against the current options again before delivering.
                builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmRecipientAsync(option.Email)));
                builder.OpenElement(8, "i");
                builder.AddAttribute(9, "class", iconCss);
                builder.AddAttribute(10, "aria-hidden", "true");
                builder.CloseElement();
                builder.OpenElement(11, "span");
                builder.OpenElement(12, "strong");
                builder.AddContent(13, actionText);
                builder.CloseElement();
                builder.OpenElement(14, "small");
                builder.AddContent(15, option.Email);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(16, "<i class=\"fas fa-chevron-right\" aria-hidden=\"true\"></i>");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// The order matters. The dismissed signature has to be loaded before
        /// UpdateInfoPanelVisibility compares against it, and the handlers are attached before the
        /// first reload so changes during loading are seen.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _PageState = _globalData._Page_Faktury_State;
            _PageState.DismissedInfoSignature = LoadDismissedInfoSignature();

            // Info-row change notifications are observed only when the page state is the shared
            // info-state type. Otherwise _infoState stays null and Dispose skips unsubscribing.
            if (_PageState is DATA_Page_default_info_State sharedPageState)
            {
                _infoState = sharedPageState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }

            UpdateInfoPanelVisibility();

            _globalData.PropertyChanged += OnGlobalDataChanged;
            await ReloadInvoicesAsync(isInitialLoad: true);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                try
                {
                    // The module is imported after the first render, when JS interop can run. A
                    // failure is ignored and leaves _cryptoJs null, and PreferJsCryptoAsync tries
                    // the import again when a PDF is needed.
                    _cryptoJs = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/crypto.js?v=4");
                }
                catch
                {
                }
            }

            // Each request flag is cleared before focusing, so one request gives one focus
            // attempt. A focus failure is ignored because focus is only a convenience.
            if (_focusDetailRequested && SelectedInvoice != null)
            {
                _focusDetailRequested = false;

                try
                {
                    await _detailPanelRef.FocusAsync();
                }
                catch
                {
                }
            }

            if (_focusRecipientDialogRequested && _recipientSelection != null)
            {
                _focusRecipientDialogRequested = false;

                try
                {
                    await _recipientDialogRef.FocusAsync();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Only changes to the hub-connection state trigger a re-render. InvokeAsync is used
        /// because the event can be raised off the renderer's thread.
        /// </summary>
        private void OnGlobalDataChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
                InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Ignores property changes other than the two info rows. For those, it restarts a 150 ms
        /// debounce, so two rows set 20 ms apart produce one visibility update 150 ms after the
        /// second.
        /// </summary>
        private void OnInfoStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName is not (nameof(DATA_Page_default_info_State.InfoRow1)
                or nameof(DATA_Page_default_info_State.InfoRow2)))
            {
                return;
            }

            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();
            _infoUpdateDebounceCancellation = new CancellationTokenSource();
            _ = ApplyInfoStateChangeAsync(_infoUpdateDebounceCancellation.Token);
        }

        /// <summary>
        /// Cancellation by a newer change or by Dispose ends the wait quietly. The visibility
        /// update and the render are marshalled onto the renderer through InvokeAsync.
        /// </summary>
        private async Task ApplyInfoStateChangeAsync(CancellationToken token)
        {
            try
            {
                await Task.Delay(150, token);
                await InvokeAsync(() =>
                {
                    UpdateInfoPanelVisibility();
                    StateHasChanged();
                });
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Blank info rows hide the note. Otherwise the note shows unless the hash of the current
        /// text matches the dismissed signature exactly.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            if (_PageState == null)
                return;

            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            var currentSignature = GetCurrentInfoSignature();
            var isDismissed = string.Equals(
                currentSignature,
                _PageState.DismissedInfoSignature,
                StringComparison.Ordinal);

            _PageState.IsTopPanelVisible = !isDismissed;

            // When the text has changed since it was dismissed, the old signature no longer
            // matches, so it is removed from both the page state and the stored preferences.
            if (!isDismissed && !string.IsNullOrWhiteSpace(_PageState.DismissedInfoSignature))
            {
                _PageState.DismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        /// <summary>
        /// Builds the identity of the info text, which DismissInfoPanel stores and
        /// UpdateInfoPanelVisibility compares.
        /// </summary>
        private string GetCurrentInfoSignature()
        {
            // Each row is trimmed and the two are joined with the U+001F separator, so the rows
            // ("ab", "c") and ("a", "bc") give different sources.
            var signatureSource = (_PageState?.InfoRow1?.Trim() ?? string.Empty) +
                                  "\u001F" +
                                  (_PageState?.InfoRow2?.Trim() ?? string.Empty);
            var signatureHash = System.Security.Cryptography.SHA256.HashData(
                System.Text.Encoding.UTF8.GetBytes(signatureSource));

            // SHA-256 gives 32 bytes, which become 64 uppercase hex characters.
            return Convert.ToHexString(signatureHash);
        }

        /// <summary>
        /// Blank stored values count as no dismissal. Any preference error is reported to Sentry
        /// and also treated as no dismissal.
        /// </summary>
        private static string? LoadDismissedInfoSignature()
        {
            try
            {
                var signature = Preferences.Default.Get(DismissedInfoPreferenceKey, string.Empty);
                return string.IsNullOrWhiteSpace(signature) ? null : signature;
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return null;
            }
        }

        /// <summary>
        /// A failed write is reported to Sentry and otherwise swallowed, so the dismissal still
        /// holds in the page state for this session.
        /// </summary>
        private static void SaveDismissedInfoSignature(string signature)
        {
            try
            {
                DismissedInfoPreferences.Set(DismissedInfoPreferenceKey, signature);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// A failed removal is reported to Sentry and otherwise ignored.
        /// </summary>
        private static void RemoveDismissedInfoSignature()
        {
            try
            {
                DismissedInfoPreferences.Remove(DismissedInfoPreferenceKey);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Button handler for refresh and retry. Unlike the initial load, it keeps the current list
        /// on screen instead of the skeleton.
        /// </summary>
        private async Task RefreshInvoicesAsync()
        {
            await ReloadInvoicesAsync(isInitialLoad: false);
        }

        /// <summary>
        /// Runs the reload in this order: mark busy and render, refresh from the cloud, copy the
        /// company's invoices, filter, record any failure, then clear busy and render again.
        /// </summary>
        private async Task ReloadInvoicesAsync(bool isInitialLoad)
        {
            // A second call while a reload is running returns at once, as does a call before the
            // page state is set.
            if (_isRefreshing || _PageState == null)
                return;

            _isRefreshing = true;
            _loadError = null;

            if (isInitialLoad)
                IsLoading = true;

            // Renders before the network call so the spinner, the disabled buttons and a cleared
            // error show at once.
            await InvokeAsync(StateHasChanged);

            var refreshSucceeded = await RefreshCloudDataAsync();
            // The component may have been disposed during the await. In that case it stops without
            // touching state or rendering.
            if (_disposed)
                return;

            // Runs even when the refresh failed, so the last known invoices are still shown
            // together with the error.
            SynchronizeInvoicesFromActiveCompany();

            await ApplyFilterAsync();

            // The failure message is set after filtering, so the list and the alert appear in the
            // same final render.
            if (!refreshSucceeded)
                _loadError = "Faktury se nepodařilo obnovit. Zobrazená data mohou být starší.";

            IsLoading = false;
            _isRefreshing = false;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// True means no failure, and also covers cases with nothing to refresh. False comes from a
        /// missing user, a non-OK result or an exception, which is reported to Sentry.
        /// </summary>
        private async Task<bool> RefreshCloudDataAsync()
        {
            // Without an active company there is nothing to refresh, and the empty state later
            // reports that no company is selected.
            if (_globalData.ACTIVE_CompanyItem == null)
                return true;

            try
            {
                // A basic user refreshes by user key with no company key. A power user refreshes
                // by company key with no user key. Both requests target the "/faktury/" path.
                if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.basic_user)
                {
                    if (_globalData.ACTIVE_UserItem == null)
                        return false;

                    var result = await _signalRService.RefreshClientAsync(
                        null,
                        _globalData.ACTIVE_UserItem.USER_KEY,
                        "/faktury/");

                    return result.Result == ResultEnum__OK_Error.OK;
                }

                if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user)
                {
                    var result = await _signalRService.RefreshClientAsync(
                        _globalData.ACTIVE_CompanyItem.COMPANY_KEY,
                        null,
                        "/faktury/");

                    return result.Result == ResultEnum__OK_Error.OK;
                }

                // Other user modes skip the cloud refresh and show the invoices already in
                // GlobalData.
                return true;
            }
            catch (Exception exception)
            {
                SentrySdk.CaptureException(exception);
                return false;
            }
        }

        /// <summary>
        /// Replaces LIST_Items with a new collection built from the active company's invoices, or
        /// an empty one when there is no company. It then re-selects the previous invoice by
        /// equivalence, because refreshed data may hold new objects.
        /// </summary>
        private void SynchronizeInvoicesFromActiveCompany()
        {
            if (_PageState == null)
                return;

            var previousSelection = _PageState.SELECTED_Item;
            _PageState.LIST_Items = new ObservableCollection<FakturaItem>(
                _globalData.ACTIVE_CompanyItem?.Faktury ?? Enumerable.Empty<FakturaItem>());

            if (previousSelection == null)
                return;

            // If no equivalent invoice is left, the selection becomes null and the detail panel
            // closes.
            _PageState.SELECTED_Item = _PageState.LIST_Items.FirstOrDefault(item =>
                IsSameInvoice(item, previousSelection));
        }

        /// <summary>
        /// Debounced search handler. A keystroke within 275 ms of the previous one cancels the
        /// pending filter, so typing "24F" quickly filters once, 275 ms after the "F".
        /// </summary>
        private async Task FilterGridAsync(InputEventArgs args)
        {
            if (_PageState == null)
                return;

            // The text is stored at once, before the delay, so the text box's bound value matches
            // what was typed even while filtering waits.
            _PageState.SearchText = args?.Value?.ToString() ?? string.Empty;
            _searchDebounceCancellation?.Cancel();
            _searchDebounceCancellation?.Dispose();
            _searchDebounceCancellation = new CancellationTokenSource();

            var token = _searchDebounceCancellation.Token;
            try
            {
                await Task.Delay(275, token);
                await ApplyFilterAsync();
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Status changes take effect at once, with no debounce.
        /// </summary>
        private async Task SetStatusFilterAsync(FakturaStatusFilter filter)
        {
            _statusFilter = filter;
            await ApplyFilterAsync();
        }

        /// <summary>
        /// Resets the search and the status together and re-filters in one pass. The empty-state
        /// component also calls this.
        /// </summary>
        private async Task ClearFiltersAsync()
        {
            if (_PageState == null)
                return;

            _PageState.SearchText = string.Empty;
            _statusFilter = FakturaStatusFilter.All;
            await ApplyFilterAsync();
        }

        /// <summary>
        /// Rebuilds LIST_FilteredItems from LIST_Items. The status filter is always applied, and a
        /// search, if present, is applied on top of it.
        /// </summary>
        private async Task ApplyFilterAsync()
        {
            if (_PageState == null)
                return;

            // Search text and invoice numbers both go through RemoveDiacritics and lower-casing,
            // so matching ignores case and accents.
            var normalizedSearch = PRITENIX.U.RemoveDiacritics(_PageState.SearchText ?? string.Empty)
                .ToLowerInvariant()
                .Trim();
            // Splits the search on spaces. A blank search gives no words and skips the number
            // filter.
            var words = normalizedSearch.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            var filtered = _PageState.LIST_Items.Where(item =>
                FakturaPresentation.MatchesFilter(item, _statusFilter));

            if (words.Length > 0)
            {
                filtered = filtered.Where(item =>
                {
                    var number = PRITENIX.U.RemoveDiacritics(item.Cislo ?? string.Empty).ToLowerInvariant();
                    // Every word must appear somewhere in the normalized number. "24fp 734"
                    // matches "24FP02734" but "24fp 999" doesn't.
                    return words.All(number.Contains);
                });
            }

            _PageState.LIST_FilteredItems = new ObservableCollection<FakturaItem>(filtered);

            // A selection that no longer passes the filter is dropped, so the detail panel never
            // shows an invoice that is hidden from the list.
            if (_PageState.SELECTED_Item != null &&
                !_PageState.LIST_FilteredItems.Any(item => IsSameInvoice(item, _PageState.SELECTED_Item)))
            {
                _PageState.SELECTED_Item = null;
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Sorts the filtered list by number, case-insensitive in the current culture, then clears
        /// the grid's sort and applies ascending Cislo, so the data and the header indicators
        /// agree.
        /// </summary>
        private async Task ResetGridOrder()
        {
            if (_PageState == null)
                return;

            _PageState.LIST_FilteredItems = new ObservableCollection<FakturaItem>(
                _PageState.LIST_FilteredItems.OrderBy(item => item.Cislo, StringComparer.CurrentCultureIgnoreCase));

            if (GRID_List != null)
            {
                await GRID_List.ClearSortingAsync();
                await GRID_List.SortColumnsAsync(new List<SortColumn>
                {
                    new()
                    {
                        Field = nameof(FakturaItem.Cislo),
                        Direction = SortDirection.Ascending
                    }
                });
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Stores the hash of the text currently shown, in the page state and in preferences, then
        /// hides the note. If the text changes later, the hash differs and
        /// UpdateInfoPanelVisibility shows the note again.
        /// </summary>
        private Task DismissInfoPanel()
        {
            if (_PageState != null)
            {
                var signature = GetCurrentInfoSignature();
                _PageState.DismissedInfoSignature = signature;
                SaveDismissedInfoSignature(signature);
                _PageState.IsTopPanelVisible = false;
            }

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Grid selection events without data are ignored. Otherwise they go through the same path
        /// as card taps, which also requests focus for the detail panel.
        /// </summary>
        private Task List_OnRowSelected(RowSelectEventArgs<FakturaItem> args)
        {
            return args?.Data == null ? Task.CompletedTask : SelectInvoiceAsync(args.Data);
        }

        /// <summary>
        /// A deselection clears the detail when it concerns the current invoice, or when the event
        /// carries no data. Deselecting some other row leaves the selection as it is.
        /// </summary>
        private Task List_OnRowDeselected(RowDeselectEventArgs<FakturaItem> args)
        {
            if (_PageState?.SELECTED_Item != null &&
                (args?.Data == null || IsSameInvoice(args.Data, _PageState.SELECTED_Item)))
            {
                _PageState.SELECTED_Item = null;
            }

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Requests focus for the detail panel, which OnAfterRenderAsync carries out after the
        /// render that creates it.
        /// </summary>
        private Task SelectInvoiceAsync(FakturaItem item)
        {
            if (_PageState == null)
                return Task.CompletedTask;

            _PageState.SELECTED_Item = item;
            _focusDetailRequested = true;
            return InvokeAsync(StateHasChanged);
        }

        private Task CloseDetail()
        {
            if (_PageState != null)
                _PageState.SELECTED_Item = null;

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Only Escape closes the detail. Any other key is ignored.
        /// </summary>
        private Task HandleDetailKeyDown(KeyboardEventArgs args)
        {
            if (!string.Equals(args.Key, "Escape", StringComparison.Ordinal))
                return Task.CompletedTask;

            return CloseDetail();
        }

        /// <summary>
        /// Double-clicking a row opens its PDF, with the same checks and lock as the PDF button.
        /// </summary>
        private async Task OnRecordDoubleClick(RecordDoubleClickEventArgs<FakturaItem> args)
        {
            if (args?.RowData != null)
                await DownloadPdf(args.RowData);
        }

        /// <summary>
        /// Adds a CSS class to overdue rows when the grid binds them.
        /// </summary>
        private void RowDataBound(RowDataBoundEventArgs<FakturaItem> args)
        {
            if (args.Row != null &&
                FakturaPresentation.GetStatus(args.Data) == FakturaVisualStatus.Overdue)
            {
                args.Row.AddClass("invoice-row-overdue");
            }
        }

        private bool IsSelected(FakturaItem item)
        {
            return SelectedInvoice != null && IsSameInvoice(item, SelectedInvoice);
        }

        /// <summary>
        /// Treats two records as the same invoice when they are the same object, or when number
        /// (ordinal), issue date and gross total all match. This keeps selection across reloads
        /// that create new objects.
        /// </summary>
        private static bool IsSameInvoice(FakturaItem first, FakturaItem second)
        {
            return ReferenceEquals(first, second) ||
                   (string.Equals(first.Cislo, second.Cislo, StringComparison.Ordinal) &&
                    first.DatumFakturace == second.DatumFakturace &&
                    first.CelkemsDPH == second.CelkemsDPH);
        }

        private string GetFilterButtonClass(FakturaStatusFilter filter)
        {
            return "invoices-filter-button" + (_statusFilter == filter ? " is-active" : string.Empty);
        }

        /// <summary>
        /// Uses the same priority as the PDF title: no PDF, then busy on this invoice, then another
        /// action running, then the ready text with the invoice number.
        /// </summary>
        private string GetDeliveryButtonTitle(FakturaItem item, bool pdfAvailable, bool deliveryBusy)
        {
            if (!pdfAvailable)
                return "PDF faktury není k dispozici";

            if (deliveryBusy)
                return LocalDeliveryBusyText + " Faktura " + item.Cislo;

            if (_pdfLoadingItem != null || _deliveryLoadingItem != null || _recipientSelection != null)
                return "Jiná akce s fakturou právě probíhá";

            return LocalDeliveryActionText + ": faktura " + item.Cislo;
        }

        /// <summary>
        /// Chooses the delivery route. On WinUI the PDF is saved. A user who is not internal sends
        /// to their own signed-in address. An internal user gets the allowed addresses, and the
        /// dialog opens only when there is more than one.
        /// </summary>
        public async Task PrepareLocalDeliveryAsync(FakturaItem item)
        {
            if (!FakturaPresentation.IsPdfAvailable(item))
            {
                _toastService.ShowToast("Informace", "PDF faktury není k dispozici.");
                return;
            }

            // Returns without doing anything while any PDF action or the recipient dialog is
            // active.
            if (_pdfLoadingItem != null || _deliveryLoadingItem != null || _recipientSelection != null)
                return;

            var signedInEmail = GetSignedInEmail();

            // On WinUI the recipient is passed as an empty string when no valid signed-in e-mail
            // exists.
            if (UsesWindowsLocalSave)
            {
                await DeliverInvoiceLocallyAsync(item, signedInEmail ?? string.Empty);
                return;
            }

            // Users in modes other than super_user and power_user can send only to their own
            // address, which must be valid.
            if (!IsInternalInvoiceUser())
            {
                if (signedInEmail == null)
                {
                    _toastService.ShowToast("Chyba", "E-mail přihlášeného uživatele není k dispozici.");
                    return;
                }

                await DeliverInvoiceLocallyAsync(item, signedInEmail);
                return;
            }

            // The list holds the signed-in user's address plus the valid company addresses, with
            // duplicates removed regardless of case.
            var options = BuildInternalRecipientOptions(signedInEmail);
            if (options.Count == 0)
            {
                _toastService.ShowToast("Chyba", "Není k dispozici žádný povolený e-mail příjemce.");
                return;
            }

            // A single allowed address is used without showing the dialog.
            if (options.Count == 1)
            {
                await DeliverInvoiceLocallyAsync(item, options[0].Email);
                return;
            }

            // Opening the dialog also sets the lock, which disables the other actions, and
            // requests focus for the dialog after render.
            _recipientSelection = new RecipientSelectionState(item, options);
            _focusRecipientDialogRequested = true;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Confirms the choice only when the address is among the dialog's options (ignoring case)
        /// and then delivers that option's stored address.
        /// </summary>
        private async Task ConfirmRecipientAsync(string recipientEmail)
        {
            var selection = _recipientSelection;
            if (selection == null)
                return;

            var option = selection.Options.FirstOrDefault(option =>
                string.Equals(option.Email, recipientEmail, StringComparison.OrdinalIgnoreCase));

            if (option == null)
            {
                _toastService.ShowToast("Chyba", "Vybraný e-mail není mezi povolenými příjemci.");
                return;
            }

            // Cleared before delivery, so the dialog closes in the busy render that
            // DeliverInvoiceLocallyAsync performs.
            _recipientSelection = null;
            await DeliverInvoiceLocallyAsync(selection.Invoice, option.Email);
        }

        /// <summary>
        /// Closes the dialog and drops any pending focus request, which releases the lock.
        /// </summary>
        private Task CancelRecipientSelectionAsync()
        {
            _recipientSelection = null;
            _focusRecipientDialogRequested = false;
            return InvokeAsync(StateHasChanged);
        }

        private Task HandleRecipientDialogKeyDown(KeyboardEventArgs args)
        {
            if (!string.Equals(args.Key, "Escape", StringComparison.Ordinal))
                return Task.CompletedTask;

            return CancelRecipientSelectionAsync();
        }

        /// <summary>
        /// Decrypts the PDF, names it from the normalized invoice number and passes it with the
        /// recipient, subject and body to the local-delivery service. Errors become toasts, and the
        /// busy marker is cleared on every exit.
        /// </summary>
        private async Task DeliverInvoiceLocallyAsync(FakturaItem item, string recipientEmail)
        {
            // The dialog field isn't part of this check because the confirm path arrives here just
            // after closing the dialog, and the next line clears it anyway.
            if (_pdfLoadingItem != null || _deliveryLoadingItem != null)
                return;

            _recipientSelection = null;
            _deliveryLoadingItem = item;
            await InvokeAsync(StateHasChanged);

            try
            {
                var pdfBytes = await DecryptAndExtractPdfAsync(item);
                if (pdfBytes == null || pdfBytes.Length == 0)
                {
                    _toastService.ShowToast("Chyba", "PDF data se nepodařilo získat.");
                    return;
                }

                // The normalized number is used in the file name, the subject and the body, so a
                // number with control characters or excess length can't distort any of them.
                var invoiceNumber = NormalizeInvoiceNumber(item.Cislo);
                var result = await _invoiceLocalDeliveryService.DeliverAsync(
                    new InvoiceLocalDeliveryRequest(
                        pdfBytes,
                        "Faktura_" + invoiceNumber + ".pdf",
                        recipientEmail,
                        "Faktura " + invoiceNumber + " – WELROVEL",
                        BuildInvoiceEmailBody(invoiceNumber)));

                // The service reports its outcome as a status, so user-visible results, including
                // cancellation, are shown by ShowLocalDeliveryResult rather than through
                // exceptions.
                ShowLocalDeliveryResult(result);
            }
            catch (JSException ex)
            {
                _toastService.ShowToast("Chyba", "Příprava PDF selhala: " + ex.Message);
                SentrySdk.CaptureException(ex);
            }
            catch (CryptographicException)
            {
                // A decryption error is shown to the user but not sent to Sentry, unlike the other
                // two exception branches.
                _toastService.ShowToast("Chyba", "Dešifrování selhalo (neplatný klíč/IV nebo poškozená data).");
            }
            catch (Exception ex)
            {
                _toastService.ShowToast("Chyba", LocalDeliveryActionText + " se nezdařilo: " + ex.Message);
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                // Runs after every exit, including the early return on empty PDF bytes, so the
                // lock can't stay held. The final render is skipped once the component has been
                // disposed.
                _deliveryLoadingItem = null;
                if (!_disposed)
                    await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Maps each delivery status to a toast title. Only Failed also reports its exception to
        /// Sentry.
        /// </summary>
        private void ShowLocalDeliveryResult(InvoiceLocalDeliveryResult result)
        {
            switch (result.Status)
            {
                case InvoiceLocalDeliveryStatus.EmailComposerOpened:
                    _toastService.ShowToast("E-mailový klient", result.Message);
                    break;
                case InvoiceLocalDeliveryStatus.ShareSheetOpened:
                    _toastService.ShowToast("Sdílení PDF", result.Message);
                    break;
                case InvoiceLocalDeliveryStatus.FileSaved:
                    // The saved path is appended only when the service returned one.
                    var message = string.IsNullOrWhiteSpace(result.SavedPath)
                        ? result.Message
                        : result.Message + " Umístění: " + result.SavedPath;
                    _toastService.ShowToast("PDF uloženo", message);
                    break;
                case InvoiceLocalDeliveryStatus.Cancelled:
                    _toastService.ShowToast("Informace", result.Message);
                    break;
                case InvoiceLocalDeliveryStatus.Failed:
                    _toastService.ShowToast("Chyba", result.Message);
                    if (result.Exception != null)
                        SentrySdk.CaptureException(result.Exception);
                    break;
            }
        }

        /// <summary>
        /// The super_user and power_user modes count as internal and may send to company addresses.
        /// Every other mode is limited to its own address.
        /// </summary>
        private bool IsInternalInvoiceUser()
        {
            return _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.super_user ||
                   _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user;
        }

        /// <summary>
        /// Internal modes read the e-mail from the active power-user record, and other modes read
        /// it from the active user record. The result is the normalized address, or null when it is
        /// missing or invalid.
        /// </summary>
        private string? GetSignedInEmail()
        {
            var activeEmail = _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.super_user ||
                              _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user
                ? _globalData.ACTIVE_PowerUserItem?.Email
                : _globalData.ACTIVE_UserItem?.Email;

            return TryNormalizeEmail(activeEmail, out var normalizedEmail)
                ? normalizedEmail
                : null;
        }

        private IReadOnlyList<InvoiceRecipientOption> BuildInternalRecipientOptions(string? selfEmail)
        {
            var options = new List<InvoiceRecipientOption>();
            var seenEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // The self address was already normalized by GetSignedInEmail, so it is only checked
            // for blankness before it is added to the set of seen addresses.
            if (!string.IsNullOrWhiteSpace(selfEmail) && seenEmails.Add(selfEmail))
                options.Add(new InvoiceRecipientOption(selfEmail, true));

            var companyEmails = _globalData.ACTIVE_CompanyItem?.Email ?? string.Empty;
            foreach (var candidate in companyEmails.Split(
                         [';', ','],
                         StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (TryNormalizeEmail(candidate, out var email) && seenEmails.Add(email))
                    options.Add(new InvoiceRecipientOption(email, false));
            }

            return options;
        }

        private static bool TryNormalizeEmail(string? value, out string email)
        {
            email = string.Empty;
            if (string.IsNullOrWhiteSpace(value))
                return false;

            try
            {
                var parsedAddress = new System.Net.Mail.MailAddress(value.Trim());
                email = parsedAddress.Address;
                return !string.IsNullOrWhiteSpace(email);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the plain-text message body using the platform's line separator, with blank lines
        /// around the sentence that names the invoice.
        /// </summary>
        private static string BuildInvoiceEmailBody(string invoiceNumber)
        {
            return "Dobrý den," + Environment.NewLine +
                   Environment.NewLine +
                   "v příloze naleznete fakturu č. " + invoiceNumber + " ve formátu PDF." +
                   Environment.NewLine +
                   Environment.NewLine +
                   "S pozdravem" + Environment.NewLine +
                   "WELROVEL";
        }

        /// <summary>
        /// Removes control characters and trims the result, falls back to "dokument" when nothing
        /// is left, and caps the length at 200. For example, "  24FP\n02734 " becomes "24FP02734".
        /// </summary>
        private static string NormalizeInvoiceNumber(string? value)
        {
            var withoutControlChars = new string((value ?? string.Empty)
                .Where(character => !char.IsControl(character))
                .ToArray())
                .Trim();

            if (string.IsNullOrWhiteSpace(withoutControlChars))
                return "dokument";

            // Longer numbers are cut to their first 200 characters and trimmed at the end again,
            // so the cut can't leave trailing spaces.
            return withoutControlChars.Length <= 200
                ? withoutControlChars
                : withoutControlChars[..200].TrimEnd();
        }

        /// <summary>
        /// Opens the decrypted PDF in the file viewer under the same lock and error handling as
        /// delivery. The finally block clears _pdfLoadingItem on every exit.
        /// </summary>
        public async Task DownloadPdf(FakturaItem item)
        {
            if (!FakturaPresentation.IsPdfAvailable(item))
            {
                _toastService.ShowToast("Informace", "PDF faktury není k dispozici.");
                return;
            }

            if (_pdfLoadingItem != null || _deliveryLoadingItem != null || _recipientSelection != null)
                return;

            _pdfLoadingItem = item;
            await InvokeAsync(StateHasChanged);

            try
            {
                var pdfBytes = await DecryptAndExtractPdfAsync(item);
                if (pdfBytes == null || pdfBytes.Length == 0)
                {
                    _toastService.ShowToast("Chyba", "PDF data se nepodařilo získat.");
                    return;
                }

                // The display name uses the raw invoice number, or "dokument" when it is null,
                // without the normalization that delivery applies.
                var displayName = "Faktura_" + (item.Cislo ?? "dokument") + ".pdf";
                await FileViewer.ShowAsync(pdfBytes, displayName, "application/pdf", 1.25, null);
            }
            catch (JSException ex)
            {
                _toastService.ShowToast("Chyba", "Zobrazení PDF selhalo: " + ex.Message);
                SentrySdk.CaptureException(ex);
            }
            catch (CryptographicException)
            {
                _toastService.ShowToast("Chyba", "Dešifrování selhalo (neplatný klíč/IV nebo poškozená data).");
            }
            catch (Exception ex)
            {
                _toastService.ShowToast("Chyba", "Otevření PDF selhalo: " + ex.Message);
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                _pdfLoadingItem = null;
                if (!_disposed)
                    await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Classifies bytes by checking signatures in order, and the first match wins: "%PDF" gives
        /// Pdf, "PK" gives Zip, a leading '{' or '&lt;' gives JsonOrHtml, then mostly base64 text,
        /// then the cipher length rule.
        /// </summary>
        private static BlobKind DetectKind(ReadOnlySpan<byte> data)
        {
            if (data.Length >= 4 && data[0] == (byte)'%' && data[1] == (byte)'P' && data[2] == (byte)'D' && data[3] == (byte)'F')
                return BlobKind.Pdf;
            if (data.Length >= 2 && data[0] == (byte)'P' && data[1] == (byte)'K')
                return BlobKind.Zip;
            if (data.Length >= 1 && (data[0] == (byte)'{' || data[0] == (byte)'<'))
                return BlobKind.JsonOrHtml;
            if (LooksLikeBase64Ascii(data))
                return BlobKind.Base64Text;
            // The length must be at least 32 and a multiple of 16. A 48-byte blob counts as cipher
            // data and a 40-byte one as Unknown.
            if (data.Length >= 32 && ((data.Length - 16) % 16) == 0)
                return BlobKind.EncryptedIvCipher;
            return BlobKind.Unknown;
        }

        /// <summary>
        /// Checks at most the first 2048 bytes and needs more than 32 of them. Over 90% must be
        /// base64 alphabet characters or CR/LF: with 100 bytes checked, at least 91 must qualify,
        /// because 100 * 9 / 10 is 90.
        /// </summary>
        private static bool LooksLikeBase64Ascii(ReadOnlySpan<byte> data)
        {
            var good = 0;
            var n = Math.Min(data.Length, 2048);
            for (var i = 0; i < n; i++)
            {
                var c = data[i];
                var ok = (c >= 'A' && c <= 'Z') ||
                         (c >= 'a' && c <= 'z') ||
                         (c >= '0' && c <= '9') ||
                         c == '+' || c == '/' || c == '=' ||
                         c == '\r' || c == '\n';
                if (ok)
                    good++;
            }

            return n > 32 && (good > (n * 9 / 10));
        }

        /// <summary>
        /// Downloads the blob by web key through GlobalData. Only a non-empty OK result is
        /// returned. Otherwise it shows the returned message (if any) or the exception text and
        /// returns null.
        /// </summary>
        private async Task<byte[]?> DownloadWasmPreferredAsync(string webKey)
        {
            try
            {
                var result = await _globalData.DownloadFileFromWeb_WITHMD5_Async_ONLINE(webKey, true);
                if (result.Result == ResultEnum__OK_Error.OK && result.OkObject is { Length: > 0 })
                {
                    _toastService.DEBUG_ShowToast("Download", $"Bytes={result.OkObject.Length}");
                    return result.OkObject;
                }

                if (!string.IsNullOrWhiteSpace(result.Message))
                    _toastService.ShowToast("Chyba", result.Message);
                return null;
            }
            catch (Exception ex)
            {
                _toastService.ShowToast("Chyba", "Stažení se nezdařilo: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Imports the crypto module if it isn't loaded yet. The result decides whether
        /// DecryptAndExtractPdfAsync uses the online JS path or the local-file path.
        /// </summary>
        private async Task<bool> PreferJsCryptoAsync()
        {
            try
            {
                if (_cryptoJs == null)
                    _cryptoJs = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/crypto.js?v=4");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the PDF bytes, or null after showing a toast. The JS path classifies the
        /// download, passes through PDF or ZIP, decodes base64 and otherwise decrypts through the
        /// module. The local path reads the cached file and decrypts and unzips it in process.
        /// </summary>
        private async Task<byte[]?> DecryptAndExtractPdfAsync(FakturaItem item)
        {
            // The web key is PDF_File with every ".pdf" removed, so "abc.pdf" becomes "abc".
            var webKey = item.PDF_File.Replace(".pdf", "");

            if (await PreferJsCryptoAsync())
            {
                var pdfData = await DownloadWasmPreferredAsync(webKey) ??
                              Array.Empty<byte>();
                if (pdfData.Length == 0)
                {
                    _toastService.ShowToast("Chyba", "PDF data se nepodařilo získat.");
                    return null;
                }

                var firstKind = DetectKind(pdfData);
                if (firstKind == BlobKind.Pdf)
                    return pdfData;
                if (firstKind == BlobKind.Zip)
                    return UnzipFirstEntryNoCrypto(pdfData);
                // Decoded base64 is returned when it is a PDF and unzipped when it is a ZIP.
                // Otherwise the decoded bytes replace pdfData and go on to the cipher checks
                // below.
                if (firstKind == BlobKind.Base64Text)
                {
                    try
                    {
                        var decodedBase64 = Convert.FromBase64String(Encoding.UTF8.GetString(pdfData));
                        var decodedKind = DetectKind(decodedBase64);

                        if (decodedKind == BlobKind.Zip)
                            return UnzipFirstEntryNoCrypto(decodedBase64);

                        if (decodedKind == BlobKind.Pdf)
                            return decodedBase64;

                        pdfData = decodedBase64;
                    }
                    catch
                    {
                        _toastService.ShowToast("Chyba", "Nepodařilo se dekódovat base64 data.");
                        return null;
                    }
                }

                // A download that looks like HTML or JSON, or is Unknown, stops here. What remains
                // is cipher-shaped data or decoded base64.
                if (firstKind == BlobKind.JsonOrHtml)
                {
                    _toastService.ShowToast("Chyba", "Server vrátil HTML/JSON místo souboru.");
                    return null;
                }

                if (firstKind == BlobKind.Unknown)
                {
                    _toastService.ShowToast("Chyba", "Neznámý formát stažených dat.");
                    return null;
                }

                // The length rules are checked again because decoded base64 never went through
                // DetectKind's cipher length test.
                if (pdfData.Length < 32)
                {
                    _toastService.ShowToast("Chyba", "Šifrovaný soubor je příliš krátký.");
                    return null;
                }

                if (((pdfData.Length - 16) % 16) != 0)
                {
                    _toastService.ShowToast("Chyba", "Délka šifrovaných dat není násobek 16.");
                    return null;
                }

                byte[] keyRaw;
                try
                {
                    // Spaces, LF and CR are removed from the stored key before it is parsed, so a
                    // wrapped or spaced hex key still parses.
                    keyRaw = HexToBytesNoCrypto(item.PDF_Key.Replace(" ", "").Replace("\n", "").Replace("\r", ""));
                }
                catch
                {
                    _toastService.ShowToast("Chyba", "Klíč není platný hex.");
                    return null;
                }

                // AES-256 needs exactly 32 bytes, which is 64 hex characters.
                if (keyRaw.Length != 32)
                {
                    _toastService.ShowToast("Chyba", "Klíč musí mít 32 B (AES-256).");
                    return null;
                }

                // The key is re-encoded as lowercase hex before it is passed to the JS function.
                var keyHex = ToCanonicalHex(keyRaw);
                IJSStreamReference decryptedStreamReference;
                try
                {
                    decryptedStreamReference = await _cryptoJs!.InvokeAsync<IJSStreamReference>(
                        "decryptAesCbcPkcs7ToBlob",
                        pdfData,
                        keyHex);
                }
                catch (JSException ex)
                {
                    _toastService.ShowToast("Chyba", "Dešifrování v prohlížeči selhalo: " + ex.Message);
                    SentrySdk.CaptureException(ex);
                    return null;
                }

                await using (decryptedStreamReference)
                {
                    // Reading the stream is capped at 200 × 1024 × 1024 = 209,715,200 bytes. The
                    // stream reference and the streams are disposed when the block ends.
                    await using var decryptedStream =
                        await decryptedStreamReference.OpenReadStreamAsync(maxAllowedSize: 200 * 1024 * 1024);
                    await using var output = new MemoryStream();
                    await decryptedStream.CopyToAsync(output);
                    var decrypted = output.ToArray();

                    // The decrypted content must be a ZIP (its first entry is returned) or a PDF.
                    // Anything else falls through to the error toast below.
                    var kind = DetectKind(decrypted);
                    if (kind == BlobKind.Zip)
                        return UnzipFirstEntryNoCrypto(decrypted);
                    if (kind == BlobKind.Pdf)
                        return decrypted;
                }

                _toastService.ShowToast("Chyba", "Po dešifrování nelze rozpoznat obsah.");
                return null;
            }

            // The local path caches the file in the FILES directory under its PDF_File name and
            // downloads it only when it is missing.
            var filePath = _pathService.getFILESDirectory();
            var fullPath = Path.Combine(filePath, item.PDF_File);
            if (!File.Exists(fullPath))
            {
                var download = await _globalData.DownloadFileFromWeb_WITHMD5_Async(webKey, fullPath);
                if (download.Result == ResultEnum__OK_Error.ERROR)
                {
                    _toastService.ShowToast("Chyba", "Nepovedlo se získat PDF faktury, zkuste to později!");
                    return null;
                }
            }

            // Checked again because a download that doesn't report ERROR may still have left no
            // file.
            if (!File.Exists(fullPath))
            {
                _toastService.ShowToast("INFO", "Faktura zatím není k dispozici");
                return null;
            }

            var data = await File.ReadAllBytesAsync(fullPath);
            try
            {
                // The in-process path parses the hex key, decrypts with AES-256 and unzips. It
                // doesn't classify the content first. Any failure is reported and null is
                // returned.
                var key = U.HexStringToBytes(item.PDF_Key);
                return U.UnzipArchive(U.DecryptBytes_AES256(data, key));
            }
            catch (Exception ex)
            {
                _toastService.ShowToast("Chyba", "Dešifrování selhalo: " + ex.Message);
                SentrySdk.CaptureException(ex);
                return null;
            }
        }

        /// <summary>
        /// Converts pairs of hex digits into bytes, so "0aFF" gives {0x0A, 0xFF}. Blank or
        /// odd-length input throws ArgumentException. A non-hex pair makes byte.Parse throw, which
        /// the caller turns into the "invalid hex" toast.
        /// </summary>
        private static byte[] HexToBytesNoCrypto(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex) || (hex.Length % 2) != 0)
                throw new ArgumentException("Invalid hex");

            var len = hex.Length / 2;
            var bytes = new byte[len];
            for (var i = 0; i < len; i++)
                bytes[i] = byte.Parse(hex.AsSpan(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return bytes;
        }

        /// <summary>
        /// BitConverter output such as "0A-FF" becomes "0aff".
        /// </summary>
        private static string ToCanonicalHex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Returns only the first entry of the archive. An empty archive throws, and the callers'
        /// catch blocks turn that into an error toast.
        /// </summary>
        private static byte[] UnzipFirstEntryNoCrypto(byte[] zipData)
        {
            using var inMs = new MemoryStream(zipData);
            using var zip = new ZipArchive(inMs, ZipArchiveMode.Read, leaveOpen: false);
            var entry = zip.Entries.FirstOrDefault()
                        ?? throw new InvalidOperationException("ZIP neobsahuje žádnou položku.");
            using var s = entry.Open();
            using var outMs = new MemoryStream();
            s.CopyTo(outMs);
            return outMs.ToArray();
        }

        /// <summary>
        /// Can be called more than once; calls after the first do nothing. It unsubscribes both
        /// handlers and cancels both debounces so no delayed callback renders after disposal.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _globalData.PropertyChanged -= OnGlobalDataChanged;
            if (_infoState != null)
            {
                _infoState.PropertyChanged -= OnInfoStateChanged;
            }

            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();
            _searchDebounceCancellation?.Cancel();
            _searchDebounceCancellation?.Dispose();
        }

        /// <summary>
        /// IsSelf separates the signed-in user's address from the company addresses and decides
        /// which dialog group shows the option.
        /// </summary>
        private sealed record InvoiceRecipientOption(string Email, bool IsSelf);

        /// <summary>
        /// The invoice and its allowed options while the dialog is open. A non-null instance also
        /// serves as part of the single-action lock.
        /// </summary>
        private sealed record RecipientSelectionState(
            FakturaItem Invoice,
            IReadOnlyList<InvoiceRecipientOption> Options);
    }
}
