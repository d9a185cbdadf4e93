namespace PRITENIX.Service
{
    /// <summary>
    /// Tato platforma nemá push službu (FCM/APNs): hlásí IsSupported=false a Unsupported.
    /// </summary>
    public sealed class PushTokenProvider : IPushTokenProvider
    {
        public string Platform => OperatingSystem.IsWindows() ? "Windows" : "Linux";

        public bool IsSupported => false;

        public Task<PushTokenResult> GetTokenAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(PushTokenResult.Unsupported(Platform));
    }
}
