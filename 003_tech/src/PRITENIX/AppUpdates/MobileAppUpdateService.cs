using System.Net.Http.Headers;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace PRITENIX.AppUpdates;

/// <summary>
/// Stahuje JSON politiku z veřejného Welrovel webu a porovnává ji s lokální verzí.
/// </summary>
public sealed class MobileAppUpdateService : IMobileAppUpdateService
{
    private const int SupportedSchemaVersion = 1;
    private const int MaximumPolicyBytes = 64 * 1024;
    private const int MaximumMessageLength = 500;

    private readonly HttpClient _httpClient;
    private readonly MobilePlatform _platform;
    private readonly object _gate = new();
    private MobileAppUpdateState _state;
    private Task? _inFlightCheck;
    private DateTimeOffset? _lastAttemptUtc;
    private bool _lastAttemptSucceeded;

    public static readonly TimeSpan SuccessfulCheckInterval = TimeSpan.FromHours(6);
    public static readonly TimeSpan FailedCheckInterval = TimeSpan.FromMinutes(5);
    public static readonly TimeSpan RecommendedSnoozeDuration = TimeSpan.FromHours(24);
    public static readonly TimeSpan RequiredCacheMaxAge = TimeSpan.FromHours(24);

    public MobileAppUpdateService(HttpClient httpClient)
    {
        ArgumentNullException.ThrowIfNull(httpClient);
        _httpClient = httpClient;
        if (_httpClient.MaxResponseContentBufferSize > MaximumPolicyBytes)
            _httpClient.MaxResponseContentBufferSize = MaximumPolicyBytes;

        _platform = DetectPlatform();
        string installedVersion = IsSupported ? TryReadInstalledVersion() : string.Empty;
        _state = MobileAppUpdateState.Initial with { InstalledVersion = installedVersion };
        if (IsSupported)
            _state = TryRestoreRequiredState(installedVersion) ?? _state;
    }

    public bool IsSupported => _platform is MobilePlatform.Android or MobilePlatform.Ios;

    public MobileAppUpdateState State
    {
        get
        {
            lock (_gate)
                return _state;
        }
    }

    public event EventHandler? StateChanged;

    public Task CheckAsync(bool force = false, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!IsSupported)
            return Task.CompletedTask;

        Task? inFlight;
        TaskCompletionSource? completion = null;
        DateTimeOffset now = DateTimeOffset.UtcNow;

        lock (_gate)
        {
            if (_inFlightCheck is { IsCompleted: false })
            {
                inFlight = _inFlightCheck;
            }
            else if (!force && IsThrottled(now))
            {
                inFlight = Task.CompletedTask;
            }
            else
            {
                _lastAttemptUtc = now;
                completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
                _inFlightCheck = inFlight = completion.Task;
            }
        }

        if (completion is not null)
        {
            Publish(State with { IsChecking = true, ErrorMessage = null });
            _ = RunCheckAndCompleteAsync(completion);
        }

        return cancellationToken.CanBeCanceled ? inFlight.WaitAsync(cancellationToken) : inFlight;
    }

    public async Task OpenStoreAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!IsSupported)
            return;

        if (!TryValidateStoreUri(State.StoreUrl, _platform, out Uri uri, out _))
            return;

        if (!await Launcher.Default.TryOpenAsync(uri).ConfigureAwait(false))
            throw new InvalidOperationException("Obchod s aplikacemi se nepodařilo otevřít.");
    }

    public Task SnoozeRecommendedAsync(CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        if (!IsSupported)
            return Task.CompletedTask;

        MobileAppUpdateState current = State;
        if (current.Status != MobileAppUpdateStatus.Recommended ||
            !MobileAppVersion.TryParse(current.LatestVersion, out MobileAppVersion latest))
            return Task.CompletedTask;

        try
        {
            var preferences = Microsoft.Maui.Storage.Preferences.Default;
            preferences.Set(SnoozedVersionPreference, latest.ToNormalizedString());
            preferences.Set(
                SnoozedUntilPreference,
                DateTimeOffset.UtcNow.Add(RecommendedSnoozeDuration).ToString(
                    "O",
                    System.Globalization.CultureInfo.InvariantCulture));
            Publish(current with
            {
                Status = MobileAppUpdateStatus.None,
                IsChecking = false,
                Message = null,
                ErrorMessage = null,
            });
        }
        catch (Exception exception)
        {
            Publish(current with { ErrorMessage = "Aktualizaci se nepodařilo odložit: " + exception.Message });
        }

        return Task.CompletedTask;
    }

    private bool IsThrottled(DateTimeOffset now)
    {
        if (_lastAttemptUtc is not { } attempt)
            return false;
        TimeSpan interval = _lastAttemptSucceeded ? SuccessfulCheckInterval : FailedCheckInterval;
        return now - attempt < interval;
    }

    private async Task RunCheckAndCompleteAsync(TaskCompletionSource completion)
    {
        bool succeeded = false;
        try
        {
            await CheckCoreAsync().ConfigureAwait(false);
            succeeded = true;
        }
        catch (Exception exception)
        {
            PublishFailure(exception);
        }
        finally
        {
            lock (_gate)
            {
                _lastAttemptSucceeded = succeeded;
                if (ReferenceEquals(_inFlightCheck, completion.Task))
                    _inFlightCheck = null;
            }
            completion.TrySetResult();
        }
    }

    private async Task CheckCoreAsync()
    {
        string installedText = AppInfo.Current.VersionString?.Trim() ?? string.Empty;
        if (!MobileAppVersion.TryParse(installedText, out MobileAppVersion installedVersion))
            throw new InvalidDataException($"Neplatná lokální verze aplikace '{installedText}'.");

        Uri endpoint = ValidateEndpoint(MobileAppUpdateEndpoints.Current);
        MobileAppUpdatePolicyDocument policyDocument = await DownloadPolicyAsync(endpoint).ConfigureAwait(false);
        if (policyDocument.SchemaVersion != SupportedSchemaVersion)
        {
            throw new InvalidDataException(
                $"Nepodporovaná verze schématu aktualizací '{policyDocument.SchemaVersion}'.");
        }

        MobileAppUpdatePlatformPolicy? platformPolicy = _platform switch
        {
            MobilePlatform.Android => policyDocument.Android,
            MobilePlatform.Ios => policyDocument.Ios,
            _ => null,
        };
        if (platformPolicy is null)
            throw new InvalidDataException("V aktualizační politice chybí aktuální platforma.");

        string? message = NormalizeMessage(platformPolicy.Message);
        if (!platformPolicy.Enabled)
        {
            ClearSnoozeBestEffort();
            ClearCachedRequiredBestEffort();
            Publish(new MobileAppUpdateState
            {
                Status = MobileAppUpdateStatus.None,
                HasCompletedCheck = true,
                InstalledVersion = installedText,
                LatestVersion = platformPolicy.LatestVersion?.Trim() ?? string.Empty,
                MinimumSupportedVersion = platformPolicy.MinimumSupportedVersion?.Trim() ?? string.Empty,
                Message = message,
            });
            return;
        }

        if (!MobileAppUpdateVersionPolicy.TryCreate(
                platformPolicy.LatestVersion,
                platformPolicy.MinimumSupportedVersion,
                out MobileAppUpdateVersionPolicy versionPolicy,
                out string policyError))
            throw new InvalidDataException(policyError);

        if (!TryValidateStoreUri(platformPolicy.StoreUrl, _platform, out Uri storeUri, out string storeError))
            throw new InvalidDataException(storeError);

        MobileAppUpdateStatus status = MobileAppUpdateEvaluator.Evaluate(
            installedVersion,
            versionPolicy.Latest,
            versionPolicy.MinimumSupported);
        if (status == MobileAppUpdateStatus.Recommended && IsRecommendationSnoozed(versionPolicy.Latest))
        {
            status = MobileAppUpdateStatus.None;
            message = null;
        }

        var state = new MobileAppUpdateState
        {
            Status = status,
            IsChecking = false,
            HasCompletedCheck = true,
            InstalledVersion = installedText,
            LatestVersion = versionPolicy.LatestText,
            MinimumSupportedVersion = versionPolicy.MinimumSupportedText,
            Message = message,
            ErrorMessage = null,
            StoreUrl = storeUri.AbsoluteUri,
        };

        if (status == MobileAppUpdateStatus.Required)
            PersistRequiredStateBestEffort(state);
        else
            ClearCachedRequiredBestEffort();

        Publish(state);
    }

    private async Task<MobileAppUpdatePolicyDocument> DownloadPolicyAsync(Uri endpoint)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, endpoint);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };

        using HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();

        if (response.Content.Headers.ContentLength is > MaximumPolicyBytes)
            throw new InvalidDataException("Aktualizační politika je neočekávaně velká.");

        byte[] bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        if (bytes.Length == 0)
            throw new InvalidDataException("Aktualizační politika je prázdná.");
        if (bytes.Length > MaximumPolicyBytes)
            throw new InvalidDataException("Aktualizační politika je neočekávaně velká.");

        try
        {
            return JsonSerializer.Deserialize(bytes, MobileAppUpdateJsonContext.Default.MobileAppUpdatePolicyDocument)
                   ?? throw new InvalidDataException("Aktualizační politika je prázdná.");
        }
        catch (JsonException exception)
        {
            throw new InvalidDataException("Aktualizační politika nemá platný JSON formát.", exception);
        }
    }

    private void PublishFailure(Exception exception)
    {
        MobileAppUpdateState current = State;
        bool hasUsablePolicy = current.Status is MobileAppUpdateStatus.Recommended or MobileAppUpdateStatus.Required;
        Publish(current with
        {
            Status = hasUsablePolicy ? current.Status : MobileAppUpdateStatus.CheckFailed,
            IsChecking = false,
            HasCompletedCheck = true,
            Message = hasUsablePolicy ? current.Message : "Kontrolu aktualizace se nepodařilo dokončit.",
            ErrorMessage = exception.Message,
        });
    }

    private bool IsRecommendationSnoozed(MobileAppVersion latestVersion)
    {
        try
        {
            var preferences = Microsoft.Maui.Storage.Preferences.Default;
            string snoozedVersion = preferences.Get(SnoozedVersionPreference, string.Empty);
            string snoozedUntil = preferences.Get(SnoozedUntilPreference, string.Empty);
            if (!string.Equals(snoozedVersion, latestVersion.ToNormalizedString(), StringComparison.Ordinal) ||
                !DateTimeOffset.TryParse(
                    snoozedUntil,
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.RoundtripKind,
                    out DateTimeOffset parsedUntil) ||
                parsedUntil <= DateTimeOffset.UtcNow)
            {
                ClearSnoozeBestEffort();
                return false;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    private void ClearSnoozeBestEffort()
    {
        try
        {
            Microsoft.Maui.Storage.Preferences.Default.Remove(SnoozedVersionPreference);
            Microsoft.Maui.Storage.Preferences.Default.Remove(SnoozedUntilPreference);
        }
        catch
        {
            // Preferences jsou dostupné pouze v runtime prostředí. V unit testech zůstane chování bez cache.
        }
    }

    private MobileAppUpdateState? TryRestoreRequiredState(string installedVersion)
    {
        try
        {
            var preferences = Microsoft.Maui.Storage.Preferences.Default;
            if (!DateTimeOffset.TryParse(
                    preferences.Get(CachedRequiredCheckedAtPreference, string.Empty),
                    System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.RoundtripKind,
                    out DateTimeOffset checkedAt) ||
                checkedAt > DateTimeOffset.UtcNow ||
                DateTimeOffset.UtcNow - checkedAt > RequiredCacheMaxAge)
            {
                ClearCachedRequiredBestEffort();
                return null;
            }

            string latestVersion = preferences.Get(CachedRequiredLatestPreference, string.Empty);
            string minimumVersion = preferences.Get(CachedRequiredMinimumPreference, string.Empty);
            string storeUrl = preferences.Get(CachedRequiredStoreUrlPreference, string.Empty);
            string message = preferences.Get(CachedRequiredMessagePreference, string.Empty);
            if (!MobileAppUpdateEvaluator.TryEvaluate(
                    true,
                    installedVersion,
                    latestVersion,
                    minimumVersion,
                    out MobileAppUpdateStatus status,
                    out string _) ||
                status != MobileAppUpdateStatus.Required ||
                !TryValidateStoreUri(storeUrl, _platform, out Uri validatedStore, out _))
            {
                ClearCachedRequiredBestEffort();
                return null;
            }

            return new MobileAppUpdateState
            {
                Status = MobileAppUpdateStatus.Required,
                HasCompletedCheck = true,
                InstalledVersion = installedVersion,
                LatestVersion = latestVersion,
                MinimumSupportedVersion = minimumVersion,
                StoreUrl = validatedStore.AbsoluteUri,
                Message = NormalizeMessage(message),
            };
        }
        catch
        {
            ClearCachedRequiredBestEffort();
            return null;
        }
    }

    private void PersistRequiredStateBestEffort(MobileAppUpdateState state)
    {
        try
        {
            var preferences = Microsoft.Maui.Storage.Preferences.Default;
            preferences.Remove(CachedRequiredCheckedAtPreference);
            preferences.Set(CachedRequiredLatestPreference, state.LatestVersion);
            preferences.Set(CachedRequiredMinimumPreference, state.MinimumSupportedVersion);
            preferences.Set(CachedRequiredStoreUrlPreference, state.StoreUrl ?? string.Empty);
            preferences.Set(CachedRequiredMessagePreference, state.Message ?? string.Empty);
            preferences.Set(
                CachedRequiredCheckedAtPreference,
                DateTimeOffset.UtcNow.ToString("O", System.Globalization.CultureInfo.InvariantCulture));
        }
        catch
        {
            // Viz ClearSnoozeBestEffort.
        }
    }

    private void ClearCachedRequiredBestEffort()
    {
        try
        {
            var preferences = Microsoft.Maui.Storage.Preferences.Default;
            preferences.Remove(CachedRequiredCheckedAtPreference);
            preferences.Remove(CachedRequiredLatestPreference);
            preferences.Remove(CachedRequiredMinimumPreference);
            preferences.Remove(CachedRequiredStoreUrlPreference);
            preferences.Remove(CachedRequiredMessagePreference);
        }
        catch
        {
            // Viz ClearSnoozeBestEffort.
        }
    }

    private void Publish(MobileAppUpdateState next)
    {
        EventHandler? handlers;
        lock (_gate)
        {
            if (_state == next)
                return;
            _state = next;
            handlers = StateChanged;
        }

        if (handlers is null)
            return;
        foreach (EventHandler handler in handlers.GetInvocationList().Cast<EventHandler>())
        {
            try
            {
                handler(this, EventArgs.Empty);
            }
            catch
            {
                // Chyba jednoho odběratele nesmí zablokovat kontrolu aktualizací ani další odběratele.
            }
        }
    }

    private static Uri ValidateEndpoint(string endpoint)
    {
        if (!Uri.TryCreate(endpoint, UriKind.Absolute, out Uri? uri) ||
            uri.Scheme != Uri.UriSchemeHttps ||
            !uri.IsDefaultPort ||
            !string.IsNullOrEmpty(uri.UserInfo) ||
            (!uri.Host.Equals("welrovel.pritenix.tech", StringComparison.OrdinalIgnoreCase) &&
             !uri.Host.Equals("welrovel-test.pritenix.tech", StringComparison.OrdinalIgnoreCase)))
        {
            throw new InvalidOperationException("Endpoint aktualizací není bezpečná HTTPS URL.");
        }

        return uri;
    }

    private static bool TryValidateStoreUri(
        string? value,
        MobilePlatform platform,
        out Uri uri,
        out string errorMessage)
    {
        uri = null!;
        if (!Uri.TryCreate(value?.Trim(), UriKind.Absolute, out Uri? candidate) ||
            candidate.Scheme != Uri.UriSchemeHttps ||
            !candidate.IsDefaultPort ||
            !string.IsNullOrEmpty(candidate.UserInfo))
        {
            errorMessage = "Odkaz do obchodu není platná HTTPS URL.";
            return false;
        }

        string expectedHost = platform switch
        {
            MobilePlatform.Android => "play.google.com",
            MobilePlatform.Ios => "apps.apple.com",
            _ => string.Empty,
        };
        if (expectedHost.Length == 0 || !candidate.Host.Equals(expectedHost, StringComparison.OrdinalIgnoreCase))
        {
            errorMessage = $"Odkaz do obchodu musí směřovat na {expectedHost}.";
            return false;
        }

        if (platform == MobilePlatform.Android &&
            (!candidate.AbsolutePath.Equals("/store/apps/details", StringComparison.OrdinalIgnoreCase) ||
             !QueryContainsExactValue(candidate.Query, "id", "tech.pritenix.welrovel.portal")))
        {
            errorMessage = "Odkaz do Google Play nepatří aplikaci WELROVEL portál.";
            return false;
        }

        if (platform == MobilePlatform.Ios &&
            !candidate.AbsolutePath.EndsWith("/idAPP_STORE_ID", StringComparison.OrdinalIgnoreCase))
        {
            errorMessage = "Odkaz do App Store nepatří aplikaci WELROVEL portál.";
            return false;
        }

        uri = candidate;
        errorMessage = string.Empty;
        return true;
    }

    private static bool QueryContainsExactValue(string query, string expectedName, string expectedValue)
    {
        foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int separator = pair.IndexOf('=');
            if (separator <= 0)
                continue;
            string name = Uri.UnescapeDataString(pair[..separator].Replace('+', ' '));
            string value = Uri.UnescapeDataString(pair[(separator + 1)..].Replace('+', ' '));
            if (name.Equals(expectedName, StringComparison.Ordinal) &&
                value.Equals(expectedValue, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    private static string? NormalizeMessage(string? message)
    {
        string? trimmed = message?.Trim();
        if (string.IsNullOrEmpty(trimmed))
            return null;
        return trimmed.Length <= MaximumMessageLength ? trimmed : trimmed[..MaximumMessageLength];
    }

    private static string TryReadInstalledVersion()
    {
        try
        {
            return AppInfo.Current.VersionString?.Trim() ?? string.Empty;
        }
        catch
        {
            // Unit testy nejsou MAUI runtime. Provozní aplikace má AppInfo vždy dostupné.
            return string.Empty;
        }
    }

    private string PreferencePrefix => MobileAppUpdateEndpoints.IsTestEnvironment
        ? "welrovel.mobile-update.test"
        : "welrovel.mobile-update.live";

    private string SnoozedVersionPreference => PreferencePrefix + ".snoozed-version";

    private string SnoozedUntilPreference => PreferencePrefix + ".snoozed-until-utc";

    private string CachedRequiredCheckedAtPreference => PreferencePrefix + ".required.checked-at-utc";

    private string CachedRequiredLatestPreference => PreferencePrefix + ".required.latest";

    private string CachedRequiredMinimumPreference => PreferencePrefix + ".required.minimum";

    private string CachedRequiredStoreUrlPreference => PreferencePrefix + ".required.store-url";

    private string CachedRequiredMessagePreference => PreferencePrefix + ".required.message";

    private static MobilePlatform DetectPlatform()
    {
#if ANDROID
        return MobilePlatform.Android;
#elif IOS
        return MobilePlatform.Ios;
#else
        return MobilePlatform.Unsupported;
#endif
    }

    private readonly record struct MobileAppUpdateVersionPolicy(
        MobileAppVersion Latest,
        MobileAppVersion MinimumSupported,
        string LatestText,
        string MinimumSupportedText)
    {
        public static bool TryCreate(
            string? latestText,
            string? minimumSupportedText,
            out MobileAppUpdateVersionPolicy policy,
            out string errorMessage)
        {
            policy = default;
            if (!MobileAppVersion.TryParse(latestText, out MobileAppVersion latest))
            {
                errorMessage = $"Neplatná nejnovější verze '{latestText}'.";
                return false;
            }

            if (!MobileAppVersion.TryParse(minimumSupportedText, out MobileAppVersion minimum))
            {
                errorMessage = $"Neplatná minimální podporovaná verze '{minimumSupportedText}'.";
                return false;
            }

            if (minimum > latest)
            {
                errorMessage = "Minimální podporovaná verze je vyšší než nejnovější verze.";
                return false;
            }

            policy = new MobileAppUpdateVersionPolicy(
                latest,
                minimum,
                latestText!.Trim(),
                minimumSupportedText!.Trim());
            errorMessage = string.Empty;
            return true;
        }
    }

    private enum MobilePlatform
    {
        Unsupported,
        Android,
        Ios,
    }
}
