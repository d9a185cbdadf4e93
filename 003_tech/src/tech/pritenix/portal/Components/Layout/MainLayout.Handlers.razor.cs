/*
 * Wires the main layout to application events and supplies its UI helpers. OnInitialized
 * subscribes to toast, global-data, page-state and navigation events, and Dispose removes those
 * subscriptions. Toast requests enter through ShowToast, which drops duplicates, prunes queued
 * items and caps the queue under _toastSync; TryStartToastPump then runs ProcessToastQueueAsync on
 * the renderer so that toasts are shown one at a time. Menu helpers build visible links, badges,
 * CSS classes and aria attributes from the current URI and global data, and OpenMenuLinkAsync
 * sends external links to _linkOpener and internal ones to navigation. Other handlers cover
 * updates, logout, the confirmation dialog, a tap counter that opens developer tools, and
 * busy-indicator texts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using System.ComponentModel;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Sentry;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.SplitButtons;
using tech.pritenix.portal.Components.Pages;

namespace tech.pritenix.portal.Components.Layout
{

    public partial class MainLayout : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// A queued toast. CreatedAt is the UTC time it was enqueued, and ProcessToastQueueAsync
        /// uses it to drop Info toasts older than InfoToastMaxAge.
        /// </summary>
        private sealed record PendingToast(
            string Title,
            string Message,
            AppToastSeverity Severity,
            DateTimeOffset CreatedAt);

        /// <summary>
        /// Clamps the shared download percent into 0..100, so -5 reads as 0 and 130 reads as 100
        /// before the label and progress bar use it.
        /// </summary>
        private int AppUpdateProgress => Math.Clamp(_globalData.MSIX_ProgressPercent, 0, 100);
        /// <summary>
        /// Uses the clamped value: 0 or 1 gives the preparing-download text, 100 gives the
        /// preparing-install text, and 2..99 (for example 50) gives the downloading text.
        /// </summary>
        private string AppUpdateProgressLabel => AppUpdateProgress switch
        {
            <= 1 => "Připravuji stažení…",
            >= 100 => "Připravuji instalaci…",
            _ => "Stahuji instalační balíček…"
        };

        /// <summary>
        /// Both fragments always return null, so any markup that renders them gets nothing from
        /// this class.
        /// </summary>
        private RenderFragment? BuildClassificationBannerFragment => null;

        private RenderFragment? DeveloperToolsExtensionFragment => null;


        /// <summary>
        /// Starts the install without awaiting and discards the task, so the click handler returns
        /// at once. InstallUpdate passes the same two arguments but awaits the task.
        /// </summary>
        private void LaunchForcedUpdate()
        {
            _ = _MSIXService.GetAndInstallNewVersionAsync(true, true);
        }

        private void LaunchDownloadedPackage()
        {
            try
            {
                // UseShellExecute lets the operating system open the downloaded file through its
                // registered file association instead of treating it as an executable path.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_globalData.MSIX_UpdateFileName)
                {
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // The "Chyba" title makes GetToastSeverity classify this toast as Error, which
                // gives it the longest display time and clears queued Info toasts.
                SentrySdk.CaptureException(ex);
                ShowToast("Chyba", "Nepodařilo se spustit balíček: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs after every render. The JS setup runs once; the toast pump is retried on every
        /// render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // JS interop calls wait for the first render because the component has no browser
            // context before it. The startup appearance is completed, then the JS startup script,
            // then the menu trees are built.
            if (firstRender)
            {
                await StartupPage.CompleteStartupAppearanceAsync();
                await _JSRuntime.InvokeVoidAsync("welrovelStartup.complete");
                BuildMenuTrees();

                // Pro Escape se samostatně zaregistruje v JS při otevřeném menu.
                _dotRef = DotNetObjectReference.Create<object>(this);

                // If enabling the Escape hook fails, the error is swallowed and _escHook stays
                // null; Dispose uses ?. and copes with that.
                try
                {
                    _escHook = await _JSRuntime.InvokeAsync<IJSObjectReference>(
                        "mmSidebar.enableEscToClose", _dotRef);
                }
                catch { /* ignore */ }

                // Ctrl + kolečko myši – zakázat změnu velikosti stránky
                await _JSRuntime.InvokeVoidAsync("disableCtrlWheelZoom");
            }

            // ShowToast can queue toasts before sfMainToast is assigned, and the pump will not
            // start without it. Retrying after each render starts the pump once the reference
            // exists.
            TryStartToastPump();
        }


        /// <summary>
        /// Each subscription made here has a matching unsubscription in Dispose. The order page
        /// state shares OnGlobalDataChanged, which rebuilds menus only when the sender is
        /// GlobalData.
        /// </summary>
        protected override void OnInitialized()
        {
            // Gives the shared GlobalData the navigation manager that its NavigateToUrl calls
            // depend on.
            _globalData.SetNavigationManager(_navigationManager);
            _toastService.OnShow += ShowToast;
            _globalData.UPDATE_DIALOG_VISIBLEChange += GlobalDataOnChange;
            _globalData.PropertyChanged += OnGlobalDataChanged;
            _Page_ObjednavkaPoptavkaNabidka_State.PropertyChanged += OnGlobalDataChanged;
            _globalData._Page_MojeFirma_State.PropertyChanged += OnPageCompanyDataChanged;
            _navigationManager.LocationChanged += HandleLocationChanged;
        }

        /// <summary>
        /// The event may fire off the renderer's thread, so StateHasChanged is marshalled through
        /// InvokeAsync.
        /// </summary>
        private void GlobalDataOnChange() => InvokeAsync(StateHasChanged);

        /// <summary>
        /// Any location change closes the mobile menu and clears the pending-navigation flag set by
        /// CloseMobileMenuAndPaintAsync, then moves the tree selection to the new URI.
        /// </summary>
        private void HandleLocationChanged(object? sender, LocationChangedEventArgs e)
        {
            _mobileMenuOpen = false;
            _isInternalNavigationPending = false;
            UpdateTreeSelections();
        }

        private async void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only these three GlobalData properties can change the left menu. Events from the
            // order page state skip the rebuild but still trigger a re-render below.
            if (sender is GlobalData && (e.PropertyName == "LEFT_MENU_LINKS" || e.PropertyName == "MOD_APLIKACE__AppUserMode" || e.PropertyName == "FULL_APP_READY_Keys_data"))
            {
                // Comparing a stamp of the current links with the last one avoids rebuilding the
                // trees when the property fired but the links are unchanged.
                var stampNow = ComputeLeftLinksStamp();
                if (!string.Equals(stampNow, _lastLinksStamp, StringComparison.Ordinal))
                    BuildMenuTrees();
            }
            // Runs for every property change from every subscribed source, whether or not the menu
            // was rebuilt.
            _ = InvokeAsync(StateHasChanged);
        }

        private void OnPageCompanyDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change of the company's text address re-renders the layout. nameof keeps the
            // check tied to the property name.
            if (e.PropertyName == nameof(_globalData._Page_MojeFirma_State.TextovaAdresa))
            {
                InvokeAsync(StateHasChanged);
            }
        }

        // Async wrappers for dropdown konektor actions
        private async Task LoginWrapper()
        {
            // Navigates directly without touching the mobile menu. LoginFromMobileMenuAsync is the
            // variant that closes the menu and paints a frame first.
            _globalData.NavigateToUrl("activate/");
        }

        private Task LoginFromMobileMenuAsync()
        {
            return NavigateFromMobileMenuAsync("activate/");
        }
        private async Task LogoutWrapper()
        {
            const string loginUrl = "activate/";
            try
            {
                // A non-OK result returns silently: the active order stays and no navigation or
                // toast happens. Only exceptions produce an error toast.
                var response = await _deactivationService.DeactivateAppAsync();
                if (response.Result != ResultEnum__OK_Error.OK)
                    return;

                // The local active order is cleared only after deactivation succeeds, and before
                // navigating to the activation page.
                _storeDataService.ACTIVE_ORDER_Clear();

                _globalData.NavigateToUrl(loginUrl);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                ShowToast("Chyba", "Nepodařilo se odhlásit: " + ex.Message);
            }
        }

        private async Task InstallUpdate()
        {
            // Unlike LaunchForcedUpdate, this awaits the install, so the caller waits for the
            // service's task to finish.
            await _MSIXService.GetAndInstallNewVersionAsync(true, true);
        }

        /// <summary>
        /// Setting _isDisposed and clearing the queue under the lock makes later ShowToast calls
        /// return early and stops the pump from re-queuing a toast. Cancel then interrupts the
        /// pump's Task.Delay.
        /// </summary>
        public void Dispose()
        {
            lock (_toastSync)
            {
                _isDisposed = true;
                _pendingToasts.Clear();
            }
            _toastPumpCancellation.Cancel();

            try
            {
                // Asks the JS hook to remove its Escape listener before the .NET reference it
                // calls back into is disposed.
                _escHook?.InvokeVoidAsync("dispose");
            }
            catch { }

            _dotRef?.Dispose();

            _toastService.OnShow -= ShowToast;
            _globalData.UPDATE_DIALOG_VISIBLEChange -= GlobalDataOnChange;
            _globalData.PropertyChanged -= OnGlobalDataChanged;
            _navigationManager.LocationChanged -= HandleLocationChanged;
            _Page_ObjednavkaPoptavkaNabidka_State.PropertyChanged -= OnGlobalDataChanged;
            // The company page state is null-checked here before unsubscribing.
            if (_globalData._Page_MojeFirma_State != null)
            {
                _globalData._Page_MojeFirma_State.PropertyChanged -= OnPageCompanyDataChanged;
            }

        }

        private void ShowToast(string title, string message)
        {
            var now = DateTimeOffset.UtcNow;
            // A blank title becomes "Info" and a null message becomes empty, so the dedupe key and
            // the queued record never hold null.
            var normalizedTitle = string.IsNullOrWhiteSpace(title) ? "Info" : title.Trim();
            var normalizedMessage = message?.Trim() ?? string.Empty;
            var severity = GetToastSeverity(normalizedTitle);
            // Only changes display case: "INFO" or "info" is shown as "Info". The dedupe key is
            // upper-cased anyway.
            if (severity == AppToastSeverity.Info &&
                normalizedTitle.Equals("INFO", StringComparison.OrdinalIgnoreCase))
            {
                normalizedTitle = "Info";
            }
            // The unit separator stops title "A" with message "BC" from matching title "AB" with
            // message "C". Upper-casing makes duplicate detection case-insensitive.
            var key = (normalizedTitle + "\u001F" + normalizedMessage).ToUpperInvariant();
            var duplicateWindow = severity == AppToastSeverity.Info
                ? InfoToastDuplicateWindow
                : ImportantToastDuplicateWindow;

            lock (_toastSync)
            {
                if (_isDisposed)
                    return;

                // A repeat of the same key within the window is dropped without refreshing its
                // timestamp, so the window is measured from the last toast that was accepted.
                if (_recentToasts.TryGetValue(key, out var lastShown)
                    && now - lastShown < duplicateWindow)
                {
                    return;
                }

                // The history is pruned only after the new entry is recorded, and
                // RemoveExpiredToastHistory leaves it alone until it holds 32 keys.
                _recentToasts[key] = now;
                RemoveExpiredToastHistory(now);

                // An incoming Info, Success or Error removes every queued Info toast. A Warning
                // leaves the queue as it is.
                if (severity == AppToastSeverity.Info)
                {
                    // Nejpozdější informace je vždy aktuální. Včerejší upozornění už nevysvětluje stav aplikace.
                    _pendingToasts.RemoveAll(item => item.Severity == AppToastSeverity.Info);
                }
                else if (severity is AppToastSeverity.Success or AppToastSeverity.Error)
                {
                    // Po dokončení nebo chybě starší postup už nemá vracet uživatele v textu zpět.
                    _pendingToasts.RemoveAll(item => item.Severity == AppToastSeverity.Info);
                }

                // After the removal above, a queued Info can only remain when the incoming toast
                // is a Warning. Example with a full queue of Warnings: an Info is dropped, while
                // an Error evicts the oldest Warning at index 0.
                if (_pendingToasts.Count >= MaxPendingToasts)
                {
                    var droppableIndex = _pendingToasts.FindIndex(item => item.Severity == AppToastSeverity.Info);
                    if (droppableIndex >= 0)
                    {
                        _pendingToasts.RemoveAt(droppableIndex);
                    }
                    else if (severity == AppToastSeverity.Info)
                    {
                        // Finální aplikační texty mají stále přednost před novým informativním textem.
                        return;
                    }
                    else
                    {
                        _pendingToasts.RemoveAt(0);
                    }
                }

                _pendingToasts.Add(new PendingToast(normalizedTitle, normalizedMessage, severity, now));
            }

            // Called outside the lock because TryStartToastPump takes _toastSync itself.
            TryStartToastPump();
        }

        /// <summary>
        /// _toastPumpRunning is tested and set under the lock, so at most one
        /// ProcessToastQueueAsync loop runs at a time. It does not start until sfMainToast is
        /// assigned and something is queued.
        /// </summary>
        private void TryStartToastPump()
        {
            bool shouldStart = false;
            lock (_toastSync)
            {
                if (!_isDisposed && sfMainToast != null && !_toastPumpRunning && _pendingToasts.Count > 0)
                {
                    _toastPumpRunning = true;
                    shouldStart = true;
                }
            }

            if (shouldStart)
            {
                // InvokeAsync runs the loop on the renderer's context, as the Syncfusion toast
                // calls require. The task is discarded and the loop's finally block handles
                // cleanup.
                _ = InvokeAsync(ProcessToastQueueAsync);
            }
        }

        private async Task ProcessToastQueueAsync()
        {
            var cancellationToken = _toastPumpCancellation.Token;
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    PendingToast nextToast;
                    lock (_toastSync)
                    {
                        var now = DateTimeOffset.UtcNow;
                        // Each pass drops Info toasts older than InfoToastMaxAge. Warning, Success
                        // and Error toasts never expire from the queue.
                        _pendingToasts.RemoveAll(item =>
                            item.Severity == AppToastSeverity.Info &&
                            now - item.CreatedAt > InfoToastMaxAge);

                        // An empty queue ends the loop; the finally block then clears the running
                        // flag.
                        if (_pendingToasts.Count == 0)
                            return;

                        // The queue is first-in first-out, except that ShowToast may evict items.
                        nextToast = _pendingToasts[0];
                        _pendingToasts.RemoveAt(0);
                    }

                    // If the toast component is gone, the item goes back to the front so order is
                    // kept, and the pump stops until a later TryStartToastPump call, for example
                    // after a render.
                    var toast = sfMainToast;
                    if (toast == null)
                    {
                        lock (_toastSync)
                        {
                            if (!_isDisposed)
                                _pendingToasts.Insert(0, nextToast);
                        }
                        return;
                    }

                    // Display time in milliseconds by severity: Error 4200, Warning 3800, Success
                    // 3000, Info 2700.
                    var timeout = nextToast.Severity switch
                    {
                        AppToastSeverity.Error => 4200,
                        AppToastSeverity.Warning => 3800,
                        AppToastSeverity.Success => 3000,
                        _ => 2700
                    };

                    // Hiding every shown toast first keeps at most one toast from this queue on
                    // screen.
                    await toast.HideAsync("All");
                    await toast.ShowAsync(new ToastModel
                    {
                        Title = nextToast.Title,
                        Content = nextToast.Message,
                        CssClass = $"app-toast app-toast--{nextToast.Severity.ToString().ToLowerInvariant()}",
                        Width = "100%",
                        Timeout = timeout
                    });

                    // Waiting 250 ms past the timeout lets the previous toast close first; an
                    // Error holds the pump for 4450 ms. Cancellation from Dispose throws here and
                    // is caught below.
                    await Task.Delay(timeout + 250, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Errors raised after disposal are not reported.
                if (!_isDisposed)
                    SentrySdk.CaptureException(ex);
            }
            finally
            {
                // The flag is cleared before restarting, so TryStartToastPump can begin a new loop
                // if toasts remain, for example after an exception.
                lock (_toastSync)
                {
                    _toastPumpRunning = false;
                }

                TryStartToastPump();
            }
        }

        private void RemoveExpiredToastHistory(DateTimeOffset now)
        {
            // Below 32 keys nothing is pruned. At or above 32, keys last shown more than a minute
            // ago are removed: 40 keys with 10 stale leave 30.
            if (_recentToasts.Count < 32)
                return;

            // ToArray collects the keys first because removing from a Dictionary while enumerating
            // it throws.
            foreach (var key in _recentToasts
                .Where(item => now - item.Value > TimeSpan.FromMinutes(1))
                .Select(item => item.Key)
                .ToArray())
            {
                _recentToasts.Remove(key);
            }
        }

        private static AppToastSeverity GetToastSeverity(string title)
        {
            // Upper-cased substring checks run in priority order Error, Warning, Success, Info.
            // "Chyba" becomes "CHYBA" and matches "CHYB"; "Hotovo" matches "HOTOV"; "OK" must
            // match the whole title.
            var normalized = title.ToUpperInvariant();
            if (normalized.Contains("CHYB") || normalized.Contains("ERROR"))
                return AppToastSeverity.Error;
            if (normalized.Contains("VAROV") || normalized.Contains("UPOZORN") || normalized.Contains("POZOR"))
                return AppToastSeverity.Warning;
            if (normalized.Contains("ÚSPĚ") || normalized.Contains("HOTOV") || normalized == "OK")
                return AppToastSeverity.Success;
            return AppToastSeverity.Info;
        }

        private string GetBalanceClass(decimal balance)
        {
            // Zero counts as a positive balance and gets "text-success".
            return balance < 0 ? "text-danger" : "text-success";
        }

        // ==================== CONFIRMATION DIALOG ====================
        private void OpenConfirmationDialog(Func<Task> actionToConfirm, string message = "Opravdu chcete pokračovat?")
        {
            confirmAction = actionToConfirm;
            confirmationMessage = message;
            isConfirmationDialogVisible = true;
        }

        private void CloseConfirmationDialog()
        {
            isConfirmationDialogVisible = false;
        }

        private async Task OnConfirmYes()
        {
            // The action is captured into a local and the dialog is hidden before the action runs,
            // so the dialog stays closed even if the action throws. A null action only closes the
            // dialog.
            var action = confirmAction;
            CloseConfirmationDialog();

            if (action is not null)
            {
                await action();
            }
        }

        private void HandleVersionTap()
        {
            var now = DateTimeOffset.UtcNow;

            // The window is measured from the first tap, not the latest. A tap after
            // DeveloperMenuTapWindow has elapsed starts a new count of 1.
            if (_versionTapCount == 0 || now - _versionTapWindowStartedAt > DeveloperMenuTapWindow)
            {
                _versionTapWindowStartedAt = now;
                _versionTapCount = 1;
                return;
            }

            _versionTapCount++;
            // When the count reaches DeveloperMenuRequiredTapCount, it resets to 0, the developer
            // tools dialog opens and the mobile menu closes.
            if (_versionTapCount < DeveloperMenuRequiredTapCount)
                return;

            _versionTapCount = 0;
            _developerToolsDialogVisible = true;
            _mobileMenuOpen = false;
        }

        private void CloseDeveloperToolsDialog()
        {
            _developerToolsDialogVisible = false;
        }

        private async Task HandleDeveloperToolsExtensionChangedAsync()
        {
            _developerToolsDialogVisible = false;
            // A new GUID in _bodyRenderKey gives the body a key it has not had before, then the
            // layout re-renders.
            _bodyRenderKey = Guid.NewGuid().ToString();
            await InvokeAsync(StateHasChanged);
        }

        private async Task ResetDismissedInfoNotesAsync()
        {
            // The flag blocks a second reset while one is running, and the finally block releases
            // it even when ResetAll throws.
            if (_isResettingDismissedInfoNotes)
                return;

            _isResettingDismissedInfoNotes = true;
            try
            {
                var restoredCount = DismissedInfoPreferences.ResetAll();
                _developerToolsDialogVisible = false;

                // With zero notes restored, only an Info toast is shown and no re-render is
                // forced. Otherwise a success toast is shown and the body key is renewed.
                if (restoredCount == 0)
                {
                    ShowToast("Info", "Žádné skryté informační texty nebyly nalezeny.");
                    return;
                }

                ShowToast("Hotovo", "Informační texty byly obnoveny.");
                _bodyRenderKey = Guid.NewGuid().ToString();
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                ShowToast("Chyba", "Informační texty se nepodařilo obnovit.");
            }
            finally
            {
                _isResettingDismissedInfoNotes = false;
            }
        }

        private List<Item_LeftMenu> GetVisibleTopMenuLinks(bool forMobileMenu = false)
        {
            // A null link list yields an empty list rather than null, so callers can enumerate the
            // result directly.
            if (_globalData?.TopMenuLinks == null)
                return new List<Item_LeftMenu>();

            // "devel/" never appears in the top menu, "akce/" appears only when HasAkcniCeny is
            // set, and "zalvovikgold/" is left out of the mobile menu.
            return _globalData.TopMenuLinks
                .Where(link => _globalData.IsVisibleForThisUser(link.TargetAudience) &&
                               !StringComparer.OrdinalIgnoreCase.Equals(link.Url, "devel/") &&
                               (_globalData.HasAkcniCeny || !StringComparer.OrdinalIgnoreCase.Equals(link.Url, "akce/")) &&
                               (!forMobileMenu || !StringComparer.OrdinalIgnoreCase.Equals(link.Url, "zalvovikgold/")))
                .ToList();
        }

        private bool HasVisibleDocumentsAndCustomersSection()
        {
            if (_globalData?.LEFT_MENU_LINKS == null)
                return false;

            // Uses exact, case-sensitive URL comparison, unlike the top-menu helpers that ignore
            // case. The section counts as visible if any one of the five links is visible to this
            // user.
            return _globalData.LEFT_MENU_LINKS
                .Any(link => (link.Url == "poweruser/" ||
                              link.Url == "/objednavky/" ||
                              link.Url == "/poptavky/" ||
                              link.Url == "/faktury/" ||
                              link.Url == "company-info/") &&
                             _globalData.IsVisibleForThisUser(link.TargetAudience));
        }

        private Item_LeftMenu? GetCompactActiveTopMenuLink(IReadOnlyList<Item_LeftMenu> links)
        {
            // Picks the first link that is neither chat nor cart and whose URL ends the current
            // path. With [chat, A, B, cart] on page B it returns B.
            return links.FirstOrDefault(link =>
                !IsChatTopMenuLink(link.Url) &&
                !IsCartTopMenuLink(link.Url) &&
                IsActiveUrl(link.Url));
        }

        private List<Item_LeftMenu> GetCompactTopMenuOverflowLinks(
            IReadOnlyList<Item_LeftMenu> links,
            Item_LeftMenu? compactActiveLink)
        {
            // Compares by reference against the active link. In the [chat, A, B, cart] example on
            // page B the overflow is [A]; with no active link, every non-chat, non-cart link goes
            // to the overflow.
            return links
                .Where(link => !IsChatTopMenuLink(link.Url) &&
                               !IsCartTopMenuLink(link.Url) &&
                               link != compactActiveLink)
                .ToList();
        }

        private async Task TopMenuOverflowItemSelected(MenuEventArgs args)
        {
            // The overflow item's Id carries the link URL. A blank Id or a URL that is not in the
            // desktop visible list is ignored.
            var selectedUrl = args?.Item?.Id;
            if (string.IsNullOrWhiteSpace(selectedUrl))
                return;

            var link = GetVisibleTopMenuLinks()
                .FirstOrDefault(item => string.Equals(item.Url, selectedUrl, StringComparison.OrdinalIgnoreCase));
            if (link is null)
                return;

            await OpenMenuLinkAsync(link);
        }

        private string GetTopNavigationButtonCss(string url, bool compact = false)
        {
            // For the active cart button in compact mode the result is "e-inherit topnav-btn
            // topnav-btn--compact topnav-btn--priority is-active".
            var classes = new List<string> { "e-inherit", "topnav-btn" };

            if (compact)
                classes.Add("topnav-btn--compact");

            // Objednávka zůstává mimo compact „Více" a má poslední pozici mezi zkratkami.
            if (IsCartTopMenuLink(url))
                classes.Add("topnav-btn--priority");
            if (IsActiveUrl(url))
                classes.Add("is-active");

            return string.Join(" ", classes);
        }

        private Dictionary<string, object> GetTopMenuButtonAttributes(Item_LeftMenu link)
        {
            return GetTopMenuButtonAttributes(link.Url, link.Text);
        }

        private Dictionary<string, object> GetTopMenuButtonAttributes(string url, string text)
        {
            // aria-label is always set; aria-current is added only for the active page and title
            // only for external links.
            var attributes = new Dictionary<string, object>
            {
                ["aria-label"] = GetTopMenuAccessibleLabel(url, text)
            };

            if (IsActiveUrl(url))
                attributes["aria-current"] = "page";

            if (IsExternalUrl(url))
                attributes["title"] = $"{text} – otevře externí web";

            return attributes;
        }

        private static Dictionary<string, object> GetUpdateButtonAttributes(bool compact)
        {
            return new Dictionary<string, object>
            {
                ["aria-label"] = "Aktualizovat aplikaci",
                ["title"] = compact
                    ? "Aktualizovat aplikaci"
                    : "Je připravena aktualizace aplikace"
            };
        }

        private static Dictionary<string, object> GetMoreButtonAttributes()
        {
            return new Dictionary<string, object>
            {
                ["aria-label"] = "Další položky hlavní navigace",
                ["title"] = "Další položky hlavní navigace"
            };
        }

        private string? GetTopMenuBadgeText(string url)
        {
            if (IsCartTopMenuLink(url))
            {
                // Badge text: both counts positive gives "nabidky / poptavky", such as "3 / 2";
                // with only one positive, that one count is shown; both zero falls through to the
                // chat check, which fails for the cart URL and returns null.
                var nabidky = _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_CountNakup;
                var poptavky = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Count;

                if (nabidky > 0 && poptavky > 0)
                    return $"{nabidky} / {poptavky}";
                if (poptavky > 0)
                    return poptavky.ToString();
                if (nabidky > 0)
                    return nabidky.ToString();
            }

            if (IsChatTopMenuLink(url) && _globalData.CHAT_UnreadMessageCount > 0)
                return _globalData.CHAT_UnreadMessageCount.ToString();

            return null;
        }

        private string GetTopMenuAccessibleLabel(string url, string text)
        {
            if (IsCartTopMenuLink(url))
            {
                var nabidky = _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_CountNakup;
                var poptavky = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Count;

                // Both counts are read out whenever either is positive, for example "text,
                // komodity 3, nákup 0".
                if (nabidky > 0 || poptavky > 0)
                    return $"{text}, komodity {nabidky}, nákup {poptavky}";
            }

            if (IsChatTopMenuLink(url) && _globalData.CHAT_UnreadMessageCount > 0)
                return $"{text}, {_globalData.CHAT_UnreadMessageCount} nepřečtených zpráv";

            return IsExternalUrl(url) ? $"{text}, otevře externí web" : text;
        }

        private static bool IsChatTopMenuLink(string url)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(url, "zalvovik-chat/");
        }

        private static bool IsCartTopMenuLink(string url)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(url, "/objednavka/");
        }

        private bool IsActiveUrl(string url)
        {
            // Drops the query string and tests the path's suffix without regard to case, so a path
            // ending "/objednavka/" with "?id=5" still matches "/objednavka/".
            var path = _navigationManager.Uri.Split('?', StringSplitOptions.None)[0];
            return path.EndsWith(url, StringComparison.OrdinalIgnoreCase);
        }

        private void ToggleMobileMenu()
        {
            _mobileMenuOpen = !_mobileMenuOpen;
        }

        private void CloseMobileMenuFromUi()
        {
            _mobileMenuOpen = false;
        }

        /// <summary>
        /// Called from JS by the Escape hook. When the menu is already closed it returns without
        /// requesting a render.
        /// </summary>
        [JSInvokable]
        public Task CloseMobileMenu()
        {
            if (!_mobileMenuOpen)
                return Task.CompletedTask;

            _mobileMenuOpen = false;
            return InvokeAsync(StateHasChanged);
        }

        // ==================== BUSY INDICATOR ====================

        private string GetBusyTitle() => _globalData.AppReadyType switch
        {
            AppReadyType.AKTUALIZACE_DAT => "Probíhá aktualizace dat",
            AppReadyType.AKTIVACE_UZIVATELE => "Probíhá aktivace",
            AppReadyType.DEAKTIVACE => "Probíhá deaktivace",
            AppReadyType.PREPNUTI_FIRMY => "Probíhá přepnutí uživatele",
            _ => "Probíhá operace"
        };

        /// <summary>
        /// These three helpers and GetBusyTitle switch on the same AppReadyType values, and each
        /// falls back to a generic value for any other state.
        /// </summary>
        private string GetBusyIntro() => _globalData.AppReadyType switch
        {
            AppReadyType.AKTUALIZACE_DAT => "Připravuji nejnovější nabídku, ceny a zákaznická data.",
            AppReadyType.AKTIVACE_UZIVATELE => "Ověřuji účet a připravuji jeho data.",
            AppReadyType.DEAKTIVACE => "Bezpečně ukončuji aktivní přihlášení.",
            AppReadyType.PREPNUTI_FIRMY => "Připravuji data vybrané firmy a její ceny.",
            _ => "Připravuji aplikaci k dalšímu použití."
        };

        private string GetBusyHint() => _globalData.AppReadyType switch
        {
            AppReadyType.AKTUALIZACE_DAT => "Aktualizace může podle rozsahu dat trvat několik minut. Aplikaci během ní nevypínejte.",
            AppReadyType.AKTIVACE_UZIVATELE => "Během aktivace aplikaci nevypínejte. Po dokončení se dialog automaticky zavře.",
            AppReadyType.DEAKTIVACE => "Po dokončení budete bezpečně odhlášeni a dialog se automaticky zavře.",
            AppReadyType.PREPNUTI_FIRMY => "Po dokončení se zobrazí aktuální data vybrané firmy.",
            _ => "Po dokončení se dialog automaticky zavře."
        };

        private string GetBusyIconCss() => _globalData.AppReadyType switch
        {
            AppReadyType.AKTUALIZACE_DAT => "fas fa-cloud-download-alt",
            AppReadyType.AKTIVACE_UZIVATELE => "fas fa-user-check",
            AppReadyType.DEAKTIVACE => "fas fa-user-times",
            AppReadyType.PREPNUTI_FIRMY => "fas fa-exchange-alt",
            _ => "fas fa-spinner"
        };

        private bool IsExternalUrl(string? url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            // Relative or unparsable URLs count as internal. Absolute mailto, tel and sms URLs
            // always count as external.
            if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out var uri))
                return false;

            if (!uri.IsAbsoluteUri)
                return false;

            if (uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == "tel" || uri.Scheme == "sms")
                return true;

            var currentUri = new Uri(_navigationManager.BaseUri);
            // Any other absolute URL is external unless its scheme, host and port all equal those
            // of the app's BaseUri; a different port alone makes it external.
            return !(uri.Scheme == currentUri.Scheme && uri.Host == currentUri.Host && uri.Port == currentUri.Port);
        }

        private bool IsCurrentInternalUrl(string? url)
        {
            try
            {
                // Compares the full absolute URI, query included, ignoring case. Anything
                // ToAbsoluteUri rejects is treated as not current.
                var targetUri = _navigationManager.ToAbsoluteUri(url);
                return string.Equals(_navigationManager.Uri, targetUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        private async Task CloseMobileMenuAndPaintAsync(bool showNavigationProgress)
        {
            // Computed before the fields change: a frame is needed if the menu was open or if the
            // navigation-progress state is being switched on now.
            var needsRenderFrame = _mobileMenuOpen || (showNavigationProgress && !_isInternalNavigationPending);
            _mobileMenuOpen = false;
            if (showNavigationProgress)
                _isInternalNavigationPending = true;
            if (!needsRenderFrame)
                return;

            await InvokeAsync(StateHasChanged);
            // Yield and waitNextFrame let the browser paint the closed menu or the progress state
            // before navigation starts.
            await Task.Yield();
            try
            {
                await _JSRuntime.InvokeVoidAsync("waitNextFrame");
            }
            catch
            {
                // JS runtime může být v odpojeném stavu; navigace ani zavření menu se nemají přerušit.
            }
        }

        private async Task NavigateFromMobileMenuAsync(string? url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                await CloseMobileMenuAndPaintAsync(showNavigationProgress: false);
                return;
            }

            // When the target is already the current page, the menu closes without showing
            // progress and no navigation happens.
            var isCurrentUrl = IsCurrentInternalUrl(url);
            await CloseMobileMenuAndPaintAsync(showNavigationProgress: !isCurrentUrl);
            if (isCurrentUrl)
                return;

            var originalUri = _navigationManager.Uri;
            try
            {
                _globalData.NavigateToUrl(url);
            }
            catch
            {
                // The pending flag is cleared before rethrowing, so a failed navigation does not
                // leave the progress state on.
                _isInternalNavigationPending = false;
                throw;
            }
            // HandleLocationChanged normally clears the flag. If the URI is unchanged right after
            // the call, it is cleared here instead.
            if (string.Equals(originalUri, _navigationManager.Uri, StringComparison.OrdinalIgnoreCase))
                _isInternalNavigationPending = false;
        }

        private void AddPowerUserMenuBreadcrumb(Item_LeftMenu? link, bool closeMobileMenu)
        {
            try
            {
                // Only clicks on "poweruser/" leave a Sentry breadcrumb, and any exception here is
                // swallowed.
                if (link is null || !string.Equals(link.Url, "poweruser/", StringComparison.OrdinalIgnoreCase))
                    return;

                SentrySdk.AddBreadcrumb(
                    $"MainMenu.PowerUser.Click closeMobile={closeMobileMenu} external={IsExternalUrl(link.Url)}");
            }
            catch
            {
                // Diagnostika nikdy nesmí blokovat navigaci.
            }
        }

        private async Task OpenMenuLinkAsync(Item_LeftMenu link, bool closeMobileMenu = false)
        {
            AddPowerUserMenuBreadcrumb(link, closeMobileMenu);

            // For external links, the mobile menu flag is cleared in finally even when the opener
            // throws, but no re-render is requested here.
            if (IsExternalUrl(link.Url))
            {
                try
                {
                    await _linkOpener.OpenAsync(link.Url);
                }
                finally
                {
                    if (closeMobileMenu)
                        _mobileMenuOpen = false;
                }
                return;
            }

            // Internal links from the mobile menu go through NavigateFromMobileMenuAsync, which
            // closes the menu and shows progress. All other internal links navigate directly.
            if (closeMobileMenu)
                await NavigateFromMobileMenuAsync(link.Url);
            else
                _globalData.NavigateToUrl(link.Url);
        }

    }
}
