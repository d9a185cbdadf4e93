using System.Security.Cryptography;
using PRITENIX.HUB;
using PRITENIX.MSIX;
using PRITENIX.ReturnValues;
using Syncfusion.Blazor.Notifications;
using tech.pritenix.welrovel.portal;

namespace PRITENIX.DATA;

/// <summary>Členy, které volá hlavní layout (menu, navigace, toasty, aktualizace) a stránka Aktuálně.</summary>
public partial class GlobalData
{
	#region menu a uživatel
	private List<Item_LeftMenu> _LEFT_MENU_LINKS = new();
	public List<Item_LeftMenu> LEFT_MENU_LINKS { get => _LEFT_MENU_LINKS; set => Set(ref _LEFT_MENU_LINKS, value, nameof(LEFT_MENU_LINKS)); }
	public List<Item_LeftMenu> TopMenuLinks { get; set; } = new();
	private bool _HasAkcniCeny;
	public bool HasAkcniCeny { get => _HasAkcniCeny; set => Set(ref _HasAkcniCeny, value, nameof(HasAkcniCeny)); }

	/// <summary>
	/// Unknown audiences are hidden. The last-but-two rule also admits any user with more than one
	/// company.
	/// </summary>
	public bool IsVisibleForThisUser(TargetAudience audience) => audience switch
	{
		TargetAudience.all => true,
		TargetAudience.only_public => MOD_APLIKACE__AppUserMode == AppUserMode.public_user,
		TargetAudience.basic_admin_or_power_user => MOD_APLIKACE__AppUserMode != AppUserMode.public_user,
		TargetAudience.power_user_or_admin => MOD_APLIKACE__AppUserMode is AppUserMode.power_user or AppUserMode.admin_user,
		TargetAudience.power_user_or_admin_or_user_with_more_companies => MOD_APLIKACE__AppUserMode is AppUserMode.power_user or AppUserMode.admin_user || COMPANIES_LIST.Count > 1,
		TargetAudience.only_admin => MOD_APLIKACE__AppUserMode == AppUserMode.admin_user,
		TargetAudience.only_basic_user => MOD_APLIKACE__AppUserMode == AppUserMode.basic_user,
		_ => false
	};

	public event Func<Task>? MOD_APLIKACE__AppUserModeChanged;
	public event Func<MOD_APLIKACE.UserLogined_Args, Task>? MOD_APLIKACE_UserLogined;

	public class MOD_APLIKACE
	{
		public class UserLogined_Args : EventArgs { }
	}

	public ENTITY_SELECT_INDEX? ENTITY_SELECT_INDEX_CURRENT { get; set; }
	public event Action<ENTITY_SELECT_RESOLVED_Event_Args>? ENTITY_SELECT_RESOLVED;
	public class ENTITY_SELECT_RESOLVED_Event_Args : EventArgs { }
	public class ENTITY_SELECT_INDEX
	{
		public List<string> Ids { get; set; } = new();
		public string[] ToStringArray() => Ids.ToArray();
	}

	/// <summary>Košík jiné varianty produktu; tato aplikace žádný nemá (ACTIVE_CART je null).</summary>
	public MP_Service MOD_MP_Service { get; } = new();
	public class MP_Service { public MP_Cart? ACTIVE_CART { get; set; } }
	public class MP_Cart { public int ID { get; set; } public List<object>? MPCartItems { get; set; } }
	public Task CART_doSomeprepare() => Task.CompletedTask;

	public static class CriticalChatNotification
	{
		/// <summary>
		/// Static, so one set of counters is shared by every GlobalData instance.
		/// </summary>
		public static int CHAT_ZADOST_O_POMOC_COUNT { get; set; }
		public static int CHAT_ZADOST_O_POMOC_COUNTER { get; set; }
		public static bool VISIBLE { get; set; }
	}

	public COMPONENT_PRITENIX? COMPONENT_MANDATORY { get; set; }
	#endregion

	#region navigace
	public event Action? ROUTE_NAVIGATION_STARTED;
	public event Action? BODY_LOADED;
	public event Action? SERVER_CALL_Finished;
	/// <summary>
	/// Changed only through SetNavigationOverflowActive.
	/// </summary>
	public bool NavigationOverflowActive { get; private set; }
	public void SetNavigationOverflowActive(bool active) => NavigationOverflowActive = active;
	public void PAGE_NAVIGATE(string url) => NavigateToUrl(url);

	/// <summary>Navigace obsluhuje NavigationManager předaný v SetNavigationManager; nic dalšího se neodebírá.</summary>
	public void EnsureMauiNavigationSubscription() { }

	/// <summary>Úvodní stránka "/": přejde na výchozí adresu (má-li start už svůj odložený cíl, zůstane na něm) a první načtení dat už nikam nepřesměruje.</summary>
	public void NavigateToStartupDefault(string defaultUrl)
	{
		ReserveExplicitStartupNavigation();
		// The reservation is made in both cases. When a pending URL was already shown, its flag is
		// consumed and the default address is skipped.
		if (_pendingUrlShown) { _pendingUrlShown = false; return; }
		NavigateToUrl(defaultUrl);
	}
	#endregion

	#region toasty
	public class TOAST_NOTIFY_Event_Args : EventArgs { public ToastModel MODEL { get; set; } = new(); }
	public event Func<TOAST_NOTIFY_Event_Args, Task>? TOAST_NOTIFY;
	#endregion

	#region aktualizace aplikace (MSIX jen na Windows)
	public event Action? UPDATE_DIALOG_VISIBLEChange;
	public event Action? APP_UPDATE_PROGRESS_CHANGED;
	/// <summary>
	/// Plain auto-properties: setting them raises nothing, so listeners are notified only through
	/// the two events above.
	/// </summary>
	public int UPDATE_PROGRESS_PERCENT { get; set; }
	public bool UPDATE_PROGRESS_ERROR { get; set; }
	public int UPDATE_PROGRESS_ERROR_ATTEMPT { get; set; }
	public string UPDATE_PROGRESS_STATUS { get; set; } = string.Empty;
	public string UPDATE_PROGRESS_MESSAGE { get; set; } = string.Empty;
	public string UPDATE_CONFIRM_BUTTON_CAPTION { get; set; } = "Restartovat";
	public string UPDATE_CONFIRM_BUTTON_HINT { get; set; } = string.Empty;
	public bool UPDATE_RESTART_IN_PROGRESS { get; set; }

	public class MSIX_DisplayProgress
	{
		public string? ErrorMessage { get; set; }
		public string? StatusText { get; set; }
		public double DownloadProgress { get; set; }
		public double ReleasePreparationProgress { get; set; }
		public double TotalProgressPercent { get; set; }
		public bool IsPreparing { get; set; }
		public bool IsDownloading { get; set; }
		public bool IsReleasingOldAssets { get; set; }
		public bool IsInstalling { get; set; }
		public bool IsCompleted { get; set; }
	}
	/// <summary>Průběh podle toho, co zapisuje služba MSIX: procenta stahování, stažený soubor = stažení dokončeno; další údaje služba nemá.</summary>
	public MSIX_DisplayProgress MSIX_UpdateDisplayProgress => new()
	{
		TotalProgressPercent = MSIX_FileReady ? 100 : MSIX_ProgressPercent,
		DownloadProgress = MSIX_FileReady ? 100 : MSIX_ProgressPercent,
		IsDownloading = MSIX_ProgressPercent > 0 && !MSIX_FileReady,
	};
	public bool MSIX_UpdateDetectionError { get; set; }
	public bool MSIX_UpdateDetectionPending { get; set; }
	public bool MSIX_UpdateAutomaticStartAwaiting { get; set; }
	public bool MSIX_UpdateCanRunInBackground { get; set; }
	public bool MSIX_UpdateAutoTriggerInProgress { get; set; }
	public bool MSIX_UpdateHasError { get; set; }
	/// <summary>Stažený soubor aktualizace (MSIX_FileReady) se instaluje restartem.</summary>
	public bool MSIX_UpdateReadyForRestart => MSIX_FileReady;
	public bool MSIX_RestartInProgress { get; set; }
	public bool MSIX_UpdateShowsWarningIndicator { get; set; }
	public string? MSIX_UpdateNavigationLabel { get; set; }
	public string MSIX_StorePageUrl { get; set; } = string.Empty;
	/// <summary>
	/// Retry and refresh run the same update check.
	/// </summary>
	public Task MSIX_RetryUpdateDetectionAsync() => S<IMSIXService>().CheckAppUpdateAsync();
	public Task MSIX_RefreshUpdateStatusAsync() => S<IMSIXService>().CheckAppUpdateAsync();
	public Task MSIX_StartPendingUpdateAsync() => S<IMSIXService>().GetAndInstallNewVersionAsync(false, true);
	public Task MSIX_RestartAppAsync() => S<IMSIXService>().ExecuteUpdateAsync(MSIX_UpdateFileName);
	#endregion

	#region dokumenty
	private int _AktualneChanged;
	/// <summary>Zvýší se, když přijdou nové novinky (stránka Aktuálně se znovu načte).</summary>
	public int AktualneChanged { get => _AktualneChanged; set => Set(ref _AktualneChanged, value, nameof(AktualneChanged)); }

	/// <summary>Adresa hubu bez cesty, odvozená z adres datových klíčů.</summary>
	private string? HubOrigin => RECEIVED_LOCAL_DATA_KEYS?.Values.Select(u => Uri.TryCreate(u, UriKind.Absolute, out var uri) ? uri.GetLeftPart(UriPartial.Authority) : null).FirstOrDefault(o => o != null);

	/// <summary>Stáhne dokument {hub}/docs/{name}; poslední část názvu za '_' je MD5 stažených bajtů.</summary>
	public Task<ReturnValue_Property__OK_Error<byte[]>> DownloadFileFromWeb_WITHMD5_Async_ONLINE(string name, bool preferWasm)
		=> DownloadCheckedAsync(name, name[(name.LastIndexOf('_') + 1)..]);

	/// <summary>Stáhne dokument {hub}/docs/{name} a ověří, že stažené bajty mají dané MD5.</summary>
	private async Task<ReturnValue_Property__OK_Error<byte[]>> DownloadCheckedAsync(string name, string md5)
	{
		try
		{
			// The name is escaped into a single path segment under the hub origin. Any failure,
			// including an HTTP error status, returns ERROR instead of throwing.
			var bytes = await _http.GetByteArrayAsync($"{HubOrigin}/docs/{Uri.EscapeDataString(name)}");
			// The lower-case hex of the 16-byte hash is 32 characters, compared
			// case-insensitively.
			if (!string.Equals(Convert.ToHexStringLower(MD5.HashData(bytes)), md5, StringComparison.OrdinalIgnoreCase))
				return new() { Result = ResultEnum__OK_Error.ERROR, Message = $"MD5 souboru {name} nesouhlasí." };
			return new() { Result = ResultEnum__OK_Error.OK, OkObject = bytes };
		}
		catch (Exception e)
		{
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = $"Stažení {name} selhalo: {e.Message}" };
		}
	}

	/// <summary>Stáhne dokument, ověří MD5 a uloží ho do targetPath.</summary>
	public async Task<ReturnValue__OK_Error> DownloadFileFromWeb_WITHMD5_2_Async(string fileName, string targetPath, string md5)
	{
		// The hash is checked before anything is written, so a mismatched file never reaches disk.
		var r = await DownloadCheckedAsync(fileName, md5);
		if (r.Result != ResultEnum__OK_Error.OK) return new() { Result = ResultEnum__OK_Error.ERROR, Message = r.Message };
		try
		{
			// Creates the parent folder if needed. An existing file at targetPath is overwritten.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath))!);
			await File.WriteAllBytesAsync(targetPath, r.OkObject);
			return new() { Result = ResultEnum__OK_Error.OK };
		}
		catch (Exception e)
		{
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = $"Stažení {fileName} selhalo: {e.Message}" };
		}
	}

	/// <summary>Jako DownloadFileFromWeb_WITHMD5_2_Async; MD5 je poslední část podepsaného názvu.</summary>
	public Task<ReturnValue__OK_Error> DownloadFileFromWeb_WITHMD5_Async(string webKey, string targetPath)
		=> DownloadFileFromWeb_WITHMD5_2_Async(webKey, targetPath, Path.GetFileNameWithoutExtension(webKey)[(Path.GetFileNameWithoutExtension(webKey).LastIndexOf('_') + 1)..]);
	#endregion

	#region rozvržení
	/// <summary>Vybraná jednotka množství (jen pro oznámení změny).</summary>
	public string? SELECTED_Jednotka { get; set; }
	/// <summary>Výška obsahové oblasti v px (mřížky s pevnou výškou).</summary>
	public int currentHeight { get; set; } = 600;
	/// <summary>Stav počítadla stránky /counter (přežije odchod ze stránky).</summary>
	public int CounterState { get; set; }
	#endregion
}

/// <summary>Sdílený ukazatel povinného průběhu (GlobalData.COMPONENT_MANDATORY).</summary>
public class COMPONENT_PRITENIX
{
	public bool Progress_Show { get; set; }
	public int Progress_PERCENT { get; set; }
	public event EventHandler<mandatory_progress_args>? Updated;
	public event EventHandler<mandatory_progress_args>? Updated_Completed;
}

public class mandatory_progress_args : EventArgs { }

public class Item_User_CompanyUser { }

/// <summary>Hlášení chyb do Sentry a na konzoli.</summary>
public static class Dbg
{
	public static void LogEv(object sender, Exception ex)
	{
		// With a null sender the line starts with ": ".
		Console.Error.WriteLine($"{sender?.GetType().Name}: {ex}");
		Sentry.SentrySdk.CaptureException(ex);
	}

	/// <summary>
	/// Logs to standard error and Sentry just like LogEv, and returns an already completed task.
	/// </summary>
	public static Task Send(Exception ex, string? where = null)
	{
		Console.Error.WriteLine($"{where}: {ex}");
		Sentry.SentrySdk.CaptureException(ex);
		return Task.CompletedTask;
	}
}
