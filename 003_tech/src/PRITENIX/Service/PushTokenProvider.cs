namespace PRITENIX.Service
{
    /// <summary>
    /// Tato platforma nemá push službu (FCM/APNs): hlásí IsSupported=false a Unsupported, leda jí token
    /// podá hlava (Linux: náhrada FCM v MauiLinuxHost, token na instalaci).
    /// </summary>
    public sealed class PushTokenProvider : IPushTokenProvider
    {
        public string Platform => OperatingSystem.IsWindows() ? "Windows" : "Linux";

        public bool IsSupported => MauiLinuxHost.Fcm.IsAvailable;

        public Task<PushTokenResult> GetTokenAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(IsSupported ? PushTokenResult.Ready(Platform, MauiLinuxHost.Fcm.GetToken()) : PushTokenResult.Unsupported(Platform));
    }
}
