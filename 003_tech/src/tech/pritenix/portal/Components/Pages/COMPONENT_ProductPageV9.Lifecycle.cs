/*
 * Drives a product catalog page. Products are taken from shared global data by a filter bit,
 * ordered, indexed for search and filtered. They are shown either as a mobile list that grows in
 * batches or as a desktop grid whose expanded detail rows are kept when the page size changes.
 * OnInitializedAsync subscribes to change events on the global data and the page state, Dispose
 * unsubscribes, and the _disposed flag stops async continuations after teardown. A dismissible
 * info panel remembers the content the user closed as a SHA-256 signature in preferences, and file
 * handlers download, decrypt and unpack attachments for viewing.
 */
using Microsoft.AspNetCore.Components;
using Sentry;
using Microsoft.Maui.Storage;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using static System.Convert;
using PRITENIX.Paths;
using static PRITENIX.Paths.PathsService;
using Syncfusion.Blazor.Grids;
using Sentry.Protocol;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_ProductPageV9<TPageState> : ProductFunctionsComponentWithUnitChange, IDisposable where TPageState : IPage_default_product_base
{
    /// <summary>
    /// Page state supplied by the parent; most members check it for null, and OnInitializedAsync
    /// does nothing at all when it is missing.
    /// </summary>
    [Parameter] public TPageState _PageState { get; set; } = default!;

    /// <summary>
    /// The breakpoint name is compared case-insensitively, so "small" also selects the mobile
    /// layout; any other value, including null, means desktop.
    /// </summary>
    private bool IsMobileCatalog => string.Equals(_catalogBreakpoint, "Small", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Falls back to a fixed title when no detail item is open or its name is blank or whitespace.
    /// </summary>
    private string ProductDetailTitle
        => !string.IsNullOrWhiteSpace(_mobileDetailItem?.Pripravek)
            ? _mobileDetailItem!.Pripravek!
            : "Detail produktu";

    private bool HasInfoPanelContent
        => !string.IsNullOrWhiteSpace(_PageState?.InfoRow1)
           || !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);

    /// <summary>
    /// The panel shows only when at least one info row has text and the state flag is true; a true
    /// flag with both rows empty still hides it.
    /// </summary>
    private bool ShouldShowInfoPanel
        => HasInfoPanelContent && _PageState?.IsTopPanelVisible == true;

    private string InfoToggleLabel
        => ShouldShowInfoPanel ? "Skrýt informace" : "Zobrazit informace";

    /// <summary>
    /// The filter bit is part of the key, so each catalog category keeps its own dismissal; for
    /// example, bit 3 gives "welrovel.products.3.dismissed-info-signature".
    /// </summary>
    private string DismissedInfoPreferenceKey
        => $"welrovel.products.{_FiltracniBit}.dismissed-info-signature";

    /// <summary>
    /// Both counts read the same filtered list and return 0 when the state or the list is null,
    /// which caps the show-more calculations below.
    /// </summary>
    private int MobileFilteredCount => _PageState?.LIST_FilteredProductItems?.Count ?? 0;
    private int DesktopFilteredCount => _PageState?.LIST_FilteredProductItems?.Count ?? 0;
    private bool HasCatalogSearch => !string.IsNullOrWhiteSpace(_PageState?.SearchText);
    private string CatalogEmptyEyebrow => HasCatalogSearch ? "Výsledek hledání" : "Katalog produktů";
    private string CatalogEmptyTitle => HasCatalogSearch ? "Žádný produkt neodpovídá hledání" : "V katalogu nejsou žádné produkty";
    private string CatalogEmptyDescription => HasCatalogSearch
        ? "Pro zadaný výraz jsme v aktuálním katalogu nenašli žádný odpovídající produkt."
        : "Jakmile budou produkty pro tuto kategorii dostupné, zobrazí se na tomto místě.";
    private string? CatalogEmptyHint => HasCatalogSearch
        ? "Zkuste kratší výraz nebo hledejte podle názvu, katalogového čísla, účinné látky či výrobce."
        : null;
    private string CatalogEmptyIcon => HasCatalogSearch ? "fas fa-search" : "fas fa-leaf";

    /// <summary>
    /// Take limits the mobile list to the current batch, and a null filtered list becomes an empty
    /// collection so rendering never sees null.
    /// </summary>
    private IEnumerable<ProductItem> MobileVisibleProducts =>
        (_PageState?.LIST_FilteredProductItems ?? []).Take(_mobileVisibleCount);

    private async Task OnCatalogBreakpointChanged(Syncfusion.Blazor.BreakpointChangedEventArgs args)
    {
        // On switching to mobile, the grid reference is dropped and marked not ready, so later
        // grid calls skip it until a desktop grid binds again.
        if (IsMobileCatalog)
        {
            GRID_List = null;
            _isDesktopGridReady = false;
        }
        else if (GRID_List != null)
        {
            await GRID_List.RefreshColumnsAsync();
        }

        await InvokeAsync(StateHasChanged);
    }

    private void ShowMoreMobileProducts()
    {
        // Grows the visible count by one batch but never past the filtered count; for example, 20
        // shown, batch 20 and 35 filtered gives 35, and another click keeps 35.
        _mobileVisibleCount = Math.Min(MobileFilteredCount, _mobileVisibleCount + MobileBatchSize);
    }

    private async Task ShowMoreDesktopProducts()
    {
        var newPageSize = Math.Min(DesktopFilteredCount, _desktopVisibleCount + DesktopBatchSize);
        // Returns when everything is already shown, so the grid is not resized needlessly.
        if (newPageSize <= _desktopVisibleCount) return;
        var filteredProducts = _PageState?.LIST_FilteredProductItems;
        // Only expanded products that are still in the current filtered list are saved for
        // restore; rows the filter removed are dropped.
        var expandedProducts = _expandedDesktopProducts
            .Where(product => filteredProducts?.Contains(product) == true)
            .ToArray();
        if (expandedProducts.Length > 0)
        {
            _desktopDetailsPendingRestore = expandedProducts;
            // Detail events raised while the grid re-renders are ignored, so they cannot change
            // the tracked expanded set during the restore.
            _suppressDesktopDetailEvents = true;
        }
        _desktopVisibleCount = newPageSize;
        try
        {
            if (GRID_List != null)
                await GRID_List.UpdatePageSizeAsync(newPageSize);
            await InvokeAsync(StateHasChanged);
            // If RestoreDesktopDetailsAfterDataBound did not already take the pending set during
            // the re-render, the restore runs here directly.
            if (_desktopDetailsPendingRestore != null)
                await RestoreDesktopDetailsAfterDataBound();
        }
        finally
        {
            // The finally clears the pending set and the suppression even when a grid call throws,
            // so later expand and collapse events by the user are tracked again.
            _desktopDetailsPendingRestore = null;
            _suppressDesktopDetailEvents = false;
        }
    }

    private void OnDesktopDetailExpanded(DetailsExpandedEventArgs<ProductItem> args)
    {
        // Expanded rows are tracked as a set; events raised while suppressed are ignored.
        if (!_suppressDesktopDetailEvents && args.Data is not null)
            _expandedDesktopProducts.Add(args.Data);
    }

    private void OnDesktopDetailCollapsed(DetailsCollapsedEventArgs<ProductItem> args)
    {
        if (!_suppressDesktopDetailEvents && args.Data is not null)
            _expandedDesktopProducts.Remove(args.Data);
    }

    private void ToggleDesktopUsageGroup(OznaceniItem indication)
    {
        // HashSet.Add returns false when the group is already present, so one call toggles: an
        // absent group is added and a present one removed.
        if (!_expandedDesktopUsageGroups.Add(indication))
            _expandedDesktopUsageGroups.Remove(indication);
    }

    private async Task RestoreDesktopDetailsAfterDataBound()
    {
        // Records whether this is the first call since the grid was marked not ready, so the page
        // re-renders once to reflect that the grid is ready.
        var becameReady = !_isDesktopGridReady;
        _isDesktopGridReady = true;
        IReadOnlyList<ProductItem>? detailsToRestore;
        // Skips the restore when one is already running, nothing is pending, the list is empty or
        // there is no grid; the assignment inside the condition captures the pending list before
        // it is cleared.
        if (_restoringDesktopDetails
            || (detailsToRestore = _desktopDetailsPendingRestore) == null
            || detailsToRestore.Count == 0
            || GRID_List == null)
        {
            if (becameReady && !_disposed)
                await InvokeAsync(StateHasChanged);
            return;
        }

        // The pending set is cleared before awaiting, so a re-entrant call finds nothing pending
        // and cannot restore the rows twice.
        _desktopDetailsPendingRestore = null;
        _restoringDesktopDetails = true;
        try
        {
            // Everything is collapsed first, so the toggle call below expands each saved product
            // instead of collapsing one that stayed open.
            await GRID_List.CollapseAllDetailRowAsync();
            foreach (var product in detailsToRestore)
            {
                // Stops toggling once the component is disposed mid-loop.
                if (_disposed) break;
                await GRID_List.ExpandCollapseDetailRowAsync(product);
            }
        }
        finally
        {
            _restoringDesktopDetails = false;
            // Suppression is lifted here as well, so detail events are tracked again even when
            // this method is called on its own.
            _suppressDesktopDetailEvents = false;
        }
        if (becameReady && !_disposed) await InvokeAsync(StateHasChanged);
    }

    private Task OpenMobileUnitPicker(ProductItem item)
    {
        OpenUnitDialog(item);
        return InvokeAsync(StateHasChanged);
    }

    private Task OpenMobileProductDetail(ProductItem item)
    {
        _mobileDetailItem = item;
        // Incremented on every open, including reopening the same item.
        _mobileDetailVersion++;
        _mobileDetailVisible = true;
        return InvokeAsync(StateHasChanged);
    }

    private Task CloseProductDetail()
    {
        _mobileDetailVisible = false;
        return InvokeAsync(StateHasChanged);
    }

    private Task OnMobileQuantityChanged(ProductItem item)
    {
        // The row whose quantity changed becomes the selection, which GetCssClassForRowSelected
        // highlights.
        if (_PageState != null) _PageState.SELECTED_ProductItem = item;
        return InvokeAsync(StateHasChanged);
    }

    protected override async Task OnInitializedAsync()
    {
        // Without page state, nothing is initialised and no global-data subscription is made.
        if (_PageState is null) return;
        // The saved dismissal must be loaded before UpdateInfoPanelVisibility compares it with the
        // current content.
        _dismissedInfoSignature = LoadDismissedInfoSignature();
        // Only page states that raise PropertyChanged are watched, and the reference is kept so
        // Dispose can unsubscribe.
        if (_PageState is INotifyPropertyChanged infoState)
        {
            _infoState = infoState;
            _infoState.PropertyChanged += OnInfoStateChanged;
        }
        UpdateInfoPanelVisibility();
        // Each visit starts with an empty search and no selected product.
        _PageState.SearchText = string.Empty;
        if (_PageState.SELECTED_ProductItem != null)
        {
            _PageState.SELECTED_ProductItem = null;
        }

        IsLoading = true;                  
        IsLoading = true;                  
        
        // První render – okamžitě se ukáže LoadingComponent
        await InvokeAsync(StateHasChanged);

        // Dej Blazoru čas to skutečně vykreslit
        await Task.Yield();

        // Nyní teprve dlouhé operace
        await ReloadProductsFromGlobalDataAsync();

        IsLoading = false;                 // Skryje se LoadingComponent

        // Překresli stránku s daty a skrytým loaderem
        await InvokeAsync(StateHasChanged);

        // The global-data handler is attached only after loading and only if the component still
        // exists, so a component disposed during the load does not remain subscribed.
        if (!_disposed)
            _globalData.PropertyChanged += OnGlobalDataChanged;
    }

    private string GetCssClassForRowSelected(ProductItem item, ProductItem SelectedItem)
    {
        
        if (SelectedItem == null)
            return GetCssClassForRow(item);

        // A null row gets no class; otherwise rows are compared with the selection by catalog
        // number, not by reference, so a selection kept across a list rebuild still highlights its
        // row.
        if (item == null)
            return "";

        // pokud je to právě teď SELECTED_ProductItem ⇒ zvýrazni
        if (SelectedItem.Katalog == item.Katalog)
            return "highlighted-style";

        return GetCssClassForRow(item);
    }

    private string GetCssClassForRow(ProductItem item)
    {
        if (item == null) return "";
        // The row class comes from the item's Poradi value through PoradiToCssClass.
        return PoradiToCssClass(item.Poradi);
    }

    /// <summary>
    /// Handles the RowDataBound event of the grid component.
    /// </summary>
    public void RowDataBound(RowDataBoundEventArgs<ProductItem> args)
    {

        // Applied to each row as the grid binds it; unlike GetCssClassForRowSelected, this ignores
        // the selection.
        args.Row.AddClass([GetCssClassForRow(args.Data)]);
    }


    private async void OnGlobalDataChanged(object sender, PropertyChangedEventArgs e)
    {

        // A change in hub connection only needs a re-render.
        if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
        {
            await InvokeAsync(StateHasChanged);
        }

        // "Products" is matched as a literal name, and the reload goes through InvokeAsync so it
        // runs on the component's synchronisation context.
        if (e.PropertyName == "Products")
        {
            await InvokeAsync(ReloadProductsFromGlobalDataAsync);
        }
        // Promotional prices or a change of unit alter the displayed columns, so the columns are
        // refreshed before re-rendering.
        if (e.PropertyName is nameof(GlobalData.HasAkcniCeny) or nameof(GlobalData.SELECTED_Jednotka))
        {
            if (GRID_List != null)
                await GRID_List.RefreshColumnsAsync();
            await InvokeAsync(StateHasChanged);
        }
    }

    private void OnInfoStateChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only changes to the two info rows matter; all other property changes are ignored.
        if (e.PropertyName is not (nameof(IPage_default_product_base.InfoRow1)
                                or nameof(IPage_default_product_base.InfoRow2)))
        {
            return;
        }

        // The update and re-render are dispatched through InvokeAsync onto the component's
        // context; the task is discarded, so the handler does not wait for them.
        _ = InvokeAsync(() =>
        {
            UpdateInfoPanelVisibility();
            StateHasChanged();
        });
    }

    private void UpdateInfoPanelVisibility()
    {
        if (_PageState == null)
            return;

        // With both rows empty, the panel is hidden whatever dismissal is saved.
        if (!HasInfoPanelContent)
        {
            _PageState.IsTopPanelVisible = false;
            return;
        }

        // The hex signatures are compared ordinally, and the panel stays hidden only while the
        // current content equals the content that was dismissed.
        var dismissed = string.Equals(
            GetCurrentInfoSignature(),
            _dismissedInfoSignature,
            StringComparison.Ordinal);
        _PageState.IsTopPanelVisible = !dismissed;

        // Když se dostupný obsah změní, dočasné zavření pro starý obsah pozbývá smysl.
        if (!dismissed && !string.IsNullOrWhiteSpace(_dismissedInfoSignature))
        {
            // Both the field and the stored preference are cleared, so the old signature cannot
            // hide the panel if that content comes back later.
            _dismissedInfoSignature = null;
            RemoveDismissedInfoSignature();
        }
    }

    private string GetCurrentInfoSignature()
    {
        // Each row is trimmed, null becomes empty, and a U+001F separator joins them, so "ab"+"c"
        // and "a"+"bc" hash differently and changes only in surrounding whitespace do not count as
        // new content.
        var raw = $"{_PageState?.InfoRow1?.Trim() ?? string.Empty}\u001F{_PageState?.InfoRow2?.Trim() ?? string.Empty}";
        // Yields a 64-character uppercase hex SHA-256 string, so only a fixed-size fingerprint is
        // stored, not the text itself.
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw)));
    }

    private string? LoadDismissedInfoSignature()
    {
        try
        {
            // A missing key yields an empty string, which becomes null so callers treat it as
            // nothing dismissed.
            var signature = Microsoft.Maui.Storage.Preferences.Default.Get<string>(
                DismissedInfoPreferenceKey,
                string.Empty);
            return string.IsNullOrWhiteSpace(signature) ? null : signature;
        }
        catch (Exception ex)
        {
            // A storage failure is reported to Sentry and treated as no dismissal, so the panel
            // shows instead of the page failing.
            SentrySdk.CaptureException(ex);
            return null;
        }
    }

    private void SaveDismissedInfoSignature(string signature)
    {
        try
        {
            // Reads go through MAUI Preferences directly, while writes and removal go through
            // DismissedInfoPreferences with the same key; errors are reported without rethrowing,
            // so the panel still hides for this session.
            PRITENIX.Service.DismissedInfoPreferences.Set(DismissedInfoPreferenceKey, signature);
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
            PRITENIX.Service.DismissedInfoPreferences.Remove(DismissedInfoPreferenceKey);
        }
        catch (Exception ex)
        {
            SentrySdk.CaptureException(ex);
        }
    }

    private async Task ReloadProductsFromGlobalDataAsync()
    {
        if (_PageState == null) return;
        // The desktop grid is marked not ready because its data is about to be replaced; the
        // mobile list has no grid to wait for.
        if (!IsMobileCatalog)
            _isDesktopGridReady = false;

        // Keeps only products whose BitFilterUnlimited entry at this page's filter bit is true; a
        // null product list passes null on to the ordering.
        var products = _globalData.Products?
            .Where(product => product.BitFilterUnlimited[_FiltracniBit]);

        // A new collection ordered by Poradi, then Pripravek, then Katalog replaces the old list.
        _PageState.LIST_ProductItems = new ObservableCollection<ProductItem>(
            ProductCatalogOrdering.Standard(
                products,
                item => item.Poradi,
                item => item.Pripravek,
                item => item.Katalog));

        // The search index is rebuilt from the full list before filtering, so the filter searches
        // the new products.
        BuildSearchIndex(_PageState.LIST_ProductItems);

        await ApplyFilterAsync();

        if (GRID_List != null)
        {
            // The grid reloads its data without resetting persisted settings.
            await GRID_List.Refresh(resetPersistData: false);
        }
    }

    public Task OpenNabidka(ProductItem product)
    {
        // Only sets a flag on the product; nothing is awaited.
        product.OBJEDNAVKAPOPTAVKA_povolit_nabidku = true;
        return Task.CompletedTask;
    }

    public async Task ResetGridOrder()
    {
        // With no grid, the standard ordering is applied to the filtered list directly and the
        // mobile list goes back to its first batch.
        if (GRID_List == null)
        {
            if (_PageState?.LIST_FilteredProductItems != null)
            {
                _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(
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

        // Existing sorts are cleared before the default Poradi-then-Pripravek order is applied;
        // unlike the list ordering, Katalog is not used as a tie breaker here.
        await GRID_List.ClearSortingAsync();

        var defaultSorts = new List<SortColumn>
        {
            new SortColumn { Field = nameof(ProductItem.Poradi), Direction = SortDirection.Ascending },
            new SortColumn { Field = nameof(ProductItem.Pripravek), Direction = SortDirection.Ascending },
        };

        await GRID_List.SortColumnsAsync(defaultSorts);

        // Focus returns to the search box only on desktop.
        if (!IsMobileCatalog)
        {
            await FocusSearchAsync();
        }
    }

    public Task ToggleTopPanel()
    {
        if (_PageState == null) return Task.CompletedTask;

        // While the panel shows, toggling dismisses it and remembers the current content.
        if (ShouldShowInfoPanel)
            return DismissInfoPanel();

        // Showing the panel again clears any saved dismissal, so it also stays visible after a
        // reload; with no content it stays hidden.
        _dismissedInfoSignature = null;
        RemoveDismissedInfoSignature();
        _PageState.IsTopPanelVisible = HasInfoPanelContent;
        return InvokeAsync(StateHasChanged);
    }

    private Task DismissInfoPanel()
    {
        // Nothing is saved when the panel has no content, but the re-render still happens.
        if (_PageState != null && HasInfoPanelContent)
        {
            var signature = GetCurrentInfoSignature();
            _dismissedInfoSignature = signature;
            SaveDismissedInfoSignature(signature);
            _PageState.IsTopPanelVisible = false;
        }

        return InvokeAsync(StateHasChanged);
    }

    public Task ToggleFooterPanel()
    {
        if (_PageState != null) _PageState.IsFooterPanelVisible = !_PageState.IsFooterPanelVisible;
        return Task.CompletedTask;
    }

    public async Task POPTAVKA_Add_Nabidka_Async(ProductItem product, int amount)
    {
        // The filtered list is rebuilt after each change to an offer line.
        await POPTAVKA_ChangeLine_Nabidnout(product, amount);
        await ApplyFilterAsync();
    }

    public async Task POPTAVKA_Set_Nabidka_Async(ProductItem product, int amount)
    {
        await POPTAVKA_SetLine_Nabidnout(product, amount);
        await ApplyFilterAsync();
    }

    


    /// <summary>
    /// Called when a row in the product grid is deselected (Ctrl+click).
    /// </summary>
    public async Task List_OnRowDeselected(RowDeselectEventArgs<ProductItem> args)
    {
        // Deselects raised while detail rows are being restored are ignored.
        if (_suppressDesktopDetailEvents) return;
        // Deselecting a row toggles its detail row and clears the selection.
        var selected = args?.Data;
        if (selected != null)
            await GRID_List.ExpandCollapseDetailRowAsync(selected);


        _PageState.SELECTED_ProductItem = null;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Handler pro kliknutí na řádek v Syncfusion gridu
    /// </summary>
    public async Task List_OnRowSelected(RowSelectEventArgs<ProductItem> args)
    {
        if (_suppressDesktopDetailEvents) return;
        if (args?.Data == null) return;

        var selected = args.Data;
        var sCatKatalog = selected.Katalog;

        // The row's detail panel is toggled before the selection is stored; each await is followed
        // by a disposal check because the component may be gone by then.
        await GRID_List.ExpandCollapseDetailRowAsync(selected);
        if (_disposed)
            return;

        // Zpátky na UI vlákno
        _PageState.SELECTED_ProductItem = selected;
        await InvokeAsync(StateHasChanged);
        if (_disposed)
            return;

        // Počkej, než se input vykreslí
        await Task.Yield();
        if (_disposed)
            return;

        if (_disposed)
            return;

        // Pokud mezitím user výběr změnil, nepokračuj:
        if (_PageState.SELECTED_ProductItem != selected)
            return;

        // The focus target id is built from the catalog number, so a blank catalog number leaves
        // no input to focus.
        if (string.IsNullOrWhiteSpace(sCatKatalog))
            return;

        try
        {
            // The focus call is best-effort: any failure, such as the input not being rendered, is
            // swallowed.
            await _JSRuntime.InvokeVoidAsync("focusElementById", $"numericInput_{sCatKatalog}");
        }
        catch
        {
        }
    }


    /// <inheritdoc />
    public void Dispose()
    {
        // Set first, so async continuations already in flight stop before they touch the grid or
        // the state.
        _disposed = true;
        _globalData.PropertyChanged -= OnGlobalDataChanged;
        if (_infoState != null)
            _infoState.PropertyChanged -= OnInfoStateChanged;
        // Cancels a pending debounced search, whose TaskCanceledException is caught in
        // FilterGridSyncFusionAsync.
        _searchCts?.Cancel();
        _searchCts?.Dispose();
    }

    // ---- Search orchestration -----------------------------------------

    /// <summary>Programmatic refresh (no debounce): used after quote/basket edits.</summary>
    private Task ApplyFilterAsync()
        => ApplyFilterAsync(CancellationToken.None, Interlocked.Increment(ref _searchSeq));

    /// <summary>Search input handler with debounce; only the newest run applies its result.</summary>
    private async Task FilterGridSyncFusionAsync(Syncfusion.Blazor.Inputs.InputEventArgs args)
    {
        // The text is stored at once, while filtering waits for the debounce.
        _PageState.SearchText = args.Value?.ToString() ?? string.Empty;

        var cts = new CancellationTokenSource();
        // Swapping in a new source and cancelling the previous one restarts the delay on every
        // keystroke; three quick keystrokes leave only the last delay running.
        Interlocked.Exchange(ref _searchCts, cts)?.Cancel();
        // Each run gets a sequence number that is passed on to the filter.
        var mySeq = Interlocked.Increment(ref _searchSeq);

        try
        {
            var token = cts.Token;
            await Task.Delay(_searchDebounce, token);
            await ApplyFilterAsync(token, mySeq);
        }
        catch (TaskCanceledException)
        {
        }
        finally
        {
            // The shared field is cleared only if no newer search has replaced it, so a newer
            // source is not lost.
            if (ReferenceEquals(_searchCts, cts))
                _searchCts = null;
            cts.Dispose();
        }
    }

    /// <summary>
    /// Stáhne, dešifruje a zobrazí soubor položky (etiketa nebo obrázek galerie).
    /// </summary>
    public async Task DownloadAndOpenFileItem(FileItem item)
    {
        if (item == null) return;

        var fileItem     = item;
        // Every file type other than ETIKE is treated as an image; ETIKE files are shown as PDF.
        var isImage      = !string.Equals(item.FileType, "ETIKE", StringComparison.OrdinalIgnoreCase);
        // Leading zeros are trimmed from the name and sequence for display; for example, "00123"
        // and "002" become "123" and "2".
        var safeName     = isImage
                ? "Galerie " + item.OriginalName.TrimStart('0') + " " + item.Sequence.TrimStart('0')
                : "Etiketa " + item.OriginalName.TrimStart('0') + " " + item.Sequence.TrimStart('0');

        try
        {
            byte[] bytes;
            // In the browser the bytes come from DecryptAndExtractFileAsync; elsewhere the
            // encrypted file is cached in the files directory.
            if (System.OperatingSystem.IsBrowser())
            {
                bytes = await DecryptAndExtractFileAsync(fileItem);
            }
            else
            {
                var filesDir = _pathService.getFILESDirectory();

                // The MD5 is part of the cache file name, so changed content gets a new name and
                // is downloaded again.
                var sWebFilename   = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
                var sFilePAthAndNAme = Path.Combine(filesDir, sWebFilename);

                if (!File.Exists(sFilePAthAndNAme))
                {
                    var dl = await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(
                                sWebFilename, sFilePAthAndNAme, fileItem.MD5Content);

                    if (dl.Result == ReturnValues.ResultEnum__OK_Error.ERROR)
                    {
                        _toastService.ShowToast("Chyba",
                            "Nepovedlo se získat soubor, zkuste to později!");
                        return;
                    }
                }

                // Checked again because a download that is not reported as ERROR may still leave
                // no file.
                if (!File.Exists(sFilePAthAndNAme))
                {
                    _toastService.ShowToast("INFO",
                        "Soubor zatím není k dispozici, zkuste to později");
                    return;
                }
                // The hex SHA256 value is turned into the AES key bytes; the file is decrypted and
                // then unzipped.
                byte[] passwordFromApi = PRITENIX.U.HexStringToBytes(fileItem.SHA256);
                bytes = PRITENIX.U.UnzipArchive(PRITENIX.U.DecryptBytes_AES256(await File.ReadAllBytesAsync(sFilePAthAndNAme), passwordFromApi));
            }

            if (bytes is null || bytes.Length == 0)
            {
                _toastService.ShowToast("Chyba", "Soubor se nepodařilo otevřít.");
                return;
            }

            // Images get a MIME type guessed from the bytes and 1.25 as the last argument; PDFs
            // get 1.0.
            await FileViewer.ShowAsync(bytes, safeName, isImage ? PRITENIX.U.GuessImageMime(bytes) : "application/pdf", isImage ? 1.25 : 1.0);
        }
        catch (Exception ex)
        {
            // Any failure is reported to Sentry and shown as a generic toast instead of being
            // thrown.
            SentrySdk.CaptureException(ex);
            _toastService.ShowToast("Chyba", "Soubor se nepodařilo otevřít.");
        }
    }

    /// <summary>
    /// Stáhne, dešifruje, rozbalí an otevře první PDF navázané k položce.
    /// </summary>
    public async Task DownloadPdf(ProductItem item)
    {
        // Only the first attached PDF is used.
        if (item == null || item.pdf == null || item.pdf.Count ==0)
            return;

        var fileItem = item.pdf[0];
        var sFilesDir = _pathService.getFILESDirectory();                       // viz. PathsService
        var sWebFilename = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
        var sFilePAthAndNAme = Path.Combine(sFilesDir, sWebFilename);


        // The file is downloaded only when it is not cached; on an ERROR result a toast is shown
        // and the code goes on to the existence check below.
        if (!File.Exists(sFilePAthAndNAme))
        {
            var dl = await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(sWebFilename, sFilePAthAndNAme, fileItem.MD5Content);


            if (dl.Result == ReturnValues.ResultEnum__OK_Error.ERROR)
            {
                _toastService.ShowToast("Chyba", "Nepovedlo se získat soubor, zkuste to později!");
            }
        }

        // 2) Resolve the temporary file path.
        var tempDir = _pathService.getTempDirectory();                       // viz. PathsService
        // Every PDF is written to the same temp name, so opening another document overwrites the
        // previous one.
        var tempPath = Path.Combine(tempDir, "dokument.pdf");
        byte[] passwordFromApi = PRITENIX.U.HexStringToBytes(fileItem.SHA256);

        if (File.Exists(sFilePAthAndNAme))
        {
            var bytes = await File.ReadAllBytesAsync(sFilePAthAndNAme);
            var bytes_original = PRITENIX.U.UnzipArchive(PRITENIX.U.DecryptBytes_AES256(bytes, passwordFromApi));
            // The unpacked PDF is written out and then opened with UseShellExecute, which lets the
            // operating system pick its default handler for the file.
            await File.WriteAllBytesAsync(tempPath, bytes_original); 
            // 3) Otevřít soubor v aplikaci pro prohlížení PDF
            Process.Start(new ProcessStartInfo
            {
                FileName = tempPath,
                UseShellExecute = true
            });
        }
        else
        {
            _toastService.ShowToast("INFO", "Soubor zatím není k dispozici, zkuste to později");
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Získá Image(Etiketa|Stuktura) jako DataUrl pro inline zobrazení.
    /// </summary>
    private async Task<string> GetPreviewDataUrl(FileItem fileItem)
    {
        // MAUI (WinUI / Android / iOS)
        if (!System.OperatingSystem.IsBrowser())
        {
            // On non-browser platforms the call goes to the WINAPP variant before any null or type
            // check.
            return await GetPreviewDataUrl_WINAPP(fileItem);
        }

        // Null items and ETIKE label files return an empty string, meaning no inline preview.
        if (fileItem == null)
            return string.Empty;

        // Preview jen pro strukturu/galerii
        if (string.Equals(fileItem.FileType, "ETIKE", StringComparison.OrdinalIgnoreCase))
            return string.Empty;

        // Browser 
        var bytes = await DecryptAndExtractFileAsync(fileItem);
        if (bytes == null || bytes.Length == 0)
            return string.Empty;

        // The result is a data URL such as "data:<mime>;base64,…" that can be used directly as an
        // image source.
        var mime = PRITENIX.U.GuessImageMime(bytes);
        var b64 = Convert.ToBase64String(bytes);

        return $"data:{mime};base64,{b64}";
    }
}
