/*
 * Hosts the app's main page: the constructor starts the injected timer service, keeps the file
 * updater and global data, and begins loading global data in the background.
 */
namespace tech.pritenix.portal;

public partial class MainPage : ContentPage
{
    private readonly TimerService _timerService;
    private readonly IFileUpdater _fileUpdater;
    private PRITENIX.DATA.GlobalData? _globalData;
    private bool _startupAppearanceCompleted;


    public MainPage(TimerService timerService, IFileUpdater fileUpdater, PRITENIX.DATA.GlobalData globalData)
    {
        InitializeComponent();

        _timerService = timerService;
        _timerService.Start();

        _fileUpdater = fileUpdater;

        _globalData = globalData;

        // Not awaited, so the page finishes constructing before global data has loaded; the result
        // of the load is not used.
        _ = Task.Run(async () =>
        {
            var result = await _globalData.InitializeAsync_GlobalData("company-info/");
        });
    }

    void OnBlazorWebViewInitialized(object? sender, Microsoft.AspNetCore.Components.WebView.BlazorWebViewInitializedEventArgs e)
    {
        // No-op handler registered in XAML.
    }

    /// <summary>
    /// Returns an already completed task, so callers awaiting it continue at once.
    /// </summary>
    public Task CompleteStartupAppearanceAsync()
    {
        return Task.CompletedTask;
    }
}
