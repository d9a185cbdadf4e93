/*
 * Starts the MAUI application and routes app links into it. The constructor sets the thread
 * culture from preferences and loads configuration from the app data directory. It then starts
 * shortcut creation, old-package removal and an update check without awaiting them. CreateWindow
 * uses SingleInstanceServer's named mutex to keep one instance: a second instance forwards its
 * command line through PipeClientService and exits, while the first runs PipeService's server
 * loop. Pipe messages, platform app-link requests and push payloads all end in OnMessageReceived.
 * A link that cannot be handled yet is parked in one static slot and replayed when a window is
 * created or FULL_APP_READY_Keys_data turns true.
 */
using PRITENIX.Service; // PipeService, PipeClientService, SingleInstanceServer
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using PRITENIX.Config;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Instalation;
using PRITENIX.Log;
using PRITENIX.MSIX;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using Sentry;

namespace tech.pritenix.portal
{
	public partial class App : Application
	{
		/// <summary>
		/// Single shared slot for a link that could not be handled yet; a newer link overwrites an
		/// older one. Static entry points and instance handlers both reach it, so access goes
		/// through PendingAppLinkLock.
		/// </summary>
		private static Uri? PendingAppLinkUri;
		private static readonly object PendingAppLinkLock = new();

		private readonly SignalRService _signalRService;
		private readonly GlobalData _globalData;
		private readonly SingleInstanceServer? _singleInstance;

		// DI pro navigaci v kontextu aktivního pravomoci
		private readonly IServiceProvider _serviceProvider;

		// Toast
		private readonly ToastService _toastService;

		// 🔥 Nové služby pro Named Pipes
		private readonly PipeClientService _pipeClientService;
		private readonly PipeService _pipeService;

		private readonly PushRegistrationCoordinator _pushRegistrationCoordinator;

		/// <summary>
		/// Cancelled when the window is destroyed, which ends the pipe server loop started in
		/// CreateWindow.
		/// </summary>
		private readonly CancellationTokenSource _cts = new CancellationTokenSource();

		public App(IServiceProvider serviceProvider,
			GlobalData globalData,
			IInstallationIdService installationIdService,
			IMSIXService msixService,
			IPathsService pathsService,
			SignalRService signalRService,
			SingleInstanceServer singleInstance,
			ToastService toastService,
			PipeClientService pipeClientService,
			PipeService pipeService, PushRegistrationCoordinator pushRegistrationCoordinator)
		{
			InitializeComponent();

			// from preferences nastavit jazykovou kulturu
			var jazyk = Preferences.Get("language", "cs-CZ");
			// Defaults to cs-CZ when no language is saved. A stored name that is not a valid
			// culture makes this constructor throw.
			var ci = new CultureInfo(jazyk);
			// System defaults for the current thread
			CultureInfo.DefaultThreadCurrentCulture = ci;
			// These set the culture for threads that have no culture of their own assigned.
			CultureInfo.DefaultThreadCurrentUICulture = ci;

			_signalRService = signalRService;
			_globalData = globalData;
			_serviceProvider = serviceProvider;
			_singleInstance = singleInstance;
			_toastService = toastService;
			_pipeClientService = pipeClientService;
			_pipeService = pipeService;
			_pushRegistrationCoordinator = pushRegistrationCoordinator;
			// Lets a link parked while data was loading be replayed as soon as
			// FULL_APP_READY_Keys_data becomes true.
			_globalData.PropertyChanged += OnGlobalDataPropertyChanged;
			// Adresář aplikačních dat
			CFG.SetBasePath(pathsService.getAppDataDirectory());
			// Loading depends on the base path set just above, so these two calls must stay in
			// this order.
			CFG.LoadJSONConfig();

			// Ikona na ploše
			_ = CreateRunIcon(pathsService);

			// Odinstalace staré verze aplikace.
			_ = RunPowerShellScriptAsync();

			// ✅ download and forward to MSIX
			_ = CheckForUpdatesAsync(msixService);

			// IDs
			_globalData.InstallationId = installationIdService.GetInstallationId();
			_globalData.ActiveGuid = installationIdService.GetActiveId();
			_globalData.NextGuid = installationIdService.GetNextId();
		}

		/// <summary>
		/// A second instance exits from here, after its constructor has already started the
		/// background tasks and before any window is shown.
		/// </summary>
		protected override Window CreateWindow(IActivationState? activationState)
		{
			var window = new Window(_serviceProvider.GetRequiredService<MainPage>())
			{
				Title = "WELROVEL portál"
			};

			// Dispatches a link that TryHandleAppLink parked before this App existed. The dispatch
			// is queued to the main thread, so it runs after this method returns.
			FlushPendingAppLink();

			string[] args = Environment.GetCommandLineArgs();
			string joinedArgs = string.Join(" ", args.Skip(1));

			if (!_singleInstance.InitializeAsSingleInstance())
			{
				// ✅ Druhá instance → send args to first and exit
				try
				{
					// mimo UI vlákno: čekání na UI vlákně by zablokovalo pokračování await
					Task.Run(() => _pipeClientService.SendMessageToPipeAsync("WELROVEL portál", joinedArgs)).GetAwaiter().GetResult();
				}
				catch (Exception e)
				{
					// A failed forward is only reported; the process still exits below.
					SentrySdk.CaptureException(e);
				}

				// Ends the process outright, so the null return is never reached.
				Environment.Exit(0);
				return null;
			}

			// ✅ First instance: start pipe server
			// Posloucháme event přijatých zpráv
			_pipeService.MessageReceived += OnMessageReceived;

			// The server loop runs on the thread pool so the window can be returned at once.
			// Cancellation through _cts is expected on shutdown and ignored; other errors go to
			// Sentry.
			_ = Task.Run(async () =>
			{
				try
				{
					await _pipeService.StartNamedPipeServerLoopAsync(_cts.Token);
				}
				catch (OperationCanceledException) when (_cts.IsCancellationRequested)
				{
				}
				catch (Exception e)
				{
					SentrySdk.CaptureException(e);
				}
			});

			// 🔥 Zastavení a odpojení zdrojů při zničení okna
			window.Destroying += (s, e) =>
			{
				try
				{
					// Cancel can throw, so it is wrapped to let the unsubscribe and mutex release
					// below still run.
					_cts.Cancel();
				}
				catch
				{
				}

				_pipeService.MessageReceived -= OnMessageReceived;
				// Releases the mutex so a later launch can become the first instance.
				_singleInstance?.Dispose();
			};

			// ✅ Handle args on first instance startup
			if (!string.IsNullOrEmpty(joinedArgs))
			{
				// The first instance treats its own arguments like a forwarded message and handles
				// them on the main thread.
				MainThread.BeginInvokeOnMainThread(async () => { await OnMessageReceived(joinedArgs); });
			}

			return window;
		}

		/// <summary>
		/// Called by the platform and by SendOnAppLinkRequestReceived. Every link path ends up in
		/// OnMessageReceived, queued to the main thread.
		/// </summary>
		protected override void OnAppLinkRequestReceived(Uri uri)
		{
			base.OnAppLinkRequestReceived(uri);

			// Obsluha stejně jako z druhé instance
			MainThread.BeginInvokeOnMainThread(async () => { await OnMessageReceived(uri.ToString()); });
		}

		/// <summary>
		/// Returns true for any link with a supported scheme, even when the link is only parked
		/// because no App instance exists yet. Malformed or foreign links return false and are
		/// dropped.
		/// </summary>
		public static bool TryHandleAppLink(string? rawLink)
		{
			if (!TryCreateSupportedAppLink(rawLink, out var uri))
			{
				return false;
			}

			if (Current is App app)
			{
				MainThread.BeginInvokeOnMainThread(() => app.SendOnAppLinkRequestReceived(uri));
			}
			else
			{
				StorePendingAppLink(uri);
			}

			return true;
		}

		/// <summary>
		/// Looks for a ready link under deepLink, then link, then url, taking the first non-blank
		/// value. Failing that, it builds a chat link from threadId and threadName.
		/// </summary>
		public static bool TryHandlePushNotificationPayload(IReadOnlyDictionary<string, string>? payload)
		{
			string? rawLink = GetPayloadValue(payload, "deepLink", "link", "url");
			if (string.IsNullOrWhiteSpace(rawLink))
			{
				rawLink = BuildChatDeepLinkFromPayload(payload);
			}

			return TryHandleAppLink(rawLink);
		}

		/// <summary>
		/// Přijímač zpráv – zpracuje jen podporovaný odkaz aplikace (zalvovik://...).
		/// </summary>
		private async Task OnMessageReceived(string message)
		{
			// Messages that are not an absolute URI with a supported scheme, such as plain
			// command-line arguments, are ignored.
			if (TryCreateSupportedAppLink(message, out var uri))
			{
				// Chat links take their own path, which does not require a hub connection.
				if (IsChatAppLink(uri))
				{
					OpenChatFromLink(uri);
					return;
				}

				try
				{
					// Without a hub connection, a link that arrives while data is still loading is
					// parked. Once data is ready, the missing connection is reported to the user
					// instead.
					if (!_globalData.IsConnectedToHub)
					{
						// odkaz při spuštění: hub se teprve připojuje, odkaz se zpracuje po načtení dat
						if (!_globalData.FULL_APP_READY_Keys_data)
						{
							StorePendingAppLink(uri);
							return;
						}
						_toastService.ShowToast("CHYBA", "Pro aktivaci musí být funkční připojení k internetu!");
						return;
					}

					// Activation runs only when neither a company nor a power user is active;
					// otherwise a non-chat link has no effect.
					if (_globalData.ACTIVE_CompanyItem == null && _globalData.ACTIVE_PowerUserItem == null)
					{
						// Switches the app into the user-activation state and clears the ready
						// flag before the activation call.
						_globalData.AppReadyType = AppReadyType.AKTIVACE_UZIVATELE;
						if (_globalData.FULL_APP_READY_Keys_data)
						{
							_globalData.FULL_APP_READY_Keys_data = false;
						}

						var qs = HttpUtility.ParseQueryString(uri.Query);
						var appId = qs["appId"];
						var registrationCode = qs["registrationCode"];

						var resultActivation =
							await _signalRService.ActivateClientAsync_ByCode(registrationCode);
						// Only an OK result navigates and shows the success toast; other results
						// return without a message.
						if (resultActivation.Result == ResultEnum__OK_Error.OK)
						{
							// Navigace se provede v MainThreadu až po aktivaci
							MainThread.BeginInvokeOnMainThread(() =>
							{
								_globalData.NavigateToUrl("company-info/");
							});

							_toastService.ShowToast("Info", "Aktivace úspěšná!");
						}
					}
				}
				catch (Exception e)
				{
					// Any exception on the activation path is reported and shown to the user with
					// its message.
					SentrySdk.CaptureException(e);
					_toastService.ShowToast("Chyba", $"Chyba při aktivaci aplikace {e.Message}");
				}
			}
		}

		/// <summary>
		/// Opens the chat thread named in the link, or parks the link until app data is ready. A
		/// link without threadId does nothing.
		/// </summary>
		private void OpenChatFromLink(Uri uri)
		{
			var query = System.Web.HttpUtility.ParseQueryString(uri.Query);
			var threadId = query["threadId"];

			if (string.IsNullOrWhiteSpace(threadId)) return;

			var threadName = query["threadName"];
			_globalData.ReserveExplicitStartupNavigation();

			if (!_globalData.FULL_APP_READY_Keys_data)
			{
				StorePendingAppLink(uri);
				// Re-checks after storing. If readiness became true between the first check and
				// the store, the PropertyChanged flush may already have run and found the slot
				// empty, so the link is flushed here instead.
				if (_globalData.FULL_APP_READY_Keys_data)
				{
					FlushPendingAppLink();
				}

				return;
			}

			_globalData.OpenOrCreateChatFromLink(threadId, threadName);
			// Navigation is queued to the main thread after the thread has been opened or created.
			NavigateToChatWhenReady();
		}

		private void OnGlobalDataPropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Only a change to FULL_APP_READY_Keys_data that leaves it true triggers a replay;
			// other property changes are ignored.
			if (e.PropertyName == nameof(GlobalData.FULL_APP_READY_Keys_data) && _globalData.FULL_APP_READY_Keys_data)
			{
				FlushPendingAppLink();
			}
		}

		private void NavigateToChatWhenReady()
		{
			MainThread.BeginInvokeOnMainThread(() => { _globalData.NavigateToUrl("zalvovik-chat/"); });
		}

		private void FlushPendingAppLink()
		{
			// Taking the link clears the slot, so a parked link is replayed at most once even if
			// several triggers fire.
			var pending = TakePendingAppLink();

			if (pending is null)
			{
				return;
			}

			// Replays through the normal app-link entry, so the link follows the same
			// OnMessageReceived path as a fresh one.
			MainThread.BeginInvokeOnMainThread(() => SendOnAppLinkRequestReceived(pending));
		}

		/// <summary>
		/// Keeps only the newest link.
		/// </summary>
		private static void StorePendingAppLink(Uri uri)
		{
			lock (PendingAppLinkLock)
			{
				PendingAppLinkUri = uri;
			}
		}

		/// <summary>
		/// Reads and clears under the lock so two concurrent flushes cannot both get the same link.
		/// </summary>
		private static Uri? TakePendingAppLink()
		{
			lock (PendingAppLinkLock)
			{
				var pending = PendingAppLinkUri;
				PendingAppLinkUri = null;
				return pending;
			}
		}

		private static bool TryCreateSupportedAppLink(string? rawLink, out Uri uri)
		{
			uri = null!;
			string sanitized = rawLink?.Trim().Trim('"', '\'') ?? string.Empty;

			if (string.IsNullOrWhiteSpace(sanitized))
			{
				return false;
			}

			// Relative strings fail here, and of the absolute ones only the schemes checked below
			// pass.
			if (!Uri.TryCreate(sanitized, UriKind.Absolute, out var parsed))
			{
				return false;
			}

			if (!IsSupportedAppLinkScheme(parsed.Scheme))
			{
				return false;
			}

			uri = parsed;
			return true;
		}

		private static bool IsSupportedAppLinkScheme(string scheme)
		{
			return string.Equals(scheme, "zalvovik", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(scheme, PRITENIX.C.csActivationLinkBASE_PROSTREDI, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(scheme, "zalvoviktest", StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsChatAppLink(Uri uri)
		{
			return string.Equals(uri.Host, "chat", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(uri.AbsolutePath.Trim('/'), "chat", StringComparison.OrdinalIgnoreCase);
		}

		private static string? BuildChatDeepLinkFromPayload(IReadOnlyDictionary<string, string>? payload)
		{
			string? threadId = GetPayloadValue(payload, "threadId");

			if (string.IsNullOrWhiteSpace(threadId))
			{
				return null;
			}

			var parts = new System.Text.StringBuilder();
			parts.Append("threadId=").Append(Uri.EscapeDataString(threadId));

			string? threadName = GetPayloadValue(payload, "threadName");
			if (!string.IsNullOrWhiteSpace(threadName))
			{
				parts.Append("&threadName=").Append(Uri.EscapeDataString(threadName));
			}

			return $"zalvovik://chat?{parts}";
		}

		private static string? GetPayloadValue(IReadOnlyDictionary<string, string>? payload, params string[] keys)
		{
			if (payload is null)
			{
				return null;
			}

			foreach (string key in keys)
			{
				// Keys are tried in the given order. For each key an exact match is tried before a
				// case-insensitive scan, and the first non-blank value wins.
				if (payload.TryGetValue(key, out string? value) && !string.IsNullOrWhiteSpace(value))
				{
					return value;
				}

				// When no key matches, FirstOrDefault gives a default pair whose Value is null,
				// which the blank check rejects.
				var match = payload.FirstOrDefault(kvp => string.Equals(kvp.Key, key, StringComparison.OrdinalIgnoreCase));
				if (!string.IsNullOrWhiteSpace(match.Value))
				{
					return match.Value;
				}
			}

			return null;
		}

		protected override async void OnStart()
		{
			base.OnStart();
		}

		/// <summary>
		/// Started from the constructor without await, so its exceptions do not reach the
		/// constructor.
		/// </summary>
		private async Task CheckForUpdatesAsync(IMSIXService msixService)
		{
			await msixService.CheckAppUpdateAsync();
		}
		

		private async Task RunPowerShellScriptAsync()
		{
			// The script looks up an installed Appx package by name and removes it when found. The
			// placeholder is replaced with the package name before the call.
			await PRITENIX.U.RunPowerShellScriptAsync(@"
$packageName = ""%%package_name1%%""

# Získání informací o balíčku
$package = Get-AppxPackage -Name $packageName

# Kontrola, zda byl balíček nalezen
if ($package -ne $null) {
    # Získání úplného názvu balíčku (PackageFullName)
    $packageFullName = $package.PackageFullName
    Write-Host ""PackageFullName: $packageFullName""
	
	Remove-AppxPackage -Package $packageFullName
} else {
    Write-Host ""Balíček $packageName nebyl nalezen.""
}
            "
				.Replace("%%package_name1%%", "com.companyname.pritenix.maui.os.demonet8"), true);
		}

		// ikonka na plose
		private async Task CreateRunIcon(IPathsService pathsService)
		{
			// Derives the script path and the icon path from the data root.
			PRITENIX.U.SetFileNamesForShortcut(pathsService.getAppDataDirectory(), out var sRunScriptPath, out var sIconPath);

			// Each write has its own try block, so a failure in one is logged and the other still
			// runs.
			try
			{
				await PRITENIX.U.SaveIconToDisk("tech.pritenix.portal.Resources.AppIcon.green_transparent_logo.ico", sIconPath);
			}
			catch (Exception ex)
			{
				await L.MCAsync($"Chyba při zápisu souboru {sIconPath}: {ex.Message}");
			}

			try
			{
				// A one-line PowerShell command that launches the packaged app through the
				// shell:AppsFolder namespace.
				string scriptName = "Start-Process \"shell:AppsFolder\\tech.pritenix.welrovel.portal_efqsbe9ee3jwg!App\"";
				await File.WriteAllTextAsync(sRunScriptPath, scriptName);
			}
			catch (Exception ex)
			{
				await L.MCAsync($"Chyba při zápisu souboru {sRunScriptPath}: {ex.Message}");
			}

			// Runs even if either write above failed.
			PRITENIX.U.CreateShortCut(sRunScriptPath, sIconPath);
		}
	}
}
