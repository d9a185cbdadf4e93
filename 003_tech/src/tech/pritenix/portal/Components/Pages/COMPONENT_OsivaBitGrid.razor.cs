/*
 * Lists the products from GlobalData whose BitFilterUnlimited bit at BitIndex is set, in a
 * Syncfusion grid on larger breakpoints or a batched card list on the Small breakpoint, with
 * debounced search, a unit picker dialog and a dismissible info panel. Data flows from
 * GlobalData.Products through ReloadProductsFromGlobalDataAsync into LIST_ProductItems, then
 * through BuildSearchIndex and ApplyFilterAsync into LIST_FilteredProductItems, which both the
 * grid and the cards read. The page state object comes from GlobalData, and its property changes
 * drive the info panel. Searches share _searchCts and _searchSeq, so only the newest search
 * publishes its result. OnInitializedAsync loads the list before it subscribes to GlobalData, and
 * Dispose removes both subscriptions and cancels any pending search.
 */
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.Service;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Storage;
using Sentry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using DismissedInfoPreferences = PRITENIX.Service.DismissedInfoPreferences;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class COMPONENT_OsivaBitGrid : ProductFunctionsComponentWithUnitChange, IDisposable
    {
        // SyncFusion Grid instance
        SfGrid<ProductItem> GRID_List = null!;

        // Provides reactive UI updates
        IPage_Osiva_State _PageState = null!;

        // Page state observed for changes of the info panel texts
        private INotifyPropertyChanged? _infoState;

        // Signature of the info panel content the user has dismissed
        private string? _dismissedInfoSignature;

        // Index of the category bit used to select products for this catalog
        [Parameter] public int BitIndex { get; set; }

        // TRUE while the product list is still loading or the page is logically busy.
        private bool IsLoading { get; set; } = true;

        // Injected JSRuntime used to call JS functions like focusElementById.
        [Inject] IJSRuntime _JSRuntime { get; set; } = null!;

        // Global cached data holder for reference info, products, partners, configuration
        [Inject] GlobalData _globalData { get; set; } = null!;

        // Injected NavigationManager - useful for navigating and reloading the app if needed
        [Inject] NavigationManager Navigation { get; set; } = null!;


        /* USER INTERFACE *************************************************************** */

        // múžeš zkrátit nebo prodloužit podle potřeby (250–300 ms je běžné)
        private readonly TimeSpan _searchDebounce = TimeSpan.FromMilliseconds(350);

        // Unikátní ID textboxu (bez pomlček, bezpečné pro JS)
        private string SearchBoxId { get; } = $"searchbox_{Guid.NewGuid():N}";

        // Key to ensure correct selection of grid refereshing modes during BP changes
        private string _bp = "Large";
        /// <summary>
        /// OnBpChanged changes this only when running in the browser, which makes a new grid per
        /// breakpoint; on the server the same grid is refreshed in place.
        /// </summary>
        private string _gridKey = "bp_Large"; // jiný klíč => nový SfGrid

        // Mobilní katalog – postupné zobrazování karet a detail položky
        private const int MobileBatchSize = 30;
        /// <summary>
        /// Number of cards shown on mobile. It is reset to one batch whenever the filtered list is
        /// replaced and grows one batch at a time in ShowMoreMobileProducts.
        /// </summary>
        private int _mobileVisibleCount = MobileBatchSize;
        private ProductItem? _mobileDetailItem;
        private bool _mobileDetailVisible;
        /// <summary>
        /// Incremented on every OpenMobileDetail, including for the same item, so its value changes
        /// each time a detail is opened.
        /// </summary>
        private int _mobileDetailVersion;

        // ---- Unit Dialog: typy a pomocné mapy ------------------------------------
        private sealed class UnitOption
        {
            public string Code { get; init; } = "";  // hodnota jednotky, která se přenese do SELECTED_Jednotka
            public string Text { get; init; } = "";  // zobrazený text v dialogu
        }

        /// <summary>
        /// True only for "bal" in any letter case; null, empty and whitespace give false.
        /// </summary>
        private static bool IsBaleni(string? u) => !string.IsNullOrWhiteSpace(u)
             && u!.Equals("bal", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Returns PackToBase when it is positive, otherwise the converted
        /// ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI. For example, PackToBase 0 with a count of 25 gives
        /// 25, and with both missing it gives 1.
        /// </summary>
        private static decimal PackSizeBaseOf(ProductItem? p)
        {
            var pb = p?.PackToBase;
            if (pb.HasValue && pb.Value > 0m) return pb.Value;
            return GetPackSize(p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI);
        }

        /// <summary>
        /// Any value that QtyHelpers.TryGetDecimal cannot read, or that is zero or negative,
        /// becomes 1, so the result is always greater than zero.
        /// </summary>
        private static decimal GetPackSize(object? count)
            => QtyHelpers.TryGetDecimal(count, out var d) && d > 0m ? d : 1m;




        // Zobrazení sloupce AKCE: skrýt celý sloupec, pokud v celém listu není žádná akční cena
        private bool ShowAkceColumn => _globalData.HasAkcniCeny;

        // Vyhledavaci box
        private int _searchSeq = 0;
        /// <summary>
        /// Set after the first automatic focus in OnAfterRenderAsync and never cleared, so the
        /// search box gets focus automatically only once.
        /// </summary>
        private bool _searchFocusedOnce = false;
        private SfTextBox? searchBoxRef;

        // Show catalog number in the header of the detail row
        bool ShowKatalogInDetailHeader { get; set; }

        // Show Ranost column in grid
        bool ShowRanostColumnInGrid { get; set; }

        // Show default unit column in grid
        bool ShowVJColumnInGrid { get; set; }



        /// <summary>
        /// Token source of the pending debounced search. Each keystroke replaces it, and it is null
        /// when no search is waiting.
        /// </summary>
        private CancellationTokenSource? _searchCts;

        // Velikost dávky při filtrování ve WASM
        private const int WasmChunkSize = 400;

        // Dialog state
        private bool UnitDialogVisible;
        /// <summary>
        /// Product whose unit is being chosen, with the code to preselect on the next line.
        /// </summary>
        private ProductItem? UnitDialogItem;
        private string? UnitDialogSelected;

        // ---------------------------------------------------------------------


        /* PROMENNE *************************************************************************** */

        #region PUBLIC PROPERTIES - UI binding and Blazor integration properties

        // Handles changes in bound global objects (like GlobalData)
        // triggered by hub events via GlobalData.NotifyPropertyChanged().
        // Updates UI only when relevant properties change.
        private async void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Event handler that dispatches on the changed property name; other properties are
            // ignored.
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
            {
                // Only update UI when connection state changed
                await InvokeAsync(StateHasChanged);
            }
            else if (e.PropertyName == nameof(GlobalData.Products))
            {
                // Pokud se reloadne cely catalog, je nutne nactit cerstve informace a predat je primo do PageState
                await InvokeAsync(ReloadProductsFromGlobalDataAsync);
            }
            else if (e.PropertyName == nameof(GlobalData.HasAkcniCeny)
                  || e.PropertyName == "SELECTED_Jednotka")
            {
                // re-render jakmile ostatni data z hubu nactu,aby se zobrazil korektni sloupec akci
                if (GRID_List is not null)
                    await GRID_List.RefreshColumnsAsync();
                await InvokeAsync(StateHasChanged);
            }
        }

        // Prepise/aktualizuje properties v _PageState podle hodnot z GlobalData
        private async Task ReloadProductsFromGlobalDataAsync()
        {
            // Without page state there is nowhere to store the list.
            if (_PageState is null)
                return;

            // Keeps only products whose bit at BitIndex is set, passes them to
            // ProductCatalogOrdering.Seeds with four key selectors, and replaces the whole
            // collection.
            _PageState.LIST_ProductItems = new ObservableCollection<ProductItem>(
                ProductCatalogOrdering.Seeds(
                    _globalData.Products?.Where(item => item.BitFilterUnlimited[BitIndex]),
                    item => item.Pripravek,
                    item => item.VyrobceItem?.Name,
                    item => item.Baleni,
                    item => item.Katalog
                        )
            );

            // Must run before filtering, because ApplyFilterAsync looks up each product's
            // searchable text by Katalog, and a product missing from the index never matches a
            // search.
            BuildSearchIndex(_PageState.LIST_ProductItems); // 1× při načtení katalogu

            // The parameterless overload takes a new sequence number, so any debounced search
            // still running with an older number will discard its result.
            await ApplyFilterAsync();

            if (GRID_List is not null)
                await GRID_List.Refresh();

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Restores the default order in one of two ways. With no grid (mobile), the filtered list
        /// is reordered in memory through Seeds; otherwise the grid sort is replaced.
        /// </summary>
        public async Task ResetGridOrder()
        {
            if (GRID_List is null)
            {
                // The first three fields match the columns that the grid path sorts by below.
                if (_PageState?.LIST_FilteredProductItems is not null)
                {
                    _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(
                        ProductCatalogOrdering.Seeds(
                            _PageState.LIST_FilteredProductItems,
                            item => item.Pripravek,
                            item => item.VyrobceItem?.Name,
                            item => item.Baleni,
                            item => item.Katalog));
                }

                // Returning to the first batch shows the top of the reordered list.
                _mobileVisibleCount = MobileBatchSize;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // Existing sorting is cleared first, so the three columns below become the only sort
            // keys.
            await GRID_List.ClearSortingAsync();
            var sortCols = new List<SortColumn>
        {
            new() { Field = "Pripravek", Direction = SortDirection.Ascending },
            new() { Field = "VyrobceItem.Name", Direction = SortDirection.Ascending },
            new() { Field = "Baleni", Direction = SortDirection.Ascending }
        };
            await GRID_List.SortColumnsAsync(sortCols);

            // Focusing would bring up the on-screen keyboard on a small screen, so this is done
            // only on the desktop layout.
            if (!IsMobileCatalog)
                await FocusSearchAsync();
        }

        /// <summary>
        /// Public method for focusing on the search textbox form another component
        /// </summary>
        public Task FocusSearchAsync()
        {
            // Calls the JavaScript function focusElementById with this instance's unique box id.
            return _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId).AsTask();
        }

        private bool IsSmall =>
               string.Equals(_bp, "Small", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Handles changes of the active breakpoint
        /// </summary>
        private async Task OnBpChanged(BreakpointChangedEventArgs e)
        {
            // The new breakpoint name must be stored before IsSmall is read.
            _bp = e.ActiveBreakpoint;

            if (IsSmall)
            {
                // Dropping the grid reference sends ResetGridOrder, the selection handlers and the
                // unit refresh down their grid-less paths.
                GRID_List = null!;
                // Keeps the visible count between one batch and the larger of the filtered count
                // and one batch. Visible 90 with 50 filtered gives min(90, 50) = 50; visible 10
                // with 5 filtered gives min(30, 30) = 30.
                _mobileVisibleCount = Math.Min(Math.Max(_mobileVisibleCount, MobileBatchSize), Math.Max(MobileFilteredCount, MobileBatchSize));
                await InvokeAsync(StateHasChanged);
                return;
            }

            // A changed _gridKey makes Blazor build a fresh SfGrid for the new breakpoint instead
            // of refreshing the existing one.
            if (IsWasm)
            {
                // WASM: klíčový trik = nový instance SfGrid bez await Refresh/RefreshColumnsAsync
                _gridKey = "bp_" + _bp;
                await InvokeAsync(StateHasChanged);
            }
            else
            {
                // SERVER: nechte původní API, které fungovalo dobře
                if (GRID_List is not null)
                {
                    // Refresh failures are swallowed so that the re-render below still runs.
                    try
                    {
                        await GRID_List.RefreshColumnsAsync();
                        await GRID_List.Refresh();
                    }
                    catch { /* diagnostika může obejít */ }
                }
                await InvokeAsync(StateHasChanged);
            }
        }

        private bool IsMobileCatalog => IsSmall;
        /// <summary>
        /// Gives 0 when there is no state or no filtered list.
        /// </summary>
        private int MobileFilteredCount => _PageState?.LIST_FilteredProductItems?.Count ?? 0;
        /// <summary>
        /// The first _mobileVisibleCount items of the filtered list, or none when there is no list.
        /// </summary>
        private IEnumerable<ProductItem> MobileVisibleProducts =>
            (_PageState?.LIST_FilteredProductItems ?? new ObservableCollection<ProductItem>())
            .Take(_mobileVisibleCount);
        /// <summary>
        /// Falls back to a fixed heading when the item has no usable Pripravek.
        /// </summary>
        private string MobileDetailTitle =>
            !string.IsNullOrWhiteSpace(_mobileDetailItem?.Pripravek)
                ? _mobileDetailItem.Pripravek!
                : "Detail osiva";

        /// <summary>
        /// Czech plural forms: 1 gives "položka", 2 to 4 give "položky", and everything else,
        /// including 0, gives "položek".
        /// </summary>
        private static string MobileCountLabel(int count) => count switch
        {
            1 => "1 položka",
            >= 2 and <= 4 => $"{count} položky",
            _ => $"{count} položek"
        };

        private void ShowMoreMobileProducts()
        {
            // Adds one batch, capped at the filtered count; with 30 of 45 shown, the next call
            // shows 45.
            _mobileVisibleCount = Math.Min(MobileFilteredCount, _mobileVisibleCount + MobileBatchSize);
        }

        private Task OpenMobileUnitPicker(ProductItem item)
        {
            // Opens the same unit dialog the grid uses; the render makes it appear.
            OpenUnitDialog(item);
            return InvokeAsync(StateHasChanged);
        }

        private Task OnMobileQuantityChanged(ProductItem item)
        {
            // On mobile, a quantity change marks the item as the selected product, the same as
            // selecting a grid row does.
            if (_PageState is not null)
                _PageState.SELECTED_ProductItem = item;
            return InvokeAsync(StateHasChanged);
        }

        private Task OpenMobileDetail(ProductItem item)
        {
            // The item is set and the version bumped before the flag, so the detail opens with the
            // new item.
            _mobileDetailItem = item;
            _mobileDetailVersion++;
            _mobileDetailVisible = true;
            return InvokeAsync(StateHasChanged);
        }

        private Task CloseMobileDetail()
        {
            _mobileDetailVisible = false;
            return InvokeAsync(StateHasChanged);
        }

        private bool HasInfoPanelContent =>
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow1) ||
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);

        /// <summary>
        /// Visible only when there is text and the state flag is on.
        /// </summary>
        private bool ShouldShowInfoPanel =>
            HasInfoPanelContent &&
            (_PageState?.IsTopPanelVisible ?? false);

        private string InfoToggleLabel =>
            ShouldShowInfoPanel ? "Skrýt informace" : "Zobrazit informace";

        /// <summary>
        /// Keyed by BitIndex, so each catalog remembers its own dismissal.
        /// </summary>
        private string DismissedInfoPreferenceKey =>
            $"welrovel.seeds.{BitIndex}.dismissed-info-signature";



        // Handles changes in InfoRow1/InfoRow2 so the info panel visibility
        // follows the current info texts.
        private void OnInfoStateChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only the two info texts affect panel visibility; other properties are ignored.
            if (e.PropertyName is not (nameof(IPage_Osiva_State.InfoRow1)
                                    or nameof(IPage_Osiva_State.InfoRow2)))
                return;

            // Runs on the component's dispatcher, because the event may come from any thread; the
            // returned task is not awaited.
            _ = InvokeAsync(() =>
            {
                UpdateInfoPanelVisibility();
                StateHasChanged();
            });
        }

        /// <summary>
        /// Decides visibility from the current texts and the stored dismissal. With no text the
        /// panel is hidden; otherwise it is hidden only if the dismissed signature equals the
        /// current one.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            if (_PageState is null)
                return;

            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            var isDismissedForCurrentContent = string.Equals(
                GetCurrentInfoSignature(),
                _dismissedInfoSignature,
                StringComparison.Ordinal);

            _PageState.IsTopPanelVisible = !isDismissedForCurrentContent;

            // The texts differ from what was dismissed, so the old dismissal is dropped from
            // memory and storage, and a later dismissal records the new texts.
            if (!isDismissedForCurrentContent && !string.IsNullOrWhiteSpace(_dismissedInfoSignature))
            {
                _dismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        private string GetCurrentInfoSignature()
        {
            // Trimmed rows are joined by the U+001F control character, so "ab" + "c" and "a" +
            // "bc" hash differently, while leading or trailing spaces do not change the signature.
            var source = $"{_PageState?.InfoRow1?.Trim() ?? string.Empty}\u001F{_PageState?.InfoRow2?.Trim() ?? string.Empty}";
            var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(source));
            return Convert.ToHexString(bytes);
        }

        private string? LoadDismissedInfoSignature()
        {
            try
            {
                // The empty default and whitespace both map to null, meaning nothing was
                // dismissed.
                var signature = Preferences.Default.Get(DismissedInfoPreferenceKey, string.Empty);
                return string.IsNullOrWhiteSpace(signature) ? null : signature;
            }
            catch (Exception ex)
            {
                // If the read fails, the error goes to Sentry and the panel behaves as if nothing
                // was dismissed.
                SentrySdk.CaptureException(ex);
                return null;
            }
        }

        private void SaveDismissedInfoSignature(string signature)
        {
            try
            {
                // Storage errors go to Sentry; the in-memory signature still applies for this
                // session.
                DismissedInfoPreferences.Set(DismissedInfoPreferenceKey, signature);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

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
        /// Method for toggling TOP panel visibility
        /// </summary>
        public Task ToggleTopPanel()
        {
            // When the panel is shown, the toggle dismisses it and persists the signature.
            // Otherwise it clears any dismissal and shows the panel only if there is text.
            if (_PageState is null)
                return Task.CompletedTask;

            if (ShouldShowInfoPanel)
                return DismissInfoPanel();

            _dismissedInfoSignature = null;
            RemoveDismissedInfoSignature();
            _PageState.IsTopPanelVisible = HasInfoPanelContent;
            return InvokeAsync(StateHasChanged);
        }

        private Task DismissInfoPanel()
        {
            // With no text there is nothing to dismiss, so only a render is requested.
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
        /// Method for toggling bottom panel visibility
        /// </summary>
        public Task ToggleFooterPanel()
        {
            // The flag is flipped without requesting a render here.
            if (_PageState is not null)
                _PageState.IsFooterPanelVisible = !_PageState.IsFooterPanelVisible;
            return Task.CompletedTask;
        }

        #endregion PUBLIC PROPERTIES - UI binding and Blazor integration properties

        #region CLASS LIFECYCLE
        protected override async Task OnInitializedAsync()
        {
            // The state object comes from GlobalData, so it is shared with the rest of the app,
            // and the lists stored on it outlive this component.
            _PageState = _globalData._Page_Osiva_State;
            // Returns without loading and without subscribing; IsLoading keeps its initial true.
            if (_PageState is null)
                return;

            // Loaded before UpdateInfoPanelVisibility, so texts dismissed in an earlier session
            // stay hidden.
            _dismissedInfoSignature = LoadDismissedInfoSignature();

            if (_PageState is INotifyPropertyChanged infoState)
            {
                _infoState = infoState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }

            UpdateInfoPanelVisibility();

            // Clears the search and selection so the first filter run publishes the whole list.
            _PageState.SearchText = string.Empty;
            _PageState.SELECTED_ProductItem = null;

            // Renders the loading state and yields, so it can appear before the list is built.
            IsLoading = true;
            await InvokeAsync(StateHasChanged);
            await Task.Yield();

            await ReloadProductsFromGlobalDataAsync();

            IsLoading = false;
            await InvokeAsync(StateHasChanged);

            // Subscribes only after the first load, so hub changes cannot start a reload during
            // it, and only if Dispose did not run during the awaits above.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Waits until loading has finished, and focuses only once.
            if (IsLoading || _searchFocusedOnce)
                return;

            if (!IsSmall)   // <-- JEN mimo malé breakpointy
            {
                _searchFocusedOnce = true;
                await _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId);
            }
        }

        private bool _disposed;

        public void Dispose()
        {
            // OnInitializedAsync reads this flag so it does not subscribe after disposal.
            _disposed = true;
            _globalData.PropertyChanged -= OnGlobalDataChanged;

            if (_infoState is not null)
                _infoState.PropertyChanged -= OnInfoStateChanged;

            // Cancels the pending debounce; that call's finally block also disposes its own token
            // source.
            _searchCts?.Cancel();
            _searchCts?.Dispose();
        }
        #endregion CLASS LIFECYCLE

        /* VYHLEDAVANI - SEARCH BOX *************************************************************** */
        #region SEARCH TEXTBOX

        private async Task FilterGridSyncFusionAsync(InputEventArgs args)
        {
            if (_PageState is null) return;

            // The text is stored at once, so the box and the state agree even before the filter
            // runs.
            _PageState.SearchText = args.Value?.ToString() ?? string.Empty;

            // 1) mrknout předchozí debounce (kdyby běžel)
            var newCts = new CancellationTokenSource();
            // Installs the new token source atomically and cancels the old one, which makes the
            // earlier call's delay throw and end without filtering.
            var oldCts = Interlocked.Exchange(ref _searchCts, newCts);
            oldCts?.Cancel();

            var cts = newCts; // lokální jistota
            // The sequence number lets ApplyFilterAsync drop results once a newer search has
            // started.
            var mySeq = Interlocked.Increment(ref _searchSeq);

            try
            {
                // 2) debounce – rychlé psaní se rozmyje
                await Task.Delay(_searchDebounce, cts.Token);

                // 3) apply filter (token i seq = „poslední vyhrává“)
                await ApplyFilterAsync(cts.Token, mySeq);
            }
            catch (TaskCanceledException)
            {
                // Ignorujeme – novější zadání toto vyhledávání přerušilo
            }
            finally
            {
                // úklid jen pokud nás v mezičase nikdo nepřepsal novým CTS
                if (ReferenceEquals(_searchCts, cts))
                    _searchCts = null;
                // Each call disposes only the token source it created; the shared field is cleared
                // only if it still points to that source.
                cts.Dispose();
            }
        }

        /// <summary>
        /// Used for reloads: there is no cancellation, but it takes a new sequence number that
        /// makes older searches stale.
        /// </summary>
        private Task ApplyFilterAsync()
       => ApplyFilterAsync(CancellationToken.None, Interlocked.Increment(ref _searchSeq));

        /// <summary>
        /// A runSeq of -1 turns off the staleness check; cancellation is still respected.
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct, int runSeq)
        {
            if (_PageState == null || _PageState.LIST_ProductItems == null)
                return;

            // Every filter run clears the selection, so a selected row that the new filter removed
            // is never left selected.
            _PageState.SELECTED_ProductItem = null;

            // The query gets the same normalization as the index text. Words split on spaces, and
            // a product matches only if its text contains every word: "Kws 25" needs both "kws"
            // and "25".
            var normalizedSearch = U.RemoveDiacritics(_PageState?.SearchText)?.ToLowerInvariant() ?? "";
            var searchWords = normalizedSearch.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => w.ToLowerInvariant()).ToArray();

            ObservableCollection<ProductItem> source = _PageState.LIST_ProductItems;

            // An empty query publishes a copy of the whole list, unless this run is already stale.
            if (searchWords.Length == 0)
            {
                if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq)) return;
                _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(source);
                _mobileVisibleCount = MobileBatchSize;
                await InvokeAsync(StateHasChanged);
                return;
            }

            List<ProductItem> filtered;

            // On the server the scan runs on the thread pool and checks the token per item.
            // Cancellation leaves the previous result in place.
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

                            // Products without a Katalog, or missing from the index, never match.
                            if (string.IsNullOrWhiteSpace(p.Katalog) || !_searchIndexByKatalog.TryGetValue(p.Katalog, out var text))
                                return false;

                            for (int i = 0; i < searchWords.Length; i++)
                                if (!text.Contains(searchWords[i]))
                                    return false;

                            return true;
                        }).ToList();
                    }, ct);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
            else
            {
                // The browser has a single thread, so the scan runs in chunks of 400 and waits for
                // the next frame between them. For 1000 products the chunks are 0–399, 400–799 and
                // 800–999, with three waits.
                var list = source.ToList();
                filtered = new List<ProductItem>(Math.Min(list.Count, 256));

                for (int i = 0; i < list.Count; i += WasmChunkSize)
                {
                    // Checked before each chunk, so a newer keystroke stops a long scan part way
                    // through.
                    if (ct.IsCancellationRequested) return;
                    if (runSeq != -1 && runSeq != _searchSeq) return;

                    var end = Math.Min(i + WasmChunkSize, list.Count);

                    for (int j = i; j < end; j++)
                    {
                        var p = list[j];
                        if (string.IsNullOrWhiteSpace(p.Katalog) || !_searchIndexByKatalog.TryGetValue(p.Katalog, out var text))
                            continue;

                        bool ok = true;
                        for (int k = 0; k < searchWords.Length; k++)
                        {
                            if (!text.Contains(searchWords[k]))
                            { ok = false; break; }
                        }
                        if (ok) filtered.Add(p);
                    }

                    await WaitNextFrameAsync();
                }
            }

            // Final check before publishing, because a newer search may have started during the
            // last wait or the background scan.
            if (ct.IsCancellationRequested) return;
            if (runSeq != -1 && runSeq != _searchSeq) return;

            _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(filtered);
            // A new result starts again at the first batch of mobile cards.
            _mobileVisibleCount = MobileBatchSize;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Errors from the JavaScript call, such as a disconnect or disposal, are ignored, so the
        /// wait never stops the filter. The yield runs in every case.
        /// </summary>
        private async ValueTask WaitNextFrameAsync()
        {
            try { await _JSRuntime.InvokeVoidAsync("waitNextFrame"); }
            catch (ObjectDisposedException) { }
            catch (JSDisconnectedException) { }
            catch (JSException) { }

            await Task.Yield();
        }

        /// <summary>
        /// True only when running in the browser (WebAssembly).
        /// </summary>
        private static bool IsWasm => OperatingSystem.IsBrowser();

       
        /// <summary>
        /// Normalized searchable text for each product, keyed by Katalog and replaced as a whole on
        /// each reload.
        /// </summary>
        private Dictionary<string, string> _searchIndexByKatalog = new();
        private void BuildSearchIndex(IEnumerable<ProductItem> items)
        {
            // Products without a Katalog are skipped. DistinctBy keeps the first product for each
            // Katalog, so ToDictionary never sees a duplicate key, and later duplicates are found
            // through the first one's text.
            _searchIndexByKatalog = (items ?? Enumerable.Empty<ProductItem>())
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.Katalog))
                .DistinctBy(p => p.Katalog)
                .ToDictionary(
                    p => p.Katalog ?? string.Empty,  // klíč = kód (unikát)
                    p => {
                        // Name, manufacturer, Katalog, Baleni, string01, both notes and
                        // CenaKomponenty form the searchable text, joined with spaces.
                        ReadOnlySpan<string> parts =
                        [
                            p?.Pripravek ?? "",
                            p?.VyrobceItem?.Name ?? "",
                            p?.Katalog ?? "",
                            p?.Baleni ?? "",
                            p?.string01 ?? "",
                            p?.Poznamka1 ?? "",
                            p?.Poznamka2 ?? "",
                            p?.CenaKomponenty.ToString() ?? ""
                        ];
                        // Uses the same normalization as the query, so matching is a plain
                        // substring test on both sides.
                        return U.RemoveDiacritics(string.Join(' ', parts)).ToLowerInvariant();
                    }
                );
        }

        /// <summary>
        /// Collapses the detail row that selection expanded, then clears the selection.
        /// </summary>
        public async Task List_OnRowDeselected(RowDeselectEventArgs<ProductItem> args)
        {
            if (args?.Data is not null && GRID_List is not null)
                await GRID_List.ExpandCollapseDetailRowAsync(args.Data);

            _PageState.SELECTED_ProductItem = null;
            await InvokeAsync(StateHasChanged);
        }


        #endregion SEARCH TEXTBOX


        // Grid category styling and format of big numbers
        private string GetCssClassForRowSelected(ProductItem item, ProductItem? SelectedItem)
        {
            // Without a selection every row gets its category class; the selected row is matched
            // by Katalog, not by reference.
            if (SelectedItem == null) return GetCssClassForRow(item);
            if (item == null) return "";

            if (SelectedItem.Katalog == item.Katalog)
                return "highlighted-style"; // tvůj "outline"


            return GetCssClassForRow(item);
        }

        /// <summary>
        /// The class comes from the item's Poradi through PoradiToCssClass; a null item gets no
        /// class.
        /// </summary>
        private string GetCssClassForRow(ProductItem item)
            => (item != null) ? PoradiToCssClass(item.Poradi) : "";

        /// <summary>
        /// Applied when each row binds, so every row carries its category class.
        /// </summary>
        public void RowDataBound(RowDataBoundEventArgs<ProductItem> args)
            => args.Row?.AddClass(new[] { GetCssClassForRow(args.Data) });

        private void OnQueryCellInfo(QueryCellInfoEventArgs<ProductItem> args)
        {
            // Only cells of the unit column get the col-mj class.
            if (args?.Column?.Field == "SELECTED_Jednotka" && args.Cell is not null)
                args.Cell.AddClass(new[] { "col-mj" });
        }

        /// <summary>
        /// Expands the detail row, records the selection, renders, then focuses the detail's
        /// quantity input with the id "numericInput_" plus the Katalog. The 50 ms delay gives the
        /// detail time to reach the DOM.
        /// </summary>
        public async Task List_OnRowSelected(RowSelectEventArgs<ProductItem> args)
        {
            if (args?.Data is null || GRID_List is null)
                return;

            // 1) Syncfusion toggle detail row (musí projet grid)
            await GRID_List.ExpandCollapseDetailRowAsync(args.Data);

            // 2) Pokud je tvůj state na gridu nezávislý, ulož i natvrdo
            _PageState.SELECTED_ProductItem = args.Data;

            // 3) Refresh UI
            await InvokeAsync(StateHasChanged);

            // 4) Focus na numeric input po renderu detailu
            await Task.Delay(50); // malá rezerva na DOM
            await _JSRuntime.InvokeVoidAsync("focusElementById", "numericInput_" + args.Data.Katalog);
        }




        #region UNIT PICKER DIALOG

        /// <summary>
        /// Builds the options in this order: base unit, default unit marked "(výchozí)", then
        /// alternatives. Codes are trimmed, empties dropped and duplicates skipped without regard
        /// to case, so the first one wins. A base "kg", a default "KG" and alternatives "bal" and
        /// "kg" give kg, then bal.
        /// </summary>
        private IEnumerable<UnitOption> GetUnitOptions(ProductItem? p)
        {
            // Only "bal" gets annotated with its pack ratio. G29 drops trailing zeros and a
            // non-breaking space joins the number to the unit, so a ratio of 25.000 with a base of
            // kg shows "bal (25 kg)". A ratio of 1 shows just "bal".
            static string Text(ProductItem? p, string code)
            {
                if (string.Equals(code, "bal", StringComparison.OrdinalIgnoreCase))
                {
                    var ratio = p?.PackToBase ?? p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1m;
                    var baseUnit = p?.ZAKLADNI_Jednotka ?? "ks";
                    return ratio != 1m ? $"{"bal"} ({ratio:G29}\u00A0{baseUnit})" : "bal";
                }
                return code;
            }

            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list = new List<UnitOption>();

            // The base unit goes through Text, so a base unit of "bal" also shows its ratio.
            var baseUnit = p?.ZAKLADNI_Jednotka?.Trim() ?? "";
            if (!string.IsNullOrEmpty(baseUnit) && seen.Add(baseUnit))
                list.Add(new UnitOption { Code = baseUnit, Text = Text(p, baseUnit) });   // ZÁKLADNÍ (bez "(výchozí)")

            var def = p?.VYCHOZI_Jednotka?.Trim();
            if (!string.IsNullOrEmpty(def) && seen.Add(def))
                list.Add(new UnitOption { Code = def, Text = def + " (výchozí)" });      // VÝCHOZÍ hned za základní

            // Alternatives come last; null entries become empty and are skipped.
            foreach (var alt in p?.AlternativniJednotky ?? Enumerable.Empty<string>()) // ALTERNATIVNÍ až na konec
            {
                var u = (alt ?? "").Trim();
                if (u.Length > 0 && seen.Add(u))
                    list.Add(new UnitOption { Code = u, Text = u });
            }

            return list;
        }


        /// <summary>
        /// The preselected unit comes from GetSelectedUnit for the product.
        /// </summary>
        private void OpenUnitDialog(ProductItem p)
        {
            UnitDialogItem = p;
            UnitDialogSelected = GetSelectedUnit(p);
            UnitDialogVisible = true;
        }

        private async Task SelectUnitAndClose(string code)
        {
            // Blank codes and a missing item are ignored, and the dialog stays open.
            if (UnitDialogItem is null || string.IsNullOrWhiteSpace(code)) return;
            UnitDialogSelected = code.Trim();
            // Writes the trimmed code straight onto the product, so the grid and the cards show it
            // after the refresh.
            UnitDialogItem.SELECTED_Jednotka = UnitDialogSelected;

            // zavřít dialog + pro jistotu refresh gridu/sloupců
            UnitDialogVisible = false;
            // On mobile there is no grid, so only the render below runs.
            if (GRID_List is not null)
            {
                await GRID_List.Refresh();
                await GRID_List.RefreshColumnsAsync();
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Refreshes grid rows and then columns after a unit change, then re-renders; without a
        /// grid it only re-renders.
        /// </summary>
        private async Task OnUnitChanged(ProductItem p)
        {
            if (GRID_List is not null)
            {
                await GRID_List.Refresh();
                await GRID_List.RefreshColumnsAsync(); // pokud máte cenové/jednotkové sloupce jako šablony, nechte
            }
            await InvokeAsync(StateHasChanged);
        }

        #endregion
    }
}
