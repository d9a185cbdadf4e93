/*
 * Runs the main layout's startup wiring, its real-time data channel and its two progress dialogs.
 * OnInitializedAsync copies the generated version and server address into _gq, builds the left
 * menus once the local database is loaded, and refreshes the history buttons whenever the History
 * property changes. On the first render, OnAfterRenderAsync opens a SignalR hub connection,
 * registers ReceiveMessage and joins a group for the platform. Incoming compressed records are
 * written to the local database and the left menu is recomputed; other handlers add
 * self-notifications for orders awaiting approval and for messages. While the data-update or
 * app-update dialog is visible, a single polling loop redraws it and saves its progress to
 * storage, and the dialog markup is built by hand with RenderTreeBuilder.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using tech.pritenix.portal.Services;
using tech.pritenix.portal.Services.OpenItemRegistry;
using Syncfusion.Blazor.Navigations;
using System.Reflection;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using static Welrovel.SDK.BaseData;
using Newtonsoft.Json;
using tech.pritenix.portal.Components.Menus;
using tech.pritenix.portal.Cycles;
using tech.pritenix.portal.Pages.Basic;
using Syncfusion.Blazor.Popups;
using tech.pritenix.portal.Pages;
using tech.pritenix.portal.Pages.Basic.Dialogy;
using Syncfusion.Blazor.Inputs;
using Welrovel.SDK.Enums;
using Welrovel.SDK.Data;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.SplitButtons;
using tech.pritenix.portal.Data;

namespace tech.pritenix.portal.Components.Layout;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Value-based records, so two instances with equal fields compare equal and can serve as keys
    /// or in distinct checks.
    /// </summary>
    private record IdentificationFilter(string Identification, string Type);
    private record DataIdFilter(long Id, string Type);

    /// <summary>
    /// Context menu whose items updateHistoryButtons replaces with the navigation history list when
    /// it is called with isInit set.
    /// </summary>
    SfContextMenu cm;

    /// <summary>
    /// Created in OnInitializedAsync with a null argument, and asked for a cycle value on every
    /// menu click.
    /// </summary>
    private BlazorCyclesUtility blazorCyclesUtility;

    private Telemetrie Telemetrie = new();

    /// <summary>
    /// The Id values are what menuButtonClicked dispatches on, and "back" and "forward" are also
    /// the keys that updateHistoryButtons uses to enable or disable items; the separator has no
    /// handler.
    /// </summary>
    private MenuItemModel[] Menu1Config =
    [
        new MenuItemModel { Id = "reset", Text = "Obnovit stránku", IconCss = "fas fa-redo" },
        new MenuItemModel { Id = "back", Text = "Zpět o stránku", IconCss = "fas fa-chevron-left" },
        new MenuItemModel { Id = "forward", Text = "Vpřed o stránku", IconCss = "fas fa-chevron-right" },
        new MenuItemModel { Id = "MenuSep0", Separator = true },
        new MenuItemModel { Id = "settings", Text = "Nastavení", IconCss = "fas fa-cog" },
        new MenuItemModel { Id = "feedback", Text = "Zpětná vazba", IconCss = "fas fa-comment" },
        new MenuItemModel { Id = "app-update", Text = "Aktualizace", IconCss = "fas fa-sync" },
    ];

    SfTextBox TextBoxAdresa;

    int TotalPoptavky;
    int TotalObjednavky;
    int TotalFaktury;

    /// <summary>
    /// The order matters here: the generated version must be loaded before it is copied into _gq,
    /// and the left menus are built only when the database is already present.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Must finish before GeneratedVersion is read on the next line, or _gq would receive the
        // value from before the load.
        await _globalData.loadGeneratedVersion();

        _gq.GeneratedVersion = _globalData.GeneratedVersion;
        _gq.ServerUri = _globalData.Configuration.ServerUri;

        blazorCyclesUtility = new(null);

        // Closes the mobile menu on every navigation; Dispose removes this same handler.
        _navigationManager.LocationChanged += closeMobileMenu;

        await base.OnInitializedAsync();

        // When the database is not loaded yet, both left-menu lists stay empty until
        // loadAllLeftMenuItems is called again.
        if (_globalData.CheckIfDatabaseIsLoaded())
            loadAllLeftMenuItems();

        // With isInit set, this also loads the history list into the cm context menu besides
        // setting the back and forward states.
        updateHistoryButtons(isInit: true);

        // Only a change to the History property triggers a refresh, matched case-insensitively;
        // every other property change is ignored.
        _globalData.PropertyChanges.Subscribe(ev =>
        {
            if (ev.PropertyName.Equals(nameof(_globalData.History), StringComparison.OrdinalIgnoreCase))
            {
                updateHistoryButtons();
            }
        });

    }

    /// <summary>
    /// Undoes what startup set up: the notification-id set, the observer created on first render,
    /// and the LocationChanged handler added in OnInitializedAsync.
    /// </summary>
    public void Dispose()
    {
        _knownNotificationIds.Clear();
        _intersectionObserver.Dispose();
        _navigationManager.LocationChanged -= closeMobileMenu;
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Left-menu items whose CompanyName equals the current company's code text.
    /// </summary>
    private List<Item_LeftMenu> _leftMenuCompany = [];
    /// <summary>
    /// Items for the parent company; this list is filled only under the Semafor and MAUI conditions
    /// in loadAllLeftMenuItems.
    /// </summary>
    private List<Item_LeftMenu> _leftMenuCompanyNadrizena = [];
    /// <summary>
    /// Cached parent-company name; an empty string means it has not been resolved yet.
    /// </summary>
    private string nadrizenaFirma = string.Empty;

    /// <summary>
    /// Reads the parent company from the settings record with id 1 only once it is known; if that
    /// record or field is missing, the value stays empty and the lookup repeats on the next call.
    /// </summary>
    private void ensureNadrizenaFirma()
    {
        if (!string.IsNullOrEmpty(nadrizenaFirma))
            return;

        nadrizenaFirma = _globalData.GetRecordById<WelrovelSetting>(1)?.GAPI_Parent_Firma ?? string.Empty;
    }

    public void loadAllLeftMenuItems()
    {
        ensureNadrizenaFirma();

        // The match is an exact string comparison against GetTextForCode, so a company whose text
        // differs in case or spacing gets no items.
        _leftMenuCompany = _globalData.LeftMenuItems.Where(l => l.CompanyName == _globalData.Company.GetTextForCode()).ToList();
        // The company-code and platform tests run inside the per-item predicate, so when either
        // fails the list is empty, even if some items carry the parent's name.
        _leftMenuCompanyNadrizena = _globalData.LeftMenuItems.Where(l => l.CompanyName == nadrizenaFirma && _globalData.Company.Code == Welrovel.SDK.Software.SoftwareOrganization.Semafor && _globalData.Configuration.Platform == Platform.MAUI).ToList();
    }

    private void closeMobileMenu(object sender, EventArgs args)
    {
        _mobileMenuOpen = false;
    }

    private void toggleMobileMenu()
    {
        _mobileMenuOpen = !_mobileMenuOpen;
    }

    /// <summary>
    /// Dispatches on the clicked item's Id; ids not listed here, such as the separator, do nothing.
    /// The update is started without awaiting, and InstallManualUpdateAsync handles its own errors.
    /// </summary>
    private void menuButtonClicked(ItemClickEventArgs args)
    {
        int select = blazorCyclesUtility.GetCycle(args);

        // forceReload makes the browser load the page again instead of only navigating within the
        // app.
        if (args.Item.Id == "reset")
            _navigationManager.Refresh(forceReload: true);

        else if (args.Item.Id == "back")
            _history.HistoryBack();
        else if (args.Item.Id == "forward")
            _history.HistoryForward();

        else if (args.Item.Id == "settings")
            _navigationManager.NavigateTo($"/settings");
        else if (args.Item.Id == "feedback")
            _navigationManager.NavigateTo($"feedback/");
        else if (args.Item.Id == "app-update")
            _ = InstallManualUpdateAsync();
    }

    /// <summary>
    /// Runs after every render. The first render sets up the observer, notifications and hub; every
    /// render then handles the pending lead dialog, a one-time version check, the progress polling
    /// loop and the observer refresh.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Created here rather than in OnInitializedAsync because JS interop calls are
            // dependable only after the component has rendered; the Refresh call at the end of
            // every render relies on it.
            _intersectionObserver = new IntersectionObserver(JSRuntime);

            try
            {
                // The as-cast makes this step a no-op for any other implementation of
                // _notificationData, and a company code of 0 also skips it; an exception here is
                // only logged as a warning, so hub setup still runs.
                var provider = _notificationData as NotificationDataProvider;
                if (provider != null && _globalData.Company.Code != 0)
                {
                    provider.SetCompanyCode(_globalData.Company.Code);
                }
            }
            catch (Exception ex)
            {
                _loggingService.Warning("NotificationManager: Could not set company code: {Error}", ex.Message);
            }

            {
                // The URL is built by plain string concatenation, so ServerUri needs a trailing
                // slash for "application-hub" to become its own path segment.
                _globalData.HubConnection = new HubConnectionBuilder()
                    .WithUrl(_globalData.Configuration.ServerUri + "application-hub")
                    .Build();

                // Called between building and starting the connection, so the data client is in
                // place before any message can arrive.
                _globalData.InitDataSignalRClient();

                // The handler is registered before StartAsync so that messages sent right after
                // the connection opens are not dropped.
                _globalData.HubConnection.On<string>("ReceivedApplicationMessage", ReceiveMessage);

                // Exceptions from StartAsync or SendAsync are not caught in this method, so they
                // end this call before the steps below run.
                await _globalData.HubConnection.StartAsync();

                // Joins the server group "MAUI" on the MAUI platform and "Web" on every other
                // platform.
                await _globalData.HubConnection.SendAsync("PrihlasitUzivateleKeSkupiny", _globalData.Configuration.Platform == Platform.MAUI ? "MAUI" : "Web");
            }
        }

        // Runs once, after a render, while the lead dialog has a record context. The flag is
        // cleared before the await so that a render during the await does not start the update a
        // second time.
        if (_leadDialogDonePending && _leadCreateDialog.RecordContext != null)
        {
            _leadDialogDonePending = false;
            await LeadCreateDialog.UpdateAddressAutocompleteAsync(_leadCreateDialog);
        }

        // Auto-check version feature requirements
        if (_globalData.CheckIfDatabaseIsLoaded() && !_versionRequirementChecked)
        {
            // Set before the check, so the requirements are checked at most once per layout
            // instance; renders that happen before the database loads simply try again later.
            _versionRequirementChecked = true;
            
            // Nothing is shown to the user here: a failed check only leads to the warning logged
            // below.
            var result = _globalData.CheckVersionRequirements();
            
            if (!result.AreRequirementsMet)
            {
                // An unmet result with no error items logs nothing.
                var errorItems = result.ErrorItems.ToList();
                if (errorItems.Any())
                {
                    // Log to Sentry
                    var itemNames = string.Join(", ", errorItems.Select(e => $"{e.ItemName} ({e.ItemType})"));
                    PortalLogger portalLogger = new PortalLogger();
                    portalLogger.Logged2(
                        _globalData,
                        null,
                        $"Version requirements not met at app startup: {itemNames}. Current version: {result.CurrentVersion}",
                        Sentry.SentryLevel.Warning,
                        "VERSION_REQUIREMENTS_NOT_MET");
                }
            }
        }

        // This runs after renders while a dialog is visible. updateProgressDialog calls
        // StateHasChanged, so only one polling loop is allowed to run at a time.
        if (IsDataUpdateVisible && !_progressDialogRunning)
        {
            // Reset in finally so that an exception inside the loop does not block every later
            // loop.
            _progressDialogRunning = true;
            try { await updateProgressDialog(); }
            finally { _progressDialogRunning = false; }
        }

        await base.OnAfterRenderAsync(firstRender);
        // Refreshed after every render so newly rendered elements get observed.
        await _intersectionObserver.Refresh();
    }

    /// <summary>
    /// Decompresses the LZMA payload into a BaseData and uses the record id's prefix to choose the
    /// entity type to upsert, with overrideLocalTimestamp set. The left menu is recomputed after
    /// each write so its counters include the change. An unknown prefix writes nothing but still
    /// triggers the JS call and a re-render. Both are marshalled through InvokeAsync because this
    /// runs on the hub's thread.
    /// </summary>
    void ReceiveMessage(string content)
    {
        LzmaHelper helper = new LzmaHelper();
        Base_DAO dao = new();
        BaseData baseData = helper.DecompressLzmaIntoBaseData(content);

        switch(baseData.record_id.Prefix)
        {
            case "Faktury":
                dao.UpdateInDatabase<WelrovelFaktury>(_globalData.Company.Id, baseData.Parse<WelrovelFaktury>(_globalData), overrideLocalTimestamp: true);

                _localLeftMenus = _globalData.GetDataFor(MenusToGenerate.LeftMenu);
                break;
            case "Objednavky":
                {
                    var objednavka = baseData.Parse<WelrovelObjednavky>(_globalData);

                    dao.UpdateInDatabase<WelrovelObjednavky>(_globalData.Company.Id, objednavka, overrideLocalTimestamp: true);

                    _localLeftMenus = _globalData.GetDataFor(MenusToGenerate.LeftMenu);
                    // Notifies only when approval is requested and the current user is the
                    // approver. A null description becomes an empty string before trimming, so the
                    // text ends with "- ".
                    if (objednavka.ZadostOSchvaleni && objednavka.Schvalovatel == _globalData.User.id)
                        EnqueueLocalNotification(
                            "Objednávka ke schválení",
                            $"{objednavka.ZakaznikNazev} - {(objednavka.Popisobjednavky ?? "").Trim()}");
                    break;
                }
            case "Poptavky":
                dao.UpdateInDatabase<WelrovelPoptavky>(_globalData.Company.Id, baseData.Parse<WelrovelPoptavky>(_globalData), overrideLocalTimestamp: true);

                _localLeftMenus = _globalData.GetDataFor(MenusToGenerate.LeftMenu);
                break;
        }

        // Neither InvokeAsync call is awaited, so this method returns before the JS call or the
        // re-render finishes.
        InvokeAsync(() => _jsRuntime.InvokeVoidAsync("newMessage"));
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Light maps to "Light", and any other DisplayMode value maps to "Dark".
    /// </summary>
    void ReceiveDisplayModeMessage()
    {
        if (_globalData.DisplayMode == DisplayModeEnum.Light)
            _globalData.setDisplayTheme("Light");
        else
            _globalData.setDisplayTheme("Dark");
    }

    /// <summary>
    /// A non-numeric content leaves idFaktura at 0, which the &gt; 0 test skips, and a missing
    /// record returns early. Otherwise the XML preview is regenerated and the record saved.
    /// </summary>
    void ReceiveFaktura(string content)
    {
        long.TryParse(content, out long idFaktura);
        if (idFaktura > 0)
        {
            WelrovelFaktury fak = _globalData.GetRecordById<WelrovelFaktury>(idFaktura);
            if (fak == null)
                return;
            fak.Nahledxml = _globalData.GenerateFakturaXml(fak);

            _globalData.UpdateConfigurationDataIntoDatabase(fak, false);
        }
    }
    /// <summary>
    /// Acts only when content parses to a positive id of an existing order; the type pattern also
    /// rejects a null record. A notification is added only if none exists yet for that record id,
    /// which keeps a repeated message from creating duplicates.
    /// </summary>
    async void ReceiveObjednavka(string content)
    {
        if (long.TryParse(content, out long idObjednavka) == true
            && idObjednavka > 0
            && _globalData.GetRecordById<WelrovelObjednavky>(idObjednavka) is WelrovelObjednavky objednavka)
        {
            if (objednavka.ZadostOSchvaleni == true
                && objednavka.Schvalovatel == _globalData.User.id
                && await _notificationData.GetByRecordIdAsync(idObjednavka) == null)
            {
                var parameters = Parameters.ToDictionary(("IdObjednavky", idObjednavka));
                var notification = _notificationService.BuildForSelfNotify("objednavky-schvaleni", parameters);
                // A null result from BuildForSelfNotify means nothing is added.
                if (notification != null)
                {
                    notification.Status = NotifyStatusEnum.PendingSelf;
                    notification.RecordId = idObjednavka;
                    // The notification takes its colour from the order's current status.
                    notification.Color = objednavka.StatusObjednavkyEnum.Color;
                    await _notificationData.AddAsync(notification);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while a data update is in progress, and does nothing when open is false. A
    /// notification is created only if none already has the same URL; a null Notifications
    /// collection counts as none. AddAsync is started without awaiting.
    /// </summary>
    void ReceiveMessage(long zprava, bool open)
    {
        if (_globalData.DataUpdateInProgress)
            return;

        if (open)
        {
            var url = $"navigateToData/?welrovel-dataid={zprava}";

            var existsInternal = _notificationData.Notifications?.FirstOrDefault(n => n.Url == url) != null;

            if (!existsInternal)
            {
                var parameters = Parameters.ToDictionary(("IdZpravy", zprava));
                var building = _notificationService.BuildForSelfNotify("zpravy", parameters);
                if (building != null)
                {
                    building.Url = url;
                    building.Status = NotifyStatusEnum.PendingSelf;
                    building.RecordId = zprava;
                    _ = _notificationData.AddAsync(building);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the long-based overload but with a different URL form. After adding, it may
    /// also raise a system notification and then re-renders. Exceptions are written to the console
    /// and not rethrown.
    /// </summary>
    void ReceieveMessage(Zpravy novaZprava)
    {
        if (_globalData.DataUpdateInProgress)
            return;

        var url = $"#v1#zpravy/{novaZprava.Id}/dokumenty";
        var existsInternal = _notificationData.Notifications?.FirstOrDefault(n => n.Url == url) != null;

        try
        {
            if (!existsInternal)
            {
                var parameters = Parameters.ToDictionary(("IdZpravy", novaZprava.Id));
                var building = _notificationService.BuildForSelfNotify("zpravy", parameters);
                if (building != null)
                {
                    building.Url = url;
                    building.Status = NotifyStatusEnum.PendingSelf;
                    building.RecordId = novaZprava.Id;
                    _ = _notificationData.AddAsync(building);

                    ztrataPozornosti(novaZprava);
                    InvokeAsync(StateHasChanged);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
    }

    /// <summary>
    /// Shows a browser notification only when the app is out of focus. The null-conditional call
    /// skips it when the "blazorPortal" reference cannot be obtained.
    /// </summary>
    void ztrataPozornosti(Zpravy zprava)
    {
        if (!BaseData.IsAppInFocus)
        {
            IJSObjectReference blazorPortal = _jsRuntime.GetBoundMethodReference("blazorPortal");
            blazorPortal?.InvokeVoid("showNotification", $"ID: {zprava.Id}", $"Nová zpráva od {zprava.CreatingUserFullname}", "img.png");
        }
    }

    /// <summary>
    /// Text fields for the data-ready dialog, each starting with a DATA_OK-prefixed default string.
    /// </summary>
    class AppDataReadyDialogContext
    {
        public string Title { get; set; } = "DATA_OK.TITLE";
        public string Icon { get; set; } = "DATA_OK.ICON";
        public string Text { get; set; } = "DATA_OK.TEXT";
        public string Detail { get; set; } = "DATA_OK.DETAIL";
        public string Class { get; set; } = "DATA_OK.CLASS";
    }

    /// <summary>
    /// Only a non-null DialogEventArgs reaches the body; any other payload does nothing.
    /// </summary>
    void handleAppDialogEvent(object eventData)
    {
        if(eventData is not null && eventData is DialogEventArgs dialogEventArgs)
        {
            Console.WriteLine();
        }
    }

    /// <summary>
    /// Packs the arguments into a context for the shared confirmation dialog. The callback travels
    /// on the context, so when it runs is decided by _confirmationDialog, not here.
    /// </summary>
    void OpenConfirmationDialog(Func<Task> callback, string title, string text = " ", string color = "#007bff", string icon = "fas fa-question", string detail = " ", string buttonIcon = "fas fa-check", string buttonText = "Ano" )
    {
        ConfirmationDialogContext context = new()
        {
            Title = title,
            Text = text,
            Color = color,
            Icon = icon,
            Detail = detail,
            ButtonIcon = buttonIcon,
            ButtonText = buttonText,
            Callback = callback
        };
        _confirmationDialog.ShowDialog(context);
    }

    /// <summary>
    /// Takes the pending payload from DataSignalRClient: the compressed FirstData when present,
    /// otherwise GetData(). It clears the client and bulk-uploads the bytes for the payload's user.
    /// Any exception is logged through PortalDynamicLogger with exception details, not rethrown.
    /// </summary>
    void ReceivedBigMessage()
    {
        try
        {
            LzmaHelper helper = new LzmaHelper();

            // Not awaited, so the JS notification may run alongside the decompression below.
            _jsRuntime.InvokeVoidAsync("newMessage");
            if (_globalData.DataSignalRClient != null)
            {
                BaseData data;
                var b64compressed = _globalData.DataSignalRClient.FirstData;

                if (string.IsNullOrEmpty(b64compressed))
                {
                    data = _globalData.DataSignalRClient.GetData();
                }
                else
                {
                    data = helper.DecompressLzmaIntoBaseData(b64compressed);
                    PortalDynamicLogger.ZpravaPresla(data, _globalData, nameof(ReceivedBigMessage));
                }

                // Cleared before the upload, so an exception during BulkUploadSignalr still leaves
                // no stale client for the next message.
                _globalData.DataSignalRClient = null;

                _globalData.BulkUploadSignalr(data.Bytes, data.UserId, input: null);

            }
        }
        catch (Exception ex)
        {
            PortalDynamicLogger PDLoguj = new(_globalData);

            Dictionary<string, object> logParams = new()
            {
                ["ExceptionN"] = GetType().Name,
                ["ExceptionM"] = MethodBase.GetCurrentMethod().Name,
                ["ExceptionT"] = ex.GetType().Name,
                ["ExceptionR"] = ex,
                ["ExceptionS"] = BaseData.ApplicationEnvironment,
                ["ExceptionMs"] = ex.Message ?? "",
                ["ExceptionV"] = Sentry.SentryLevel.Error + "",
                ["ExceptionDa"] = DateTime.Now
            };

            PDLoguj.Logged(-52, logParams);
        }

    }

    /// <summary>
    /// Reset to 0 at the start of every polling run and set from Ndata only on the fifth pass.
    /// </summary>
    public int TotalNdata;

    private bool _progressDialogRunning;

    /// <summary>
    /// Used as a thread-safe set of ids (the byte value is ignored) and emptied in Dispose.
    /// </summary>
    ConcurrentDictionary<string, byte> _knownNotificationIds = [];

    /// <summary>
    /// True when either dialog is visible; a dialog whose reference has not been captured yet
    /// counts as hidden.
    /// </summary>
    bool IsDataUpdateVisible =>
        AppDataReadyDialog?.Visible == true ||
        AppUpdateRequired?.Visible == true;

    /// <summary>
    /// Polls while DataNovaNesynchronizovana is set, for at most 56 passes of 250 ms, so about 14
    /// seconds plus call time. Each pass shows the dialog, stores the progress, re-renders and
    /// updates the busy icon through JS. After the loop, it stores 0 and hides the dialog.
    /// </summary>
    async Task updateProgressDialog()
    {
        string busyIconCss = GetBusyIconCss();
        string busyTitle = GetBusyTitle();

        TotalNdata = 0;

        int tabulka = 1;
        // If the flag clears after three passes, JS receives "tab1" to "tab3", and TotalNdata
        // stays 0 because it is set only on pass 5.
        while (_globalData.DataNovaNesynchronizovana && tabulka <= 56)
        {
            if (tabulka == 5)
                TotalNdata = _globalData.Ndata;

            await AppDataReadyDialog.ShowAsync();

            await saveDataProgressToStorage(_globalData.PortalPostupDataUpdate);

            await Task.Delay(250);
            // This re-render runs OnAfterRenderAsync again; the _progressDialogRunning guard there
            // keeps it from starting a second, nested loop.
            StateHasChanged();

            await _jsRuntime.InvokeVoidAsync("busyIcon", busyIconCss, busyTitle, "tab" + tabulka);

            tabulka++;
        }

        await saveDataProgressToStorage(0);
        await AppDataReadyDialog.HideAsync();
    }

    /// <summary>
    /// Installs the newest known version. On failure it logs the exception and shows an error toast
    /// with a friendly message, and it re-renders only on success.
    /// </summary>
    async Task InstallManualUpdateAsync()
    {
        try
        {
            await _globalData.AppUpdate(_globalData.AppNewestVersion);
            StateHasChanged();
        }
        catch (Exception ex)
        {
            PortalLogger portalLogger = new();
            portalLogger.Logged2(_globalData, ex);
            await _globalData.ShowToast(
                GlobalData.TOAST_TYPE_ERROR,
                "Aktualizace",
                BaseData.FriendlyError(ex));
        }
    }

    /// <summary>
    /// Only the "hiding" event resets the stored progress, and that save runs in the background.
    /// </summary>
    void handleDataDialogEvent(string evt)
    {
        if (evt == "hiding")
        {
            saveDataProgressToStorage(0).AndForget();
        }
    }

    /// <summary>
    /// Writes the percent and the current Unix time in seconds as invariant-culture strings, so 42
    /// is stored as "42". Storage errors are logged at debug level and swallowed, so a failed save
    /// never stops the polling loop.
    /// </summary>
    private async Task saveDataProgressToStorage(int percent)
    {
        try
        {
            await _storage.SetString("data-update-progress-percent", percent.ToString(System.Globalization.CultureInfo.InvariantCulture));
            await _storage.SetString("data-update-progress-stamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        catch (Exception ex)
        {
            _loggingService.Debug("Could not save data update progress to storage: {Error}", ex.Message);
        }
    }

    /// <summary>
    /// Starts the history-list, back and forward queries together and waits for all three. AsTask
    /// is needed because ToListAsync returns a ValueTask, which Task.WhenAll does not take.
    /// </summary>
    async Task updateHistoryButtons(bool isInit = false)
    {
        NavigationHistory history = _globalData.History;
        var historyListTask = history.HistoryList().ToListAsync();
        var enabledBackTask = history.EnabledBack();
        var enabledForwardTask = history.EnabledForward();

        await Task.WhenAll(historyListTask.AsTask(), enabledBackTask, enabledForwardTask);

        if (isInit)
        {
            // The task has already completed, so this await only returns the list.
            cm.Items = await historyListTask;
            await cm.RefreshItemsAsync();
        }

        // Each value is the negation of the query result, so an enabled back query maps "back" to
        // false.
        Dictionary<string, bool> histMenu = new()
        {
            ["back"] = !(await enabledBackTask),
            ["forward"] = !(await enabledForwardTask)
        };
        // Not awaited, so StateHasChanged below can run before the menu applies the change.
        Menu1.EnableItemsAsync(histMenu, false);

        StateHasChanged();
    }

    /// <summary>
    /// Marks the second item as a separator every time the menu opens; with fewer than two items
    /// the indexer throws.
    /// </summary>
    void HistMenuOpen(BeforeOpenCloseMenuEventArgs args)
    {
        args.Items[1].Separator = true;
    }

    /// <summary>
    /// Key of the aggregate entry seeded into generalMenuCountersHolder.
    /// </summary>
    const string ALL_MENUS_COUNTER_GROUP = "__all_menus_counter_group";
    class MenuCounterHolder
    {
        public int Objednavky { get; set; } = 0;
        public int Poptavky { get; set; } = 0;
        public int Faktury { get; set; } = 0;
    }


    /// <summary>
    /// Starts with only the aggregate entry; indexing it by a company's code text throws
    /// KeyNotFoundException until that key has been added.
    /// </summary>
    Dictionary<string, MenuCounterHolder> generalMenuCountersHolder = new Dictionary<string, MenuCounterHolder>
    {
        [ALL_MENUS_COUNTER_GROUP] = new MenuCounterHolder()
    };

    /// <summary>
    /// Both parameters go unused. For each company whose setting record 1 lacks the show-count
    /// flag, or whenever there is no user, the order counter is set to 0.
    /// </summary>
    async Task GetObjednavky(IQueryable<WelrovelObjednavky> _, int aktualni)
    {
        foreach(var company in _globalData.Companies)
        {
            if (!(company.GetRecordById<WelrovelSetting>(1)?.BoolZobrazitPocetKeSchvaleni ?? false) || _globalData.User == null)
            {
                generalMenuCountersHolder[company.GetTextForCode()].Objednavky = 0;
                continue;
            }
        }
    }
    /// <summary>
    /// Built once per type by reflection: each public string property of a default
    /// SignalRConnectionOptions becomes an entry keyed "portalwebagent-" plus the property name, so
    /// a property Foo gives "portalwebagent-Foo". Null values are kept.
    /// </summary>
    private static readonly Dictionary<string, string> SignalROptions =
        typeof(SignalRConnectionOptions)
        .GetProperties()
        .Where(p => p.PropertyType == typeof(string))
        .Select(p => new KeyValuePair<string, string>("portalwebagent-" + p.Name, (string)p.GetValue(new SignalRConnectionOptions())))
        .ToDictionary(kv => kv.Key, kv => kv.Value);

    /// <summary>
    /// For each name in _virtualCompanyGroups, builds an aggregate id and filters the orders and
    /// invoices whose owner company falls in that aggregate. GroupBy then First collapses duplicate
    /// names, so ["A","A","B"] yields two groups. The result is deferred LINQ, so every enumeration
    /// filters the current _gq contents again. Both sequences come back in the same group order.
    /// </summary>
    private (IEnumerable<IEnumerable<tech.pritenix.portal.Services.VirtualListItemModel>> Items, IEnumerable<IEnumerable<tech.pritenix.portal.Services.VirtualListItemModel>> ItemsFaktury) BuildOpenItemGroups()
    {
        var compGroups = _virtualCompanyGroups
            .Select((groupName, groupIndex) => new
            {
                GroupName = tech.pritenix.portal.Services.OpenItemRegistry.OpenItemGroupIdentity.BuildCompanyAggregateId(groupName),
                Items = _gq.Objednavky.Where(item =>
                {
                    // The as-cast passes null for a dto that is not an order.
                    var owner = tech.pritenix.portal.Services.OpenItemRegistry.OpenItemGroupIdentity.GetOwnerCompanyName(item.Item.dto as WelrovelObjednavky, _globalData.Companies);
                    return tech.pritenix.portal.Services.OpenItemRegistry.OpenItemGroupIdentity.IsInAggregate(owner, groupName);
                }),
                ItemsFaktury = _gq.Faktury.Where(item =>
                {
                    var owner = tech.pritenix.portal.Services.OpenItemRegistry.OpenItemGroupIdentity.GetOwnerCompanyName(item.Item.dto as WelrovelFaktury, _globalData.Companies);
                    return tech.pritenix.portal.Services.OpenItemRegistry.OpenItemGroupIdentity.IsInAggregate(owner, groupName);
                })
            })
            .GroupBy(x => x.GroupName)
            .Select(g => g.First());

        return (compGroups.Select(x => x.Items), compGroups.Select(x => x.ItemsFaktury));
    }

    private Dictionary<string, string> groupCounterCache = [];
    private long groupCounterCacheRev;

    /// <summary>
    /// Attribute name added, with no value, to every element opened by OpenScopedElement, so styles
    /// scoped to this attribute match the hand-built markup.
    /// </summary>
    private const string CssScope = "b-nqn5nn99g0";

    /// <summary>
    /// Opens the element at sequence, puts the class at sequence + 1 and the scope attribute at
    /// sequence + 2. Callers therefore step by 10 and use sequence + 3 and up for their own
    /// attributes. The caller must close the element. With a null cssClass, no class attribute is
    /// written.
    /// </summary>
    private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass = null)
    {
        builder.OpenElement(sequence, elementName);
        if (cssClass != null)
            builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddAttribute(sequence + 2, CssScope);
    }

    /// <summary>
    /// Maps NavNode property names to the tree's fields and wires its select, expand and collapse
    /// events; the sequence numbers are fixed literals so Blazor's diff can match positions between
    /// renders.
    /// </summary>
    private void RenderMobileLeftTreeContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TreeViewFieldsSettings<NavNode>>(0);
        builder.AddComponentParameter(1, "Id", "Id");
        builder.AddComponentParameter(2, "ParentID", "ParentId");
        builder.AddComponentParameter(3, "Text", "Text");
        builder.AddComponentParameter(4, "HasChildren", "HasChildren");
        builder.AddComponentParameter(5, "DataSource", _treeNodes);
        builder.CloseComponent();
        builder.OpenComponent<TreeViewEvents<NavNode>>(6);
        builder.AddComponentParameter(7, "NodeSelected", EventCallback.Factory.Create<NodeSelectEventArgs>(this, MobileLeft_NodeSelected));
        builder.AddComponentParameter(8, "NodeExpanding", EventCallback.Factory.Create<NodeExpandEventArgs>(this, Left_NodeExpanding));
        builder.AddComponentParameter(9, "NodeCollapsing", EventCallback.Factory.Create<NodeExpandEventArgs>(this, Left_NodeCollapsing));
        builder.CloseComponent();
    }

    /// <summary>
    /// The mobile menu closes right after the update is started.
    /// </summary>
    private void InstallUpdateFromMobileMenu()
    {
        InstallUpdate();
        _mobileMenuOpen = false;
    }

    /// <summary>
    /// Matches only the "poweruser/" URL, and only if the item's audience is visible to the current
    /// user.
    /// </summary>
    private bool IsPowerUserMenuItem(Item_LeftMenu l)
    {
        return l.Url == "poweruser/" && _globalData.IsVisibleForThisUser(l.TargetAudience);
    }

    /// <summary>
    /// URLs are compared exactly, so the leading and trailing slashes must match as written.
    /// </summary>
    private bool IsDocumentMenuItem(Item_LeftMenu l)
    {
        return (l.Url == "/objednavky/" || l.Url == "/poptavky/" || l.Url == "/faktury/" || l.Url == "company-info/")
            && _globalData.IsVisibleForThisUser(l.TargetAudience);
    }

    /// <summary>
    /// The menu closes at once, while the logout itself runs only if the user confirms the dialog.
    /// </summary>
    private void LogoutFromMobileMenu()
    {
        OpenConfirmationDialog(LogoutWrapper, "Opravdu se chcete odhlásit?");
        _mobileMenuOpen = false;
    }

    /// <summary>
    /// Writes the dialog's visibility into shared global state.
    /// </summary>
    private void SetUpdateDialogVisible(bool value)
    {
        _globalData.UPDATE_DIALOG_VISIBLE = value;
    }

    /// <summary>
    /// The cast throws if the captured reference is not an SfDialog.
    /// </summary>
    private void CaptureAppDataReadyDialog(object value)
    {
        AppDataReadyDialog = (SfDialog)value;
    }

    private void CaptureAppUpdateRequired(object value)
    {
        AppUpdateRequired = (SfDialog)value;
    }

    /// <summary>
    /// Supplies hand-rendered header and content fragments to the data-update dialog.
    /// </summary>
    private void RenderDataUpdateDialogTemplates(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogTemplates>(0);
        builder.AddComponentParameter(1, "Header", new RenderFragment(RenderDataUpdateDialogHeader));
        builder.AddComponentParameter(2, "Content", new RenderFragment(RenderDataUpdateDialogContent));
        builder.CloseComponent();
    }

    /// <summary>
    /// Header: a busy icon, the title with its intro, and the current percent followed by " %".
    /// </summary>
    private void RenderDataUpdateDialogHeader(RenderTreeBuilder builder)
    {
        OpenScopedElement(builder, 0, "div", "data-update-dialog__header");

        OpenScopedElement(builder, 10, "span", "data-update-dialog__header-icon");
        builder.AddAttribute(13, "aria-hidden", "true");
        OpenScopedElement(builder, 20, "i", GetBusyIconCss());
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(30, " ");

        OpenScopedElement(builder, 40, "span", "data-update-dialog__heading");
        OpenScopedElement(builder, 50, "strong");
        builder.AddContent(53, GetBusyTitle());
        builder.CloseElement();
        builder.AddMarkupContent(60, " ");
        OpenScopedElement(builder, 70, "small");
        builder.AddContent(73, GetBusyIntro());
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(80, " ");

        OpenScopedElement(builder, 90, "strong", "data-update-dialog__percent");
        builder.AddContent(93, _globalData.DataUpdateProgressPercent);
        builder.AddContent(94, " %");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Body: "step X of Y", a progress bar whose width is the percent, a status line with an error
    /// icon or a spinner, an optional retry row and a hint. Sequence numbers step by 10 to match
    /// OpenScopedElement's layout.
    /// </summary>
    private void RenderDataUpdateDialogContent(RenderTreeBuilder builder)
    {
        bool hasError = _globalData.DataUpdateHasError;

        OpenScopedElement(builder, 0, "div", "data-update-dialog__body");

        OpenScopedElement(builder, 10, "div", "data-update-dialog__progress-meta");
        builder.AddMarkupContent(13, $"<span {CssScope}>Průběh aktualizace</span> ");
        OpenScopedElement(builder, 20, "span");
        builder.AddMarkupContent(23, "Fáze ");
        builder.AddContent(24, _globalData.DataUpdateStep);
        builder.AddContent(25, " z ");
        builder.AddContent(26, _globalData.DataUpdateStepCount);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(30, " ");

        OpenScopedElement(builder, 40, "div", "data-update-dialog__progress");
        builder.AddAttribute(43, "role", "progressbar");
        builder.AddAttribute(44, "aria-label", "Průběh aktualizace");
        builder.AddAttribute(45, "aria-valuemin", "0");
        builder.AddAttribute(46, "aria-valuemax", "100");
        builder.AddAttribute(47, "aria-valuenow", _globalData.DataUpdateProgressPercent);
        OpenScopedElement(builder, 50, "span");
        builder.AddAttribute(53, "style", $"width: {_globalData.DataUpdateProgressPercent}%");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(60, " ");

        // Without an error the class becomes "data-update-dialog__status " with a trailing space,
        // which the browser ignores.
        OpenScopedElement(builder, 70, "div", $"data-update-dialog__status {(hasError ? "is-error" : null)}");
        builder.AddAttribute(73, "aria-live", "polite");
        OpenScopedElement(builder, 80, "span", "data-update-dialog__activity");
        builder.AddAttribute(83, "aria-hidden", "true");
        if (hasError)
            builder.AddMarkupContent(84, $"<i class=\"fas fa-exclamation-triangle\" {CssScope}></i>");
        else
            builder.AddMarkupContent(85, $"<span class=\"data-update-dialog__spinner\" {CssScope}></span>");
        builder.CloseElement();
        builder.AddMarkupContent(90, " ");
        OpenScopedElement(builder, 100, "span", "data-update-dialog__status-copy");
        OpenScopedElement(builder, 110, "strong");
        builder.AddContent(113, _globalData.DataUpdateStatus);
        builder.CloseElement();
        builder.AddMarkupContent(120, " ");
        OpenScopedElement(builder, 130, "small");
        builder.AddContent(133, _globalData.DataUpdateDetail);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Shown only from the second attempt on and never together with an error; attempt 2
        // renders the retry text followed by 2.
        if (_globalData.DataUpdateAttempt > 1 && !hasError)
        {
            OpenScopedElement(builder, 140, "div", "data-update-dialog__attempt");
            builder.AddMarkupContent(143, $"<i class=\"fas fa-redo-alt\" aria-hidden=\"true\" {CssScope}></i> Opakovaný pokus ");
            builder.AddContent(144, _globalData.DataUpdateAttempt);
            builder.CloseElement();
        }

        OpenScopedElement(builder, 150, "p", "data-update-dialog__hint");
        builder.AddMarkupContent(153, $"<i class=\"fas fa-shield-alt\" aria-hidden=\"true\" {CssScope}></i> ");
        OpenScopedElement(builder, 160, "span");
        builder.AddContent(163, GetBusyHint());
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Supplies hand-rendered header and content fragments to the app-update dialog.
    /// </summary>
    private void RenderAppUpdateDialogTemplates(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DialogTemplates>(0);
        builder.AddComponentParameter(1, "Header", new RenderFragment(RenderAppUpdateDialogHeader));
        builder.AddComponentParameter(2, "Content", new RenderFragment(RenderAppUpdateDialogContent));
        builder.CloseComponent();
    }

    /// <summary>
    /// MSIX_FileReady switches the icon, heading, subtitle and state badge between downloading,
    /// which shows AppUpdateProgress with %, and ready.
    /// </summary>
    private void RenderAppUpdateDialogHeader(RenderTreeBuilder builder)
    {
        bool ready = _globalData.MSIX_FileReady;

        OpenScopedElement(builder, 0, "div", "windows-update-dialog__header");

        // The null branch leaves a trailing space in the class, which has no effect.
        OpenScopedElement(builder, 10, "span", $"windows-update-dialog__icon {(ready ? "is-ready" : null)}");
        builder.AddAttribute(13, "aria-hidden", "true");
        builder.AddMarkupContent(14, $"<span class=\"windows-update-dialog__icon-ring\" {CssScope}></span> ");
        OpenScopedElement(builder, 20, "i", ready ? "fas fa-check" : "fas fa-arrow-down");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(30, " ");

        OpenScopedElement(builder, 40, "span", "windows-update-dialog__heading");
        builder.AddMarkupContent(43, $"<span class=\"windows-update-dialog__eyebrow\" {CssScope}><span aria-hidden=\"true\" {CssScope}></span> WELROVEL UPDATE </span> ");
        OpenScopedElement(builder, 50, "strong");
        builder.AddContent(53, ready ? "Aktualizace je připravena" : "Připravujeme novou verzi");
        builder.CloseElement();
        builder.AddMarkupContent(60, " ");
        OpenScopedElement(builder, 70, "small");
        builder.AddContent(73, ready ? "Stačí ji nainstalovat a aplikaci znovu spustit." : "Stažení a instalace proběhnou automaticky.");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(80, " ");

        OpenScopedElement(builder, 90, "span", $"windows-update-dialog__state {(ready ? "is-ready" : null)}");
        // Screen readers get either the ready text or the downloaded percent.
        builder.AddAttribute(93, "aria-label", ready ? "Aktualizace připravena" : $"Staženo {AppUpdateProgress} procent");
        if (ready)
        {
            builder.AddMarkupContent(94, $"<i class=\"fas fa-check-circle\" aria-hidden=\"true\" {CssScope}></i> ");
            builder.AddMarkupContent(95, $"<span {CssScope}>Připraveno</span>");
        }
        else
        {
            OpenScopedElement(builder, 100, "strong");
            builder.AddContent(103, AppUpdateProgress);
            builder.CloseElement();
            builder.AddMarkupContent(110, $"<span {CssScope}>%</span>");
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// While not ready, marks the body busy and shows the progress card and notice. When ready, it
    /// shows the ready card and the install buttons. The three-step list is always drawn, with its
    /// state classes chosen by readiness.
    /// </summary>
    private void RenderAppUpdateDialogContent(RenderTreeBuilder builder)
    {
        bool ready = _globalData.MSIX_FileReady;

        OpenScopedElement(builder, 0, "div", "windows-update-dialog__body");
        builder.AddAttribute(3, "aria-busy", !ready);

        if (!ready)
        {
            OpenScopedElement(builder, 10, "div", "windows-update-dialog__progress-card");

            OpenScopedElement(builder, 20, "div", "windows-update-dialog__progress-meta");
            OpenScopedElement(builder, 30, "span");
            builder.AddAttribute(33, "aria-live", "polite");
            builder.AddMarkupContent(34, $"<i class=\"fas fa-cloud-download-alt\" aria-hidden=\"true\" {CssScope}></i> ");
            builder.AddContent(35, AppUpdateProgressLabel);
            builder.CloseElement();
            builder.AddMarkupContent(40, " ");
            OpenScopedElement(builder, 50, "strong");
            builder.AddContent(53, AppUpdateProgress);
            builder.AddContent(54, " %");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(60, " ");

            OpenScopedElement(builder, 70, "div", "windows-update-dialog__progress");
            builder.AddAttribute(73, "role", "progressbar");
            builder.AddAttribute(74, "aria-label", "Průběh stahování aktualizace");
            builder.AddAttribute(75, "aria-valuemin", "0");
            builder.AddAttribute(76, "aria-valuemax", "100");
            builder.AddAttribute(77, "aria-valuenow", AppUpdateProgress);
            // The bar's fill is rendered only above 0 percent, so at 0 the bar is empty.
            if (AppUpdateProgress > 0)
            {
                OpenScopedElement(builder, 80, "span");
                builder.AddAttribute(83, "style", $"width: {AppUpdateProgress}%");
                builder.AddMarkupContent(84, $"<span aria-hidden=\"true\" {CssScope}></span>");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(90,
                $"<div class=\"windows-update-dialog__notice\" {CssScope}><span aria-hidden=\"true\" {CssScope}><i class=\"fas fa-shield-alt\" {CssScope}></i></span> " +
                $"<span {CssScope}><strong {CssScope}>Automatická instalace</strong> " +
                $"<small {CssScope}>Po stažení se aplikace ukončí, nainstaluje novou verzi a znovu se spustí.</small></span></div>");
        }
        else
        {
            builder.AddMarkupContent(100,
                $"<div class=\"windows-update-dialog__ready-card\" {CssScope}><span class=\"windows-update-dialog__ready-icon\" aria-hidden=\"true\" {CssScope}><i class=\"fas fa-box-open\" {CssScope}></i></span> " +
                $"<span {CssScope}><strong {CssScope}>Balíček je stažený a připravený</strong> " +
                $"<small {CssScope}>Instalace zabere jen chvíli. Aplikace se během ní automaticky restartuje.</small></span></div>");
        }

        OpenScopedElement(builder, 110, "ol", "windows-update-dialog__steps");
        builder.AddAttribute(113, "aria-label", "Kroky aktualizace");

        OpenScopedElement(builder, 120, "li", ready ? "is-complete" : "is-active");
        OpenScopedElement(builder, 130, "span");
        OpenScopedElement(builder, 140, "i", ready ? "fas fa-check" : "fas fa-download");
        builder.AddAttribute(143, "aria-hidden", "true");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(150, " ");
        builder.AddMarkupContent(151, $"<small {CssScope}>Stažení</small>");
        builder.CloseElement();

        builder.AddMarkupContent(160, " ");

        // When not ready the class is null, so OpenScopedElement writes no class attribute for
        // this step.
        OpenScopedElement(builder, 170, "li", ready ? "is-active" : null);
        builder.AddMarkupContent(173, $"<span {CssScope}><i class=\"fas fa-cog\" aria-hidden=\"true\" {CssScope}></i></span> ");
        builder.AddMarkupContent(174, $"<small {CssScope}>Instalace</small>");
        builder.CloseElement();

        builder.AddMarkupContent(180, " ");
        builder.AddMarkupContent(181, $"<li {CssScope}><span {CssScope}><i class=\"fas fa-power-off\" aria-hidden=\"true\" {CssScope}></i></span> <small {CssScope}>Restart</small></li>");

        builder.CloseElement();

        // The forced-install button and the manual package launch appear only once the package is
        // ready.
        if (ready)
        {
            OpenScopedElement(builder, 190, "div", "windows-update-dialog__actions");

            builder.OpenComponent<SfButton>(200);
            builder.AddComponentParameter(201, "CssClass", "e-primary windows-update-dialog__primary");
            builder.AddComponentParameter(202, "IconCss", "fas fa-bolt");
            builder.AddComponentParameter(203, "Content", "Nainstalovat a restartovat");
            builder.AddComponentParameter(204, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LaunchForcedUpdate));
            builder.CloseComponent();

            builder.AddMarkupContent(210, " ");

            // A plain button with an EventCallback as its onclick, unlike the SfButton above.
            OpenScopedElement(builder, 220, "button", "windows-update-dialog__manual");
            builder.AddAttribute(223, "type", "button");
            builder.AddAttribute(224, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LaunchDownloadedPackage));
            builder.AddMarkupContent(225, $"<i class=\"fas fa-external-link-alt\" aria-hidden=\"true\" {CssScope}></i> ");
            builder.AddMarkupContent(226, $"<span {CssScope}>Spustit instalační balíček ručně</span>");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
