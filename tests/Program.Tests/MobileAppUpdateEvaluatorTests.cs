using PRITENIX.AppUpdates;

namespace Program.Tests;

public class MobileAppUpdateEvaluatorTests
{
    /// <summary>
    /// Equal versions give None. One patch behind latest (1.2.2 vs 1.2.3) is Recommended. One minor
    /// behind (1.1.9 vs 1.2.0) is Required even though it is above the minimum 1.0.0.
    /// </summary>
    [Theory]
    [InlineData("1.2.3", "1.2.3", "1.0.0", MobileAppUpdateStatus.None)]
    [InlineData("1.2.2", "1.2.3", "1.0.0", MobileAppUpdateStatus.Recommended)]
    [InlineData("1.1.9", "1.2.0", "1.0.0", MobileAppUpdateStatus.Required)]
    [InlineData("0.9.0", "1.2.0", "1.0.0", MobileAppUpdateStatus.Required)]
    public void StatusFollowsVersionRules(string installed, string latest, string minimum, MobileAppUpdateStatus expected)
    {
        Assert.True(MobileAppUpdateEvaluator.TryEvaluate(installed, latest, minimum, out var status, out var error));
        Assert.Equal((expected, (string?)null), (status, error));
    }

    /// <summary>
    /// An unparsable installed version, and a minimum above latest, both count as an invalid
    /// policy.
    /// </summary>
    [Theory]
    [InlineData("x", "1.0.0", "1.0.0")]
    [InlineData("1.0.0", "1.0.0", "2.0.0")]
    public void InvalidPolicyFailsTheCheck(string installed, string latest, string minimum)
    {
        Assert.False(MobileAppUpdateEvaluator.TryEvaluate(installed, latest, minimum, out var status, out var error));
        Assert.Equal(MobileAppUpdateStatus.CheckFailed, status);
        Assert.NotNull(error);
    }

    [Fact]
    public void DisabledPolicyNeverAsksForUpdate()
    {
        // Disabled comes first: the result is None even though 0.1.0 is below the 9.0.0 minimum.
        Assert.True(MobileAppUpdateEvaluator.TryEvaluate(false, "0.1.0", "9.0.0", "9.0.0", out var status, out _));
        Assert.Equal(MobileAppUpdateStatus.None, status);
    }
}
