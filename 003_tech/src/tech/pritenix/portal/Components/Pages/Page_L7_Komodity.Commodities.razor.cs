/*
 * Shows the commodity catalog page: products from the injected GlobalData are narrowed by one
 * filter bit, put in the standard catalog order, indexed for text search, and shown either in a
 * Syncfusion grid or, at the small breakpoint, as a mobile list revealed in batches. Typing in the
 * search box is debounced, and each filter run carries a sequence number, so only the newest query
 * may publish its result into the shared page state. An info panel above the list can be
 * dismissed, and the dismissal is remembered in device preferences as a hash of the panel text, so
 * new text shows the panel again. Further helpers convert quantities between base, selected and
 * package units, build regulatory chip texts and tooltips, and fetch and unpack attached files for
 * opening or inline preview. Handlers on GlobalData and on the page state are attached during
 * initialization and detached in Dispose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using PRITENIX.DATA;
using PRITENIX.Paths;
using PRITENIX.Service;
using Sentry;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using static PRITENIX.DATA.C;
using static PRITENIX.U;
using C = PRITENIX.DATA.C;
using U = PRITENIX.U;
using Path = System.IO.Path;

namespace tech.pritenix.portal.Components.Pages
{

    public partial class Page_L7_Komodity : ProductFunctionsComponentWithUnitChange, IDisposable
    {


        /// <summary>
        /// Page state read from the injected GlobalData in OnInitializedAsync rather than created
        /// here; search text, product lists, selection and panel flags all live on it, and most
        /// members return early when it is null.
        /// </summary>
        private PRITENIX.DATA.IPage_Komodity_State _PageState;
        /// <summary>
        /// The page state seen as INotifyPropertyChanged, kept only when the cast succeeds, so
        /// Dispose can detach OnInfoStateChanged from the same object it was attached to.
        /// </summary>
        private INotifyPropertyChanged? _infoState;
        /// <summary>
        /// Set at the start of Dispose; OnInitializedAsync checks it after its awaits, so a
        /// component torn down during the initial load does not subscribe to GlobalData afterwards.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Uppercase hex SHA-256 of the info rows the user last dismissed, or null;
        /// UpdateInfoPanelVisibility compares it ordinally with the signature of the current rows.
        /// </summary>
        private string? _dismissedInfoSignature;

        /// <summary>
        /// OnCatalogBreakpointChanged sets this to null while the small layout is active, so every
        /// grid call in this class sits behind a null check, and the null case falls back to
        /// list-only handling, as in ResetGridOrder.
        /// </summary>
        private SfGrid<ProductItem>? GRID_List;
        private SfTextBox? searchBoxRef;

        /// <summary>
        /// Item shown in the mobile detail view; CloseMobileDetail only clears the visibility flag
        /// below, so the item and its title stay set until another item is opened.
        /// </summary>
        private ProductItem? _mobileDetailItem;
        private bool _mobileDetailVisible;

        /// <summary>
        /// Load, save and remove all use this one key, so only the most recent dismissal is
        /// remembered.
        /// </summary>
        private const string DismissedInfoPreferenceKey = "welrovel.commodities.dismissed-info-signature";

        /// <summary>
        /// OpenUnitDialog sets both fields and leaves re-rendering to its callers.
        /// </summary>
        private bool UnitDialogVisible;
        private ProductItem? UnitDialogItem;



        /// <summary>
        /// Supplies the files and temp directories used by the file download, open and preview
        /// methods.
        /// </summary>
        [Inject] IPathsService _pathService { get; set; } = default!;
        [Inject] ToastService _toastService { get; set; } = default!;


        [Inject] private IJSRuntime _JSRuntime { get; set; } = default!;

        [Inject] private GlobalData _globalData { get; set; } = default!;

        [Inject] private NavigationManager Navigation { get; set; } = default!;

        /// <summary>
        /// Compared case-insensitively with "Small" by IsMobileCatalog; starting at "Large" means
        /// the grid layout is assumed until the value changes.
        /// </summary>
        private string _catalogBreakpoint = "Large";

        /// <summary>
        /// Index into each product's BitFilterUnlimited; ReloadProductsFromGlobalDataAsync keeps
        /// only products whose flag at this index is set.
        /// </summary>
        private short _FiltracniBit { get; set; } = 26;

        /// <summary>
        /// Stays true until the first reload finishes, and stays true if the page state is missing;
        /// OnAfterRenderAsync does not focus the search box while it is true.
        /// </summary>
        private bool IsLoading { get; set; } = true;

        /// <summary>
        /// Mobile page size: the visible count starts at one batch, is reset to it whenever a
        /// filter result is published or the order is reset, and grows by one batch per
        /// ShowMoreMobileProducts call.
        /// </summary>
        private const int MobileBatchSize = 30;

        private int _mobileVisibleCount = MobileBatchSize;

        /// <summary>
        /// Data URLs already built by LoadPreviewAsync, keyed by file item; a failed load stores
        /// nothing, so the next call tries again.
        /// </summary>
        private Dictionary<FileItem, string> PreviewUrls = new();

        /// <summary>
        /// Drives the mobile branches in OnCatalogBreakpointChanged and ResetGridOrder.
        /// </summary>
        private bool IsMobileCatalog =>
            string.Equals(_catalogBreakpoint, "Small", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Zero when there is no page state or no filtered list, which also caps
        /// ShowMoreMobileProducts at zero.
        /// </summary>
        private int MobileFilteredCount => _PageState?.LIST_FilteredProductItems?.Count ?? 0;

        /// <summary>
        /// First _mobileVisibleCount filtered products; an empty collection stands in when the
        /// filtered list is missing, so the mobile view can enumerate without null checks.
        /// </summary>
        private IEnumerable<ProductItem> MobileVisibleProducts =>
            (_PageState?.LIST_FilteredProductItems ?? new System.Collections.ObjectModel.ObservableCollection<ProductItem>())
            .Take(_mobileVisibleCount);

        /// <summary>
        /// Title fallback order: no item gives the generic heading; a blank GetText1 gives
        /// Pripravek, or the generic heading when that is null; otherwise GetText1 itself.
        /// </summary>
        private string MobileDetailTitle =>
            _mobileDetailItem is null
                ? "Detail komodity"
                : string.IsNullOrWhiteSpace(_mobileDetailItem.GetText1())
                    ? _mobileDetailItem.Pripravek ?? "Detail komodity"
                    : _mobileDetailItem.GetText1();

        /// <summary>
        /// Builds the mobile detail markup by hand with the render tree builder: a price block,
        /// then a definition list of optional rows, the unit, the offer price and two notes. Both
        /// prices are converted by PricePerSelectedEx from the base unit into the same selected
        /// unit, so the figures and every unit label refer to one unit.
        /// </summary>
        private RenderFragment CommodityDetailContent(ProductItem item) => builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mobile-commodity-detail");

            // Chosen unit, falling back to the default, then the base unit, then "ks"; used for
            // both prices and all unit labels below.
            var unit = GetSelectedUnit(item);
            var price = ProductFunctionsComponentWithUnitChange.PricePerSelectedEx(
                item.CenaNakup,
                item.ZAKLADNI_Jednotka ?? string.Empty,
                unit,
                item.PackToBase);
            // The offered price is used only when positive; with OBJEDNAVKAPOPTAVKA_nabizena_cena
            // = 0 the purchase price is converted instead, so the offer line then shows the same
            // amount as the sale price.
            var offerPrice = ProductFunctionsComponentWithUnitChange.PricePerSelectedEx(
                item.OBJEDNAVKAPOPTAVKA_nabizena_cena > 0 ? item.OBJEDNAVKAPOPTAVKA_nabizena_cena : item.CenaNakup,
                item.ZAKLADNI_Jednotka ?? string.Empty,
                unit,
                item.PackToBase);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mobile-commodity-detail__price");
            builder.AddMarkupContent(4, "<span>Prodejní cena</span>");
            // A zero or negative converted price prints "individuálně" instead of an amount.
            if (price <= 0)
            {
                builder.AddMarkupContent(5, "<strong>individuálně</strong>");
            }
            else
            {
                builder.OpenElement(6, "strong");
                // N2 gives two decimals with the grouping and decimal separators of the current
                // culture.
                builder.AddContent(7, price.ToString("N2", CultureInfo.CurrentCulture));
                builder.AddMarkupContent(8, " Kč");
                builder.CloseElement();
                builder.AddMarkupContent(9, "\n                ");
                builder.OpenElement(10, "small");
                builder.AddContent(11, "za ");
                builder.AddContent(12, unit);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n\n        ");
            builder.OpenElement(14, "dl");
            // Local helper that emits a dt/dd pair only for non-blank values, so missing texts
            // leave no empty row; each call reuses sequence numbers 15 to 19, as a loop body
            // would.
            void Row(string label, string value)
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                builder.OpenElement(15, "div");
                builder.OpenElement(16, "dt");
                builder.AddContent(17, label);
                builder.CloseElement();
                builder.OpenElement(18, "dd");
                builder.AddContent(19, value);
                builder.CloseElement();
                builder.CloseElement();
            }

            Row("Upřesnění", item.GetText2());
            Row("Specifikace", item.GetText3());
            Row("Katalog", item.Katalog);

            // The unit row is written directly rather than through Row, so it appears even when
            // the unit is blank.
            builder.OpenElement(20, "div");
            builder.AddMarkupContent(21, "<dt>Měrná jednotka</dt>");
            builder.OpenElement(22, "dd");
            builder.AddContent(23, unit);
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(24, "\n            ");
            builder.OpenElement(25, "div");
            builder.AddMarkupContent(26, "<dt>Nabídková cena</dt>");
            // Same rule as the sale price: a non-positive converted offer shows "individuálně".
            if (offerPrice <= 0)
            {
                builder.AddMarkupContent(27, "<dd>individuálně</dd>");
            }
            else
            {
                builder.OpenElement(28, "dd");
                builder.AddContent(29, offerPrice.ToString("N2", CultureInfo.CurrentCulture));
                builder.AddMarkupContent(30, " Kč / ");
                builder.AddContent(31, unit);
                builder.CloseElement();
            }
            builder.CloseElement();
            Row("Poznámka", item.Poznamka1);
            Row("Poznámka 2", item.Poznamka2);

            // The first close ends the definition list, the second the outer detail div opened at
            // the start.
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Czech count wording: 1 gives "1 komodita", 2 to 4 give "komodity", and anything else, 0
        /// and 5 upward included, gives "komodit", e.g. 3 → "3 komodity", 12 → "12 komodit", 22 →
        /// "22 komodit".
        /// </summary>
        private static string MobileCountLabel(int count) => count == 1
            ? "1 komodita"
            : count is >= 2 and <= 4
                ? $"{count} komodity"
                : $"{count} komodit";

        private void ShowMoreMobileProducts()
        {
            // Adds one batch but never exceeds the filtered count: with 70 filtered and 60
            // visible, Min(70, 90) gives 70.
            _mobileVisibleCount = Math.Min(MobileFilteredCount, _mobileVisibleCount + MobileBatchSize);
        }

        private Task OpenMobileUnitPicker(ProductItem item)
        {
            // OpenUnitDialog does not re-render by itself, hence the explicit StateHasChanged.
            OpenUnitDialog(item);
            return InvokeAsync(StateHasChanged);
        }

        private Task OnMobileQuantityChanged(ProductItem item)
        {
            if (_PageState is not null)
            {
                // Editing a quantity in the mobile list counts as selecting that item in the
                // shared page state.
                _PageState.SELECTED_ProductItem = item;
            }

            return InvokeAsync(StateHasChanged);
        }

        private Task OpenMobileDetail(ProductItem item)
        {
            _mobileDetailItem = item;
            _mobileDetailVisible = true;
            return InvokeAsync(StateHasChanged);
        }

        private Task CloseMobileDetail()
        {
            _mobileDetailVisible = false;
            return InvokeAsync(StateHasChanged);
        }

        private async Task OnCatalogBreakpointChanged(Syncfusion.Blazor.BreakpointChangedEventArgs args)
        {
            // In the small layout the grid reference is dropped, so later guarded grid calls are
            // skipped; on wider layouts the existing grid refreshes its columns for the new width.
            if (IsMobileCatalog)
            {
                GRID_List = null;
            }
            else if (GRID_List is not null)
            {
                await GRID_List.RefreshColumnsAsync();
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// True when either info row has non-whitespace text; a missing page state counts as no
        /// content.
        /// </summary>
        private bool HasInfoPanelContent =>
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow1) ||
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);

        /// <summary>
        /// Needs both content and the page-state flag, so an empty panel stays hidden even when the
        /// flag is true.
        /// </summary>
        private bool ShouldShowInfoPanel =>
            HasInfoPanelContent && _PageState?.IsTopPanelVisible == true;

        private string InfoToggleLabel => ShouldShowInfoPanel ? "Skrýt informace" : "Zobrazit informace";

        /// <summary>
        /// Order matters here: the state is taken, the stored dismissal is loaded before the first
        /// visibility check, search text and selection are cleared, the loading state is rendered,
        /// products are reloaded, and only then is the GlobalData handler attached. With no page
        /// state the method returns at once and the page keeps its loading flag.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            _PageState = _globalData._Page_Komodity_State;
            if (_PageState is null) return;

            // Loaded before UpdateInfoPanelVisibility, so a panel dismissed earlier starts hidden
            // while its text is unchanged.
            _dismissedInfoSignature = LoadDismissedInfoSignature();
            if (_PageState is INotifyPropertyChanged infoState)
            {
                _infoState = infoState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }
            UpdateInfoPanelVisibility();

            // Nech search textbox vždy prázdný
            _PageState.SearchText = string.Empty;
            // Clears any selection already held in the shared state.
            if (_PageState.SELECTED_ProductItem is not null)
                _PageState.SELECTED_ProductItem = null; // nevybírat žádný řádek

            IsLoading = true;

            IsLoading = true;
            // Rendering and yielding before the reload lets the loading state reach the screen
            // before the product list is rebuilt.
            await InvokeAsync(StateHasChanged);
            await Task.Yield();


            await ReloadProductsFromGlobalDataAsync();
            IsLoading = false;

            await InvokeAsync(StateHasChanged);

            // Attached only after the initial load, so Products notifications are not handled
            // while that load runs, and skipped entirely when Dispose has already run.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged;
        }






        // DataBound (Syncfusion Grid)




        private string GetCssClassForRowSelected(ProductItem item, ProductItem SelectedItem)
        {
            // Rows whose Katalog equals the selected item's Katalog get the highlight class, so
            // products sharing a catalogue number are highlighted together; with no selection the
            // row gets its ordering class from GetCssClassForRow.
            if (SelectedItem is null)
                return GetCssClassForRow(item);

            if (item is null) return "";
            if (SelectedItem.Katalog == item.Katalog) return "highlighted-style";

            return GetCssClassForRow(item);
        }


        /// <summary>
        /// Null rows get no class; others map their Poradi through PoradiToCssClass.
        /// </summary>
        private string GetCssClassForRow(ProductItem item)
        {
            if (item is null) return "";
            return PoradiToCssClass(item.Poradi);
        }

        /// <summary>
        /// Called per row as the grid binds it, adding the ordering class of that row's product.
        /// </summary>
        public void RowDataBound(RowDataBoundEventArgs<ProductItem> args)
        {
            args.Row.AddClass(new string[] { GetCssClassForRow(args.Data) });
        }






        /// <summary>
        /// Collapses every detail row after each data bind, so rows expanded before a refresh or
        /// filter change do not stay open against new data.
        /// </summary>
        private async System.Threading.Tasks.Task OnDataBound()
        {
            if (GRID_List is not null)
            {
                await GRID_List.CollapseAllDetailRowAsync();
            }
        }



        // === Handler ===
        private async void OnGlobalDataChanged(object sender, PropertyChangedEventArgs e)
        {

            // Dispatches on the changed property name; other GlobalData properties are ignored.
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
            {
                // jen překreslit, nepřebarvovat celou mapu
                await InvokeAsync(StateHasChanged);
            }
            else if (e.PropertyName == nameof(_globalData.Products))
            {
                // A new product set rebuilds the list, the index and the filter on the component
                // dispatcher.
                await InvokeAsync(ReloadProductsFromGlobalDataAsync);
            }
            else if (e.PropertyName == nameof(GlobalData.HasAkcniCeny) ||
                     e.PropertyName == nameof(GlobalData.SELECTED_Jednotka))
            {
                // viditelnost / šířka sloupce nebo jednotka může změnit – překresli grid
                if (GRID_List is not null)
                {
                    // Price-column visibility or the global unit changed, so the columns are
                    // refreshed before the re-render.
                    await GRID_List.RefreshColumnsAsync();
                }
                await InvokeAsync(StateHasChanged);
            }


        }


        /// <summary>
        /// Only InfoRow1 and InfoRow2 matter; the work is queued with InvokeAsync so it runs on the
        /// component dispatcher whatever thread raised the event, and the returned task is not
        /// awaited.
        /// </summary>
        private void OnInfoStateChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is not (nameof(_PageState.InfoRow1) or nameof(_PageState.InfoRow2)))
                return;

            _ = InvokeAsync(() =>
            {
                UpdateInfoPanelVisibility();
                StateHasChanged();
            });
        }

        /// <summary>
        /// Decides the panel flag from content and the remembered dismissal. Example: rows A are
        /// dismissed and signature sA is stored; the rows change to B, so the panel shows and sA is
        /// deleted; if the rows later return to A, the panel shows too, because nothing is stored
        /// any more.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            if (_PageState is null) return;

            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            var signature = GetCurrentInfoSignature();
            var dismissedForCurrentContent = string.Equals(signature, _dismissedInfoSignature, StringComparison.Ordinal);
            _PageState.IsTopPanelVisible = !dismissedForCurrentContent;

            // A stale dismissal is cleared in memory and in preferences once the content differs
            // from what was dismissed.
            if (!dismissedForCurrentContent && !string.IsNullOrWhiteSpace(_dismissedInfoSignature))
            {
                _dismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        private string GetCurrentInfoSignature()
        {
            // Both rows are trimmed and missing rows count as empty, so changes only in leading or
            // trailing whitespace keep the same signature; the U+001F unit separator between them
            // keeps ("ab", "c") and ("a", "bc") from hashing alike.
            var value = $"{_PageState?.InfoRow1?.Trim() ?? string.Empty}\u001F{_PageState?.InfoRow2?.Trim() ?? string.Empty}";
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
        }

        /// <summary>
        /// A blank stored value means no dismissal; any exception from the preference store is
        /// reported to Sentry and also treated as no dismissal.
        /// </summary>
        private string? LoadDismissedInfoSignature()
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
        /// Failures are reported to Sentry and swallowed, so a dismissal still hides the panel for
        /// the current session even if it cannot be stored.
        /// </summary>
        private void SaveDismissedInfoSignature(string signature)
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
        /// Same handling as saving: a failed removal is reported and the caller carries on.
        /// </summary>
        private void RemoveDismissedInfoSignature()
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
        /// Only sets the flag on the product; the returned task is already complete.
        /// </summary>
        public Task OpenNabidka(ProductItem product)
        {
            product.OBJEDNAVKAPOPTAVKA_povolit_nabidku = true;
            return Task.CompletedTask;
        }




        /// <summary>
        /// Rebuilds the product list from GlobalData: keeps products whose filter bit is set,
        /// orders them with ProductCatalogOrdering.Standard by Poradi, then Pripravek, then
        /// Katalog, rebuilds the search index, reapplies the current search text and refreshes the
        /// grid if one exists.
        /// </summary>
        private async System.Threading.Tasks.Task ReloadProductsFromGlobalDataAsync()
        {
            if (_PageState is null) return;

            _PageState.LIST_ProductItems = new ObservableCollection<ProductItem>(
                ProductCatalogOrdering.Standard(
                    _globalData.Products?.Where(item => item.BitFilterUnlimited[_FiltracniBit]),
                    item => item.Poradi,
                    item => item.Pripravek,
                    item => item.Katalog));

            // Must run before ApplyFilterAsync, which looks up each product's text by Katalog; a
            // product missing from the index never matches a non-empty search.
            BuildSearchIndex(_PageState.LIST_ProductItems);
            // Keeps the current search text in effect for the new products; this run takes a new
            // sequence number, so an older debounced search still waiting will not publish.
            await ApplyFilterAsync();

            if (GRID_List is not null)
            {
                await GRID_List.Refresh();
            }

            await InvokeAsync(StateHasChanged);
        }





        /// <summary>
        /// Restores the standard order. Without a grid the filtered list is re-sorted with the same
        /// three keys as a reload and the mobile batch is reset; with a grid the grid's sorting is
        /// cleared and replaced by Poradi then Pripravek ascending, after which the search box
        /// regains focus outside the mobile layout.
        /// </summary>
        public async Task ResetGridOrder()
        {
            if (GRID_List is null)
            {
                if (_PageState?.LIST_FilteredProductItems != null)
                {
                    _PageState.LIST_FilteredProductItems = new(
                        ProductCatalogOrdering.Standard(
                            _PageState.LIST_FilteredProductItems,
                            item => item.Poradi,
                            item => item.Pripravek,
                            item => item.Katalog));
                }

                _mobileVisibleCount = MobileBatchSize;
                await InvokeAsync(StateHasChanged);
                return;
            }




            // Clear existing sorting
            await GRID_List.ClearSortingAsync();

            var sortColumns = new List<SortColumn> {
                    new SortColumn { Field = "Poradi", Direction = Syncfusion.Blazor.Grids.SortDirection.Ascending },
                    new SortColumn { Field = "Pripravek", Direction = Syncfusion.Blazor.Grids.SortDirection.Ascending }
                };
            // Poradi is the primary key and Pripravek breaks ties; Katalog, the third key for the
            // list branch, is not part of this grid sort.
            await GRID_List.SortColumnsAsync(sortColumns);



            if (!IsMobileCatalog)
            {
                await FocusSearchAsync();
            }
        }



        /// <summary>
        /// A visible panel is dismissed and remembered; a hidden one forgets the dismissal and is
        /// shown again, though only if there is text to show.
        /// </summary>
        public Task ToggleTopPanel()
        {
            if (_PageState is null) return Task.CompletedTask;
            if (ShouldShowInfoPanel)
            {
                return DismissInfoPanel();
            }

            _dismissedInfoSignature = null;
            RemoveDismissedInfoSignature();
            _PageState.IsTopPanelVisible = HasInfoPanelContent;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Stores the current content signature in memory and in preferences, so the same text
        /// stays hidden until it changes.
        /// </summary>
        private Task DismissInfoPanel()
        {
            if (_PageState is not null && HasInfoPanelContent)
            {
                var signature = GetCurrentInfoSignature();
                _dismissedInfoSignature = signature;
                SaveDismissedInfoSignature(signature);
                _PageState.IsTopPanelVisible = false;
            }

            return InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Flips the footer flag on the shared page state without re-rendering by itself.
        /// </summary>
        public Task ToggleFooterPanel()
        {
            if (_PageState is null) return Task.CompletedTask;
            _PageState.IsFooterPanelVisible = !_PageState.IsFooterPanelVisible;  // nebo jiný boolean pro footer
            return Task.CompletedTask;
        }


        public async Task POPTAVKA_Add_Nabidka_Async(ProductItem product, int amount)
        {
            // Changes the offered quantity through the base-class call, then refilters;
            // ApplyFilterAsync also clears the selected item.
            await POPTAVKA_ChangeLine_Nabidnout(product, amount);
            await ApplyFilterAsync();
        }


        public async Task POPTAVKA_Set_Nabidka_Async(ProductItem product, int amount)
        {
            // Sets the line through the base-class call instead of changing it, then refilters the
            // same way.
            await POPTAVKA_SetLine_Nabidnout(product, amount);
            await ApplyFilterAsync();
        }



        /// <summary>
        /// Clears the shared selection whichever row was deselected.
        /// </summary>
        public async Task List_OnRowDeselected(RowDeselectEventArgs<ProductItem> args)
        {
            var row = args?.Data;
            _PageState.SELECTED_ProductItem = null;
            await InvokeAsync(StateHasChanged);
        }


        public async Task List_OnRowSelected(RowSelectEventArgs<ProductItem> args)
        {
            if (args?.Data == null) return;

            // After storing the selection and re-rendering, a 50 ms pause precedes the JavaScript
            // call that focuses the row's quantity input, whose element id is "numericInput_"
            // followed by the product's Katalog.
            _PageState.SELECTED_ProductItem = args.Data;
            await InvokeAsync(StateHasChanged);
            await Task.Delay(50);
            await _JSRuntime.InvokeVoidAsync("focusElementById", "numericInput_" + args.Data.Katalog);


            return;








        }







        /// <summary>
        /// Detaches both event handlers and cancels the token of any debounced search still
        /// waiting, which makes that search return without publishing.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            _globalData.PropertyChanged -= OnGlobalDataChanged;
            if (_infoState is not null)
                _infoState.PropertyChanged -= OnInfoStateChanged;

            _searchCts?.Cancel();
            _searchCts?.Dispose();
        }


        // Debounce + delší prodleva kvůli novému procesoru
        private readonly TimeSpan _searchDebounce = TimeSpan.FromMilliseconds(350);
        /// <summary>
        /// Token source of the search currently waiting out its debounce; each keystroke swaps in a
        /// new one and cancels the old one.
        /// </summary>
        private CancellationTokenSource? _searchCts;
        /// <summary>
        /// Every filter run, with or without a token, takes a fresh value; a run publishes only if
        /// its value is still the latest, so the most recent query wins.
        /// </summary>
        private int _searchSeq; // poslední aplikovaný filtr

        // Bez tokenu (použije se default a -1 = "bez kontroly pořadí")
        private Task ApplyFilterAsync() => ApplyFilterAsync(CancellationToken.None, Interlocked.Increment(ref _searchSeq));

        /// <summary>
        /// Publishes a filtered copy of the product list into the page state. Search text goes
        /// through RemoveDiacritics and lowercasing, as the index does, and is split on spaces; a
        /// product matches only if its index text contains every word as a substring, in any order.
        /// Example: "herbicid 20" gives ["herbicid", "20"]; a product matches when its text holds
        /// both, and "20" is also found inside "200". Each publication first checks the token and
        /// sequence number.
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct, int runSeq)
        {
            if (_PageState is null || _PageState.LIST_ProductItems is null) return;

            // Any selection is cleared because the selected product may not be in the new list.
            if (_PageState.SELECTED_ProductItem is not null)
                _PageState.SELECTED_ProductItem = null;

            var searchText = RemoveDiacritics(_PageState?.SearchText)?.ToLowerInvariant() ?? "";
            var searchWords = searchText.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                                        .Select(w => w.ToLowerInvariant())
                                        .ToArray();

            var source = _PageState.LIST_ProductItems;
            // No words means no filtering: the whole list is copied.
            if (searchWords.Length == 0)
            {
                // A cancelled or superseded run stops here, so it cannot overwrite a newer result.
                if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq)) return;
                _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(source);
                _mobileVisibleCount = MobileBatchSize;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // --- offload filtru ---
            List<ProductItem> filtered;
            // Outside the browser the scan runs on the thread pool, where the token stops it
            // early; cancellation ends the method without touching the lists.
            if (!IsWasm)
            {
                try
                {
                    filtered = await Task.Run(() =>
                    {
                        ct.ThrowIfCancellationRequested();
                        return source.Where(p =>
                        {
                            if (ct.IsCancellationRequested) return false;
                            // The lookup is by Katalog, so products sharing a catalogue number are
                            // all matched against the same indexed text.
                            if (!_searchIndexByKatalog.TryGetValue(p.Katalog ?? string.Empty, out var hay)) return false;
                            for (int i = 0; i < searchWords.Length; i++)
                                if (!hay.Contains(searchWords[i])) return false;
                            return true;
                        }).ToList();
                    }, ct);
                }
                catch (OperationCanceledException) { return; }
            }
            else
            {
                // WASM: po kouscích s yieldem + kontrolou "poslední dotaz vyhrál"
                var list = source.ToList();
                // In the browser the scan runs in chunks of WasmChunkSize with a frame wait after
                // each: 1,000 products give chunks 0–399, 400–799 and 800–999. The starting
                // capacity is capped at 256.
                filtered = new List<ProductItem>(Math.Min(list.Count, 256));

                for (int start = 0; start < list.Count; start += WasmChunkSize)
                {
                    // Checked before every chunk, so a superseded browser scan stops within one
                    // chunk.
                    if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq)) return;
                    var end = Math.Min(start + WasmChunkSize, list.Count);
                    for (int i = start; i < end; i++)
                    {
                        var p = list[i];
                        if (!_searchIndexByKatalog.TryGetValue(p.Katalog ?? string.Empty, out var hay)) continue;

                        bool ok = true;
                        for (int wi = 0; wi < searchWords.Length; wi++)
                            if (!hay.Contains(searchWords[wi])) { ok = false; break; }

                        if (ok) filtered.Add(p);
                    }
                    // Waits for the JavaScript function waitNextFrame, letting the browser render
                    // and handle input between chunks.
                    await WaitNextFrameAsync();
                }
            }

            // --- poslední dotaz vyhrál ---
            if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq)) return;

            // Publishing also resets the mobile list to its first batch.
            _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(filtered);
            _mobileVisibleCount = MobileBatchSize;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Debounced search input: the text is stored at once, the previous wait is cancelled, and
        /// a new sequence number is taken before waiting 350 ms. Typing three characters quickly
        /// cancels the first two waits, so only the last keystroke filters. The finally block
        /// disposes this call's token source and clears the shared field only when no newer search
        /// has replaced it.
        /// </summary>
        private async Task FilterGridSyncFusionAsync(InputEventArgs args)
        {
            _PageState.SearchText = args.Value?.ToString() ?? string.Empty;

            // zruš předchozí čekání
            var newCts = new CancellationTokenSource();
            // Swaps in the new source and gets the previous one in one atomic step; cancelling
            // that one ends the earlier call's delay.
            var old = Interlocked.Exchange(ref _searchCts, newCts);
            old?.Cancel(); // nech předchozí doběhnout/schýt se
            var cts = newCts;

            // pečeť pro „poslední dotaz vyhrál“
            var mySeq = Interlocked.Increment(ref _searchSeq);

            try
            {
                var ct = cts.Token;
                await Task.Delay(_searchDebounce, ct);      // delší prodleva kvůli novému procesoru
                await ApplyFilterAsync(ct, mySeq);          // předáme token i pečeť
            }
            catch (TaskCanceledException)
            {
                // nic, jen to neřešte
            }
            finally
            {
                // uklidíme referenci, pokud už není v provozu novější
                if (ReferenceEquals(_searchCts, cts)) _searchCts = null;
                // Each call disposes only its own source; a cancelled older call disposes its own
                // in its finally block.
                cts.Dispose();
            }
        }


        //= = = poweruser

        public async Task DownloadAndOpenFileItem(FileItem item)
        {
            // Opens an attached file in the system's default application. The stored copy lives in
            // the files directory and is downloaded only when missing; it is then passed through
            // U.DecryptBytes_AES256 with key bytes from U.HexStringToBytes on the item's SHA256,
            // then U.UnzipArchive, and written to a fixed temporary name, dokument.pdf for "ETIKE"
            // items and dokument.jpg otherwise, so each open overwrites the previous temporary
            // file.
            if (item is null) return;


            var fileItem = item;

            var sFilesDir = this._pathService.getFILESDirectory();
            // The cache name includes MD5Content, so a file whose content hash changes gets a new
            // name and is downloaded again instead of reusing the old copy.
            string _fileName = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
            string sFilePAthAndNAme = Path.Combine(sFilesDir, _fileName);

            if (!File.Exists(sFilePAthAndNAme))
            {
                if ((await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(_fileName, sFilePAthAndNAme, fileItem.MD5Content)).Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.ERROR)
                {
                    _toastService.ShowToast("Chyba", "Nepovedlo se získat soubor, zkuste to později!");
                }

            }
            string sTempPath = this._pathService.getTempDirectory();
            string tempPath;
            if (item.FileType == "ETIKE")
                tempPath = Path.Combine(sTempPath, "dokument.pdf");
            else
                tempPath = Path.Combine(sTempPath, "dokument.jpg");


            var key = U.HexStringToBytes(fileItem.SHA256);
            // Checked again because the download above may not have produced the file; then the
            // information toast is shown.
            if (System.IO.File.Exists(sFilePAthAndNAme))
            {
                // Unzipping comes after decryption; the result is the plain content written to the
                // temporary path.
                var decrypted1 = U.UnzipArchive(U.DecryptBytes_AES256(await System.IO.File.ReadAllBytesAsync(sFilePAthAndNAme), key));
                await System.IO.File.WriteAllBytesAsync(tempPath, decrypted1);
                var openFile = new ProcessStartInfo  // Aby to otevřelo v normální aplikaci (PDF v Acrobatu, JPEG v prohlížeči) používáme Process.Start s ShellExecute = true.
                {
                    FileName = tempPath,
                    UseShellExecute = true
                };
                Process.Start(openFile);


            }
            else
            {
                _toastService.ShowToast("INFO", "Sopubor zatím není k dispozici, zkuste to později");
            }




            await Task.CompletedTask;

        }


        /// <summary>
        /// Same fetch, unpack and open path as DownloadAndOpenFileItem, applied to the product's
        /// first pdf entry and always written as dokument.pdf; products without pdf entries are
        /// ignored.
        /// </summary>
        public async Task DownloadPdf(ProductItem item)
        {
            if (item is null || item.pdf is null || item.pdf.Count == 0)
                return;


            var fileItem = item.pdf[0];

            var sFilesDir = this._pathService.getFILESDirectory();
            string _fileName = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
            string sFilePAthAndNAme = Path.Combine(sFilesDir, _fileName);

            if (!File.Exists(sFilePAthAndNAme))
            {
                if ((await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(_fileName, sFilePAthAndNAme, fileItem.MD5Content)).Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.ERROR)
                {
                    _toastService.ShowToast("Chyba", "Nepovedlo se získat soubor, zkuste to později!");
                }

            }
            string sTempPath = this._pathService.getTempDirectory();
            string tempPath = Path.Combine(sTempPath, "dokument.pdf");


            var key = U.HexStringToBytes(fileItem.SHA256);
            if (System.IO.File.Exists(sFilePAthAndNAme))
            {
                var decrypted1 = U.UnzipArchive(U.DecryptBytes_AES256(await System.IO.File.ReadAllBytesAsync(sFilePAthAndNAme), key));
                await System.IO.File.WriteAllBytesAsync(tempPath, decrypted1);
                var openFile = new ProcessStartInfo  // Aby to otevřelo v normální aplikaci (PDF v Acrobatu, JPEG v prohlížeči) používáme Process.Start s ShellExecute = true.
                {
                    FileName = tempPath,
                    UseShellExecute = true
                };
                Process.Start(openFile);


            }
            else
            {
                _toastService.ShowToast("INFO", "Sopubor zatím není k dispozici, zkuste to později");
            }




            await Task.CompletedTask;

        }

        /// <summary>
        /// Builds a data URL for inline preview from the same cached file: U.DecryptBytes_AES256,
        /// then U.UnzipArchive, then base64, with application/pdf for "ETIKE" items and image/jpeg
        /// otherwise. A null item or a failed download gives an empty string.
        /// </summary>
        private async Task<string> GetPreviewDataUrl(FileItem fileItem)
        {
            if (fileItem is null)
                return string.Empty;

            var filesDir = this._pathService.getFILESDirectory();
            var targetFileName = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
            var sFilePAthAndName = Path.Combine(filesDir, targetFileName);

            if (!File.Exists(sFilePAthAndName))
            {
                var res = await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(targetFileName, sFilePAthAndName, fileItem.MD5Content);
                if (res.Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.ERROR)
                {
                    _toastService.ShowToast("Chyba", "Nepovedlo se získat soubor, zkuste to později!");
                    return string.Empty;
                }
            }

            var encryptedBytes = await File.ReadAllBytesAsync(sFilePAthAndName);
            var keyBytes = U.HexStringToBytes(fileItem.SHA256);
            var decryptedBytes = U.DecryptBytes_AES256(encryptedBytes, keyBytes);
            var unzipped = U.UnzipArchive(decryptedBytes);
            var base64 = Convert.ToBase64String(unzipped);
            var mime = fileItem.FileType == "ETIKE" ? "application/pdf" : "image/jpeg";
            return $"data:{mime};base64,{base64}";
        }

        /// <summary>
        /// Loads each file's preview once: items already in PreviewUrls are skipped, and an empty
        /// result is not stored, so it is retried on the next call.
        /// </summary>
        private async Task LoadPreviewAsync(FileItem fileItem)
        {
            if (fileItem is null || PreviewUrls.ContainsKey(fileItem))
                return;

            var dataUrl = await GetPreviewDataUrl(fileItem);
            if (!string.IsNullOrEmpty(dataUrl))
            {
                PreviewUrls[fileItem] = dataUrl;
                await InvokeAsync(StateHasChanged);
            }
        }



        /// <summary>
        /// Shared generator for RandomDelay, which returns a seconds string such as "1.37s"; the
        /// number is formatted with the current culture, so its decimal separator follows that
        /// culture.
        /// </summary>
        private static Random _rnd = new Random();
        // Volitelný pomocný generátor náhodného zpoždění (0 až ~2.5 sekundy)
        private string RandomDelay() => $"{_rnd.NextDouble() * 2.5:F2}s";


        // ZOBRAZENI INFOBOXUU S REGULAC OMEZENI




        /// <summary>
        /// Vrací pro každé pole v tuple (název, Func pro extrakci hodnoty) -> (má multiple, neměnný text)
        /// neměnný text se vrací, pokud hodnota je vždy stejná.
        /// </summary>
        private IDictionary<string, (bool multiple, string constantValue)>
    ComputeFieldInfos(
        IEnumerable<PouzitiItem> items,
        params (string Name, Func<PouzitiItem, string> Extract)[] fields)
        {
            // inicializace
            var result = fields.ToDictionary(
                f => f.Name,
                f => (multiple: false, constantValue: (string)null));

            // With no items every field keeps (false, null).
            if (items == null) return result;

            foreach (var it in items)
            {
                foreach (var (name, extract) in fields)
                {
                    // pokud už víme, že je to multiple, nemá cenu dál zkoušet
                    var state = result[name];
                    if (state.multiple) continue;

                    // vezmi trimnutou hodnotu
                    var raw = extract(it)?.Trim();
                    // Blank values are skipped, so they neither set nor break the constant value.
                    if (string.IsNullOrEmpty(raw)) continue;

                    // Example for one field over values "A", "", "A": the first sets (false, "A"),
                    // the blank is skipped, the repeat changes nothing; a later "B" would turn it
                    // into (true, null), which is never changed back.
                    if (state.constantValue == null)
                    {
                        // první nenulový výskyt
                        result[name] = (false, raw);
                    }
                    else if (state.constantValue != raw)
                    {
                        // našla se jiná hodnota → označit jako multiple
                        result[name] = (true, null);
                    }
                }


                // ukončím, až všechny fieldy jsou označené jako multiple
                if (result.Values.All(v => v.multiple))
                    break;
            }

            // One entry per field name, in the order the fields were given.
            return result;
        }









        // autofokus pro hledani
        protected override async System.Threading.Tasks.Task OnAfterRenderAsync(bool firstRender)
        {
            // Focuses the search box once, on the first render after loading ends; later renders
            // do nothing.
            if (!IsLoading && !_searchFocusedOnce)
            {
                _searchFocusedOnce = true;
                await _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId);
            }

        }

        /// <summary>
        /// Zaostří hledací pole komodit v aktuální layoutové šířce.
        /// </summary>
        public Task FocusSearchAsync() => _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId).AsTask();

        // STREAMOVACI NACITANI VYHLEDAVANI
        // Detekce WASM/Browser (MAUI WebView je .NET runtime, „WASM logiku“ chceme jen v browseru)
        private static bool IsWasm => OperatingSystem.IsBrowser();

        // 1) ID pro <input>, ať sjednotíme `for=` a `id=`
        private string SearchBoxId { get; } = $"searchbox_{Guid.NewGuid():N}";



        // Výkonově důležité konstanty
        private const int WasmChunkSize = 400; // velikost dávky

        // Uvolní „main thread“ v WASM (ale v MAUI WPF/desktopu to běží nativně bez požadavku JS)
        private ValueTask WaitNextFrameAsync() => _JSRuntime.InvokeVoidAsync("waitNextFrame");

        /// <summary>
        /// Calls the JavaScript function waitIdle, passing 16 as the timeout unless another value
        /// is given.
        /// </summary>
        private ValueTask WaitIdleAsync(int timeout = 16) => _JSRuntime.InvokeVoidAsync("waitIdle", timeout);


        /// <summary>
        /// Set once the first focus is requested, so OnAfterRenderAsync focuses only once per
        /// component instance.
        /// </summary>
        private bool _searchFocusedOnce;


        #region Index

        /// <summary>
        /// Maps catalogue number to the normalized text a product is searched by; BuildSearchIndex
        /// replaces it wholesale.
        /// </summary>
        private Dictionary<string, string> _searchIndexByKatalog = new();

        /// <summary>
        /// One searchable string per product: Pripravek, VyrobceItem.Name, Katalog, FormaItem.Name,
        /// Baleni, Dostupnost, the two full-text fields and DrzitelPovoleniItem.Name, followed by
        /// every OznaceniItem and its PouzitiItems. Parts are joined with spaces, and since search
        /// words contain no spaces, a word can never match across the boundary between two parts.
        /// </summary>
        private void BuildSearchIndex(IEnumerable<ProductItem> items)
        {
            // When two products share a Katalog, only the first one is indexed. Products
            // without a Katalog all map to the empty key, so they share one entry.
            _searchIndexByKatalog = (items ?? Enumerable.Empty<ProductItem>())
                .Where(p => p is not null)
                .DistinctBy(p => p.Katalog ?? string.Empty)
                .ToDictionary(
                    p => p.Katalog ?? string.Empty,
                    p =>
                    {
                        var zaklad = string.Join(' ',
                            p?.Pripravek ?? "",
                            p?.VyrobceItem?.Name ?? "",
                            p?.Katalog ?? "",
                            p?.FormaItem?.Name ?? "",
                            p?.Baleni ?? "",
                            p?.Dostupnost ?? "",
                            p?.BiologickaFunkcePlnyText ?? "",
                            p?.UcinnaLatkaPlnyText ?? "",
                            p?.DrzitelPovoleniItem?.Name ?? "");

                        // Missing OznaceniItems or PouzitiItems add nothing; null fields become
                        // empty strings, which only add extra spaces.
                        var oznaceni = p?.OznaceniItems != null
                            ? string.Join(' ', p.OznaceniItems.Select(oz => string.Join(' ',
                                oz.MDB_OZNACENI_NAZPRIPRU ?? "",
                                oz.MDB_OZNACENI_PLODINA ?? "",
                                oz.MDB_OZNACENI_OP1 ?? "",
                                oz.MDB_OZNACENI_OP2 ?? "",
                                oz.MDB_OZNACENI_POVRCH ?? "",
                                oz.MDB_OZNACENI_SVAH1 ?? "",
                                oz.MDB_OZNACENI_SVAH2 ?? "",
                                oz.MDB_OZNACENI_OKRAJ1 ?? "",
                                oz.MDB_OZNACENI_OKRAJ2 ?? "",
                                oz.MDB_OZNACENI_VCELY ?? "",
                                oz.MDB_OZNACENI_POZEMEK ?? "",
                                oz.PouzitiItems != null
                                    ? string.Join(' ', oz.PouzitiItems.Select(pi => string.Join(' ',
                                        pi.MDB_Pouziti_NazPriprU ?? "",
                                        pi.MDB_Pouziti_Plodina ?? "",
                                        pi.MDB_Pouziti_SkodCin ?? "",
                                        pi.MDB_Pouziti_Davkovani ?? "",
                                        pi.MDB_Pouziti_OchrLh ?? "",
                                        pi.MDB_Pouziti_Poznamka ?? "")))
                                    : "")))
                            : "";

                        // RemoveDiacritics and lowercasing are the same steps ApplyFilterAsync
                        // applies to the search words, so both sides compare alike.
                        return RemoveDiacritics(string.Join(' ', zaklad, oznaceni)).ToLowerInvariant();
                    });
        }

        #endregion

        #region List-part



        // Má smysl řešit jen pokud existují nějaké akční ceny...
        private bool ShowAkceColumn => _globalData.HasAkcniCeny;

        // === Pomocní helpery pro přítomnost skupin (1/2/3A/3B) ===
        private static bool Has1(OznaceniItem it) => it is not null && (!string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OP1) || !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OP2));
        private static bool Has2(OznaceniItem it) => it is not null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_POVRCH);
        private static bool Has3A(OznaceniItem it) => it is not null && (!string.IsNullOrWhiteSpace(it.MDB_OZNACENI_SVAH1) || !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_SVAH2));
        private static bool Has3B(OznaceniItem it) => it is not null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OKRAJ1);
        private static bool Has3C(OznaceniItem it) => it is not null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OKRAJ2);
        /// <summary>
        /// Group 3 is present when any of its sub-groups 3A, 3B or 3C has a value.
        /// </summary>
        private static bool Has3(OznaceniItem it) => Has3A(it) || Has3B(it) || Has3C(it);
        private static bool Has4(OznaceniItem it) => it is not null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_VCELY);
        private static bool Has5(OznaceniItem it) => it is not null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_POZEMEK);

        /// <summary>
        /// True when any of groups 1 to 5 has a non-blank value; a null item gives false.
        /// </summary>
        private static bool HasAnyRegulatory(OznaceniItem it) =>
            Has1(it) || Has2(it) || Has3(it) || Has4(it) || Has5(it);

        // === Jemné doplnění jednotek pro oddálkování (m) — jen pokud jednotka chybí ===
        private static string M(string s)
        {
            // Blank gives empty; otherwise the trimmed text gets " m" appended only when it has no
            // letter and does not end in m: "110" → "110 m", "10-20" → "10-20 m", "5 m" stays "5
            // m".
            if (string.IsNullOrWhiteSpace(s)) return string.Empty;
            var t = s.Trim();
            bool hasLetter = t.Any(char.IsLetter);
            bool endsWithM = t.EndsWith("m", StringComparison.OrdinalIgnoreCase);
            return (hasLetter || endsWithM) ? t : t + " m";
        }

        // === Sestavení textu „pilul“ dle požadavků ===
        private static string ChipVal1(OznaceniItem it)
        {
            // Např. "podzemní: 75 % · povrchové: 110 %" (jen to, co existuje)
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OP1)) parts.Add("podzemní: " + it.MDB_OZNACENI_OP1);
            if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OP2)) parts.Add("povrchové: " + it.MDB_OZNACENI_OP2);
            // Only present parts are joined with " · "; with neither value the result is empty.
            return string.Join(" · ", parts);
        }

        private static string ChipVal2(OznaceniItem it)
        {
            if (string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_POVRCH)) return string.Empty;
            return ": " + M(it.MDB_OZNACENI_POVRCH);                      // → "Povrchová voda: 75 % / 110 m"
        }

        private static string ChipVal3A(OznaceniItem it)
        {
            var parts = new List<string>();
            if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_SVAH1)) parts.Add(": " + M(it.MDB_OZNACENI_SVAH1));
            if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_SVAH2)) parts.Add(M(it.MDB_OZNACENI_SVAH2) ?? "");
            // The first part carries the ": " prefix and the second does not: SVAH1 "5" with SVAH2
            // "10" gives ": 5 m · 10 m", while SVAH2 "10" alone gives "10 m".
            return string.Join(" · ", parts);
        }

        private static string ChipVal3B(OznaceniItem it)
        {
            if (string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OKRAJ1)) return string.Empty;
            return "necíloví: " + M(it.MDB_OZNACENI_OKRAJ1);              // → "Necíloví slou.: 10 m"
        }

        private static string ChipVal3C(OznaceniItem it)
        {
            if (string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OKRAJ2)) return string.Empty;
            return "zranitelní: " + M(it.MDB_OZNACENI_OKRAJ2);            // → "Zranitelné skup.: 10 m"
        }

        private static string ChipVal4(OznaceniItem it)
        {
            if (string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_VCELY)) return string.Empty;
            return "včely: " + it.MDB_OZNACENI_VCELY;                   // → "Bio včely : 48 hod."
        }

        private static string ChipVal5(OznaceniItem it)
        {
            // Blank gives empty; "2" gives "max 2×".
            if (string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_POZEMEK)) return string.Empty;
            // Chceš značku „×“ u čísla (v hodnotě), label „Pozemek nejvýše“ u titulu:
            return "max " + it.MDB_OZNACENI_POZEMEK + "×";                    // "1×" / "2×"
        }

        // Pomocný HTML encoder pro obsah v TooltipContext
        private static string H(string s) => System.Net.WebUtility.HtmlEncode(s ?? string.Empty);


        /// <summary>
        /// One regulatory marker: Sel reads its raw value from a labelling item, Nadpis, CssKey and
        /// IconCss style the chip, TooltipHtmlFactory builds the tooltip HTML from the raw value,
        /// and the two flags steer RenderRegVal. Several definitions share a CssKey, such as both
        /// water zones under "1" and both slope rules under "3A".
        /// </summary>
        private sealed class RegDef
        {
            public Func<OznaceniItem, string> Sel { get; }
            public string Nadpis { get; }
            public string CssKey { get; }
            public string IconCss { get; }
            public bool AddMeters { get; }
            public bool ShowTimesX { get; }

            public Func<string, string> TooltipHtmlFactory { get; }

            public RegDef(
                Func<OznaceniItem, string> sel,
                string nadpis,
                string cssKey,
                string iconCss,
                Func<string, string> tooltipHtmlFactory,
                bool addMeters = false,
                bool showTimesX = false)
            {
                Sel = sel;
                Nadpis = nadpis;
                CssKey = cssKey;
                IconCss = iconCss;
                TooltipHtmlFactory = tooltipHtmlFactory;
                AddMeters = addMeters;
                ShowTimesX = showTimesX;
            }
        }

        // Přidejte ke stránkám (kam chcete dát regulaci); měli byste sdílet s Index.razor
        [Parameter] public bool RegChipsColored { get; set; } = true; // případně z CSS class / preferences

        // Všechny definice v PEVNÉM pořadí:
        private static readonly RegDef[] RegDefs = new[]
        {
    // 1) OP podzemní + povrchové
    new RegDef(
        sel: it => it.MDB_OZNACENI_OP1,
        nadpis: "PodzVoda",
        cssKey: "1",
        iconCss: "fas fa-shield-alt",
        tooltipHtmlFactory: raw =>
            "Ochranná pásma vod - <b>OP II.st. podzemní vody.</b>" +
            $"<div><b>{H(raw)}</b></div>",
        addMeters: false),       // hodnota už obsahuje % atd.

    new RegDef(
        sel: it => it.MDB_OZNACENI_OP2,
        nadpis: "PovrchVoda",
        cssKey: "1",
        iconCss: "fas fa-shield-alt",
        tooltipHtmlFactory: raw =>
            "Ochranná pásma vod - <b>OP II.st. povrchové vody.</b>" +
            $"<div><b>{H(raw)}</b></div>",
        addMeters: false),

    // 2) Povrchové vody (bez redukce, tryska)
    new RegDef(
        sel: it => it.MDB_OZNACENI_POVRCH,
        nadpis: "OrganPovrch",
        cssKey: "2",
        iconCss: "fas fa-water",
        tooltipHtmlFactory: raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, Bez redukce [tryska 50 %|75 %|90 %], " +
            "Vodní organismy, <b>Ochranná vzdálenost od povrchové vody. " +
            $"{H(M(raw))}</b>.",
        addMeters: true),        // doplní " m" pokud není

    // 3A) Svah 1/2 (bez redukce, tryska)
    new RegDef(
        sel: it => it.MDB_OZNACENI_SVAH1,
        nadpis: "VodSvah1",
        cssKey: "3A",
        iconCss: "fas fa-fish",
        tooltipHtmlFactory: raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, Bez redukce [tryska 50 %|75 %|90 %], " +
            "<b>Vodní organismy – Pozemek ( ≥ 30) svažující se k povrchovým vodám. Přípravek lze aplikovat pouze při použití vegetačního pásu o šířce nejméně " +
            $"{H(M(raw))} m.</b>",
        addMeters: true),

    new RegDef(
        sel: it => it.MDB_OZNACENI_SVAH2,
        nadpis: "VodSvah2",
        cssKey: "3A",
        iconCss: "fas fa-fish",
        tooltipHtmlFactory: raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, Bez redukce [tryska 50 %|75 %|90 %], " +
            "<b>Vodní organismy – Neaplikujte na svažitých pozemcích ( ≥ 30), jejichž okraje jsou vzdáleny od povrchových vod &lt; " +
            $"{H(M(raw))} m.</b>",
        addMeters: true),

    // 3B) Necílové, 3C) Zranitelní
    new RegDef(
        sel: it => it.MDB_OZNACENI_OKRAJ1,
        nadpis: "Necílové",
        cssKey: "3B",
        iconCss: "fas fa-leaf",
        tooltipHtmlFactory: raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, Bez redukce [tryska 50 %|75 %|90 %], " +
            "<b>Necílové rostliny/Necíloví členovci – Ochranná vzdálenost od okraje ošetřovaného pozemku " +
            $"{H(M(raw))}.</b>",
        addMeters: true),

    new RegDef(
        sel: it => it.MDB_OZNACENI_OKRAJ2,
        nadpis: "Obyvatel",
        cssKey: "3C",
        iconCss: "fas fa-user-shield",
        tooltipHtmlFactory: raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, Bez redukce [tryska 50 %|75 %|90 %], " +
            "<b>Zranitelná skupina obyvatel – Ochranná vzdálenost mezi hranicí ošetřené plochy od hranice oblasti využívané zranitelnými skupinami obyvatel (nesmí být menší než " +
            $"{H(M(raw))} m.</b>",
        addMeters: true),

    // 4) Včely
    new RegDef(
        sel: it => it.MDB_OZNACENI_VCELY,
        nadpis: "Včely",
        cssKey: "4",
        iconCss: "fas fa-bug",
        tooltipHtmlFactory: raw =>
            "<b>Riziko pro včely. " + $"{H(raw)}</b>",
        addMeters: false),

    // 5) Pozemek (nejvýše N×) – hezčí label rozlišíš v tooltipu
    new RegDef(
        sel: it => it.MDB_OZNACENI_POZEMEK,
        nadpis: "Pozemek",
        cssKey: "5",
        iconCss: "fas fa-seedling",
        tooltipHtmlFactory: raw =>
            "Podzemní voda/půdní organismy – <b>SPe 1: Za účelem ochrany (podzemní vody/půdních organismů) neaplikujte " +
            "tento přípravek vícekrát než " + $"{H(raw)} na stejném pozemku.</b>",
        addMeters: false,
        showTimesX: true)        // když hodnota obsahuje „1“ / „2“, chceme „4x“
};

        // Pomocník na vykreslení hodnoty dle def (i s meter/x a m doplňkem pro simple fieldy)
        static string RenderRegVal(RegDef def, string raw)
        {
            // Blank gives empty; everything else is trimmed first.
            if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
            var t = raw.Trim();

            // AddMeters is checked first, so a definition with both flags gets only the metre
            // rule: POVRCH "110" → "110 m", POZEMEK "2" → "2×", VCELY keeps its trimmed text.
            if (def.AddMeters) return M(t);                      // → " 75 % / 110 m" nebo "110 m"
            if (def.ShowTimesX) return t + "×";                  // → "4×"
            return t;
        }

        /// <summary>
        /// Package label such as "Balení 20 kg" with a non-breaking space before the unit; G29
        /// drops trailing zeros, so 20.000 prints as "20"; a count QtyHelpers.TryGetDecimal cannot
        /// read gives an empty string, and a blank unit leaves only the number.
        /// </summary>
        static string FormatPack(object? count, string unit)
        {
            if (!QtyHelpers.TryGetDecimal(count, out var n)) return string.Empty;

            // neřeší NumericBox; balení bývá kusové číslo (5 L, 20 kg, 4.5 kg)
            var amountText = n.ToString("G29", CultureInfo.CurrentCulture);

            // pokud je jednotka default, respektuj NBSP mezi číslem a jednotkou
            const string nbsp = "\u00A0";
            var unitPart = string.IsNullOrWhiteSpace(unit) ? "" : nbsp + unit;

            return $"Balení {amountText}{unitPart}";
        }

        //=================================================
        // jedinek dialog

        private static decimal GetPackSize(object? count)
        {
            // Unreadable, zero or negative counts all become 1, so callers can divide by the
            // result.
            if (!QtyHelpers.TryGetDecimal(count, out var n)) return 1m;
            return n > 0m ? n : 1m; // bez inkrementu; zamezí dělení 0
        }

        /// <summary>
        /// Splits on commas, semicolons, pipes, slashes, line breaks and tabs, then trims: "kg; l /
        /// bal" yields "kg", "l", "bal"; a piece of only spaces comes back as an empty string;
        /// blank input yields nothing.
        /// </summary>
        private static IEnumerable<string> SplitAltUnits(string? s)
        {
            if (string.IsNullOrWhiteSpace(s)) yield break;
            foreach (var raw in s.Split(new[] { ',', ';', '|', '/', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                yield return raw.Trim();
        }

        // Text pro bal. – např. "bal (10 kg)" nebo samotné "bal", když jde o 1 kus
        private string UnitText(ProductItem p, string code)
        {
            // Codes other than "bal", in any case, are returned as they are.
            if (!string.Equals(code, "bal", StringComparison.OrdinalIgnoreCase)) return code;

            // Pack size comes from PackToBase, then ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI, then 1,
            // and the base unit defaults to "ks": PackToBase 10 with base "kg" gives "bal (10
            // kg)", while a pack of 1 gives plain "bal".
            decimal pack = p?.PackToBase ?? p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1m;
            var baseU = p?.ZAKLADNI_Jednotka ?? "ks";
            return (pack == 1m) ? "bal" : $"bal ({pack:G29}" + "\u00A0" + baseU + ")";
        }


        // Jednotky skladáme v pořadí: základní → výchozí → alternativní. Základní je vždy v nabídce.
        private IEnumerable<UnitOption> GetUnitOptions(ProductItem p)
        {
            // The case-insensitive set keeps the first occurrence of each code, so base "l",
            // default "L" and alternatives "bal" and "l" give the options "l" and "bal". Only the
            // base option goes through UnitText, and the default option gets the " (výchozí)"
            // suffix.
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list = new List<UnitOption>();
            // 1) základní pier
            var baseU = p?.ZAKLADNI_Jednotka?.Trim() ?? "";
            if (!string.IsNullOrEmpty(baseU) && set.Add(baseU))
                list.Add(new UnitOption { Code = baseU, Text = UnitText(p, baseU) });



            // 2) výchozí – pokud se liší od základní
            var def = p?.VYCHOZI_Jednotka?.Trim();
            if (!string.IsNullOrEmpty(def) && set.Add(def))
                list.Add(new UnitOption { Code = def, Text = def + " (výchozí)" });

            // 3) alternativní – z csv v poli bez 'MDB_' (ne MDB_...)
            foreach (var alt in p?.AlternativniJednotky ?? Enumerable.Empty<string>())
            {
                var u = (alt ?? "").Trim();
                if (u.Length == 0) continue;
                if (set.Add(u))
                    list.Add(new UnitOption { Code = u, Text = u });
            }

            return list;
        }

        /// <summary>
        /// Code is the unit value; Text is what the picker shows.
        /// </summary>
        private sealed class UnitOption
        {
            public string Code { get; init; } = "";
            public string Text { get; init; } = "";
        }


        //Dynamické číslo – pro bal: displayed = baleni × celkem
        // Grid bude dynamický; při změně uložíme uživatelem zvolenou jednotu pro daný katalog
        private readonly Dictionary<string, string> _selectedUnitByKatalog = new(StringComparer.OrdinalIgnoreCase);

        // Kdykoli UI potřebuje jednotku: zvolená → výchozí → základní
        private string GetSelectedUnit(ProductItem p)
        => p?.SELECTED_Jednotka ?? p?.VYCHOZI_Jednotka ?? p?.ZAKLADNI_Jednotka ?? "ks";


        /// <summary>
        /// Remembers the trimmed code under the product's Katalog, or under "mdb:" plus EXTID_MDB
        /// when Katalog is blank; null products and blank codes are ignored.
        /// </summary>
        private async Task OnUnitChanged(ProductItem p, string newCode)
        {
            if (p == null || string.IsNullOrWhiteSpace(newCode)) return;

            var key = string.IsNullOrWhiteSpace(p.Katalog) ? $"mdb:{p.EXTID_MDB}" : p.Katalog;
            _selectedUnitByKatalog[key] = newCode.Trim();

            if (GRID_List is not null)
            {
                // KLÍČ: aby se znovu vykreslily SVÉ template sloupce v Syncfusion 30.x
                try
                {
                    await InvokeAsync(StateHasChanged);
                }
                catch
                {
                    // fallback
                    await GRID_List.Refresh();
                }
            }
            await InvokeAsync(StateHasChanged);
        }


        // Převod z základní jednotky do zvolené (pro cenu "za 1 <sel>")
        public static decimal QtyInSelectedEx(decimal qtyInBase, string? baseUnit, string? selected, decimal? packToBase)
        {
            // Normalizace: "Bal" → "bal" a labely typu "Balení" → kanonické kódy
            selected = C.NormalizeUnit(selected);
            // Both units go through C.NormalizeUnit before any comparison.
            baseUnit = C.NormalizeUnit(baseUnit);

            // Balení je virtuální jednotka – čte se z PackToBase (pokud > 0),
            // jinak se nechá beze změny (tj. nic nepřepočítáváme)
            if (selected.Equals("bal", StringComparison.OrdinalIgnoreCase))
            {
                // Package conversion divides by the pack size: 100 base units with PackToBase 20
                // give 5 packs; a missing or non-positive pack size leaves 100 unchanged.
                return packToBase > 0m ? qtyInBase / packToBase!.Value : qtyInBase;
            }

            // Normální převod base → selected pomocí C slovníku
            if (!TryGetFactor(baseUnit, selected, out var factBaseToSel))
                return qtyInBase; // fallback, když neznáme převod

            // With a known factor of 1000, 2 base units become 2000 selected units; an unknown
            // unit pair returns the quantity unconverted.
            return qtyInBase * factBaseToSel;
        }


        /// <summary>
        /// Re-rendering is left to the caller.
        /// </summary>
        private void OpenUnitDialog(ProductItem p)
        {
            UnitDialogItem = p;
            UnitDialogVisible = true;
        }

        /// <summary>
        /// Matches exactly "bal" ignoring case; blank is never a package.
        /// </summary>
        private static bool IsBaleni(string? u) =>
          !string.IsNullOrWhiteSpace(u) && u.Equals("bal", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// PackToBase when positive, otherwise the per-package count through GetPackSize, so the
        /// result is never zero or negative.
        /// </summary>
        private static decimal PackSizeBaseOf(ProductItem? p)
            => p?.PackToBase is > 0m ? p!.PackToBase!.Value
                                     : GetPackSize(p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI);

        // Výběr → základ
        private static decimal UnitsToBaseEx(decimal qtySel, string? baseUnit, string? selected, decimal packToBase)
            => IsBaleni(selected) ? qtySel * (packToBase > 0m ? packToBase : 1m)
             : TryGetFactor(baseUnit, selected, out var base2sel) && base2sel > 0m ? (qtySel / base2sel)
             : qtySel;

        // Základ → výběr (pro dopočty/labely)
        private static decimal BaseToUnitsEx(decimal qtyBase, string? baseUnit, string? selected, decimal packToBase)
            => IsBaleni(selected) ? (packToBase > 0m ? qtyBase / packToBase : qtyBase)
             : TryGetFactor(baseUnit, selected, out var base2sel) && base2sel > 0m ? (qtyBase * base2sel)
             : qtyBase;

        // Nejbližší násobek
        private static decimal CeilToMultiple(decimal value, decimal multiple)
        {
            // Rounds up to the next multiple: 23 with 5 gives 25, 20 stays 20, and a non-positive
            // multiple returns the value unchanged.
            if (multiple <= 0m) return value;
            var r = value % multiple;
            return r == 0m ? value : (value + (multiple - r));
        }

        /// <summary>
        /// Euclid's algorithm on absolute values, also for fractions: (12, 18) → 6, (1.5, 0.25) →
        /// 0.25; a zero argument returns the other one, and the loop stops after at most 64 steps.
        /// </summary>
        private static decimal GcdDecimal(decimal a, decimal b)
        {
            a = Math.Abs(a); b = Math.Abs(b);
            if (a == 0m) return b;
            if (b == 0m) return a;
            int guard = 0;
            while (b != 0m && guard++ < 64)
            {
                var t = a % b; a = b; b = t;
            }
            return a;
        }

        /// <summary>
        /// Whole numbers print without decimals, values exact to two places use up to two, and the
        /// rest are rounded to three: 5 → "5", 2.5 → "2.5", 1.2346 → "1.235", with the separator of
        /// the current culture.
        /// </summary>
        private static string Fmt3(decimal value)
        {
            // řeže na max. 2–3 des. místa (1, 3, 5, bez zbytečné nuly)
            if (decimal.Truncate(value) == value) return value.ToString("0", CultureInfo.CurrentCulture);
            if (decimal.Truncate(value * 100m) == value * 100m) return value.ToString("0.##", CultureInfo.CurrentCulture);
            return value.ToString("0.###", CultureInfo.CurrentCulture);
        }




        // Bez deklarace lokální funkce – čistě převod na kousky
        private int GetQtyBase_Objednat(ProductItem p)
        {
            if (!QtyHelpers.TryGetDecimal(p?.OBJEDNAVKAPOPTAVKA_Objednat, out var n))
                return 0;

            // Rounded half away from zero: 2.5 → 3, -2.5 → -3; unreadable values give 0.
            return (int)Math.Round(n, 0, MidpointRounding.AwayFromZero);
        }
        /// <summary>
        /// Writes the whole-number quantity into the order field.
        /// </summary>
        private void SetQtyBase_Objednat(ProductItem p, int v) => p.OBJEDNAVKAPOPTAVKA_Objednat = v;





        /// <summary>
        /// In the mobile layout there is no grid, so only the re-render happens.
        /// </summary>
        private async Task OnUnitPickerChanged(ProductItem a)
        {
            if (GRID_List is not null)
            {
                await GRID_List.Refresh(); // aby se přepočty v gridu ihned odrazily
                await GRID_List.RefreshColumnsAsync();
            }
            await InvokeAsync(StateHasChanged);

        }

        /// <summary>
        /// Converts the typed quantity from the selected unit to base units, passes it through
        /// C.NextValidIntegerSelectedQty, rounds that to a whole number in the selected unit and
        /// stores its base equivalent, rounded, as the offered quantity. Example with unit "bal"
        /// and pack 20: typing 3 gives 60 base units; if the call returns 3, the stored value is
        /// 60.
        /// </summary>
        private async Task OnQtySelChanged(ProductItem it, decimal selInt)
        {
            if (it is null) return;
            var baseU = it.ZAKLADNI_Jednotka ?? string.Empty;
            var unit = GetSelectedUnit(it);
            var pack = PackSizeBaseOf(it);

            decimal qtyBase = UnitsToBaseEx(selInt, baseU, unit, pack);
            var qtySel = (int)Math.Round(PRITENIX.DATA.C.NextValidIntegerSelectedQty(qtyBase, baseU, unit, pack), 0, MidpointRounding.AwayFromZero);
            qtyBase = UnitsToBaseEx(qtySel, baseU, unit, pack);

            it.OBJEDNAVKAPOPTAVKA_Nabidnout = (int)Math.Round(qtyBase, 0, MidpointRounding.AwayFromZero);

            if (GRID_List is not null) await GRID_List.Refresh();
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Opens the unit dialog only when switching is allowed for the row.
        /// </summary>
        private Task OnUnitTriggerClick(ProductItem p, bool canSwitch)
        {
            if (canSwitch)
                OpenUnitDialog(p);

            return Task.CompletedTask;
        }

        private Task OnUnitTriggerKeyDown(Microsoft.AspNetCore.Components.Web.KeyboardEventArgs e, ProductItem p, bool canSwitch)
        {
            if (!canSwitch) return Task.CompletedTask;

            // Enter or Space open it, as on a button; other keys are ignored.
            if (e.Key == "Enter" || e.Key == " ")
                OpenUnitDialog(p);

            return Task.CompletedTask;
        }


        #endregion

    }
}
