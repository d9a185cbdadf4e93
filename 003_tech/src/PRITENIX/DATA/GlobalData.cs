using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using tech.pritenix.portal;

namespace PRITENIX.DATA;

/// <summary>
/// Společný stav aplikace: aktivní firma/uživatel, katalog a číselníky, doklady, chat, navigace.
/// Data se načítají z lokálních souborů (klíče dat od hubu), viz InitializeAsync_GlobalData.
/// </summary>
public partial class GlobalData : INotifyPropertyChanged, PRITENIX.MSIX.IMSIXDataService, PRITENIX.Instalation.IInstalationDataService, PRITENIX.keyboardListener.IBarcodeListenerDataService
{
	private static readonly HttpClient _http = new();
	private readonly IServiceProvider _sp;
	private NavigationManager? _navigationManager;
	private string? _pendingUrl;
	private bool _pendingUrlShown;
	private bool _explicitStartupNavigation;
	/// <summary>
	/// Only one InitializeAsync_GlobalData runs at a time. A second call is refused at once because
	/// of WaitAsync(0), so it is not queued.
	/// </summary>
	private readonly SemaphoreSlim _loadLock = new(1, 1);

	public GlobalData(IServiceProvider serviceProvider)
	{
		_sp = serviceProvider;
	}

	#region INotifyPropertyChanged
	public event PropertyChangedEventHandler? PropertyChanged;
	public void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	/// <summary>
	/// Raises PropertyChanged only on a real change, judged by EqualityComparer&lt;T&gt;.Default.
	/// For a class like CompanyItem that is reference equality unless the type overrides Equals.
	/// </summary>
	private void Set<T>(ref T field, T value, string name)
	{
		if (EqualityComparer<T>.Default.Equals(field, value)) return;
		field = value;
		NotifyPropertyChanged(name);
	}
	/// <summary>Oznámí změnu všech vlastností (prázdný název).</summary>
	public void Invoke_Change() => NotifyPropertyChanged(string.Empty);
	#endregion

	#region MSIX, instalace, čtečka
	public string MSIX_UpdateFileName { get; set; } = string.Empty;
	public bool MSIX_UpdateReady { get; set; }
	// zápisy služby MSIX vyvolají události, které čte dialog aktualizace (MainLayout)
	private int _MSIX_ProgressPercent;
	/// <summary>
	/// These setters raise APP_UPDATE_PROGRESS_CHANGED, not PropertyChanged. Writing the same value
	/// again raises nothing.
	/// </summary>
	public int MSIX_ProgressPercent { get => _MSIX_ProgressPercent; set { if (_MSIX_ProgressPercent == value) return; _MSIX_ProgressPercent = value; APP_UPDATE_PROGRESS_CHANGED?.Invoke(); } }
	private bool _MSIX_FileReady;
	public bool MSIX_FileReady { get => _MSIX_FileReady; set { if (_MSIX_FileReady == value) return; _MSIX_FileReady = value; APP_UPDATE_PROGRESS_CHANGED?.Invoke(); } }
	private bool _MSIX_UpdateRequired;
	/// <summary>
	/// Raises UPDATE_DIALOG_VISIBLEChange but does not set UPDATE_DIALOG_VISIBLE itself.
	/// </summary>
	public bool MSIX_UpdateRequired { get => _MSIX_UpdateRequired; set { if (_MSIX_UpdateRequired == value) return; _MSIX_UpdateRequired = value; UPDATE_DIALOG_VISIBLEChange?.Invoke(); } }
	public Guid InstallationId { get; set; }
	public Guid ActiveGuid { get; set; }
	public Guid NextGuid { get; set; }
	public string ScannedBarcode { get; set; } = string.Empty;
	public Dictionary<string, int> Barcodes { get; set; } = new();
	#endregion

	#region stav aplikace a připojení
	private bool _FULL_APP_READY_Keys_data;
	public bool FULL_APP_READY_Keys_data { get => _FULL_APP_READY_Keys_data; set => Set(ref _FULL_APP_READY_Keys_data, value, nameof(FULL_APP_READY_Keys_data)); }
	private bool _IsConnectedToHub;
	public bool IsConnectedToHub { get => _IsConnectedToHub; set => Set(ref _IsConnectedToHub, value, nameof(IsConnectedToHub)); }
	public AppReadyType AppReadyType { get; set; }
	public int IncrementalData { get; set; }
	public bool UPDATE_DIALOG_VISIBLE { get; set; }
	private DateTime _LastCloudRefreshUtc;
	public DateTime LastCloudRefreshUtc { get => _LastCloudRefreshUtc; set => Set(ref _LastCloudRefreshUtc, value, nameof(LastCloudRefreshUtc)); }
	#endregion

	#region aktivní firma, uživatel, režim
	private CompanyItem? _ACTIVE_CompanyItem;
	/// <summary>
	/// Fill_Page_MojeFirma_State runs on every assignment, even when Set saw the same value and
	/// raised nothing. Re-assigning the same company still refreshes the page state.
	/// </summary>
	public CompanyItem? ACTIVE_CompanyItem { get => _ACTIVE_CompanyItem; set { Set(ref _ACTIVE_CompanyItem, value, nameof(ACTIVE_CompanyItem)); Fill_Page_MojeFirma_State(value); } }
	public UserItem? ACTIVE_UserItem { get; set; }
	public PowerUserItem? ACTIVE_PowerUserItem { get; set; }
	private AppUserMode _MOD_APLIKACE__AppUserMode;
	public AppUserMode MOD_APLIKACE__AppUserMode { get => _MOD_APLIKACE__AppUserMode; set => Set(ref _MOD_APLIKACE__AppUserMode, value, nameof(MOD_APLIKACE__AppUserMode)); }
	public List<CompanyItem> COMPANIES_LIST { get; set; } = new();
	public List<PowerUserItem> PowerUsers { get; set; } = new();
	/// <summary>Data jsou uživatelova (soubor welrovel_user_*): jeho firmy se přepínají bez hubu.</summary>
	public bool IsUserDataKey => RECEIVED_LOCAL_DATA_KEYS?.Keys.Any(k => k.StartsWith(C_local.DATAKEY_USER_welrovel_user_PREFIX, StringComparison.Ordinal)) == true;

	/// <summary>Firma uživatele už je v ACTIVE_CompanyItem (její data jsou v lokálních souborech); další načtení ji podle klíče ponechá.</summary>
	public Task SWITCH_USER_COMPANY_OFFLINE(string url)
	{
		// No hub call and no reload happen here. Without a NavigationManager the url waits in
		// _pendingUrl.
		NavigateToUrl(url);
		return Task.CompletedTask;
	}
	#endregion

	#region katalog a číselníky
	private ObservableCollection<ProductItem> _Products = new();
	public ObservableCollection<ProductItem> Products { get => _Products; set => Set(ref _Products, value, nameof(Products)); }
	public AppSettingsJSON? appSettingsJSON { get; set; }
	private Dictionary<int, VyrobceItem> _vyrobce = new();
	private Dictionary<int, FormaItem> _forma = new();
	private Dictionary<int, DrzitelPovoleniItem> _drzitel = new();
	private Dictionary<int, RozhodnutiItem> _rozhodnuti = new();
	private Dictionary<int, BiologickaFunkceItem> _bioFunkce = new();
	private Dictionary<int, UcinnaLatkaItem> _ucinnaLatka = new();
	private Dictionary<string, List<OznaceniItem>> _oznaceni = new();
	private Dictionary<string, List<PouzitiItem>> _pouziti = new();

	/// <summary>
	/// An unknown id gives default for the item type, so callers must handle a miss.
	/// </summary>
	public VyrobceItem GetVyrobceById(int id) => _vyrobce.GetValueOrDefault(id);
	public FormaItem GetFormaById(int id) => _forma.GetValueOrDefault(id);
	public DrzitelPovoleniItem GetDrzitelPovoleniById(int id) => _drzitel.GetValueOrDefault(id);
	public RozhodnutiItem GetRozhodnutiId(int id) => _rozhodnuti.GetValueOrDefault(id);
	public BiologickaFunkceItem GetBiologickaFunkceById(int id) => _bioFunkce.GetValueOrDefault(id);
	public UcinnaLatkaItem GetUcinnaLatkaById(int id) => _ucinnaLatka.GetValueOrDefault(id);
	/// <summary>
	/// A null key is looked up as the empty string. A miss returns a new empty list, never null,
	/// and that list is not stored.
	/// </summary>
	public IReadOnlyList<OznaceniItem> LookupOznaceni(string key) => _oznaceni.GetValueOrDefault(key ?? "") ?? new List<OznaceniItem>();
	public IReadOnlyList<PouzitiItem> LookupPouzitiByKey(string key) => _pouziti.GetValueOrDefault(key ?? "") ?? new List<PouzitiItem>();

	/// <summary>Produkt podle ID v Pohodě, jinak podle katalogového kódu.</summary>
	public static ProductItem? TryFindProduct(GlobalData gd, string? productId, string? productKod)
	{
		// The Pohoda ID wins. The catalog code is tried only when the ID is blank or matches no
		// product. Both are linear scans of Products.
		var products = gd?.Products;
		if (products == null) return null;
		return (string.IsNullOrWhiteSpace(productId) ? null : products.FirstOrDefault(p => p.POHODA_ProductID == productId))
			?? (string.IsNullOrWhiteSpace(productKod) ? null : products.FirstOrDefault(p => p.Katalog == productKod));
	}
	#endregion

	#region objednávky, poptávky
	public bool ObjednavkaVirtualExists { get; set; }
	public bool PoptavkaVirtualExists { get; set; }
	public int PreviousObjednavkaCount { get; set; }
	public int PreviousPoptavkaCount { get; set; }
	/// <summary>Vypnuto, dokud se neobnoví rozpracovaná objednávka (OBJEDNAVKAPOPTAVKA_LoadState).</summary>
	public bool IsOrderInquiryOfferSaveEnabled { get; set; }

	/// <summary>Doklady, které poslední kontrola fronty hubu nedoručila (SignalRService.CheckQueueAsync).</summary>
	internal int PendingOrdersCount, PendingInquiriesCount;

	/// <summary>
	/// Odeslaná objednávka, kterou hub ještě nepotvrdil: v seznamu objednávek stojí jako řádek ve stavu processing,
	/// dokud se počet objednávek firmy nezmění (CompanyItem pak příznak shodí). Doručenou objednávku už data po
	/// kontrole fronty obsahují, virtuální řádek pak nevznikne.
	/// </summary>
	public void CreateVirtualObjednavka()
	{
		// Connected with an empty queue means the order was delivered and the reloaded data
		// already holds it, so no placeholder is added.
		if (IsConnectedToHub && PendingOrdersCount == 0) return;
		// The count is taken only when the first placeholder appears. Repeated sends then compare
		// against the count from before the first send.
		if (!ObjednavkaVirtualExists) PreviousObjednavkaCount = ACTIVE_CompanyItem?.Objednavky.Count ?? 0;
		ObjednavkaVirtualExists = true;
		var list = _Page_Objednavky_State.LIST_Items ??= new();
		// At most one processing row is kept, so repeated calls add nothing.
		if (list.Any(o => o.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.processing)) return;
		// Inserted at index 0 so the placeholder is listed first. The date is local time in
		// round-trip "O" format.
		list.Insert(0, new ObjednavkaItem(new ObjednavkaItemJSON { OUTPUT_POHODA_Cislo = "odesílá se", OUTPUT_POHODA_Datum = DateTime.Now.ToString("O") }, this) { StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.processing });
	}

	/// <summary>Jako CreateVirtualObjednavka pro poptávku.</summary>
	public void CreateVirtualPoptavka()
	{
		// Same rule as for orders, using the inquiry queue count.
		if (IsConnectedToHub && PendingInquiriesCount == 0) return;
		if (!PoptavkaVirtualExists) PreviousPoptavkaCount = ACTIVE_CompanyItem?.Poptavky.Count ?? 0;
		PoptavkaVirtualExists = true;
		var list = _Page_Poptavky_State.LIST_Items ??= new();
		if (list.Any(o => o.StavPoptavky_GLOBAL == StavPoptavky_GLOBAL.processing)) return;
		list.Insert(0, new PoptavkaItem(new PoptavkaItemJSON { OUTPUT_POHODA_Cislo = "odesílá se", OUTPUT_POHODA_Datum = DateTime.Now.ToString("O") }, this) { StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.processing });
	}

	/// <summary>Vynuluje objednávané a nabízené množství všech produktů.</summary>
	public void ClearOrderAndInquiry()
	{
		// Saving is off while quantities are zeroed. finally turns it back on even if a product
		// throws, so it ends enabled even if it was disabled before the call.
		IsOrderInquiryOfferSaveEnabled = false;
		try
		{
			foreach (var p in Products)
			{
				p.OBJEDNAVKAPOPTAVKA_Objednat = 0;
				p.OBJEDNAVKAPOPTAVKA_Nabidnout = 0;
				p.OBJEDNAVKAPOPTAVKA_Poznamka = string.Empty;
				p.BitFilterUnlimited.Set(28, false);
				p.BitFilterUnlimited.Set(29, false);
			}
		}
		finally
		{
			IsOrderInquiryOfferSaveEnabled = true;
		}
	}
	#endregion

	#region chat
	public CHAT_State CHAT_State { get; set; } = new();
	private int _CHAT_UnreadMessageCount;
	public int CHAT_UnreadMessageCount { get => _CHAT_UnreadMessageCount; set => Set(ref _CHAT_UnreadMessageCount, value, nameof(CHAT_UnreadMessageCount)); }

	public void OpenOrCreateChatFromLink(string threadId, string? threadName)
	{
		// An existing thread keeps its name. threadName only labels a new thread, and falls back
		// to the id.
		if (!CHAT_State.Chats.Any(c => c.ThreadId == threadId))
			CHAT_State.Chats.Add(new ChatThread { ThreadId = threadId, ThreadName = threadName ?? threadId });
		CHAT_State.CurrentChatId = threadId;
		// Raised even when the thread already existed, so views pick up the new CurrentChatId.
		NotifyPropertyChanged(nameof(CHAT_State));
	}

	/// <summary>
	/// The thread key comes from the company's Pohoda customer ID and the document ID. The text
	/// only names a newly created thread.
	/// </summary>
	public void OpenOrCreateObjednavkaChat(CompanyItem company, ObjednavkaItem item) =>
		OpenOrCreateChatFromLink(ChatThreadKeyHelper.ForObjednavka(company.POHODA_CUSTOMER_ID, item.POHODA_OBJEDNAVKA_ID), $"Objednávka {item.Cislo} – {company.Firma}");

	public void OpenOrCreatePoptavkaChat(CompanyItem company, PoptavkaItem item) =>
		OpenOrCreateChatFromLink(ChatThreadKeyHelper.ForPoptavka(company.POHODA_CUSTOMER_ID, item.POHODA_POPTAVKA_ID), $"Poptávka {item.Cislo} – {company.Firma}");
	#endregion

	#region stavy stránek (singletony z DI)
	/// <summary>
	/// Resolved on every access, not cached. GetRequiredService throws when the type is not
	/// registered.
	/// </summary>
	private T S<T>() where T : notnull => _sp.GetRequiredService<T>();
	public IPage_Admin_State _Page_Admin_State => S<IPage_Admin_State>();
	public IPage_Balicky_State _Page_Balicky_State => S<IPage_Balicky_State>();
	public IPage_Doporucujeme_State _Page_Doporucujeme_State => S<IPage_Doporucujeme_State>();
	public IPage_Faktury_State _Page_Faktury_State => S<IPage_Faktury_State>();
	public IPage_Komodity_State _Page_Komodity_State => S<IPage_Komodity_State>();
	public IPage_MojeFirma_State _Page_MojeFirma_State => S<IPage_MojeFirma_State>();
	public IPage_Objednavky_State _Page_Objednavky_State => S<IPage_Objednavky_State>();
	public IPage_OchranaRostlin_State _Page_OchranaRostlin_State => S<IPage_OchranaRostlin_State>();
	public IPage_Osiva_State _Page_Osiva_State => S<IPage_Osiva_State>();
	public IPage_Poptavky_State _Page_Poptavky_State => S<IPage_Poptavky_State>();
	public IPage_PowerUser_State _Page_PowerUser_State => S<IPage_PowerUser_State>();
	public IPage_ZalvoVikGold_State _Page_ZalvoVikGold_State => S<IPage_ZalvoVikGold_State>();
	public IPage_ZalvoVik_State? _Page_ZalvoVik_State => S<IPage_ZalvoVik_State>();
	#endregion

	#region navigace
	public void SetNavigationManager(NavigationManager nm)
	{
		_navigationManager = nm;
		// Records whether a deferred url was waiting at this call. The url is cleared before
		// navigating so it is used once.
		_pendingUrlShown = _pendingUrl != null;
		if (_pendingUrl is { } url)
		{
			_pendingUrl = null;
			nm.NavigateTo(url);
		}
	}

	/// <summary>Bez NavigationManageru se adresa odloží do SetNavigationManager.</summary>
	public void NavigateToUrl(string url)
	{
		// While no manager is set, only the last url survives; earlier ones are overwritten.
		if (_navigationManager == null) _pendingUrl = url;
		else _navigationManager.NavigateTo(url);
	}

	/// <summary>Start přišel s vlastním cílem (odkaz), výchozí navigace po prvním načtení dat se vynechá.</summary>
	public void ReserveExplicitStartupNavigation() { if (!FULL_APP_READY_Keys_data) _explicitStartupNavigation = true; }
	#endregion

	#region lokální data a stahování
	/// <summary>Klíč (název souboru) → adresa ke stažení; posílá hub.</summary>
	public Dictionary<string, string>? RECEIVED_LOCAL_DATA_KEYS { get; set; }

	/// <summary>
	/// Never throws. Network failures and non-success HTTP status become ERROR, with the key in the
	/// message.
	/// </summary>
	public async Task<ReturnValue_Property__OK_Error<string>> GETONLINE_DownloadFileFromWebAsync(string key, string url)
	{
		try
		{
			return new() { Result = ResultEnum__OK_Error.OK, OkObject = await _http.GetStringAsync(url) };
		}
		catch (Exception e)
		{
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = $"Stažení {key} selhalo: {e.Message}" };
		}
	}

	/// <summary>
	/// Stáhne soubory dat podle klíčů do datového adresáře (při chybě zůstane starý soubor), načte číselníky,
	/// katalog, firmy a uživatele a nastaví FULL_APP_READY_Keys_data. Po prvním úspěchu naviguje na startUrl.
	/// </summary>
	public async Task<ReturnValue__OK_Error> InitializeAsync_GlobalData(string startUrl)
	{
		var keys = RECEIVED_LOCAL_DATA_KEYS;
		// With no keys nothing loads, and FULL_APP_READY_Keys_data keeps its value.
		if (keys == null || keys.Count == 0)
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = "Nejsou klíče dat." };
		// A concurrent load gets ERROR instead of waiting. SignalRService serialises its own calls
		// so they do not hit this.
		if (!await _loadLock.WaitAsync(0))
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = "Načítání již běží." };
		try
		{
			var dir = S<IPathsService>().getAppDataDirectory();
			// Offline, the files already on disk are used. A failed download leaves the previous
			// file in place.
			if (IsConnectedToHub)
				foreach (var (key, url) in keys)
				{
					var r = await GETONLINE_DownloadFileFromWebAsync(key, url);
					if (r.Result == ResultEnum__OK_Error.OK)
						await File.WriteAllTextAsync(Path.Combine(dir, Path.GetFileName(key)), r.OkObject);
				}
			// A file counts only if the hub listed its key and it exists. Files for keys no longer
			// listed are ignored.
			bool Has(string k) => keys.ContainsKey(k) && File.Exists(Path.Combine(dir, k));
			var loader = new ItemLoader(S<IPathsService>());
			// Running bit position shared by the Lookup loaders, starting at 32. Each Lookup
			// continues where the previous one ended, so the order of the calls below decides
			// which bits each list gets. A missing file leaves the position unchanged.
			short bit = 32;
			async Task<Dictionary<int, T>> Lookup<T, J>(string key, Func<int, short, J, T> f, Func<T, int> id) where J : class
			{
				if (!Has(key)) return new();
				var (list, next) = await loader.ONLINE_LoadItemsFromFileAsync<T, J>(key, bit, false, this, f);
				bit = next;
				// Duplicate ids keep the first item in file order.
				return list.GroupBy(id).ToDictionary(g => g.Key, g => g.First());
			}
			async Task<List<T>> Plain<T, J>(IEnumerable<string> ks, Func<J, T> f) where J : class
			{
				var all = new List<T>();
				foreach (var k in ks.Where(Has))
					all.AddRange(await loader.ONLINE_LoadItemsFromFilePLAINAsync<T, J>(k, false, this, f) ?? new List<T>());
				return all;
			}
			IEnumerable<string> Prefixed(string prefix) => keys.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal));

			_vyrobce = await Lookup<VyrobceItem, VyrobceItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_vyrobce_all, (c, b, j) => new(c, b, j), x => x.Id);
			_forma = await Lookup<FormaItem, FormaItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_forma_all, (c, b, j) => new(c, b, j), x => x.Id);
			_drzitel = await Lookup<DrzitelPovoleniItem, DrzitelPovoleniItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_drzitelpovoleni_all, (c, b, j) => new(c, b, j), x => x.Id);
			_rozhodnuti = await Lookup<RozhodnutiItem, RozhodnutiItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_rozhodnuti_all, (c, b, j) => new(c, b, j), x => x.Id);
			_bioFunkce = await Lookup<BiologickaFunkceItem, BiologickaFunkceItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_biologickefunkce_all, (c, b, j) => new(c, b, j), x => x.Id);
			_ucinnaLatka = await Lookup<UcinnaLatkaItem, UcinnaLatkaItemJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_ucinnelatky_all, (c, b, j) => new(c, b, j), x => x.Id);
			// All items per preparation key are kept, in file order.
			_oznaceni = (await Plain<OznaceniItem, OznaceniItemJSON>(new[] { C_local.DATAKEY_UNIVERSAL_welrovel_oznaceni_all }, j => new(j)))
				.GroupBy(o => o.MDB_OZNACENI_KEYPRIPRAVEK).ToDictionary(g => g.Key, g => g.ToList());
			_pouziti = (await Plain<PouzitiItem, PouzitiItemJSON>(new[] { C_local.DATAKEY_UNIVERSAL_welrovel_pouziti_all }, j => new(j)))
				.GroupBy(o => o.MDB_Sortiment_KeyPripravek).ToDictionary(g => g.Key, g => g.ToList());
			// Without a listed settings file, the previous appSettingsJSON stays.
			if (Has(C_local.DATAKEY_UNIVERSAL_welrovel_appsettings_all))
				appSettingsJSON = (await loader.ONLINE_LoadItemFromFileAsync<AppSettingsJSON>(C_local.DATAKEY_UNIVERSAL_welrovel_appsettings_all, false, this)).OkObject;
			// informační poznámky stránek: dvojice OUTPUT_POHODA_PLstrom<stránka>1/2 z nastavení hubu (stav, který kontejner nemá, se vynechá)
			void Info<T>(string? r1, string? r2) where T : IPage_default_info_base { if (_sp.GetService<T>() is { } s) { s.InfoRow1 = r1!; s.InfoRow2 = r2!; } }
			if (appSettingsJSON is { } a)
			{
				Info<IPage_ZalvoVikGold_State>(a.OUTPUT_POHODA_PLstromNovCzGold1, a.OUTPUT_POHODA_PLstromNovCzGold2);
				Info<IPage_OchranaRostlin_State>(a.OUTPUT_POHODA_PLstromOchrRostlin1, a.OUTPUT_POHODA_PLstromOchrRostlin2);
				Info<IPage_Osiva_State>(a.OUTPUT_POHODA_PLstromOsiva1, a.OUTPUT_POHODA_PLstromOsiva2);
				Info<IPage_Komodity_State>(a.OUTPUT_POHODA_PLstromKomodity1, a.OUTPUT_POHODA_PLstromKomodity2);
				Info<IPage_Balicky_State>(a.OUTPUT_POHODA_PLstromBalProd1, a.OUTPUT_POHODA_PLstromBalProd2);
				Info<IPage_ObjednavkaPoptavkaNabidka_State>(a.OUTPUT_POHODA_PLstromObjPopt1, a.OUTPUT_POHODA_PLstromObjPopt2);
				Info<IPage_Objednavky_State>(a.OUTPUT_POHODA_PLstromSeznamObjednavek1, a.OUTPUT_POHODA_PLstromSeznamObjednavek2);
				Info<IPage_Poptavky_State>(a.OUTPUT_POHODA_PLstromSeznamPoptavek1, a.OUTPUT_POHODA_PLstromSeznamPoptavek2);
				Info<IPage_Faktury_State>(a.OUTPUT_POHODA_PLstromFaktury1, a.OUTPUT_POHODA_PLstromFaktury2);
				Info<IPage_MojeFirma_State>(a.OUTPUT_POHODA_PLstromKontakt1, a.OUTPUT_POHODA_PLstromKontakt2);
				Info<IPage_ZalvoVik_State>(a.OUTPUT_POHODA_PLstromZalvoVik1, a.OUTPUT_POHODA_PLstromZalvoVik2);
				Info<IPage_Novinky_State>(a.OUTPUT_POHODA_PLstromAktualne1, a.OUTPUT_POHODA_PLstromAktualne2);
				Info<IPage_Doporucujeme_State>(a.OUTPUT_POHODA_PLstromDoporuc1, a.OUTPUT_POHODA_PLstromDoporuc2);
				Info<IPage_DlePouziti_State>(a.OUTPUT_POHODA_PLstromDlePouziti1, a.OUTPUT_POHODA_PLstromDlePouziti2);
				Info<IPage_Hnojiva_State>(a.OUTPUT_POHODA_PLstromHnojiva1, a.OUTPUT_POHODA_PLstromHnojiva2);
				Info<IPage_Biostimulanty_State>(a.OUTPUT_POHODA_PLstromBiostim1, a.OUTPUT_POHODA_PLstromBiostim2);
				Info<IPage_Akce_State>(a.OUTPUT_POHODA_PLstromAkce1, a.OUTPUT_POHODA_PLstromAkce2);
			}

			// The first power-user file wins. With none, ACTIVE_PowerUserItem becomes null.
			var powerUser = (await Plain<PowerUserItemJSON, PowerUserItemJSON>(Prefixed(C_local.DATAKEY_POWERUSER_welrovel_users_poweruser_PREFIX), j => j)).FirstOrDefault();
			ACTIVE_PowerUserItem = powerUser == null ? null : new PowerUserItem(powerUser);
			ACTIVE_UserItem = (await Plain<UserItem, UserItemJSON>(Prefixed(C_local.DATAKEY_USER_welrovel_user_PREFIX), j => new(j, true))).FirstOrDefault();
			// přihlášený uživatel (po aktivaci i při startu aktivovaného zařízení, po deaktivaci nikdo) pro registraci push zařízení
			_sp.GetService<PRITENIX.Service.PushRegistrationCoordinator>()?.SetActiveIdentity(ACTIVE_UserItem?.Email ?? ACTIVE_PowerUserItem?.Email);
			// soubor firmy (vybraná firma) má přednost, uživatel bez něj má firmu ve svém souboru
			var companyKeys = Prefixed(C_local.DATAKEY_POWERUSER_welrovel_company_PREFIX).ToList();
			// Company files are loaded if any are listed. Otherwise the companies come from the
			// user files.
			var companies = await Plain<CompanyItem, CompanyItemJSON>(companyKeys.Count > 0 ? companyKeys : Prefixed(C_local.DATAKEY_USER_welrovel_user_PREFIX), j => new(j, true, this));
			var selected = companies.FirstOrDefault();
			// Companies from the power-user file are appended unless a loaded one has the same
			// COMPANY_KEY.
			foreach (var j in powerUser?.OUTPUT_POHODA_Users ?? new List<CompanyItemJSON>())
				if (!companies.Any(c => c.COMPANY_KEY == j.OUTPUT_POHODA_COMPANY_KEY))
					companies.Add(new CompanyItem(j, true, this));
			COMPANIES_LIST = companies;
			// With a company file, its first company becomes active. Otherwise the previously
			// active company is kept by COMPANY_KEY if still listed, else the first one.
			ACTIVE_CompanyItem = companyKeys.Count > 0 ? selected : companies.FirstOrDefault(c => c.COMPANY_KEY == ACTIVE_CompanyItem?.COMPANY_KEY) ?? selected;
			PowerUsers = await Plain<PowerUserItem, PowerUserItemJSON>(new[] { C_local.DATAKEY_ADMIN_welrovel_powerusers }, j => new(j));

			// The all-users product file takes priority over the power-user one.
			var productsKey = new[] { C_local.DATAKEY_ALL_welrovel_produkty, C_local.DATAKEY_POWERUSER_welrovel_produkty }.FirstOrDefault(Has);
			if (productsKey != null)
			{
				var pageState = S<IPage_ObjednavkaPoptavkaNabidka_State>();
				// OBJEDNAVKAPOPTAVKA_LoadState is left to re-enable saving. If it throws, the
				// catch re-enables it.
				IsOrderInquiryOfferSaveEnabled = false;
				// Products start at bit 0, independent of the lookup bit counter.
				var (products, _) = await loader.ONLINE_LoadItemsFromFileAsync<ProductItem, ProductItemJSON>(productsKey, 0, false, (c, b, gd, j, ps) => new ProductItem(c, b, gd, j, ps), this, pageState);
				Products = new ObservableCollection<ProductItem>(products);
				// Components are linked only once the whole collection exists, since any product
				// may be referenced.
				foreach (var p in Products) p.NaplnKomponenty(Products);
				try { StoreDataService.OBJEDNAVKAPOPTAVKA_LoadState(this, pageState); }
				catch (Exception e) { Sentry.SentrySdk.CaptureException(e); IsOrderInquiryOfferSaveEnabled = true; }
			}

			// Only the first successful load navigates to startUrl. Later reloads stay on the
			// current page, and queue reloads also pass an empty url.
			var wasReady = FULL_APP_READY_Keys_data;
			FULL_APP_READY_Keys_data = true;
			AktualneChanged++;
			if (!wasReady && !_explicitStartupNavigation && !string.IsNullOrEmpty(startUrl))
				NavigateToUrl(startUrl);
			// Reset after every successful load, so a reservation covers one load only.
			_explicitStartupNavigation = false;
			return new() { Result = ResultEnum__OK_Error.OK };
		}
		catch (Exception e)
		{
			// Lookups already replaced stay replaced, and FULL_APP_READY_Keys_data is not set by
			// this failed call.
			Sentry.SentrySdk.CaptureException(e);
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = e.Message };
		}
		finally
		{
			_loadLock.Release();
		}
	}
	#endregion
}
