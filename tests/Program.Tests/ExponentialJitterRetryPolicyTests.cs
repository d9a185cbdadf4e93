using Microsoft.AspNetCore.SignalR.Client;
using PRITENIX.HUB;

namespace Program.Tests;

public sealed class ExponentialJitterRetryPolicyTests
{
	/// <summary>
	/// Base 1 s, cap 30 s.
	/// </summary>
	private readonly ExponentialJitterRetryPolicy _policy = new(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30));

	/// <summary>
	/// Cap = 1 s × 2^retry, at most 30 s: 0 → 1000, 3 → 8000, 10 → 30000. long.MaxValue must not
	/// overflow.
	/// </summary>
	[Theory]
	[InlineData(0, 1000)]
	[InlineData(3, 8000)]
	[InlineData(10, 30000)]
	[InlineData(long.MaxValue, 30000)]
	public void DelayStaysBelowTheDoubledCapAndNeverStops(long retry, double capMs)
	{
		for (var i = 0; i < 200; i++)
		{
			var d = _policy.GetDelay(retry);
			Assert.InRange(d.TotalMilliseconds, 0, capMs);
		}
		// Never null, so reconnecting never gives up.
		Assert.NotNull(_policy.NextRetryDelay(new RetryContext { PreviousRetryCount = retry }));
	}

	[Fact]
	public void DelaysAreJittered() => Assert.True(Enumerable.Range(0, 20).Select(_ => _policy.GetDelay(5)).Distinct().Count() > 1);

	[Fact]
	public void InvalidBoundsAreRejected()
	{
		// A zero base and a base above the cap are both refused.
		Assert.Throws<ArgumentOutOfRangeException>(() => new ExponentialJitterRetryPolicy(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
		Assert.Throws<ArgumentOutOfRangeException>(() => new ExponentialJitterRetryPolicy(TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(1)));
	}
}
