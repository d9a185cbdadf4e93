/*
 * Registers this device's push token for a signed-in email with a remote hub by posting JSON, and
 * reports every outcome as a NotifyRegistrationResult instead of throwing.
 * TryRegisterLoggedInUserAsync runs one call at a time under a semaphore. It checks the email and
 * platform support, asks the token provider for a token, and loads or creates a persistent device
 * ID. It then skips the request when the same six values already succeeded in this instance.
 * MapTokenResult and IsRetryable turn token states and HTTP status codes into result states,
 * reason codes and a Retryable flag that callers use to decide on retries.
 */
using System.Globalization;
using System.Net.Http.Json;
using MauiDeviceInfo = Microsoft.Maui.Devices.DeviceInfo;
using MauiAppInfo = Microsoft.Maui.ApplicationModel.AppInfo;

namespace PRITENIX.Service;

public sealed record NotifyRegistrationResult(
    NotifyRegistrationState State,
    string Message,
    string Platform,
    string Reason,
    string? DeviceId = null,
    int? StatusCode = null,
    string? ResponseBody = null,
    Exception? Exception = null,
    bool Retryable = false)
{
    /// <summary>
    /// A fresh registration and a skipped repeat both count as success; every other state,
    /// TokenPending included, does not.
    /// </summary>
    public bool Success => State is NotifyRegistrationState.Registered or NotifyRegistrationState.AlreadyRegistered;
    /// <summary>
    /// Only Error is flagged for reporting, so NoIdentity, Unsupported, PermissionDenied and
    /// TokenPending are treated as expected outcomes.
    /// </summary>
    public bool ShouldReportToSentry => State == NotifyRegistrationState.Error;
}

public sealed class NotifyRegistrationService
{
    private const string NotifyBaseUrl = "https://push-hub.example";
    /// <summary>
    /// ProjectCode and ProjectApiKey are sent as request headers, and ProjectCode and Provider are
    /// also part of the fingerprint.
    /// </summary>
    private const string ProjectCode = "welrovel";
    private const string Provider = "Fcm";
    private const string ProjectApiKey = "YOUR_PROJECT_API_KEY";

    private readonly IPushTokenProvider _pushTokenProvider;
    private readonly HttpClient _httpClient;
    private readonly string _notifyBaseUrl;
    /// <summary>
    /// A single-slot gate makes concurrent callers wait, so the fingerprint check, the request and
    /// the fingerprint update never interleave.
    /// </summary>
    private readonly SemaphoreSlim _registrationGate = new(1, 1);
    /// <summary>
    /// Held only in memory by this instance, so a new app session sends the registration again; it
    /// is null until a request succeeds.
    /// </summary>
    private RegistrationFingerprint? _lastSuccessfulRegistration;

    /// <summary>
    /// notifyBaseUrl comes from the setting Notify:BaseUrl (MauiProgram); without it the code's own
    /// address is used.
    /// </summary>
    public NotifyRegistrationService(IPushTokenProvider pushTokenProvider, HttpClient httpClient, string? notifyBaseUrl = null)
    {
        _pushTokenProvider = pushTokenProvider;
        _httpClient = httpClient;
        // Trimming the trailing slash keeps the later join with /api/devices/register from
        // producing a double slash when the base ends in '/'.
        _notifyBaseUrl = (notifyBaseUrl ?? NotifyBaseUrl).TrimEnd('/');
    }

    public async Task<NotifyRegistrationResult> TryRegisterLoggedInUserAsync(
        string email,
        CancellationToken cancellationToken = default)
    {
        // The wait sits outside the try, so a wait cancelled through the token throws without
        // reaching the finally and never releases a slot it did not take.
        await _registrationGate.WaitAsync(cancellationToken);

        try
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.NoIdentity,
                    "Push registration skipped because the active identity is empty.",
                    _pushTokenProvider.Platform,
                    "active_identity_empty");
            }

            var normalizedEmail = email.Trim().ToLowerInvariant();

            if(!_pushTokenProvider.IsSupported)
            {
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.Unsupported,
                    "Push registration is not supported on this platform.",
                    _pushTokenProvider.Platform,
                    "platform_not_supported");
            }

            PushTokenResult tokenResult;
            try
            {
                tokenResult = await _pushTokenProvider.GetTokenAsync(cancellationToken);
            }
            catch(Exception exception)
            {
                // An exception from the provider becomes an Error token result, which
                // MapTokenResult marks retryable, so the caller never sees it thrown.
                tokenResult = PushTokenResult.Error(
                    _pushTokenProvider.Platform,
                    "token_provider_exception",
                    exception);
            }

            if(tokenResult.State != PushTokenState.Ready)
            {
                // Every non-Ready state returns here; only a Ready result with a non-blank token
                // continues.
                return MapTokenResult(tokenResult);
            }

            // A Ready state with a blank token is treated as still pending, so it is retried
            // rather than reported as an error.
            if(string.IsNullOrWhiteSpace(tokenResult.Token))
            {
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.TokenPending,
                    "FCM token is not available yet.",
                    tokenResult.Platform,
                    "firebase_token_not_ready");
            }

            string deviceId;
            try
            {
                // A failure to read or write secure storage is reported as a non-retryable Error
                // with the exception attached.
                deviceId = await GetOrCreateDeviceIdAsync();
            }
            catch (Exception exception)
            {
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.Error,
                    "Push device ID could not be loaded.",
                    tokenResult.Platform,
                    "secure_storage_exception",
                    Exception: exception);
            }

            var fingerprint = new RegistrationFingerprint(
                ProjectCode,
                Provider,
                tokenResult.Platform,
                normalizedEmail,
                tokenResult.Token,
                deviceId);

            // Record equality compares all six fields, so a change in any of them, such as a
            // refreshed token, sends a new request.
            if(_lastSuccessfulRegistration == fingerprint)
            {
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.AlreadyRegistered,
                    "This push identity is already registered in the current app session.",
                    tokenResult.Platform,
                    "same_registration_already_succeeded",
                    deviceId);
            }

            // Cleared before sending, so that after an attempt that does not succeed, an older
            // successful fingerprint can no longer cause a skip.
            _lastSuccessfulRegistration = null;

            var appVersion = MauiAppInfo.Current.VersionString;
            var locale = CultureInfo.CurrentUICulture.Name;
            var deviceLabel = MauiDeviceInfo.Current.Name;

            // Disposing the request also disposes its JSON content.
            using var request = new HttpRequestMessage(HttpMethod.Post, $"{_notifyBaseUrl}/api/devices/register");
            request.Headers.Add("X-Project-Code", ProjectCode);
            request.Headers.Add("X-Project-Api-Key", ProjectApiKey);
            // The anonymous object's property names become the JSON field names; for example,
            // identityValue carries the normalised email.
            request.Content = JsonContent.Create(new
            {
                identityValue = normalizedEmail,
                platform = tokenResult.Platform,
                provider = Provider,
                token = tokenResult.Token,
                deviceId,
                deviceLabel,
                appVersion,
                locale
            });

            try
            {
                using var response = await _httpClient.SendAsync(request, cancellationToken);
                // The body is read for both outcomes, so it travels in the result whether or not
                // the status indicates success.
                var responseBody = await response.Content.ReadAsStringAsync(cancellationToken);

                if (!response.IsSuccessStatusCode)
                {
                    // The status decides both the reason code and whether the coordinator retries.
                    var retryable = IsRetryable(response.StatusCode);
                    return new NotifyRegistrationResult(
                        NotifyRegistrationState.Error,
                        "Push registration endpoint rejected the request.",
                        tokenResult.Platform,
                        retryable ? "register_http_transient" : "register_http_permanent",
                        deviceId,
                        (int)response.StatusCode,
                        responseBody,
                        Retryable: retryable);
                }

                // Stored only after a success status, so the next identical call returns
                // AlreadyRegistered without sending a request.
                _lastSuccessfulRegistration = fingerprint;
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.Registered,
                    "Push registration succeeded.",
                    tokenResult.Platform,
                    "registered",
                    deviceId,
                    (int)response.StatusCode,
                    responseBody);
            }
            catch (Exception exception)
            {
                // Any exception from sending or reading, such as a network failure, is treated as
                // transient and marked retryable.
                return new NotifyRegistrationResult(
                    NotifyRegistrationState.Error,
                    "Push registration request failed.",
                    tokenResult.Platform,
                    "register_transport_exception",
                    deviceId,
                    Exception: exception,
                    Retryable: true);
            }
        }
        finally
        {
            // Released on every path once the wait has succeeded, including the early returns.
            _registrationGate.Release();
        }
    }

    /// <summary>
    /// Converts a non-Ready token result into a registration result, keeping the provider's
    /// platform and reason. Only the Error arm is retryable; TokenPending is retried through the
    /// policy's own state check instead. The fallback arm turns any unlisted state, Ready included,
    /// into a non-retryable Error.
    /// </summary>
    private static NotifyRegistrationResult MapTokenResult(PushTokenResult result)
    {
        return result.State switch
        {
            PushTokenState.Unsupported => new NotifyRegistrationResult(
                NotifyRegistrationState.Unsupported,
                "Push registration is not supported on this platform.",
                result.Platform,
                result.Reason),

            PushTokenState.PermissionDenied => new NotifyRegistrationResult(
                NotifyRegistrationState.PermissionDenied,
                "Push registration was skipped because notification permission is not granted.",
                result.Platform,
                result.Reason),

            PushTokenState.TokenPending => new NotifyRegistrationResult(
                NotifyRegistrationState.TokenPending,
                "FCM token is not available yet.",
                result.Platform,
                result.Reason),

            PushTokenState.Error => new NotifyRegistrationResult(
                NotifyRegistrationState.Error,
                "Push token acquisition failed.",
                result.Platform,
                result.Reason,
                Exception: result.Exception,
                Retryable: true),

            _ => new NotifyRegistrationResult(
                NotifyRegistrationState.Error,
                "Push token provider returned an invalid result.",
                result.Platform,
                "invalid_token_provider_result")
        };
    }

    /// <summary>
    /// Retryable statuses are 408, 429 and every code of 500 or above. For example, 503 yields
    /// register_http_transient and 404 yields register_http_permanent.
    /// </summary>
    private static bool IsRetryable(System.Net.HttpStatusCode statusCode)
    {
        var value = (int)statusCode;
        return statusCode == System.Net.HttpStatusCode.RequestTimeout
            || value == 429
            || value >= 500;
    }

    /// <summary>
    /// Returns the stored ID trimmed. When the stored value is absent or blank, it stores a new
    /// 32-character hex GUID (format "N", without hyphens), so the ID survives restarts for as long
    /// as secure storage keeps it.
    /// </summary>
    private static async Task<string> GetOrCreateDeviceIdAsync()
    {
        const string key = "pritenix.notify.deviceId";

        var existing = await SecureStorage.Default.GetAsync(key);
        if (!string.IsNullOrWhiteSpace(existing))
        {
            return existing.Trim();
        }

        var created = Guid.NewGuid().ToString("N");
        await SecureStorage.Default.SetAsync(key, created);
        return created;
    }

    /// <summary>
    /// Compared with == for the skip check, so two fingerprints are equal only when all six strings
    /// match ordinally.
    /// </summary>
    private sealed record RegistrationFingerprint(
        string Project,
        string Provider,
        string Platform,
        string Email,
        string Token,
        string DeviceId);
}
