/*
 * Drives the order overview page. At start it takes the shared page state from global data, loads
 * the remembered info-panel dismissal, refreshes cloud data, copies the active company's orders
 * into the list and filters them by the search text. The info panel shows only when it has text
 * and the SHA-256 signature of that text differs from the one stored at dismissal, and changes to
 * the info rows are debounced before visibility is re-evaluated. Order actions either load an
 * order into the shared order-page state and navigate to the order page, or open an OZ or LOGISTIK
 * comment dialog. Each dialog leaves its comments, approve flag and order ID in fields that the
 * matching send method reads. The send methods mark the order as processing, call the hub, then
 * store the result or restore the earlier state.
 */
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Sentry;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using System.Collections.ObjectModel;
using System.Web;
using static PRITENIX.U;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
        /// <summary>
        /// Content exists when either info row has non-whitespace text; a null page state counts as
        /// no content.
        /// </summary>
        private bool HasInfoPanelContent => !string.IsNullOrWhiteSpace(_PageState?.InfoRow1)
                                         || !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);
        /// <summary>
        /// Comparing with true makes a null page state give false rather than null.
        /// </summary>
        private bool ShouldShowInfoPanel => HasInfoPanelContent && _PageState?.IsTopPanelVisible == true;
        private bool HasSearchQuery => !string.IsNullOrWhiteSpace(_PageState?.SearchText);
        /// <summary>
        /// The dialog is in copy mode only when the current message is exactly csKopieObjednavky
        /// (ordinal comparison). The properties below switch class, title, icons, hint and button
        /// text on this one test.
        /// </summary>
        private bool IsCopyConfirmation => string.Equals(confirmationMessage, csKopieObjednavky, StringComparison.Ordinal);
        /// <summary>
        /// In copy mode the result is "order-flow-dialog order-flow-dialog--confirm
        /// order-flow-dialog--danger"; otherwise the danger modifier is omitted.
        /// </summary>
        private string ConfirmationDialogCssClass => "order-flow-dialog order-flow-dialog--confirm"
            + (IsCopyConfirmation ? " order-flow-dialog--danger" : string.Empty);
        private string ConfirmationDialogTitle => IsCopyConfirmation
            ? "Vytvořit kopii objednávky"
            : "Potvrdit akci";
        private string ConfirmationDialogIconCss => IsCopyConfirmation
            ? "fas fa-copy"
            : "fas fa-check";
        private string ConfirmationDialogHint => IsCopyConfirmation
            ? "Případná rozpracovaná objednávka nebo poptávka bude nenávratně nahrazena."
            : "Před pokračováním zkontrolujte uvedené důsledky.";
        private string ConfirmationDialogConfirmText => IsCopyConfirmation
            ? "Vytvořit kopii"
            : "Pokračovat";
        private string ConfirmationDialogConfirmIconCss => IsCopyConfirmation
            ? "fas fa-copy"
            : "fas fa-check";

        #region Životní cyklus komponenty

        protected override async Task OnInitializedAsync()
        {
            _PageState = _globalData._Page_Objednavky_State; // Získání státu stránky
            // Without page state nothing else runs: no data load, no list and no global-data
            // subscription.
            if (_PageState == null) return; // Neinicializováno

            // Loaded before UpdateInfoPanelVisibility so visibility is decided against the stored
            // dismissal and not a stale in-memory value.
            _PageState.DismissedInfoSignature = LoadDismissedInfoSignature();

            // Live info-row updates are wired only when the state is this concrete type; other
            // implementations keep whatever visibility is computed at start.
            if (_PageState is DATA_Page_default_info_State typedInfoState)
            {
                _infoState = typedInfoState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }

            UpdateInfoPanelVisibility();
            _PageState.SearchText = string.Empty; // Na začátku je filtr prázdný
            if (_PageState.SELECTED_Item != null) _PageState.SELECTED_Item = null; // Zajištění, že na začátku není nic vybráno

            // IsLoading stays true through both the cloud refresh and building the filtered list.
            IsLoading = true;
            await RefreshCloudData(); // Stahuje všechna potřebná data z cloudu

            // The field is read again after the await and captured in a local, so the background
            // lambda works on one non-null reference.
            IPage_Objednavky_State? pageState = _PageState;
            if (pageState is null)
            {
                return;
            }

            // List copy and filtering run on a thread-pool thread; ApplyFilterAsync returns to the
            // renderer through InvokeAsync.
            await Task.Run(async () =>
            {
                // A new collection is built from the active company's orders, or an empty one when
                // there is no company or no orders.
                pageState.LIST_Items = new ObservableCollection<ObjednavkaItem>(
                    _globalData?.ACTIVE_CompanyItem?.Objednavky ?? Enumerable.Empty<ObjednavkaItem>());

                if (_globalData.ObjednavkaVirtualExists)
                {
                    _globalData.CreateVirtualObjednavka(); // Vytvoření virtuální objednávky, pokud je potřeba
                }

                await ApplyFilterAsync();
            });

            IsLoading = false;
            _focusSearchRequested = true;

            await InvokeAsync(StateHasChanged);

            // Subscription happens only if the component was not disposed during the awaits above,
            // so a page left mid-load is not attached to global data.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged; // pro detekci živosti
        }
        /// <summary>
        /// Only changes to IsConnectedToHub trigger a re-render; the call goes through InvokeAsync
        /// because the event may come from another thread.
        /// </summary>
        void OnGlobalDataChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
            {
                _ = InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Only InfoRow1 and InfoRow2 changes are handled; every other property change returns at
        /// once.
        /// </summary>
        private void OnInfoStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName is not (nameof(DATA_Page_default_info_State.InfoRow1)
                or nameof(DATA_Page_default_info_State.InfoRow2)))
            {
                return;
            }

            // Each change cancels and disposes the pending delay and starts a new one, so row 1
            // and row 2 changing within 150 ms lead to a single visibility update.
            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();
            _infoUpdateDebounceCancellation = new CancellationTokenSource();
            _ = ApplyInfoStateChangeAsync(_infoUpdateDebounceCancellation.Token);
        }

        private async Task ApplyInfoStateChangeAsync(CancellationToken token)
        {
            try
            {
                // A superseded delay throws OperationCanceledException, which is swallowed so the
                // cancelled update just ends.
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
        /// Decides panel visibility from the current text and the stored dismissal signature.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            if (_PageState is null)
            {
                return;
            }

            // Empty rows hide the panel but leave the stored dismissal untouched.
            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            var currentSignature = GetCurrentInfoSignature();
            // An equal signature means exactly this text was dismissed before, so the panel stays
            // hidden.
            var dismissed = string.Equals(currentSignature, _PageState.DismissedInfoSignature, StringComparison.Ordinal);
            _PageState.IsTopPanelVisible = !dismissed;

            // When the text differs from the dismissed one, the stale dismissal is cleared in
            // memory and in preferences. If the old text comes back later it is then shown again.
            if (!dismissed && !string.IsNullOrWhiteSpace(_PageState.DismissedInfoSignature))
            {
                _PageState.DismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        private string GetCurrentInfoSignature()
        {
            // Rows are trimmed and null becomes empty, so edge whitespace changes nothing. The
            // U+001F separator keeps row boundaries: ("ab","c") and ("a","bc") give different
            // signatures.
            var combined = $"{_PageState?.InfoRow1?.Trim() ?? string.Empty}\u001F{_PageState?.InfoRow2?.Trim() ?? string.Empty}";
            var bytes = System.Text.Encoding.UTF8.GetBytes(combined);
            // The result is a 64-character uppercase hex string of the SHA-256 hash.
            return Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes));
        }

        /// <summary>
        /// Blank stored values count as no dismissal. Any exception is reported to Sentry and
        /// yields null, so the panel is shown.
        /// </summary>
        private static string? LoadDismissedInfoSignature()
        {
            try
            {
                var signature = Preferences.Default.Get<string>(DismissedInfoPreferenceKey, string.Empty);
                return string.IsNullOrWhiteSpace(signature) ? null : signature;
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return null;
            }
        }

        /// <summary>
        /// Errors are reported to Sentry and not rethrown, so the in-memory dismissal still applies
        /// for this session.
        /// </summary>
        private static void SaveDismissedInfoSignature(string? signature)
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
        /// Same error handling as saving: a failed removal is only reported to Sentry.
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
        /// Dismissal stores the signature of the currently shown text in state and preferences,
        /// then hides the panel. New text will show it again.
        /// </summary>
        private Task DismissInfoPanel()
        {
            if (_PageState is not null)
            {
                var signature = GetCurrentInfoSignature();
                _PageState.DismissedInfoSignature = signature;
                SaveDismissedInfoSignature(signature);
                _PageState.IsTopPanelVisible = false;
            }

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// _isRefreshing guards against re-entry, so a second request while one runs returns at
        /// once. The flag is rendered before and after the refresh.
        /// </summary>
        private async Task RefreshOverviewAsync()
        {
            if (_isRefreshing)
            {
                return;
            }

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
        /// Clearing the text and re-filtering restores the full order list in the grid.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            if (_PageState is null)
            {
                return;
            }

            _PageState.SearchText = string.Empty;
            await ApplyFilterAsync();
            await InvokeAsync(StateHasChanged);
        }
        #endregion

        #region Akce uživatele

        /// <summary>
        /// Only flips the flag; the dismissal signature is not stored, so a hidden panel can
        /// reappear after a reload.
        /// </summary>
        public Task ToggleTopPanel()
        {
            if (_PageState is not null)
            {
                _PageState.IsTopPanelVisible = !_PageState.IsTopPanelVisible;
            }
            return Task.CompletedTask;
        }

        public async Task List_OnRowDeselected(RowDeselectEventArgs<ObjednavkaItem> args)
        {
            var selectedRecords = await GRID_List.GetSelectedRecordsAsync();
            // Clear the selection when no row remains selected or when it still points at the grid's
            // first selected record; otherwise a selection made elsewhere is kept.
            if (selectedRecords.Count == 0 || _PageState.SELECTED_Item == selectedRecords[0])
            {
                _PageState.SELECTED_Item = null;
            }
            // Re-renders whether or not the selection was cleared.
            StateHasChanged();
        }

        public async Task List_OnRowSelected(RowSelectEventArgs<ObjednavkaItem> args)
        {
            // The page tracks one selected order: the grid's first selected record, or null when
            // none.
            var selectedRecords = await GRID_List.GetSelectedRecordsAsync();
            _PageState.SELECTED_Item = selectedRecords.Count > 0 ? selectedRecords[0] : null;
            StateHasChanged();
        }
        #endregion

        /// <summary>
        /// Aplikuje filtr na seznam objednávek.
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct = default)
        {
            // With no loaded list nothing happens, and the previous filtered list stays as it was.
            if (_PageState?.LIST_Items is null) return; // Zajištění, že se neprovede filtrování, pokud nejsou data.

            // Search and fields are compared without diacritics and in lower case. Each
            // space-separated word must occur in at least one of five fields. Example: "novak 123"
            // matches an order whose note has "Novák" and whose number contains "123". An empty
            // search gives no words, so every item passes.
            var normalizedFilter = RemoveDiacritics(_PageState.SearchText ?? "").ToLowerInvariant();
            var words = normalizedFilter.Split(' ', StringSplitOptions.RemoveEmptyEntries); // Zajištění, že se filtrování neprovádí na mezerách.

            var filtered = await Task.Run(() =>
            {
                var filtered = _PageState.LIST_Items.AsEnumerable();

                foreach (var word in words)
                {
                    // Cancellation is checked only while the clauses are chained; the actual
                    // matching runs in ToList.
                    ct.ThrowIfCancellationRequested();
                    filtered = filtered.Where(p =>
                        RemoveDiacritics(p.Cislo ?? "").ToLowerInvariant().Contains(word) ||
                        RemoveDiacritics(p.ORDER_PuvodniPoptavkaCislo ?? "").ToLowerInvariant().Contains(word) ||
                        RemoveDiacritics(p.USER_Poznamka ?? "").ToLowerInvariant().Contains(word) ||
                        RemoveDiacritics(p.OZ_VyjadreniText ?? "").ToLowerInvariant().Contains(word) ||
                        RemoveDiacritics(p.LOGISTIK_VyjadreniText ?? "").ToLowerInvariant().Contains(word));
                }

                // The query is materialized on the background thread, so the UI thread only wraps
                // the finished list.
                return filtered.ToList();
            }, ct);

            // Only the filtered collection is replaced; LIST_Items stays complete for lookups by
            // order ID.
            _PageState.LIST_FilteredItems = new ObservableCollection<ObjednavkaItem>(filtered);
            await InvokeAsync(StateHasChanged);
        }

        #region Akce ovlivňující objednávky a jejich stav
        /// <summary>
        /// Spuštění modifikace objednávky logistikem.
        /// </summary>
        public async Task OBJEDNAVKA_LOGISTIK_MODIFIKOVAT_START(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            // Products of the order are loaded into the app before the order page is opened.
            _globalData.UpdateProductsFromObjednavka(objednavka); //úprava produktů v aplikaci pro modifikaci
            // The order number becomes the original order number for the order page, and the
            // original request number carries over as its source.
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = objednavka.Cislo; // nastavení čísla objednávky jako původního

            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = objednavka.ORDER_PuvodniPoptavkaCislo; // nastavení čísla poptávky jako zdroje
            // The OZ name, date and comments are kept so a logistics edit still shows the OZ
            // statement, while both logistics comment fields start empty.
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_jmenoOZ = objednavka.OZ_Jmeno;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_datumOZ = objednavka.OZ_DatumVyjadreni;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = objednavka.OZ_VyjadreniText ?? string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = objednavka.OZ_VyjadreniInterniText ?? string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            // A missing requested due date becomes now plus 14 days.
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = objednavka.USER_PozadovaneDatumSplatnosti ?? DateTime.Now.AddDays(14);
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka = objednavka.USER_Poznamka;

            // A date in the past is also reset to now plus 14 days with a toast. Example: a date
            // of yesterday becomes today plus 14 days.
            if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti < DateTime.Now) //kontrola požadovaného datumu dodání
            {
                _toastService.ShowToast("INFO", "Upravuji požadovanou splatnost");
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = DateTime.Now.AddDays(14); // reset na standardní lhůtu
            }

            // Navigation comes last so the order page finds all fields above already set.
            _globalData.NavigateToUrl("/objednavka/"); // Naviguje na stránku objednávky/poptávky
        }

        /// <summary>
        /// Spuštění modifikace objednávky OZ.
        /// </summary>
        public async Task OBJEDNAVKA_OZ_MODIFIKOVAT_START(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            // Same as the logistics start, except that all OZ and logistics comment fields are
            // cleared.
            _globalData.UpdateProductsFromObjednavka(objednavka); //úprava produktů v aplikaci pro modifikaci

            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = objednavka.Cislo; // nastavení čísla objednávky jako původního

            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = objednavka.ORDER_PuvodniPoptavkaCislo; // nastavení čísla poptávky jako zdroje
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            // Same due-date rule as the logistics start: missing or past dates become now plus 14
            // days.
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = objednavka.USER_PozadovaneDatumSplatnosti ?? DateTime.Now.AddDays(14);
            _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka = objednavka.USER_Poznamka;

            if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti < DateTime.Now) //kontrola požadovaného datumu dodání
            {
                _toastService.ShowToast("INFO", "Upravuji požadovanou splatnost");
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = DateTime.Now.AddDays(14); // reset na standardní lhůtu
            }

            _globalData.NavigateToUrl("/objednavka/"); // Naviguje na stránku  objednávky/poptávky
        }

        /// <summary>
        /// Spuštění duplikace objednávky
        /// </summary>
        private async Task OBJEDNAVKA_DUPLIKOVAT(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            // Duplication only loads the products and navigates; it copies no order numbers,
            // comments or dates into the order-page state.
            _globalData.UpdateProductsFromObjednavka(objednavka); //úprava produktů v aplikaci pro modifikaci
            _globalData.NavigateToUrl("/objednavka/");
        }

        /// <summary>
        /// This and the next three handlers ignore null and open the matching confirm or reject
        /// dialog.
        /// </summary>
        public async Task OBJEDNAVKA_LOGISTIK_SCHVALENA_YES_NO_COMMENT(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            OTEVRIT_OBJEDNAVKA_LOGISTIK_POTVRDIT_Dialog(objednavka);
        }
        public async Task OBJEDNAVKA_LOGISTIK_ODMITNUTA_YES_NO_COMMENT(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            OTEVRIT_OBJEDNAVKA_LOGISTIK_ZAMITNOUT_Dialog(objednavka);
        }

        public async Task OBJEDNAVKA_OZ_SCHVALENA_YES_NO_COMMENT(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            OTEVRIT_OBJEDNAVKA_OZ_POTVRDIT_Dialog(objednavka);
        }
        public async Task OBJEDNAVKA_OZ_ODMITNUTA_YES_NO_COMMENT(ObjednavkaItem? objednavka)
        {
            if (objednavka is null)
            {
                return;
            }
            OTEVRIT_OBJEDNAVKA_OZ_ZAMITNOUT_Dialog(objednavka);
        }

        /// <summary>
        /// The dialog is prefilled with the order's current OZ comments. It records the approve
        /// flag and the order ID that ODESLAT_OBJEDNAVKA_OZ_VYJADRENI later reads; a missing ID
        /// becomes an empty string.
        /// </summary>
        private void OTEVRIT_OBJEDNAVKA_OZ_POTVRDIT_Dialog(ObjednavkaItem objednavka)
        {
            this.OZComment = objednavka.OZ_VyjadreniText ?? string.Empty;
            this.OZCommentInterni = objednavka.OZ_VyjadreniInterniText ?? string.Empty;
            this.OZCommentDialogHeader = $"Potvrzení OBJEDNÁVKY {objednavka.Cislo}";
            this.OZCommentDialogPlaceholder = "Vyjádření k POTVRZENÉ objednávce";
            this.IsOZCommentDialogVisible = true;

            bOBJEDNAVKA_OZ_SCHVALENA = true;
            OBJEDNAVKA_id = objednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;
        }

        private void OTEVRIT_OBJEDNAVKA_OZ_ZAMITNOUT_Dialog(ObjednavkaItem objednavka)
        {
            this.OZComment = objednavka.OZ_VyjadreniText ?? string.Empty;
            this.OZCommentInterni = objednavka.OZ_VyjadreniInterniText ?? string.Empty;
            this.OZCommentDialogHeader = $"Odmítnutí OBJEDNÁVKY {objednavka.Cislo}";
            this.OZCommentDialogPlaceholder = "Vyjádření k ODMÍTNUTÉ objednávce";
            this.IsOZCommentDialogVisible = true;
            bOBJEDNAVKA_OZ_SCHVALENA = false;
            OBJEDNAVKA_id = objednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;
        }

        /// <summary>
        /// The logistics dialogs write the same OBJEDNAVKA_id field as the OZ dialogs, so the last
        /// opened dialog decides which order a send acts on.
        /// </summary>
        private void OTEVRIT_OBJEDNAVKA_LOGISTIK_POTVRDIT_Dialog(ObjednavkaItem objednavka)
        {
            LOGISTIKComment = objednavka.LOGISTIK_VyjadreniText ?? string.Empty;
            LOGISTIKCommentInterni = objednavka.LOGISTIK_VyjadreniInterniText ?? string.Empty;
            LOGISTIKCommentDialogHeader = $"Potvrzení OBJEDNÁVKY {objednavka.Cislo}";
            LOGISTIKCommentDialogPlaceholder = "Vyjádření k POTVRZENÉ objednávce";
            bOBJEDNAVKA_LOGISTIK_SCHVALENA = true;
            OBJEDNAVKA_id = objednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;
            IsLOGISTIKCommentDialogVisible = true;
        }
        private void OTEVRIT_OBJEDNAVKA_LOGISTIK_ZAMITNOUT_Dialog(ObjednavkaItem objednavka)
        {
            LOGISTIKComment = objednavka.LOGISTIK_VyjadreniText ?? string.Empty;
            LOGISTIKCommentInterni = objednavka.LOGISTIK_VyjadreniInterniText ?? string.Empty;
            LOGISTIKCommentDialogHeader = $"Odmítnutí OBJEDNÁVKY {objednavka.Cislo}";
            LOGISTIKCommentDialogPlaceholder = "Vyjádření k ODMÍTNUTÉ objednávce";
            bOBJEDNAVKA_LOGISTIK_SCHVALENA = false;
            OBJEDNAVKA_id = objednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;
            IsLOGISTIKCommentDialogVisible = true;
        }


        /// <summary>
        /// These handlers copy each text-area input into the field the send methods read; a null
        /// value becomes an empty string.
        /// </summary>
        private void OnOZInput(TextAreaInputEventArgs args)
        {
            OZComment = (string?)args.Value ?? string.Empty;
        }

        private void OnLOGInput(TextAreaInputEventArgs args)
        {
            LOGISTIKComment = (string?)args.Value ?? string.Empty;
        }

        private void OnOZInterniInput(TextAreaInputEventArgs args)
        {
            OZCommentInterni = (string?)args.Value ?? string.Empty;
        }

        private void OnLOGInterniInput(TextAreaInputEventArgs args)
        {
            LOGISTIKCommentInterni = (string?)args.Value ?? string.Empty;
        }

        private async void ODESLAT_OBJEDNAVKA_LOGISTIK_VYJADRENI()
        {
            // All dialog values are copied into locals first, because another dialog opened during
            // the awaits below may overwrite the shared fields.
            var sLOCAL_LOGISTIKVyjadreni = LOGISTIKComment;
            var sLOCAL_LOGISTIKVyjadreniInterni = LOGISTIKCommentInterni;
            var sLOCAL_Pohoda_ObjednavkaID = OBJEDNAVKA_id;
            var sLOCAL_LOGISTIK_Schvaleno = bOBJEDNAVKA_LOGISTIK_SCHVALENA;
            // The current power user's ID is sent as the author, or an empty string when there is
            // none.
            var sLOCAL_LOGISTIKName = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

            IsLOGISTIKCommentDialogVisible = false; // Akci uživatele uzavřeme (povede na další dotazy)

            // The lookup uses the full list, so an order hidden by the search filter is still
            // found.
            var nalezenaObjednavka = _PageState?.LIST_Items?.FirstOrDefault(p => p.POHODA_OBJEDNAVKA_ID == sLOCAL_Pohoda_ObjednavkaID); // Vyhledá objednávku podle jejího POHODA ID
            if (nalezenaObjednavka == null)
            {
                _toastService.ShowToast("CHYBA", "Akci nelze provést.");
                SentrySdk.CaptureMessage("NELZE schválit objenávku LOGISTIKEM", SentryLevel.Info);

                OBJEDNAVKA_LOGISTIK_VYJADRENI_Zavrit();
                return;
            }

            // The earlier state is kept so it can be restored if the hub call fails.
            StavObjednavky_GLOBAL puvodniStav = nalezenaObjednavka.StavObjednavky_GLOBAL;  // Uložím si původní stav pro případné vrácení v případě chyby

            // Approval first saves the order as sent, with the new logistics comment. If that
            // fails, a toast is shown and the method returns before the hub call, so the order is
            // never marked as processing.
            if (sLOCAL_LOGISTIK_Schvaleno)
            {
                nalezenaObjednavka.LOGISTIK_VyjadreniText = sLOCAL_LOGISTIKVyjadreni; //SaveAsSEND_OrderAsync nyní existující vyjádření přepíše
                ReturnValue__OK_Error returnValue_LOCAL_AddOrderAs_Order = await _storeDataService.SaveObjednavka_As_SEND_OrderAsync(nalezenaObjednavka); // pokud je LOGISTIK , tak předávám objednávku (dostane status NOVY - aby se notifikovalo o nové objednávce, pokud je OZ schválil už driv) a hned se v něm i schvaluje
                if (returnValue_LOCAL_AddOrderAs_Order.Result != ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("NELZE POTVRDIT - předat objednávku", returnValue_LOCAL_AddOrderAs_Order.Message); // upozornění
                    // The flow is closed only if no comment dialog was reopened in the meantime.
                    if (!IsOZCommentDialogVisible && !IsLOGISTIKCommentDialogVisible)
                        OBJEDNAVKA_LOGISTIK_VYJADRENI_Zavrit(); // Konec průběhu
                    return;
                }
                // On a successful save, pending orders are checked at once so the newly sent order
                // is picked up.
                await _signalRService.CheckForPendingOrdersAsync(); // okamžitě spustím kontrolu nově přidané objednávky
            }

            // The order is marked processing locally before the hub call so the user sees feedback
            // while it runs.
            nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.processing; // zmenit stav objednávky lokálně na "processing" (indikace potvrzení/odmítnutí) - aby to bylo vidět uživatli hned

            var result = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_ORDER_LOGISTIK_STATE(sLOCAL_Pohoda_ObjednavkaID, sLOCAL_LOGISTIK_Schvaleno, sLOCAL_LOGISTIKVyjadreni, sLOCAL_LOGISTIKName, sLOCAL_LOGISTIKVyjadreniInterni);

            // On success the comments, timestamp and both state fields are set locally to match
            // what was sent; on failure the saved state is restored and the message shown.
            if (result.Result == ResultEnum__OK_Error.OK)
            {
                nalezenaObjednavka.LOGISTIK_VyjadreniText = sLOCAL_LOGISTIKVyjadreni;
                nalezenaObjednavka.LOGISTIK_VyjadreniInterniText = sLOCAL_LOGISTIKVyjadreniInterni;
                nalezenaObjednavka.LOGISTIK_DatumVyjadreni = DateTime.Now;
                nalezenaObjednavka.StavObjednavky_GLOBAL = (sLOCAL_LOGISTIK_Schvaleno) ? StavObjednavky_GLOBAL.schvalenoLogistik : StavObjednavky_GLOBAL.zamitnutoLogistik;
                nalezenaObjednavka.LOGISTIK_StavVyjadreni = (sLOCAL_LOGISTIK_Schvaleno) ? LOGISTIK_Stav.Schvaleno : LOGISTIK_Stav.Zamitnuto; //není potřeba řešit přepsání objednávky, ta stejně vždy jde na cloud jako nová a pak se schválí a doplní komentáře již i závaznými účinky,.
            }
            else
            {
                nalezenaObjednavka.StavObjednavky_GLOBAL = puvodniStav; //pokračujeme se stejným stavem, jakým vstupovala
                _toastService.ShowToast("NELZE POTVRDIT", result.Message);
            }

            // Runs after success and after failure alike, but is skipped when a comment dialog was
            // opened during the awaits, so that dialog is not closed.
            if (!IsOZCommentDialogVisible && !IsLOGISTIKCommentDialogVisible)
                OBJEDNAVKA_LOGISTIK_VYJADRENI_Zavrit(); // Konec průběhu (i v případě ERROR)
        }

        /// <summary>
        /// The OZ variant has no preliminary save step, and an order that cannot be found closes
        /// the flow without a toast.
        /// </summary>
        private async void ODESLAT_OBJEDNAVKA_OZ_VYJADRENI()
        {
            var sLOCAL_OZVyjadreni = OZComment;
            var sLOCAL_OZVyjadreniInterni = OZCommentInterni;
            var sLOCAL_Pohoda_ObjednavkaID = OBJEDNAVKA_id;
            var sLOCAL_OZ_Schvaleno = bOBJEDNAVKA_OZ_SCHVALENA;
            var sLOCAL_OZName = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

            IsOZCommentDialogVisible = false; // Akci uživatele uzavřeme (povede na další dotazy)

            var nalezenaObjednavka = _PageState?.LIST_Items?.FirstOrDefault(p => p.POHODA_OBJEDNAVKA_ID == sLOCAL_Pohoda_ObjednavkaID); // Vyhledá objednávku podle jejího POHODA ID
            if (nalezenaObjednavka == null)
            {
                OBJEDNAVKA_OZ_VYJADRENI_Zavrit();
                return;
            }

            StavObjednavky_GLOBAL puvodniStav = nalezenaObjednavka.StavObjednavky_GLOBAL;  // Uložím si původní stav pro případné vrácení v případě chyby

            // Marked processing before the hub call, and the saved state is restored if the call
            // fails.
            nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.processing; // zmenit stav objednávky lokálně na "processing" aby to mělo zpětnou vazbu i pro uživatele

            var result = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_ORDER_OZ_STATE(sLOCAL_Pohoda_ObjednavkaID, sLOCAL_OZ_Schvaleno, sLOCAL_OZVyjadreni, sLOCAL_OZName, sLOCAL_OZVyjadreniInterni);
            if (result.Result == ResultEnum__OK_Error.OK)
            {
                nalezenaObjednavka.OZ_VyjadreniText = sLOCAL_OZVyjadreni;
                nalezenaObjednavka.OZ_VyjadreniInterniText = sLOCAL_OZVyjadreniInterni;
                nalezenaObjednavka.OZ_DatumVyjadreni = DateTime.Now;

                // Approval and rejection map to the OZ-specific global states and to the OZ
                // statement state.
                nalezenaObjednavka.StavObjednavky_GLOBAL = (sLOCAL_OZ_Schvaleno) ? StavObjednavky_GLOBAL.schvalenoOZ : StavObjednavky_GLOBAL.zamitnutoOZ;
                nalezenaObjednavka.OZ_StavVyjadreni = (sLOCAL_OZ_Schvaleno) ? OZ_Stav.Schvaleno : OZ_Stav.Zamitnuto; //není potřeba řešit přepsání objednávky, ta stejně vždy jde na cloud jako nová a pak se schválí a doplní komentáře již i závaznými účinky,.

            }
            else
            {
                nalezenaObjednavka.StavObjednavky_GLOBAL = puvodniStav; //pokračujeme se stejným stavem, jakým vstupovala
                _toastService.ShowToast("NELZE POTVRDIT", result.Message);
            }

            // As in the logistics flow, closing is skipped when a comment dialog is visible again
            // after the await.
            if (!IsOZCommentDialogVisible && !IsLOGISTIKCommentDialogVisible)
                OBJEDNAVKA_OZ_VYJADRENI_Zavrit(); // Konec průběhu (i v případě ERROR)
        }
        #endregion
    }
}
