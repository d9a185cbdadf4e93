using PRITENIX.DATA;
using PRITENIX.ReturnValues;

namespace PRITENIX.Service
{
    /// <summary>
    /// Jednou spuštěná smyčka na pozadí: po připojení k hubu a načtení dat každých 15 minut
    /// znovu načte data (InitializeAsync_GlobalData) a zapíše LastCloudRefreshUtc.
    /// </summary>
    public sealed class CloudRefreshBackgroundService : ICloudRefreshBackgroundService
    {
        private static readonly TimeSpan Interval = TimeSpan.FromMinutes(15);
        private readonly GlobalData _globalData;
        private int _started;

        public CloudRefreshBackgroundService(GlobalData globalData)
        {
            _globalData = globalData;
        }

        public Task EnsureStartedAsync()
        {
            // Exchange lets only the first caller start the loop. Later or concurrent calls return
            // at once, and no second loop starts.
            if (Interlocked.Exchange(ref _started, 1) == 0)
                _ = Task.Run(RunAsync);
            return Task.CompletedTask;
        }

        private async Task RunAsync()
        {
            using var timer = new PeriodicTimer(Interval);
            // The first refresh runs one interval (15 minutes) after start, not at once. No
            // cancellation token is passed, so the loop runs for the life of the process.
            while (await timer.WaitForNextTickAsync())
            {
                // Ticks that come while offline or before the keys data is ready are skipped, not
                // queued.
                if (!_globalData.IsConnectedToHub || !_globalData.FULL_APP_READY_Keys_data) continue;
                try
                {
                    var r = await _globalData.InitializeAsync_GlobalData(string.Empty);
                    // LastCloudRefreshUtc moves only on an OK result. Error results and exceptions
                    // leave it unchanged.
                    if (r.Result == ResultEnum__OK_Error.OK) _globalData.LastCloudRefreshUtc = DateTime.UtcNow;
                }
                catch (Exception e)
                {
                    Sentry.SentrySdk.CaptureException(e);
                }
            }
        }
    }
}
