/*
 * Holds the fixed delays between registration retries (1, 3 and 10 seconds) and retries results
 * that are marked retryable or still waiting for a token.
 */
namespace PRITENIX.Service;

public static class PushRegistrationRetryPolicy
{
    private static readonly TimeSpan[] RegistrationRetryDelays =
    [
        TimeSpan.FromSeconds(1),
        TimeSpan.FromSeconds(3),
        TimeSpan.FromSeconds(10)
    ];

    public static IReadOnlyList<TimeSpan> RetryDelays => RegistrationRetryDelays;

    public static bool ShouldRetry(NotifyRegistrationResult result)
    {
        return result.Retryable
            || result.State == NotifyRegistrationState.TokenPending;
    }
}
