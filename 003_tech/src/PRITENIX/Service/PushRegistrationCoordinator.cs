/*
 * Turns identity and token changes into background registration attempts, with at most one worker
 * running at a time. SetActiveIdentity and OnTokenChanged update shared state under a lock and
 * bump a version counter, and the worker keeps going until the version it has processed equals the
 * current one. For each version with an email, it calls the registration service and retries
 * transient or pending results on the policy's delays. It abandons retries once the version
 * changes and sends Error outcomes to Sentry.
 */
using Sentry;

namespace PRITENIX.Service;

public sealed class PushRegistrationCoordinator
{
    private readonly NotifyRegistrationService _registrationService;
    private readonly object _stateGate = new();
    private string? _activeEmail;
    /// <summary>
    /// Used only to detect repeated tokens; the worker never reads it, because the service fetches
    /// its own token.
    /// </summary>
    private string? _latestToken;
    /// <summary>
    /// _stateVersion counts accepted changes and _processedVersion records the latest one a worker
    /// has taken; the two differ while work is outstanding.
    /// </summary>
    private long _stateVersion;
    private long _processedVersion;
    /// <summary>
    /// Guarded by _stateGate; it is true from the moment a worker is scheduled until that worker's
    /// finally block clears it.
    /// </summary>
    private bool _workerRunning;

    public PushRegistrationCoordinator(NotifyRegistrationService registrationService)
    {
        _registrationService = registrationService;
    }

    public void SetActiveIdentity(string? email)
    {
        var normalizedEmail = string.IsNullOrWhiteSpace(email)
            ? null
            : email.Trim().ToLowerInvariant();

        var shouldStartWorker = false;

        lock (_stateGate)
        {
            if (string.Equals(_activeEmail, normalizedEmail, StringComparison.Ordinal))
            {
                return;
            }

            _activeEmail = normalizedEmail;
            _stateVersion++;
            shouldStartWorker = StartWorkerIfNeededLocked();
        }

        if (shouldStartWorker)
        {
            // The task is discarded; the worker catches its own registration failures and handles
            // its own restart.
            _ = RunWorkerAsync();
        }
    }

    public void OnTokenChanged(string? token)
    {
        // Blank tokens are ignored, so they never clear a stored token.
        if (string.IsNullOrWhiteSpace(token))
        {
            return;
        }

        var shouldStartWorker = false;

        lock (_stateGate)
        {
            if (string.Equals(_latestToken, token, StringComparison.Ordinal))
            {
                return;
            }

            _latestToken = token;
            _stateVersion++;
            shouldStartWorker = StartWorkerIfNeededLocked();
        }

        if (shouldStartWorker)
        {
            _ = RunWorkerAsync();
        }
    }

    /// <summary>
    /// Must be called while holding _stateGate; it returns true for exactly one caller until the
    /// running worker finishes.
    /// </summary>
    private bool StartWorkerIfNeededLocked()
    {
        if (_workerRunning)
        {
            return false;
        }

        _workerRunning = true;
        return true;
    }

    private async Task RunWorkerAsync()
    {
        try
        {
            while (true)
            {
                string? email;
                long version;

                lock (_stateGate)
                {
                    if (_processedVersion == _stateVersion)
                    {
                        return;
                    }

                    // Taking the snapshot marks it processed at once, so changes made during
                    // registration raise _stateVersion past it and get another pass.
                    _processedVersion = _stateVersion;
                    version = _stateVersion;
                    email = _activeEmail;
                }

                if (email is null)
                {
                    // A signed-out state needs no registration; the loop rechecks the version and
                    // exits if nothing newer has arrived.
                    continue;
                }

                var attempt = 0;
                while (true)
                {
                    NotifyRegistrationResult result;

                    try
                    {
                        result = await _registrationService.TryRegisterLoggedInUserAsync(email);
                    }
                    catch (Exception exception)
                    {
                        result = new NotifyRegistrationResult(
                            NotifyRegistrationState.Error,
                            "Push registration coordinator failed.",
                            "Unknown",
                            "coordinator_exception",
                            Exception: exception,
                            Retryable: true);
                    }

                    var retryDelays = PushRegistrationRetryPolicy.RetryDelays;
                    // The attempt counter counts retries. With three delays, the call runs at most
                    // four times, waiting 1 s, 3 s and 10 s between tries, and then the last
                    // result is reported.
                    if (!PushRegistrationRetryPolicy.ShouldRetry(result) || attempt >= retryDelays.Count)
                    {
                        ReportResult(result);
                        break;
                    }

                    await Task.Delay(retryDelays[attempt]);

                    lock (_stateGate)
                    {
                        // A newer change makes this retry obsolete; the outer loop picks up the
                        // new snapshot and this result is never reported.
                        if (_stateVersion != version)
                        {
                            break;
                        }
                    }

                    attempt++;
                }
            }
        }
        finally
        {
            var shouldStartAnotherWorker = false;

            lock (_stateGate)
            {
                _workerRunning = false;
                // This check runs under the same lock that callers use. A change that arrived
                // after the worker's last check saw _workerRunning as true and started nothing, so
                // it still gets a new worker here.
                shouldStartAnotherWorker = _processedVersion != _stateVersion;
                if (shouldStartAnotherWorker)
                {
                    _workerRunning = true;
                }
            }

            if (shouldStartAnotherWorker)
            {
                _ = RunWorkerAsync();
            }
        }
    }

    private static void ReportResult(NotifyRegistrationResult result)
    {
        // Only Error is passed on; every other state ends here silently.
        switch (result.State)
        {
            case NotifyRegistrationState.Registered:
            case NotifyRegistrationState.AlreadyRegistered:
                break;

            case NotifyRegistrationState.Error:
                CaptureUnexpectedFailure(result);
                break;
        }
    }

    private static void CaptureUnexpectedFailure(NotifyRegistrationResult result)
    {
        if (!result.ShouldReportToSentry)
        {
            return;
        }

        // When an exception is present it is captured as such; otherwise a Warning-level message
        // is sent.
        if (result.Exception is not null)
        {
            SentrySdk.CaptureException(result.Exception, scope =>
            {
                ConfigureSentryScope(scope, result);
            });
            return;
        }

        SentrySdk.CaptureMessage("Push device registration failed.", scope =>
        {
            ConfigureSentryScope(scope, result);
        }, SentryLevel.Warning);
    }

    private static void ConfigureSentryScope(Scope scope, NotifyRegistrationResult result)
    {
        scope.SetTag("feature", "push");
        scope.SetTag("platform", result.Platform);
        scope.SetTag("reason", result.Reason);
        scope.SetTag("retryable", result.Retryable.ToString().ToLowerInvariant());
        // The status code is part of the grouping key, so a 503 and a 502 with the same platform
        // and reason become separate issues.
        scope.Fingerprint = result.StatusCode.HasValue
            ? ["push", result.Platform, result.Reason, result.StatusCode.Value.ToString()]
            : ["push", result.Platform, result.Reason];

        if (result.StatusCode is not null)
        {
            scope.SetTag("http_status", result.StatusCode.Value.ToString());
        }
    }
}
