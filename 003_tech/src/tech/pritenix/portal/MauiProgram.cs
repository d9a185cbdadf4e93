using Microsoft.Extensions.Configuration;
using Microsoft.Maui.LifecycleEvents;
using PRITENIX.AppUpdates;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Instalation;
using PRITENIX.MSIX;
using PRITENIX.Paths;
using PRITENIX.Preferences;
using PRITENIX.Service;
using PRITENIX.keyboardListener;
using PRITENIX.BrowserInterop;
using Sentry;
using Syncfusion.Blazor;
using Syncfusion.Licensing;


#if ANDROID
using PRITENIX.keyboardListener.Platforms.Android;
#endif
#if WINDOWS
using PRITENIX.keyboardListener.Platforms.Windows;
#endif

namespace tech.pritenix.portal
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.Configuration.AddEnvironmentVariables();
            builder
                .UseMauiApp<App>()
                .ConfigureLifecycleEvents(events =>
                {
                })
                .UseSentry(options =>
                {
                    options.Dsn = "<SENTRY_DSN>";

                    options.Debug = false; 

                    // Set TracesSampleRate to 1.0 to capture 100% of transactions for tracing.
                    options.TracesSampleRate = 1.0;
                })
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                });

            SyncfusionLicenseProvider.RegisterLicense("<SYNCFUSION_LICENSE_KEY>");

            builder.Services.AddMauiBlazorWebView();
            builder.Services.AddSingleton<IPushTokenProvider, PushTokenProvider>();
            builder.Services.AddSingleton(sp => new NotifyRegistrationService(sp.GetRequiredService<IPushTokenProvider>(),
                sp.GetRequiredService<HttpClient>(), builder.Configuration["Notify:BaseUrl"]));
            builder.Services.AddSingleton<PushRegistrationCoordinator>();
            builder.Services.AddSingleton<FileViewerService>();
            builder.Services.AddSingleton<IInvoiceLocalDeliveryService, InvoiceLocalDeliveryService>();
            builder.Services.AddSingleton<ICloudRefreshBackgroundService, CloudRefreshBackgroundService>();
            builder.Services.AddSingleton<ILinkOpener, MauiLinkOpener>();
            builder.Services.AddSingleton<ToastService>();

            builder.Services.AddSyncfusionBlazor();
            builder.Services.AddSingleton(typeof(Syncfusion.Blazor.ISyncfusionStringLocalizer), typeof(SyncfusionLocalizer));

            // Initialize paths service first
            builder.Services.AddSingleton<IPathsService, PathsService>();

            // Add data service for local storage
            builder.Services.AddSingleton<StoreDataService>();

            builder.Services.AddHttpClient<IFileUpdater, FileUpdater>();

            builder.Services.AddHttpClient("MobileAppUpdate", client =>
            {
                client.Timeout = TimeSpan.FromSeconds(5);
                client.MaxResponseContentBufferSize = 64 * 1024;
            });

            builder.Services.AddSingleton<IMobileAppUpdateService>(serviceProvider =>
            {
                var httpClientFactory = serviceProvider.GetRequiredService<IHttpClientFactory>();
                var httpClient = httpClientFactory.CreateClient("MobileAppUpdate");
                return new MobileAppUpdateService(httpClient);
            });

            builder.Services.AddSingleton<TimerService>();
            builder.Services.AddSingleton<MainPage>();
            builder.Services.AddSingleton<BrowserSizeService>();
            builder.Services.AddSingleton<PipeClientService>();
            builder.Services.AddSingleton<PipeService>();

            builder.Services.AddSingleton<IPage_ZalvoVikGold_State, DATA_Page_ZalvoVikGold_State>();
            builder.Services.AddSingleton<IPage_OchranaRostlin_State, DATA_Page_OchranaRostlin_State>();
            builder.Services.AddSingleton<IPage_Balicky_State, DATA_Page_Balicky_State>();
            builder.Services.AddSingleton<IPage_Hnojiva_State, DATA_Page_Hnojiva_State>();
            builder.Services.AddSingleton<IPage_Biostimulanty_State, DATA_Page_Biostimulanty_State>();
            builder.Services.AddSingleton<IPage_Osiva_State, DATA_Page_Osiva_State>();
            builder.Services.AddSingleton<IPage_Komodity_State, Page_Komodity_State>();
            builder.Services.AddSingleton<IPage_DlePouziti_State, DATA_Page_DlePouziti>();
            builder.Services.AddSingleton<IPage_Admin_State, DATA_Page_Admin_State>();
            builder.Services.AddSingleton<IPage_PowerUser_State, DATA_Page_PowerUser_State>();
            builder.Services.AddSingleton<IPage_Novinky_State, DATA_Page_Novinky_State>();
            builder.Services.AddSingleton<IPage_Doporucujeme_State, DATA_Page_Doporucujeme_State>();
            builder.Services.AddSingleton<IPage_Akce_State, DATA_Page_Akce_State>();
            builder.Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
            builder.Services.AddSingleton<IPage_Faktury_State, DATA_Page_Faktury_State>();
            builder.Services.AddSingleton<IPage_Objednavky_State, DATA_Page_Objednavky_State>();
            builder.Services.AddSingleton<IPage_Poptavky_State, DATA_Page_Poptavky_State>();
            builder.Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
            builder.Services.AddSingleton<IPage_ZalvoVik_State, DATA_Page_ZalvoVik_State>();


            builder.Services.AddSingleton<GlobalData>();
            builder.Services.AddSingleton<IMSIXDataService>(sp => sp.GetRequiredService<GlobalData>());
            builder.Services.AddSingleton<IInstalationDataService>(sp => sp.GetRequiredService<GlobalData>());
            builder.Services.AddSingleton<IBarcodeListenerDataService>(sp => sp.GetRequiredService<GlobalData>());
            builder.Services.AddSingleton<SingleInstanceServer>(sp =>
                new SingleInstanceServer("WELROVEL portál"));
            builder.Services.AddSingleton<ISecureDataService, SecureDataService>();

            builder.Services.AddSingleton<IMSIXService, MSIXService>();

            builder.Services.AddScoped<IDeactivationService, DeactivationService>();

            builder.Services.AddSingleton(sp =>
                    {
                        var dbgData = sp.GetRequiredService<GlobalData>();
                        var securedStorage = sp.GetRequiredService<ISecureDataService>();
                        var storage = sp.GetRequiredService<StoreDataService>();
                        var toastService = sp.GetRequiredService<ToastService>();
                        var page_objednavkaPoptavkaNabidka_State = sp.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>();
                        string signalRName = builder.Configuration["SignalR:Url"] ?? "https://hub.example/v1";
                        var useTransportV2 =
                            bool.TryParse(builder.Configuration["TransportV2:Enabled"], out var enabled)
                            && enabled;

                        return new SignalRService(signalRName, dbgData, securedStorage, toastService,
                            page_objednavkaPoptavkaNabidka_State, storage, useTransportV2);
                    }
                );

            builder.Services.AddSingleton<IPreferencesService, PreferencesService>();

            builder.Services.AddSingleton<IInstallationIdService, InstallationIdService>();
            

            var app = builder.Build();

            // Fire‑and‑forget startup work. Exceptions are reported to Sentry rather
            // than crashing the app on launch.
            try
            {
#pragma warning disable IDE2002
                InitializeOnStartup(app).ContinueWith(t =>
                {
                    if (t.Exception is not null)
                        SentrySdk.CaptureException(t.Exception.Flatten().InnerException ?? t.Exception);
                }, TaskScheduler.Default);
#pragma warning restore IDE2002

            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }

            return app;
        }



        private static async Task InitializeOnStartup(MauiApp app)
        {
            await app.Services.GetRequiredService<IInvoiceLocalDeliveryService>().CleanupExpiredAsync();
            var signalrService = app.Services.GetRequiredService<SignalRService>();
            await signalrService.StartAsync();
            await signalrService.CheckForPendingInquiriesAsync();
            await signalrService.CheckForPendingOrdersAsync();
        }
    }
}
