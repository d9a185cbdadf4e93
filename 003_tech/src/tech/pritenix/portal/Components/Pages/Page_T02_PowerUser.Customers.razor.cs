/*
 * Runs the customer overview page: on init it refreshes cloud data, then filters the shared
 * company list by search words on a background task and publishes the result into page state that
 * the Syncfusion grid binds to. A debounce sequence, a cancellation source and a second apply
 * sequence ensure only the newest keystroke and the newest filter run reach the UI. Switching to a
 * customer goes offline for basic and public modes and through _signalRService for power and admin
 * modes, restoring the app-ready flags when that fails. Overlay flags for detail, note and invite
 * dialogs, a search-focus retry loop in OnAfterRenderAsync, and reflection helpers that read order
 * and inquiry fields by several candidate names make up the rest.
 */
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Sentry;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using CompanyItem = PRITENIX.DATA.CompanyItem;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T02_PowerUser : ProductFunctionsComponent, IDisposable
    {
        /// <summary>
        /// True only for the power_user and admin_user modes; basic and public users never see this
        /// column.
        /// </summary>
        private bool Is_POWERUSERMODE_ColumnVisible =>
            _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user
            || _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.admin_user;

        /// <summary>
        /// Tied directly to the global IsUserDataKey flag, so the column appears or disappears
        /// whenever that flag changes and the page re-renders.
        /// </summary>
        private bool IsSWITCH_OFFLINE_CUSTOMER_ColumnVisible =>
            _globalData.IsUserDataKey;

        /// <summary>
        /// The grid counts as preparing while data loads and also after a load until
        /// OnCustomerGridDataBound sets _isCustomerGridReady; OnBpChanged clears that flag again on
        /// a layout switch.
        /// </summary>
        private bool IsCustomerGridPreparing =>
            IsLoading || !_isCustomerGridReady;

        /// <summary>
        /// A relayout is reported only when no load is running, so during a real load the loading
        /// texts always win over the resize texts.
        /// </summary>
        private bool IsCustomerGridRelayout =>
            _isCustomerLayoutChanging && !IsLoading;

        private string CustomerLoadingTitle =>
            IsCustomerGridRelayout
                ? "Přizpůsobuji zobrazení"
                : "Načítám zákazníky";

        private string CustomerLoadingDescription =>
            IsCustomerGridRelayout
                ? "Upravuji přehled podle nové velikosti okna…"
                : "Připravuji aktuální údaje a stav Portálu…";

        /// <summary>
        /// While the grid is preparing, one of two placeholder texts is shown; afterwards a
        /// non-blank search shows filtered against total, for example 12 of 340, and no search
        /// shows the total or an empty-list message.
        /// </summary>
        private string CustomersSummaryText
        {
            get
            {
                if (IsCustomerGridPreparing)
                {
                    return IsCustomerGridRelayout
                        ? "Přizpůsobuji přehled velikosti okna"
                        : "Načítám přehled zákazníků";
                }

                // Missing page state or lists count as 0 here, so the summary never throws before
                // data arrives.
                var visibleCount = _PageState?.LIST_FilteredItems?.Count ?? 0;
                var totalCount = _globalData?.COMPANIES_LIST?.Count ?? 0;

                // A search made only of spaces counts as no search, which matches
                // ApplyFilterAsync, where such text yields no words and the full list.
                return !string.IsNullOrWhiteSpace(_PageState?.SearchText)
                    ? $"Zobrazeno {visibleCount} z {totalCount}"
                    : totalCount == 0
                        ? "Žádní zákazníci"
                        : $"{totalCount} zákazníků v přehledu";
            }
        }

        /// <summary>
        /// Records a Sentry breadcrumb carrying the mode, the loading flag, the breakpoint and both
        /// list sizes; -1 marks a missing list so it can be told apart from an empty one.
        /// </summary>
        private void AddPowerUserBreadcrumb(string step)
        {
            try
            {
                var companies = _globalData?.COMPANIES_LIST?.Count ?? -1;
                var filtered = _PageState?.LIST_FilteredItems?.Count ?? -1;

                // Any failure while building or sending the breadcrumb is swallowed, so
                // diagnostics can never break the calling lifecycle step.
                SentrySdk.AddBreadcrumb(
                    message:
 $"PowerUser.{step} mode={_globalData?.MOD_APLIKACE__AppUserMode} loading={IsLoading} bp={_bp} companies={companies} filtered={filtered}");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Order matters here: page state is bound and both grid flags are reset before loading
        /// starts, loading is cleared before focus is requested, and the global change handler is
        /// attached only at the end.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Page state is held on the global data object, so search text and the filtered list
            // persist across navigations to this page.
            _PageState = _globalData._Page_PowerUser_State;
            _isCustomerGridReady = false;
            _isCustomerLayoutChanging = false;
            AddPowerUserBreadcrumb("Init.Start");
            IsLoading = true;
            // The comparer gets delegates instead of values, so every sort reads the current role
            // visibility and app mode rather than the ones at init.
            _roleAwareSortComparer = new RoleAwareTodoComparer(GetPillVisibility, () => _globalData.MOD_APLIKACE__AppUserMode);

            AddPowerUserBreadcrumb("Init.BeforeRefresh");

            // Interaktivní první načtení
            await RefreshCloudDataInteractiveAsync();

            AddPowerUserBreadcrumb("Init.AfterRefresh");

            // IsLoading must be false before the focus request, because OnAfterRenderAsync skips
            // focusing while loading is true.
            IsLoading = false;

            // Focus hned po odblokování searchboxu
            _focusSearchRequested = true;
            AddPowerUserBreadcrumb("Init.SearchFocusRequested");
            await InvokeAsync(StateHasChanged);

            // The page may be disposed during the awaited refresh; attaching the handler after
            // that would leave it on the global object with no Dispose left to remove it.
            if (_pageDisposed) return;
            _globalData.PropertyChanged += OnGlobalDataChanged;
            AddPowerUserBreadcrumb("Init.Done");
        }

        /// <summary>
        /// Only the first DataBound after loading counts: events during a load and events after the
        /// grid is ready are ignored, and the first valid one hides the loading or relayout
        /// overlay.
        /// </summary>
        private async Task OnCustomerGridDataBound()
        {
            if (IsLoading || _isCustomerGridReady)
            {
                return;
            }

            _isCustomerGridReady = true;
            _isCustomerLayoutChanging = false;
            await InvokeAsync(StateHasChanged);
        }

        private bool _pageDisposed;

        /// <summary>
        /// Sets the disposed flag that OnInitializedAsync checks, detaches the global handler, and
        /// cancels any pending debounced search.
        /// </summary>
        public void Dispose()
        {
            _pageDisposed = true;
            _globalData.PropertyChanged -= OnGlobalDataChanged;
            _searchCts?.Cancel();
            _searchCts?.Dispose();
        }

        /// <summary>
        /// Runs as async void from an event, so nothing awaits it; exceptions are caught here and
        /// sent to Sentry instead of escaping.
        /// </summary>
        private async void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                // A hub connection change only needs a re-render, since the filtered list itself
                // is unchanged.
                if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
                {
                    await InvokeAsync(StateHasChanged);
                    return;
                }

                if (e.PropertyName == nameof(GlobalData.LastCloudRefreshUtc))
                {
                    // A new cloud refresh re-runs the filter with no token, so typing cannot
                    // cancel it; the following render also covers the cases where ApplyFilterAsync
                    // returns early.
                    await ApplyFilterAsync(default);
                    await InvokeAsync(StateHasChanged);
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        public async Task ResetGridOrder()
        {
            await GRID_List.ClearSortingAsync();
            var sortDescriptors = new List<SortColumn>
            {
                new SortColumn { Field = "SortKey_TodoEarliestDate", Direction = SortDirection.Ascending },
                new SortColumn { Field = "Firma", Direction = SortDirection.Ascending }
            };
            await GRID_List.SortColumnsAsync(sortDescriptors);
        }

        // --------------------------
        // BASIC / PUBLIC akce
        // --------------------------
        public async Task SWITCH_User_OFFLINE_Async(PRITENIX.DATA.CompanyItem user)
        {
            // A null company does nothing at all, not even showing the spinner.
            if (user != null)
            {
                // The spinner is rendered before the switch; the finally block only resets the
                // flag without a render, so it disappears on the next render.
                bShowSpinnerInUserGrid = true;
                await InvokeAsync(StateHasChanged);

                try
                {
                    // The active company is set before the switch call and stays set even when the
                    // switch then fails.
                    _globalData.ACTIVE_CompanyItem = user;
                    await _globalData.SWITCH_USER_COMPANY_OFFLINE("company-info/");
                }
                catch (Exception ex)
                {
                    // Failures are only written to the console; no toast is shown in this path.
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    bShowSpinnerInUserGrid = false;
                }
            }
        }

        // --------------------------
        // POWER_USER nebo ADMIN
        // --------------------------
        public async Task SWITCH_Company_POWERUSER_ONLINE__Async(PRITENIX.DATA.CompanyItem company, string OnSuccessNavigateTo)
        {

            // Null is ignored. Otherwise the app is marked as switching with keys data not ready,
            // the switch runs, and success navigates while failure restores the previous flags.
            if (company != null)
            {
                // The previous keys-ready value is saved so both failure paths can put it back
                // exactly.
                var wasKeysDataReady = _globalData.FULL_APP_READY_Keys_data;
                _globalData.AppReadyType = AppReadyType.PREPNUTI_FIRMY;
                _globalData.FULL_APP_READY_Keys_data = false;

                // Provedeme stav HTML s progress baterkou v hlavičce
                await InvokeAsync(StateHasChanged);
                // Yielding lets the renderer draw the progress state in the header before the
                // network call blocks further work.
                await Task.Yield();  // Přinutí Blazor reálně vykreslit změny na grafiku

                bool success = false;
                bShowSpinnerInUserGrid = true;

                try
                {
                    var switchResult = await _signalRService.SwitchClientAsync(company.COMPANY_KEY, null, OnSuccessNavigateTo);

                    // Only an OK result counts as success; any other result shows the returned
                    // message in a toast and restores the app-ready state.
                    if (switchResult.Result == ReturnValues.ResultEnum__OK_Error.OK)
                    {
                        success = true;
                    }
                    else
                    {
                        _toastService.ShowToast("Chyba", "Nepodařilo se přepnout firmu: " + switchResult.Message);
                        _globalData.AppReadyType = AppReadyType.AKTUALIZACE_DAT;
                        _globalData.FULL_APP_READY_Keys_data = wasKeysDataReady;
                    }

                }
                catch (Exception ex)
                {
                    SentrySdk.CaptureException(ex);
                    _toastService.ShowToast("Chyba", "Nepodařilo se přepnout firmu: " + ex.Message);
                    // On an exception the ready type and FULL_APP_READY_Keys_data are set back;
                    // navigation only happens on an OK result.
                    _globalData.AppReadyType = AppReadyType.AKTUALIZACE_DAT;
                    _globalData.FULL_APP_READY_Keys_data = wasKeysDataReady;

                }

                // On success the keys-ready flag is forced to true before navigating, regardless
                // of its earlier value.
                if (success)
                {
                    _globalData.FULL_APP_READY_Keys_data = true;
                    _globalData.NavigateToUrl(OnSuccessNavigateTo);
                }

                // Reached on both success and failure, but without a render request, so the grid
                // spinner clears on the next render.
                bShowSpinnerInUserGrid = false;
            }
        }



        /// <summary>
        /// Shown by OpenDialog; OnConfirm and OnCancel only log to the console and close it, and
        /// nothing is sent.
        /// </summary>
        private bool IsSendInviteVisible { get; set; }

        private async void OpenDialog()
        {
            IsSendInviteVisible = true;
            await InvokeAsync(StateHasChanged); // Distribuuje stav do Blazoru
        }

        private void OnConfirm()
        {
            Console.WriteLine("Akce potvrzena.");
            IsSendInviteVisible = false;
        }

        private void OnCancel()
        {
            Console.WriteLine("Akce zrušena.");
            IsSendInviteVisible = false;
        }

        /// <summary>
        /// Set together with SelectedCompanyForNote by SEND_UPDATE_Company_Comment_Internal__Async.
        /// </summary>
        private bool IsCompanyNoteDialogVisible { get; set; }
        private CompanyItem? SelectedCompanyForNote { get; set; }

        private bool IsSavingNote { get; set; }
        /// <summary>
        /// Compares the edited text with the text loaded when the dialog opened, ordinally, so a
        /// change of letter case alone counts as a change.
        /// </summary>
        private bool IsInternalNoteChanged => !string.Equals(InternalNoteText, _initialInternalNoteText, StringComparison.Ordinal);

        /// <summary>
        /// Opens the note dialog for a company, seeding both the editor text and the change
        /// baseline from IndiPodm, with null treated as empty.
        /// </summary>
        public async Task SEND_UPDATE_Company_Comment_Internal__Async(CompanyItem company)
        {
            if (company == null) return;
            SelectedCompanyForNote = company;
            InternalNoteText = company.IndiPodm ?? string.Empty;
            _initialInternalNoteText = InternalNoteText;
            IsCompanyNoteDialogVisible = true;

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The dialog closes only after an OK save, so after a failure the text stays in place for
        /// another try.
        /// </summary>
        private async System.Threading.Tasks.Task OnConfirmInternalNoteAsync()
        {
            if (SelectedCompanyForNote == null) return;

            IsSavingNote = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                // The note is saved by the company's customer ID, not by COMPANY_KEY.
                int pohodaId = SelectedCompanyForNote.POHODA_CUSTOMER_ID;
                var saveResult = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_UPDATE_COMPANY_NOTE_INTERNAL(pohodaId, InternalNoteText ?? string.Empty);

                if (saveResult.Result == ReturnValues.ResultEnum__OK_Error.OK)
                {
                    // The in-memory item and the baseline are updated only after the server
                    // confirms, so a failed save leaves the list unchanged.
                    SelectedCompanyForNote.IndiPodm = InternalNoteText ?? string.Empty;
                    _initialInternalNoteText = SelectedCompanyForNote.IndiPodm;
                    IsCompanyNoteDialogVisible = false;
                    // Saving blank text reports the note as removed; any other text reports it as
                    // saved.
                    _toastService.ShowToast("OK", string.IsNullOrWhiteSpace(SelectedCompanyForNote.IndiPodm) ? "Interní poznámka byla odstraněna." : "Interní poznámka byla uložena.");
                }
                else
                {
                    _toastService.ShowToast("Chyba", "Interní poznámku se nepodařilo uložit.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                SentrySdk.CaptureException(ex);
                _toastService.ShowToast("Chyba", "Interní poznámku se nepodařilo uložit.");
            }
            finally
            {
                // Runs after every outcome: the saving flag is cleared, the dialog re-renders, and
                // three focus attempts on the search box are requested.
                IsSavingNote = false;
                await InvokeAsync(StateHasChanged);
                RequestSearchFocus(3);
            }
        }

        private void OnCancelInternalNote()
        {
            IsCompanyNoteDialogVisible = false;
            RequestSearchFocus(3);
        }

        /// <summary>
        /// Keeps InternalNoteText in step with every input event, so IsInternalNoteChanged reflects
        /// the latest keystroke.
        /// </summary>
        private void OnInternalNoteInput(TextAreaInputEventArgs args)
        {
            InternalNoteText = args.Value ?? string.Empty;
        }

        /// <summary>
        /// Blank input returns an empty sequence. Otherwise commas become semicolons, the text is
        /// split with empty parts dropped, and each trimmed part is kept only when EmailRx matches,
        /// adding just the matched text; duplicates are not removed.
        /// </summary>
        private static IEnumerable<string> ParseEmails(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw)) return Enumerable.Empty<string>();

            // rozdělení podle ; a ,
            var items = raw.Replace(',', ';')
                           .Split(';', StringSplitOptions.RemoveEmptyEntries)
                           .Select(t => t.Trim())
                           .ToList();

            // jen validní emaily
            var valid = new List<string>();
            foreach (var e in items)
            {
                var m = EmailRx.Match(e);
                if (m.Success) valid.Add(m.Value);
            }
            return valid;
        }

        /// <summary>
        /// Bound as a click handler that deliberately does nothing, so a click on that element
        /// triggers no other row action.
        /// </summary>
        private void PreventRowClick(MouseEventArgs a)
        {
            // NOOP: zákaz navázat další event na řádek (klepnutí, dvojklik...)
        }

        // Vyhledávání přes Syncfusion
        private Task FilterGridSyncFusionAsync(Syncfusion.Blazor.Inputs.InputEventArgs args)
        {
            // A null value becomes an empty string, which clears the filter once the debounce
            // delay ends.
            var text = args.Value?.ToString() ?? string.Empty;

            // vypni předchozí debounce request
            _searchCts?.Cancel();
            _searchCts?.Dispose();
            _searchCts = new System.Threading.CancellationTokenSource();
            var token = _searchCts.Token;

            // Each keystroke takes a new sequence number; DebouncedSearchAsync later compares it
            // with the newest value to drop stale input.
            var mySeq = Interlocked.Increment(ref _debounceSeq);
            // Started without awaiting so the input handler returns at once; the search then runs
            // on its own.
            _ = DebouncedSearchAsync(text, mySeq, token); // nech běžet na pozadí

            return Task.CompletedTask;
        }

        // ---------------- DEBOUNCE + FILTRACE MIMO UI THREAD ----------------
        private async Task DebouncedSearchAsync(string text, long mySeq, CancellationToken token)
        {
            try
            {
                // A cancellation during the delay throws TaskCanceledException, which is caught
                // below and treated as superseded input.
                await Task.Delay(SearchDebounceMs, token);
                // Both checks are needed: typing a then b gives seq 5 and seq 6, and if the first
                // delay ends before it is cancelled, 5 no longer equals 6 and that search is
                // dropped.
                if (mySeq != Interlocked.Read(ref _debounceSeq) || token.IsCancellationRequested)
                    return; // mezitím přišel novější vstup → zahazuji

                // Search text is stored only after the debounce, so the summary and later
                // refresh-driven filters use the settled text.
                _PageState.SearchText = text;
                await ApplyFilterAsync(token);
            }
            catch (TaskCanceledException)
            {
                // OK – stihl přijít novější vstup, ignoruj
            }
        }

        /// <summary>
        /// Filters COMPANIES_LIST on a background task by search words and publishes the result
        /// only when the run was neither cancelled nor overtaken by a newer run.
        /// </summary>
        private async System.Threading.Tasks.Task ApplyFilterAsync(System.Threading.CancellationToken token = default)
        {
            if (_globalData.COMPANIES_LIST == null)
                return;

            // This counter is separate from the debounce counter because filter runs come from
            // both typing and cloud refresh events and can overlap.
            var myApplySeq = System.Threading.Interlocked.Increment(ref _applySeq);

            // The search text goes through U.RemoveDiacritics and is lowercased, then split on
            // spaces with empty entries dropped; for example ABC  Def gives the two words abc and
            // def.
            var searchText = U.RemoveDiacritics(_PageState?.SearchText)?.ToLowerInvariant() ?? "";
            var searchWords = searchText.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                                         .Select(w => w.ToLowerInvariant()).ToArray();

            // Filtr běží na pozadí, ale *bez* okamžité materializace do UI typu
            System.Collections.Generic.IEnumerable<PRITENIX.DATA.CompanyItem> filtered =
                await System.Threading.Tasks.Task.Run<System.Collections.Generic.IEnumerable<PRITENIX.DATA.CompanyItem>>(() =>
                {
                    var source = _globalData.COMPANIES_LIST;
                    // With no words, the source list itself is returned without filtering or
                    // copying.
                    if (searchWords.Length == 0) return source; // žádný text → vrať celý zdroj

                    // Every word must occur as a substring in at least one of seven fields, and
                    // different words may match different fields; brno 602 matches when the town
                    // holds brno and the postcode holds 602.
                    return source.Where(p =>
                    {
                        // After cancellation all remaining items fail, so the list is partial; the
                        // cancellation check after the task keeps it from being published.
                        if (token.IsCancellationRequested) return false;

                        var firma = PRITENIX.U.RemoveDiacritics(p.Firma).ToLowerInvariant();
                        var jmeno = PRITENIX.U.RemoveDiacritics(p.Jmeno).ToLowerInvariant();
                        var ic = PRITENIX.U.RemoveDiacritics(p.IC).ToLowerInvariant();
                        var psc = PRITENIX.U.RemoveDiacritics(p.PSC).ToLowerInvariant();
                        var email = PRITENIX.U.RemoveDiacritics(p.Email).ToLowerInvariant();
                        var ulice = PRITENIX.U.RemoveDiacritics(p.Ulice).ToLowerInvariant();
                        var obec = PRITENIX.U.RemoveDiacritics(p.Obec).ToLowerInvariant();

                        foreach (var word in searchWords)
                        {
                            if (!firma.Contains(word) &&
                                !jmeno.Contains(word) && !ic.Contains(word) && !psc.Contains(word) &&
                                !email.Contains(word) && !ulice.Contains(word) && !obec.Contains(word))
                                return false;
                        }
                        return true;
                    }).ToList(); // materializuj list (syncfusion potřebuje Array/List)
                }, token);

            // A cancelled run never publishes, even if its task ran to the end.
            if (token.IsCancellationRequested) return;

            // jen poslednímu patří aplikace do UI
            if (myApplySeq != System.Threading.Interlocked.Read(ref _applySeq)) return;

            // Each run replaces the collection with a new ObservableCollection instead of changing
            // the old one.
            _PageState.LIST_FilteredItems =
                new System.Collections.ObjectModel.ObservableCollection<PRITENIX.DATA.CompanyItem>(filtered);

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Asks for the search box to be focused on the next renders; retries below 1 are raised to
        /// 1, so at least one attempt happens.
        /// </summary>
        private void RequestSearchFocus(int retries = 2)
        {
            _focusRetries = Math.Max(1, retries);
            _focusSearchRequested = true;
            // The render is requested without awaiting; the actual focus happens in
            // OnAfterRenderAsync.
            _ = InvokeAsync(StateHasChanged); // jen požádá o re-render; focus se provede v OnAfterRenderAsync
        }

        /// <summary>
        /// Handles two deferred jobs after each render: focusing the search box with retries, and
        /// running a company switch queued by QueueSwitchAsync.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnAfterRenderAsync(bool firstRender)
        {
            // Focus waits until loading has finished and the search box reference exists, since
            // the box is blocked or missing before that.
            if (_focusSearchRequested && !IsLoading && searchBoxRef != null)
            {
                // The flag is cleared before the awaits so renders triggered in between do not
                // start a second focus attempt.
                _focusSearchRequested = false;
                AddPowerUserBreadcrumb("SearchFocus.Delay");

                // Delay pomáhá hlavně při návratu z detailu nebo uvolnění modal/pop-up fokusu.
                await Task.Delay(50);

                try
                {
                    AddPowerUserBreadcrumb("SearchFocus.BeforeFocusAsync");

                    // Toto stačí pro focus; FocusInAsync(Event) v SfTextBox způsoboval NullReference
                    // uvnitř Syncfusion runtime, protože Event byl null.
                    await searchBoxRef.FocusAsync();

                    AddPowerUserBreadcrumb("SearchFocus.AfterFocusAsync");
                }
                catch (Exception ex)
                {
                    // A failed focus is only recorded as a breadcrumb; the retry count still
                    // decreases.
                    AddPowerUserBreadcrumb("SearchFocus.FocusAsyncIgnored " + ex.GetType().Name);
                }

                // Each pass uses one retry: with retries set to 3, focus is attempted on up to
                // three successive renders, each after a 50 ms delay.
                if (--_focusRetries > 0)
                {
                    AddPowerUserBreadcrumb($"SearchFocus.RetryRequested remaining={_focusRetries}");
                    _focusSearchRequested = true;
                    await InvokeAsync(StateHasChanged);
                }
            }

            // The queued company and URL are copied and the fields cleared before the switch runs,
            // so a render during the switch does not start it a second time.
            if (_pendingSwitchRequested && _pendingSwitchCompany != null && !string.IsNullOrWhiteSpace(_pendingSwitchUrl))
            {
                _pendingSwitchRequested = false;
                var company = _pendingSwitchCompany;
                var url = _pendingSwitchUrl;
                _pendingSwitchCompany = null;
                _pendingSwitchUrl = null;
                await OnSwitchSelectedCompanyAsync_Open(company, url);
            }
        }

        /// <summary>
        /// After the note dialog opens, one yield passes before the textarea is focused, and the
        /// focus is skipped while the reference is missing.
        /// </summary>
        private async Task OnCompanyNoteOpened(OpenEventArgs args)
        {
            // iOS: počkej jeden "tick" aby se dialog vyrenderoval
            await Task.Yield();

            if (internalNoteInputRef != null)
            {
                // fokus do textarea
                await internalNoteInputRef.FocusAsync();
            }
        }

        /// <summary>
        /// However the note dialog closes, focus returns to the search box with three attempts.
        /// </summary>
        private Task OnCompanyNoteClosed(CloseEventArgs args)
        {
            RequestSearchFocus(3);
            return Task.CompletedTask;
        }

        // Najde aktuálně přihlášeného PowerUsera
        private PowerUserItem GetCurrentPowerUser()
        {
            // Returns null when global data or the active power user is missing; the callers below
            // treat null as having no roles.
            return _globalData?.ACTIVE_PowerUserItem;
        }

        /// <summary>
        /// Builds the role visibility set used by the sort comparer: admin and an OZ power user get
        /// the same flags, basic and public users a fixed set, other power users only their own
        /// logistics flags, and any other mode a fallback set.
        /// </summary>
        private RoleVisibility GetPillVisibility()
        {
            var mode = _globalData.MOD_APLIKACE__AppUserMode;

            // Public mode nemá přihlášeného power usera → svítí jen ZAK + "OZ" (záloha).
            if (mode == AppUserMode.admin_user)
                return new RoleVisibility(true, true, true, true, true, false);

            if (mode == AppUserMode.basic_user || mode == AppUserMode.Public)
                return new RoleVisibility(true, true, false, false, false, true);

            // Power user
            if (mode == AppUserMode.power_user)
            {
                var pu = GetCurrentPowerUser();

                // A missing power user makes every role false, which leads to the logistics branch
                // with all three logistics flags off.
                bool isOz = pu?.IsOZ == true;
                bool isLA = pu?.IsLogistik_A == true;
                bool isLB = pu?.IsLogistik_B == true;
                bool isLC = pu?.IsLogistik_C == true;

                // OZ → vidí OZ + LA + LB + LC + ZAK + ZA
                if (isOz)
                    return new RoleVisibility(true, true, true, true, true, false);

                // Logistiky → vidí jen svojí logistiku + ZAK + "OZ" (záloha)
                return new RoleVisibility(false, true, isLA, isLB, isLC, false);
            }

            // fallback: raději nezobrazit nic než šum
            return new RoleVisibility(true, false, false, false, false, true);
        }

        // Který label se zvýrazní v aktuální roli přihlášeného uživatele?
        private bool ShouldHighlightRole(string label)
        {
            // Basic and public modes highlight only ZA and ZAK; all other modes highlight a label
            // only when the current power user holds that role.
            var mode = _globalData.MOD_APLIKACE__AppUserMode;
            // v PUBLIC režimu se zvýrazní jen ZA/ZAK
            if (mode == AppUserMode.basic_user || mode == AppUserMode.Public) return label == "ZA" || label == "ZAK";

            var pu = GetCurrentPowerUser();
            // An admin with no active power user gets null here, so no label is highlighted.
            return label switch
            {
                "OZ" => pu?.IsOZ == true,
                "LA" => pu?.IsLogistik_A == true,
                "LB" => pu?.IsLogistik_B == true,
                "LC" => pu?.IsLogistik_C == true,
                _ => false
            };
        }

        // Kritické = nejstarší termín je starý alespoň thresholdDays dní
        private static bool IsCritical(DateTime? first, int thresholdDays)
        {
            // Null dates and thresholds of zero or less are never critical; only the date part is
            // compared, so an item from 7 days ago with a threshold of 7 is critical.
            if (first == null || thresholdDays <= 0) return false;
            var today = DateTime.Today;
            return (today - first.Value.Date).TotalDays >= thresholdDays;
        }

        // Kompaktní třída pro badge (používáme v .razor)
        private string GetTodoBadgeHighlightClass(string label, int count, DateTime? first)
        {
            // No items means no class; a role that is not highlighted stays neutral; otherwise
            // CriticalAgeDays chooses between attention and critical.
            if (count <= 0) return string.Empty;
            if (!ShouldHighlightRole(label)) return string.Empty; // neutrální šedá
            if (!IsCritical(first, CriticalAgeDays)) return "todo-badge--attention";
            return "todo-badge--critical";
        }

        // true pokud je přihlášen BasicUser nebo PublicUser
        private bool IsBasicOrPublic =>
            _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.basic_user ||
            _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.Public;

        /// <summary>
        /// Only a breakpoint named Small, in any letter case, counts as small; every other
        /// breakpoint uses the desktop layout.
        /// </summary>
        private bool IsSmall => string.Equals(_bp, "Small", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Every breakpoint maps to one of two grid keys; an unchanged key is ignored, and a
        /// changed key shows the relayout overlay until the grid's next DataBound marks it ready.
        /// </summary>
        private async Task OnBpChanged(Syncfusion.Blazor.BreakpointChangedEventArgs e)
        {
            _bp = e.ActiveBreakpoint;

            var newKey = IsSmall ? "bp_Small" : "bp_Desktop";

            if (string.Equals(_gridKey, newKey, StringComparison.Ordinal))
                return;

            _isCustomerLayoutChanging = true;
            _isCustomerGridReady = false;
            _gridKey = newKey;
            await InvokeAsync(StateHasChanged);
        }

        // ----- RESPONSIVNÍ DETAIL -----------------------------------------------------
        // Sem si ulož uživatele při kliknutí na řádek v Cardview nebo v gridu (OnRowSelected or OnCardOpenDetail)
        private bool IsCompanyDetailVisible { get; set; }
        /// <summary>
        /// Set by OpenDetail and left in place when the overlay closes; IsSelectedCompanyActive and
        /// OnSwitchSelectedCompanyAsync read it.
        /// </summary>
        private PRITENIX.DATA.CompanyItem? SelectedDetail { get; set; }
        //  ---------------------------------------

        // --- DETAIL: otevření, zavření, port z původních Widgetů ---
        private void OpenDetail(PRITENIX.DATA.CompanyItem item)
        {
            SelectedDetail = item;
            IsCompanyDetailVisible = true;
        }

        private void CloseDetail(MouseEventArgs a)
        {
            IsCompanyDetailVisible = false;
            RequestSearchFocus();
        }

        /// <summary>
        /// Selecting a grid row opens its detail overlay at once; a selection with no data does
        /// nothing.
        /// </summary>
        private void OnRowSelected(RowSelectEventArgs<CompanyItem> args)
        {
            var company = args?.Data;
            if (company != null)
            {
                OpenDetail(company);
                this.StateHasChanged();
            }
        }

        /// <summary>
        /// The detail company counts as active when its customer ID equals that of the global
        /// active company; both must be non-null.
        /// </summary>
        private bool IsSelectedCompanyActive =>
            SelectedDetail != null
            && _globalData.ACTIVE_CompanyItem != null
            && _globalData.ACTIVE_CompanyItem.POHODA_CUSTOMER_ID == SelectedDetail.POHODA_CUSTOMER_ID;

        /// <summary>
        /// Same customer ID test as IsSelectedCompanyActive, but for any given company; null on
        /// either side gives false.
        /// </summary>
        private bool IsCompanyActive(CompanyItem _comapny)
        {
            return _comapny != null
                && _globalData.ACTIVE_CompanyItem != null
                && _globalData.ACTIVE_CompanyItem.POHODA_CUSTOMER_ID == _comapny.POHODA_CUSTOMER_ID;
        }

        /// <summary>
        /// Stores the switch and requests a render, so the switch runs from OnAfterRenderAsync
        /// after the current render finishes.
        /// </summary>
        private async System.Threading.Tasks.Task QueueSwitchAsync(CompanyItem company, string targetUrl)
        {
            _pendingSwitchCompany = company;
            _pendingSwitchUrl = targetUrl;
            _pendingSwitchRequested = true;
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnSwitchSelectedCompanyAsync()
        {
            await OnSwitchSelectedCompanyAsync_Open(SelectedDetail, "company-info/");
        }


        // Přepnutí zákazníka
        private async Task OnSwitchSelectedCompanyAsync_Open(CompanyItem company, string OnSuccessNavigateTo)
        {
            // A null company is ignored; an already active company only navigates, with no switch
            // and no change to the app-ready flags.
            if (company == null) return;

            // Pokud už je tenhle zákazník přihlášen, pouze jdeme na info a nic neřešíme
            if (IsCompanyActive(company))
            {
                _globalData.NavigateToUrl(OnSuccessNavigateTo);
                return;
            }

            // The detail overlay is closed and rendered before switching, so it is not left
            // visible during the switch.
            IsCompanyDetailVisible = false;
            await InvokeAsync(StateHasChanged);

            var mode = _globalData.MOD_APLIKACE__AppUserMode;
            try
            {
                // Basic and public modes switch offline, while power and admin modes switch online
                // with navigation; any other mode does nothing.
                if (mode == AppUserMode.basic_user || mode == AppUserMode.Public)
                {
                    await SWITCH_User_OFFLINE_Async(company);
                }
                else if (mode == AppUserMode.power_user || mode == AppUserMode.admin_user)
                {
                    await SWITCH_Company_POWERUSER_ONLINE__Async(company, OnSuccessNavigateTo);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// A refresh already in progress makes further calls return at once; the finally block
        /// resets the flag and re-renders even when the refresh throws.
        /// </summary>
        private async Task RefreshCustomersAsync()
        {
            if (_isRefreshingCustomers)
                return;

            _isRefreshingCustomers = true;
            await InvokeAsync(StateHasChanged);

            try
            {
                await RefreshCloudDataInteractiveAsync();
            }
            finally
            {
                _isRefreshingCustomers = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        // --- STAV DETAILŮ OBJ/POPT ---
        private bool IsObjednavkaDetailVisible { get; set; }
        /// <summary>
        /// These detail flags are set by the open methods and cleared by the close methods; the
        /// selected items stay set after closing.
        /// </summary>
        private bool IsPoptavkaDetailVisible { get; set; }
        private PRITENIX.DATA.ObjednavkaItem? SelectedObjednavkaDetail { get; set; }
        private PRITENIX.DATA.PoptavkaItem? SelectedPoptavkaDetail { get; set; }


        // --- OTEVŘENÍ / ZAVŘENÍ DETAILŮ ---
        private async Task OpenObjednavkaDetailAsync(PRITENIX.DATA.ObjednavkaItem item)
        {
            SelectedObjednavkaDetail = item;
            IsObjednavkaDetailVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        private async Task OpenPoptavkaDetailAsync(PRITENIX.DATA.PoptavkaItem item)
        {
            SelectedPoptavkaDetail = item;
            IsPoptavkaDetailVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        // Zavírání: item nepřepisujeme, jen zavřeme overlay.
        private void CloseObjednavkaDetail(MouseEventArgs a)
        {
            // Closing an overlay also returns focus to the search box, using the default of two
            // attempts.
            IsObjednavkaDetailVisible = false;
            RequestSearchFocus();
        }

        private void ClosePoptavkaDetail(MouseEventArgs a)
        {
            IsPoptavkaDetailVisible = false;
            RequestSearchFocus();
        }

        // --- POMOCNÉ METODY PRO SPRÁVNÝ FORMÁT V POPUPU ---
        // Objednávka
        private string GetObjednavkaNumber(PRITENIX.DATA.ObjednavkaItem item)
        {
            // Tries several candidate property names in order and falls back to a fixed label when
            // none has a non-blank value.
            return GetPropertyString(item, "Cislo", "Number", "Kod", "ID") ?? "Objednávka";
        }

        private string GetObjednavkaDateText(PRITENIX.DATA.ObjednavkaItem item)
        {
            return GetPropertyDateString(item, "DatumVytvoreni", "DateCreated", "Created", "CreatedAt");
        }

        private string GetObjednavkaStateText(PRITENIX.DATA.ObjednavkaItem item)
        {
            return GetPropertyString(item, "Stav", "State", "Status") ?? string.Empty;
        }

        // Poptávka
        private string GetPoptavkaNumber(PRITENIX.DATA.PoptavkaItem item)
        {
            return GetPropertyString(item, "Cislo", "Number", "Kod", "ID") ?? "Poptávka";
        }

        private string GetPoptavkaDateText(PRITENIX.DATA.PoptavkaItem item)
        {
            return GetPropertyDateString(item, "DatumVytvoreni", "DateCreated", "Created", "CreatedAt");
        }

        private string GetPoptavkaStateText(PRITENIX.DATA.PoptavkaItem item)
        {
            return GetPropertyString(item, "Stav", "State", "Status") ?? string.Empty;
        }

        // --- UNIVERZÁLNÍ POMOCNÍCI ---
        // Najde první neprázdnou vlastnost z nabídnutého seznamu a vrátí string
        private static string? GetPropertyString(object obj, params string[] propertyNames)
        {
            // Returns the first listed property whose value is non-null with non-blank text: a
            // missing property, null or blank text moves on to the next name, for example Cislo
            // null and Number empty lead to Kod.
            if (obj == null) return null;
            var t = obj.GetType();
            foreach (var name in propertyNames)
            {
                var p = t.GetProperty(name);
                if (p == null) continue;
                var v = p.GetValue(obj);
                if (v == null) continue;
                var s = v.ToString();
                if (!string.IsNullOrWhiteSpace(s))
                    return s;
            }
            return null;
        }

        // Naformátuje DateTime jeden z možných názvů do „d. M. yyyy“
        private static string GetPropertyDateString(object obj, params string[] propertyNames)
        {
            // Only a value that is a DateTime is used, formatted for the cs-CZ culture; a nullable
            // DateTime with a value also matches, and text values are skipped, giving an empty
            // result when none fit.
            if (obj == null) return string.Empty;
            var t = obj.GetType();
            foreach (var name in propertyNames)
            {
                var p = t.GetProperty(name);
                if (p == null) continue;
                var v = p.GetValue(obj);
                if (v is DateTime dt)
                    return dt.ToString("d. M. yyyy", CultureInfo.GetCultureInfo("cs-CZ"));
                // pokud je jen v textu „ ... “, necháme prázdné (fail‑soft)
            }
            return string.Empty;
        }

        // Vrátí seznam klíč–hodnota – vynechá null a prázdné
        private IEnumerable<(string Key, string Val)> GetObjectDetailRows(object item)
        {
            // Lists every public property of the item, sorted by name; DateTime values include the
            // time, and null or blank values are left out.
            if (item == null) yield break;
            var type = item.GetType();
            foreach (var prop in type.GetProperties().OrderBy(p => p.Name))
            {
                var v = prop.GetValue(item);
                if (v == null) continue;
                string sv = v is DateTime ? ((DateTime)v).ToString("d. M. yyyy HH:mm", Cs) : (v.ToString() ?? string.Empty);
                if (!string.IsNullOrWhiteSpace(sv))
                    yield return (prop.Name, sv);
            }
        }

        // Najde IEnumerable položek podle některého známého názvu (na stabilitu pro N verzí)
        private static IEnumerable<object> GetObjectLines(object obj, params string[] propertyNames)
        {
            // Returns the first listed property holding a sequence; strings are excluded because
            // they would enumerate as characters, and a null or non-sequence value moves on to the
            // next name.
            if (obj == null) return Enumerable.Empty<object>();
            var t = obj.GetType();
            foreach (var name in propertyNames)
            {
                var p = t.GetProperty(name);
                if (p == null) continue;
                var v = p.GetValue(obj);
                // The generic check handles lists of reference types directly; lists of value
                // types fail it and are wrapped by Cast in the next check.
                if (v is IEnumerable<object>) return (IEnumerable<object>)v;
                if (v is System.Collections.IEnumerable enumerable && !(v is string)) return enumerable.Cast<object>();
            }
            return Enumerable.Empty<object>();
        }

        // Obecná metoda nechává volit názvy. Pro objednávku se používají běžné názvy v našem Widget kódu.
        private IEnumerable<object> GetObjednavkaLines(PRITENIX.DATA.ObjednavkaItem item)
        {
            // Uses the same lookup with several candidate names for the line collection, giving an
            // empty sequence when none of them exists.
            return GetObjectLines(item, "Polozky", "Items", "Lines", "Radky");
        }
    }
}
