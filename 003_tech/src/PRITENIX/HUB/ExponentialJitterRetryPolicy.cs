/*
 * A SignalR reconnect policy that waits a random time between zero and a ceiling before each
 * attempt. The ceiling doubles from the initial delay with each previous retry and is capped at
 * the maximum. NextRetryDelay never returns null, so the client keeps retrying.
 */
using Microsoft.AspNetCore.SignalR.Client;

namespace PRITENIX.HUB;

internal sealed class ExponentialJitterRetryPolicy : IRetryPolicy
{
    private readonly TimeSpan _initialDelay;
    private readonly TimeSpan _maximumDelay;

    public ExponentialJitterRetryPolicy(TimeSpan initialDelay, TimeSpan maximumDelay)
    {
        if (initialDelay <= TimeSpan.Zero)
            throw new ArgumentOutOfRangeException(nameof(initialDelay));
        if (maximumDelay < initialDelay)
            throw new ArgumentOutOfRangeException(nameof(maximumDelay));

        _initialDelay = initialDelay;
        _maximumDelay = maximumDelay;
    }

    public TimeSpan? NextRetryDelay(RetryContext retryContext)
        => GetDelay(retryContext.PreviousRetryCount);

    public TimeSpan GetDelay(long previousRetryCount)
    {
        // The exponent is capped at 30, so the multiplier never grows past 2^30. With a 1s initial
        // and 30s maximum delay, retry 3 gives an 8s ceiling and retry 5 gives 32s, cut to 30s.
        var exponent = (int)Math.Min(previousRetryCount, 30);
        var cappedDelay = Math.Min(
            _initialDelay.TotalMilliseconds * Math.Pow(2, exponent),
            _maximumDelay.TotalMilliseconds);

        // NextDouble is in [0,1), so the delay can be close to zero but stays below the ceiling.
        return TimeSpan.FromMilliseconds(Random.Shared.NextDouble() * cappedDelay);
    }
}
