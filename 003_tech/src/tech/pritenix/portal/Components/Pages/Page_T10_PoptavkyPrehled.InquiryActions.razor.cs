/*
 * Backs the inquiry overview page: on start it binds the shared page state, copies the active
 * company's inquiries into it, builds a lowercase search index keyed by POHODA_POPTAVKA_ID and
 * publishes a filtered list for the grid. Typed search text is debounced and stamped with a
 * sequence number, so only the newest run may replace LIST_FilteredItems. A top info panel can be
 * dismissed; the dismissal is remembered as a SHA-256 signature of its text and saved to device
 * preferences, so the panel returns only when the text changes. Customer and OZ actions change
 * inquiry state through the SignalR service or pass the inquiry to the order page. Dispose cancels
 * pending work and removes the event handlers added during initialization.
 */
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor.Grids;

using Syncfusion.Blazor.Inputs;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages
{

    public partial class Page_T10_PoptavkyPrehled : ProductFunctionsComponent_v2 , IDisposable
    {
        /// <summary>
        /// True when running in the browser; ApplyFilterAsync then filters in chunks on the calling
        /// thread, with a frame wait between chunks, instead of using Task.Run.
        /// </summary>
        static bool IsWasm => OperatingSystem.IsBrowser();
        /// <summary>
        /// Awaits the JS function "waitNextFrame"; the WASM filter loop calls it after every chunk
        /// so the UI can render and a newer search can raise _searchSeq before the next chunk
        /// starts.
        /// </summary>
        ValueTask WaitNextFrameAsync() => _JSRuntime.InvokeVoidAsync("waitNextFrame");
        /// <summary>
        /// Passes the timeout, 16 by default, to the JS function "waitIdle".
        /// </summary>
        ValueTask WaitIdleAsync(int timeout = 16) => _JSRuntime.InvokeVoidAsync("waitIdle", timeout);


        /// <summary>
        /// A null value becomes an empty string, so the confirm step never reads a null public
        /// comment.
        /// </summary>
        void OnPublicInput(TextAreaInputEventArgs args)
        {
            // Pokud uživatel změní text, uložím si aktuální stav do DraftBacku, co bude nově v textboxu
            this.OZCommentPublic = args.Value ?? string.Empty;
        }

        /// <summary>
        /// Same as the public handler, but for the internal comment; null becomes an empty string.
        /// </summary>
        void OnInternalInput(TextAreaInputEventArgs args)
        {
            // Pokud uživatel změní text, uložím si aktuální stav do DraftBacku
            this.OZCommentInternal = args.Value ?? string.Empty;
        }

        /// <summary>
        /// Ordinal comparison with csKopiePoptavky; every ConfirmationDialog* property below
        /// switches between the copy variant and the generic confirm variant on this one flag.
        /// </summary>
        bool IsCopyConfirmation => string.Equals(confirmationMessage, csKopiePoptavky, StringComparison.Ordinal);

        /// <summary>
        /// For a copy confirmation this gives "order-flow-dialog order-flow-dialog--confirm
        /// order-flow-dialog--danger"; otherwise the danger class is left off.
        /// </summary>
        string ConfirmationDialogCssClass => "order-flow-dialog order-flow-dialog--confirm" + (IsCopyConfirmation ? " order-flow-dialog--danger" : string.Empty);

        string ConfirmationDialogTitle => IsCopyConfirmation ? "Vytvořit kopii poptávky" : "Potvrdit akci";

        string ConfirmationDialogIconCss => IsCopyConfirmation ? "fas fa-copy" : "fas fa-check";

        string ConfirmationDialogHint => IsCopyConfirmation
            ? "Případná rozpracovaná objednávka nebo poptávka bude nenávratně nahrazena."
            : "Před pokračováním zkontrolujte uvedené důsledky.";

        string ConfirmationDialogConfirmText => IsCopyConfirmation ? "Vytvořit kopii" : "Pokračovat";

        string ConfirmationDialogConfirmIconCss => IsCopyConfirmation ? "fas fa-copy" : "fas fa-check";

        /// <summary>
        /// True if either info row has non-whitespace text; a null page state counts as no content.
        /// </summary>
        bool HasInfoPanelContent => !string.IsNullOrWhiteSpace(_PageState?.InfoRow1) || !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);

        /// <summary>
        /// Needs both content and the IsTopPanelVisible flag, so an empty panel stays hidden even
        /// when the flag is true.
        /// </summary>
        bool ShouldShowInfoPanel => HasInfoPanelContent && (_PageState?.IsTopPanelVisible ?? false);

        bool HasSearchQuery => !string.IsNullOrWhiteSpace(_PageState?.SearchText);


        /// <summary>
        /// The order matters: bind state, restore the dismissed signature, compute panel
        /// visibility, reset search and selection, refresh cloud data, rebuild list and index,
        /// filter, and only then subscribe to global data changes.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {


            _PageState = _globalData._Page_Poptavky_State;

            if (_PageState == null) return; // Přidání obrany proti pádu

            // Načíst uložený stav, aby nezmizel po refreshnutí obrazovky (F5)
            _PageState.DismissedInfoSignature = LoadDismissedInfoSignature();

            // Handlers are added only when the state is the info-state type; the reference is kept
            // in _infoState so Dispose can remove the same handler later.
            if (this._PageState is DATA_Page_default_info_State infoState)
            {
                _infoState = infoState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }

            // Runs after the saved signature is restored, so an info message the user already
            // dismissed stays hidden after a reload.
            UpdateInfoPanelVisibility();

            // Clearing the text on every start makes the first filter run publish the full list.
            _PageState.SearchText = string.Empty;

            if (_PageState.SELECTED_Item != null)
                _PageState.SELECTED_Item = null;

            IsLoading = true;
            await RefreshCloudData();

            // The list is replaced by a new collection copied from the active company's inquiries;
            // if the company or its list is null, the page gets an empty list.
            await Task.Run(async () =>
            {
                _PageState.LIST_Items = new ObservableCollection<PoptavkaItem>(_globalData?.ACTIVE_CompanyItem?.Poptavky ?? Enumerable.Empty<PoptavkaItem>());
                if (_globalData.PoptavkaVirtualExists)
                {
                    _globalData.CreateVirtualPoptavka();
                }

                // The index must exist before filtering, because a non-empty search only matches
                // items found in _searchIndexByPohodaID.
                BuildSearchIndex(_PageState.LIST_Items);
                await ApplyFilterAsync();
            });

            IsLoading = false;
            _focusSearchRequested = true;
            await InvokeAsync(StateHasChanged);

            // Dispose may have run during the awaits above; because it sets _disposed first, this
            // check keeps the handler from being added after it can no longer be removed.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged;
        }


        /// <summary>
        /// Every path calls GetCssClassForRow except when a selected item is given and the row item
        /// is null, which returns an empty string.
        /// </summary>
        string GetCssClassForRowSelected(PoptavkaItem item, PoptavkaItem SelectedItem)
        {
            if (SelectedItem == null)
            {
                return GetCssClassForRow(item);
            }
            else
            {
                if (item != null)
                {
                    return GetCssClassForRow(item);
                }
                else
                {
                    return "";
                }
            }
        }
        string GetCssClassForRow(PoptavkaItem item)
        {

            return "";
        }

        /// <summary>
        /// Only IsConnectedToHub causes a re-render; InvokeAsync moves the call onto the renderer's
        /// context, since the event may be raised from another thread.
        /// </summary>
        private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
            {
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Debounces info text changes: each change to InfoRow1 or InfoRow2 cancels and disposes
        /// the previous token and starts a new 150 ms wait. For example, if row 1 and row 2 change
        /// 50 ms apart, the first wait is cancelled and a single update runs 150 ms after the
        /// second change.
        /// </summary>
        private void OnInfoStateChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DATA_Page_default_info_State.InfoRow1) && e.PropertyName != nameof(DATA_Page_default_info_State.InfoRow2))
                return;

            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();
            _infoUpdateDebounceCancellation = new CancellationTokenSource();

            _ = ApplyInfoStateChangeAsync(_infoUpdateDebounceCancellation.Token);
        }

        /// <summary>
        /// Task.Delay throws TaskCanceledException when the token is cancelled; it derives from
        /// OperationCanceledException, so the catch below ends a superseded run without any UI
        /// work.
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
                // Debounce cancelled - another change happened
            }
        }

        /// <summary>
        /// No content hides the panel. Otherwise the panel shows unless the current signature
        /// equals the dismissed one. When the content differs and a dismissed signature exists,
        /// that signature is dropped from memory and from storage. For example, after dismissing
        /// message A and receiving message B, the panel shows B, and a later return to A shows it
        /// again.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            if (_PageState == null) return;

            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            bool isSameAsDismissed = string.Equals(GetCurrentInfoSignature(), _PageState.DismissedInfoSignature, StringComparison.Ordinal);
            _PageState.IsTopPanelVisible = !isSameAsDismissed;

            // Pokud se info změní, zahodíme starý otisk, aby se to ukázalo potří novému obsahu
            if (!isSameAsDismissed && !string.IsNullOrWhiteSpace(_PageState.DismissedInfoSignature))
            {
                _PageState.DismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        /// <summary>
        /// Both rows are trimmed and joined with the U+001F separator, so "ab"+"c" and "a"+"bc"
        /// hash differently, and whitespace at either end does not re-show a dismissed panel. The
        /// SHA-256 digest becomes a 64-character hex string.
        /// </summary>
        private string GetCurrentInfoSignature()
        {
            string raw = (_PageState?.InfoRow1?.Trim() ?? string.Empty) + "\u001F" + (_PageState?.InfoRow2?.Trim() ?? string.Empty);
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(raw)));
        }

        /// <summary>
        /// Reads the key from the default MAUI preferences; an empty or whitespace value means
        /// nothing was dismissed. Any exception is sent to Sentry and also treated as nothing
        /// dismissed, so the panel can still show.
        /// </summary>
        private static string? LoadDismissedInfoSignature()
        {
            try
            {
                string? signature = Microsoft.Maui.Storage.Preferences.Default.Get<string>(DismissedInfoPreferenceKey, string.Empty);
                return string.IsNullOrWhiteSpace(signature) ? null : signature;
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
                return null;
            }
        }

        /// <summary>
        /// A failed save is only reported to Sentry; the in-memory signature still keeps the panel
        /// hidden for the rest of the session.
        /// </summary>
        private static void SaveDismissedInfoSignature(string signature)
        {
            try
            {
                DismissedInfoPreferences.Set(DismissedInfoPreferenceKey, signature);
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Errors are reported to Sentry and swallowed, so UpdateInfoPanelVisibility continues even
        /// if storage fails.
        /// </summary>
        private static void RemoveDismissedInfoSignature()
        {
            try
            {
                DismissedInfoPreferences.Remove(DismissedInfoPreferenceKey);
            }
            catch (Exception ex)
            {
                Sentry.SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Saves the signature of the text shown right now, in memory and in storage, and hides the
        /// panel; with a null page state it only re-renders.
        /// </summary>
        private Task DismissInfoPanel()
        {
            if (_PageState != null)
            {
                string sig = GetCurrentInfoSignature();
                _PageState.DismissedInfoSignature = sig;
                
                // Uložit stav lokálně do telefonu
                SaveDismissedInfoSignature(sig);
                
                _PageState.IsTopPanelVisible = false;
            }

            return InvokeAsync(StateHasChanged);
        }

       


        /// <summary>
        /// _isRefreshing ignores repeated calls while a refresh is running. The page renders once
        /// with the flag set and once after clearing it; finally clears the flag even if
        /// RefreshCloudData throws. Only RefreshCloudData runs here; LIST_Items and the search
        /// index are not rebuilt in this method.
        /// </summary>
        private async Task RefreshOverviewAsync()
        {
            if (_isRefreshing)
                return;

            _isRefreshing = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                await RefreshCloudData();
            }
            finally
            {
                _isRefreshing = false;
                await InvokeAsync(StateHasChanged);
            }
        }


        /// <summary>
        /// The filter call takes a new sequence number, so a debounced search that finishes later
        /// finds itself stale and drops its result.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            if (_PageState is null)
                return;

            _PageState.SearchText = string.Empty;
            await ApplyFilterAsync();
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Only sets the flag on the given product and completes at once.
        /// </summary>
        public Task OpenNabidka(ProductItem product)
        {
            product.OBJEDNAVKAPOPTAVKA_povolit_nabidku = true;
            return Task.CompletedTask;
        }



        public async Task ToggleInfoPanel()
        {
        }
        /// <summary>
        /// Clears any user sort and then applies one descending sort on DatumVytvoreni, newest
        /// first. GRID_ListPoptavka must already hold the rendered grid reference.
        /// </summary>
        public async Task ResetGridOrder()
        {
            // Resetování pořadí sloupců v SyncFusion gridu
            await GRID_ListPoptavka.ClearSortingAsync();
            // Nastavení výchozího pořadí sloupců
            var sortByUser = new List<SortColumn>
            {
                new SortColumn { Field = nameof(PoptavkaItem.DatumVytvoreni), Direction = SortDirection.Descending  }
            };

            // Nastavení nového pořadí sloupců v gridu
            await GRID_ListPoptavka.SortColumnsAsync(sortByUser);
        }
        /// <summary>
        /// Flips the flag only; no re-render is requested here, and a null page state does nothing.
        /// </summary>
        public Task ToggleTopPanel()
        {
            if (_PageState != null)
                _PageState.IsTopPanelVisible = !_PageState.IsTopPanelVisible;
            return Task.CompletedTask;
        }

        public async Task ToggleFooterPanel()
        {
            if (_PageState != null)
            {
                _PageState.IsFooterPanelVisible = !_PageState.IsFooterPanelVisible;
            }
        }
        /// <summary>
        /// Both Nabidka methods ignore the item and amount and only re-run the filter, which also
        /// clears the current selection.
        /// </summary>
        public async Task POPTAVKA_Add_Nabidka_Async(PoptavkaItem product, int amount)
        {
            await ApplyFilterAsync();
        }

        public async Task POPTAVKA_Set_Nabidka_Async(PoptavkaItem product, int amount)
        {
            await ApplyFilterAsync();
        }

        /// <summary>
        /// Reads what the grid still has selected after the deselect. With nothing left selected
        /// the stored selection is cleared; otherwise it is cleared only if it equals the first
        /// record still selected.
        /// </summary>
        public async Task List_OnRowDeselected(RowDeselectEventArgs<PoptavkaItem> args)
        {
            var rr = await GRID_ListPoptavka.GetSelectedRecordsAsync();
            if (rr.Count == 0)
            {
                _PageState.SELECTED_Item = null;
                this.StateHasChanged();
            }
            else
            {
                if (_PageState.SELECTED_Item == rr[0])
                    _PageState.SELECTED_Item = null;

                this.StateHasChanged();
            }
        }
        /// <summary>
        /// The first selected grid record becomes SELECTED_Item; a re-render is requested only when
        /// something is selected.
        /// </summary>
        public async Task List_OnRowSelected(RowSelectEventArgs<PoptavkaItem> args)
        {
            var ss = await GRID_ListPoptavka.GetSelectedRecordsAsync();
            if (ss.Count > 0)
            {
                _PageState.SELECTED_Item = ss[0];
                StateHasChanged();
            }

            else
                _PageState.SELECTED_Item = null;
        }

        /// <summary>
        /// Safe to call more than once because of _disposed. Cancels the pending search and the
        /// info debounce, then removes both handlers that initialization added.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _searchCts?.Cancel();
            _searchCts?.Dispose();
            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();

            if (_infoState != null)
                _infoState.PropertyChanged -= OnInfoStateChanged;

            if (_globalData != null)
            {
                _globalData.PropertyChanged -= OnGlobalDataChanged;
            }
        }

        /// <summary>
        /// async void to fit the event handler signature; it only asks for a re-render on the
        /// renderer's context.
        /// </summary>
        private async void OnLocationChanged(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            // Chceš-li vynutit překreslení při návratu (což znamená “refresh”):
            await InvokeAsync(StateHasChanged);
        }


        /// <summary>
        /// Merges incoming filters into the page state: an OR entry with a non-empty list replaces
        /// the key and an empty list removes it; an AND entry with a value sets the key and null
        /// removes it. Keys absent from filterResult stay unchanged, then the filter runs again.
        /// </summary>
        async Task ApplyFiltersUniversalAsync(FilterResult filterResult)
        {
            foreach (KeyValuePair<short, List<short>> orKeyValue in filterResult.OrFilters)
            {
                if (orKeyValue.Value.Count > 0)
                {
                    _PageState.FilterResult.OrFilters[orKeyValue.Key] = orKeyValue.Value;
                }
                else
                {
                    _PageState.FilterResult.OrFilters.Remove(orKeyValue.Key);
                }
            }


            foreach (KeyValuePair<short, bool?> andKeyValue in filterResult.AndFilters)
            {
                if (andKeyValue.Value != null)
                {
                    _PageState.FilterResult.AndFilters[andKeyValue.Key] = andKeyValue.Value;
                }
                else
                {
                    _PageState.FilterResult.AndFilters.Remove(andKeyValue.Key);
                }
            }

            await ApplyFilterAsync();
        }



        /// <summary>
        /// Cloning first leaves bitArray1 unchanged, because BitArray.And changes the instance it
        /// is called on; And also throws ArgumentException if the lengths differ. Example: 1010 AND
        /// 0110 gives 0010, so the result is true.
        /// </summary>
        bool BitwiseAndResultIsNonZero(BitArray bitArray1, BitArray bitArray2)
        {
            BitArray? result = bitArray1.Clone() as BitArray;
            result?.And(bitArray2);

            if (result == null)
                return false; // Nebo jiný výchozí stav podle potřeby

            return result.OfType<bool>().Any(b => b);

        }

        /// <summary>
        /// Opposite of the check above: 1010 AND 0101 gives 0000, so this returns true.
        /// </summary>
        bool BitwiseAndResultIsZero(BitArray bitArray1, BitArray bitArray2)
        {
            BitArray? result = bitArray1.Clone() as BitArray;
            result?.And(bitArray2);

            if (result == null)
                return true; // Nebo jiný výchozí stav podle potřeby

            // Použijte Linq pro kontrolu, zda všechny bity jsou false (nikoliv není to nejefektivnější možnost)
            return result.OfType<bool>().All(b => !b);
        }



        /// <summary>
        /// Debounced typing: each keystroke swaps in a new token source, cancels the previous one
        /// and takes a new sequence number, then waits _searchDebounce before filtering. Typing "a"
        /// then "b" quickly cancels the "a" run during its wait, and only the "b" run filters.
        /// </summary>
        private async Task FilterGridSyncFusionAsync(InputEventArgs args)
        {
            _PageState.SearchText = args.Value?.ToString() ?? string.Empty;

            var cts = new CancellationTokenSource();
            // Exchange returns the previous source atomically, so exactly the source being
            // replaced is cancelled.
            CancellationTokenSource? old = Interlocked.Exchange(ref _searchCts, cts);
            old?.Cancel();
            var mySeq = Interlocked.Increment(ref _searchSeq);

            try
            {
                var token = cts.Token;
                await Task.Delay(_searchDebounce, token);
                await ApplyFilterAsync(token, mySeq);
            }
            catch (TaskCanceledException) { /* ok */ }
            finally
            {
                // cleanup, pokud je to stále aktuální CTS
                if (ReferenceEquals(_searchCts, cts)) _searchCts = null;
                // The field is cleared above only if it still holds this run's source, so a newer
                // search's source is never nulled here; this run's own source is always disposed.
                cts.Dispose();
            }
        }

        /// <summary>
        /// Matches against the raw item fields instead of the index, has no sequence check and does
        /// not clear the selection. Each word adds another Where, so every word must appear in
        /// OZ_VyjadreniText, USER_Poznamka or Cislo, not necessarily the same field: "abc 12" needs
        /// both "abc" and "12".
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct = default)
        {
            var pageState = _PageState;
            if (pageState?.LIST_Items is null) return;

            var fullText = U.RemoveDiacritics(pageState.SearchText ?? "").ToLowerInvariant();
            var words = fullText.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // The token is checked only while the query is built; the matching itself runs lazily
            // inside ToList. A cancellation exception is not caught here and reaches the caller.
            var filtered = await Task.Run(() =>
            {
                IEnumerable<PoptavkaItem> query = pageState.LIST_Items;
                foreach (var w in words)
                {
                    ct.ThrowIfCancellationRequested();
                    query = query.Where(p =>
                        U.RemoveDiacritics(p.OZ_VyjadreniText ?? "").ToLowerInvariant().Contains(w) ||
                        U.RemoveDiacritics(p.USER_Poznamka ?? "").ToLowerInvariant().Contains(w) ||
                        U.RemoveDiacritics(p.Cislo ?? "").ToLowerInvariant().Contains(w));
                }
                return query.ToList();
            }, ct);

            pageState.LIST_FilteredItems = new ObservableCollection<PoptavkaItem>(filtered);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// A call without arguments takes a fresh sequence number, which makes it the newest run;
        /// any older run drops its result at its next stale check.
        /// </summary>
        private Task ApplyFilterAsync()
            => ApplyFilterAsync(CancellationToken.None, Interlocked.Increment(ref _searchSeq));

        /// <summary>
        /// Main filter used by every shown caller. A run counts as stale when its token is
        /// cancelled or when runSeq is not -1 and differs from _searchSeq; a stale run returns
        /// without touching LIST_FilteredItems.
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct, int runSeq)
        {
            var pageState = _PageState;
            if (pageState?.LIST_Items is null) return;

            // Pokud by odjinud mohla být nastavena, vynuluj ji vždy
            _PageState.SELECTED_Item = null;

            var fullText = U.RemoveDiacritics(_PageState?.SearchText)?.ToLowerInvariant() ?? "";

            // Splitting on single spaces with empty entries removed turns "  a   b " into ["a",
            // "b"].
            var splitSearchByWords = fullText
               .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
               .Select(w => w.ToLowerInvariant())
               .ToArray();
            ObservableCollection<PoptavkaItem> filteredCollection = _PageState.LIST_Items;

            // With no words, the whole list is copied, after the stale check, so an older empty
            // search cannot overwrite a newer result.
            if (splitSearchByWords.Length == 0)
            {
                if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq))
                    return;

                _PageState.LIST_FilteredItems = new ObservableCollection<PoptavkaItem>(filteredCollection);
                await InvokeAsync(StateHasChanged);
                return;
            }

            List<PoptavkaItem> filtered;

            // Host: CPU práce do pozadí; zrušitelné
            if (!IsWasm)
            {
                try
                {
                    filtered = await Task.Run(() =>
                    {
                        ct.ThrowIfCancellationRequested();
                        return filteredCollection
                            .Where(p =>
                            {
                                if (ct.IsCancellationRequested) return false;
                                // An item without POHODA_POPTAVKA_ID, or one missing from the
                                // index, never matches a non-empty search, even if its text
                                // contains the words.
                                if (string.IsNullOrWhiteSpace(p.POHODA_POPTAVKA_ID)) return false;
                                if (!_searchIndexByPohodaID.TryGetValue(p.POHODA_POPTAVKA_ID, out var s)) return false;
                                // Each word must be a substring of the indexed string. Words
                                // contain no spaces and the fields are joined with spaces, so a
                                // word can match only inside one field, never across a field
                                // boundary.
                                for (int i = 0; i < splitSearchByWords.Length; i++)
                                    if (!s.Contains(splitSearchByWords[i])) return false;
                                return true;
                            })
                            .ToList();
                    }, ct);
                }
                catch (OperationCanceledException)
                {
                    // Ruší v průběhu
                    return;
                }
            }
            else
            {
                // Works on a snapshot list, so chunk bounds stay valid while awaiting frames; the
                // initial capacity is capped at 256.
                var src = filteredCollection.ToList();
                filtered = new List<PoptavkaItem>(Math.Min(src.Count, 256));

                // Checks for staleness before each chunk and yields a frame after it; for example,
                // a chunk size of 200 over 1,000 items gives five chunks and five frame waits.
                for (int start = 0; start < src.Count; start += WasmChunkSize)
                {
                    // rychlé zrušení
                    if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq))
                        return;

                    int end = Math.Min(start + WasmChunkSize, src.Count);
                    for (int i = start; i < end; i++)
                    {
                        var p = src[i];
                        if (!string.IsNullOrWhiteSpace(p.POHODA_POPTAVKA_ID) &&
                            _searchIndexByPohodaID.TryGetValue(p.POHODA_POPTAVKA_ID, out var s))
                        {
                            bool ok = true;
                            for (int w = 0; w < splitSearchByWords.Length; w++)
                            {
                                if (!s.Contains(splitSearchByWords[w]))
                                { ok = false; break; }
                            }
                            if (ok) filtered.Add(p);
                        }
                    }

                    // povol UI oddychnout a zároveň “uuključi” cancel detekci
                    await WaitNextFrameAsync();
                }
            }

            // Poslední kontrola před nasazením výsledku
            if (ct.IsCancellationRequested || (runSeq != -1 && runSeq != _searchSeq))
                return;

            // The result is published as a new collection instead of changing the old one.
            _PageState.LIST_FilteredItems = new ObservableCollection<PoptavkaItem>(filtered);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Maps each POHODA_POPTAVKA_ID to OZ_VyjadreniText, USER_Poznamka and Cislo joined with
        /// spaces, run through U.RemoveDiacritics and lowercased; a null field adds an empty part,
        /// so "Dodani", null and "P-12" join to "Dodani  P-12" before that step. Two items with the
        /// same ID make ToDictionary throw ArgumentException.
        /// </summary>
        private void BuildSearchIndex(IEnumerable<PoptavkaItem> items)
        {
            _searchIndexByPohodaID = (items ?? Enumerable.Empty<PoptavkaItem>())
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.POHODA_POPTAVKA_ID))
                .ToDictionary(
                    p => p.POHODA_POPTAVKA_ID ?? string.Empty,
                    p => U.RemoveDiacritics(string.Join(
                            ' ',
                            p?.OZ_VyjadreniText ?? "",
                            p?.USER_Poznamka ?? "",
                            p?.Cislo ?? ""   // pokud chceš hledat i v čísle dokladu
                        )).ToLowerInvariant()
                );
        }


        /// <summary>
        /// A null status removes the key from the global map; any other value adds it or overwrites
        /// it. Keys not in newFilterStatuses are left as they are.
        /// </summary>
        void UpdateFilter(Dictionary<string, bool?> newFilterStatuses, Dictionary<string, bool?> globalFilterStatuses)
        {
            foreach (KeyValuePair<string, bool?> oneFilterStatus in newFilterStatuses)
            {
                if (oneFilterStatus.Value == null)
                {
                    if (globalFilterStatuses.ContainsKey(oneFilterStatus.Key))
                    {
                        globalFilterStatuses.Remove(oneFilterStatus.Key);
                    }
                    continue;
                }
                globalFilterStatuses[oneFilterStatus.Key] = oneFilterStatus.Value;
            }
        }
        // -----------------------------------------------------------------

        // ------------------ objednývá
        public async Task POPTAVKA_ZAKAZNIK_OBJEDNAT(PoptavkaItem poptavka)
        {
            // A null inquiry returns before the spinner is shown, so the finally block never hides
            // a spinner that was not shown.
            if (poptavka is null)
                return;

            try
            {
                if (GRID_ListPoptavka is not null)
                    await GRID_ListPoptavka.ShowSpinnerAsync();

                // Nejdříve změníme typ objednávky
                var r = await _storeDataService.SavePoptavka_As_SEND_OrderAsync(poptavka);
                // If saving as a sent order fails, the method stops before any SignalR call;
                // finally still hides the spinner.
                if (r.Result != ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("Chyba", "Něco se nepovedlo, zkuste to znovu.");
                    return;
                }

                // 1. Ihned dáme vědět Cloudu, že máme novou objednávku na uploadu pro server
                await _signalRService.CheckForPendingOrdersAsync();

                // Teprve poté potvrzujeme v Cloudu Cloudovi poptavku
                var r1 = await UPDATE_CUSTOMER_POPTAVKA(poptavka, true);
                if (r1.Result != ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("Chyba", r1.Message ?? "Nepodařilo se potvrdit poptávku.");
                    return;
                }

                _toastService.ShowToast("INFO", "Objednávka byla úspěšně odeslána");
            }
            finally
            {
                // Runs on every exit, including the early returns and exceptions, so the grid
                // spinner is always hidden after a shown spinner.
                if (GRID_ListPoptavka is not null)
                    await GRID_ListPoptavka.HideSpinnerAsync();
            }
        }

        // ------------------ ruší
        public async Task POPTAVKA_ZAKAZNIK_ZRUSIT(PoptavkaItem poptavka)
        {
            if (poptavka is not null)
            {
                // The returned result is not checked; UPDATE_CUSTOMER_POPTAVKA already shows a
                // toast on failure.
                await UPDATE_CUSTOMER_POPTAVKA(poptavka, false);
            }
        }
        /// <summary>
        /// Sets the inquiry to processing while the request runs. On OK it stores the decision time
        /// and sets AcceptedByCustomer for true or RejectedOffline for false; otherwise it restores
        /// the earlier state, shows the server message and returns ERROR. A null ID is sent as an
        /// empty string.
        /// </summary>
        async Task<ReturnValue__OK_Error> UPDATE_CUSTOMER_POPTAVKA(PoptavkaItem poptavka, bool bnewStav_isSchavalena)
        {
            string id = poptavka.POHODA_POPTAVKA_ID ?? string.Empty;
            bool sLOCAL_CUSTOMER_Schvaleno_New_State = bnewStav_isSchavalena;

            // 1. Zjistíme, čím začínáme, pro případ selhání
            StavPoptavky_GLOBAL PuvodniStav = poptavka.StavPoptavky_GLOBAL;

            // 2. Zobrazíme uživateli, že přemýšlíme (Processing)
            poptavka.StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.processing;

            var r = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_INQUIRY_CUSTOMER_STATE(id, sLOCAL_CUSTOMER_Schvaleno_New_State);

            if (r.Result == ResultEnum__OK_Error.OK)
            {
                // DateTime.Now records local time, not UTC.
                poptavka.USER_DatumRozhodnutí = DateTime.Now;
                poptavka.StavPoptavky_GLOBAL = sLOCAL_CUSTOMER_Schvaleno_New_State
                                            ? StavPoptavky_GLOBAL.AcceptedByCustomer
                                            : StavPoptavky_GLOBAL.RejectedOffline;

                return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.OK };
            }

            poptavka.StavPoptavky_GLOBAL = PuvodniStav;
            _toastService.ShowToast("NELZE POTVRDIT", r.Message);
            return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = r.Message};

        }


        // --------------------------➢ Reaguji na OZ upravit --------------------------------
        public async Task POPTAVKA_OZ_MODIFIKOVAT(PoptavkaItem poptavka)
        {
            if (poptavka != null)
            {
                _globalData.UpdateProductsFromPoptavka(poptavka);

                // 2. Předáme doklady do prostředí pro editaci (Objednávka/Nabídka)
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = poptavka.Cislo;

                // 3. Jmenon, datum, vyjádření (zjišťování od OZ - OZ odepisují)
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_datumOZ = null;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;

                // 4. Standardní parametry z poptávky
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti =
                    poptavka.USER_PozadovaneDatumSplatnosti ?? DateTime.Now.AddDays(14);
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka = poptavka.USER_Poznamka;

                if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti < DateTime.Now)
                {
                    _toastService.ShowToast("INFO", "Upravuji požadovanou splatnost");
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = DateTime.Now.AddDays(14);

                }


                // 5. Navigace do pracovní plochy pro dokončení (Offline editace)
                _globalData.NavigateToUrl("/objednavka/");
            }
        }

        // --------------------------➢ Reaguji na poptavku KOPIE --------------------------------
        async Task POPTAVKA_POPTAVKA_Kopie(PoptavkaItem poptavka)
        {
            if (poptavka != null)
            {
                _globalData.UpdateProductsFromPoptavka(poptavka);

                _globalData.NavigateToUrl("/objednavka/");
            }
        }


        // --------------------------➢ Reaguji na nabídky do OZ SCHVALENA--------------------------------
        public async Task POPTAVKA_OZ_SCHVALENA(PoptavkaItem poptavka)
        {
            // Pokud dostaneme poptavku, tak otevřeme dialog pro OZ, cus id uloží do dialogu a ten to kdyžtak upraví po potvrzení
            if (poptavka != null)
            {
                OpenOZCommentConfirmDialog(poptavka);
            }

        }

        // ------------------ ruší
        public async Task POPTAVKA_OZ_ODMITNUTA(PoptavkaItem poptavka)
        {
            // Pokud dostaneme poptavku, tak otevřeme dialog pro OZ, cus id uloží do dialogu a ten to kdyžtak upraví po potvrzení
            if (poptavka != null)
            {
                OpenOZCommentStornoDialog(poptavka);
            }
        }

        /// <summary>
        /// Shows the comment dialog in approve mode and stores the inquiry ID, or an empty string
        /// when it is null; the comment texts already typed are not cleared here.
        /// </summary>
        void OpenCustomerCommentConfirmDialog(PoptavkaItem poptavka)
        {
            IsOZCommentDialogVisible = true;
            bPOPTAVKA_OZ_SCHVALENA = true;
            POPTAVKA_id = poptavka.POHODA_POPTAVKA_ID ?? string.Empty;
        }

    }
}
