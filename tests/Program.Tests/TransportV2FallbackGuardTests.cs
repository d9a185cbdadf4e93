using PRITENIX.HUB;

namespace Program.Tests;

public sealed class TransportV2FallbackGuardTests
{
	[Fact]
	public void V1IsAllowedOnlyUntilV2OwnsTheOperation()
	{
		// Once V2 owns an operation, V1 stays closed; marking it again changes nothing.
		var guard = new TransportV2FallbackGuard(alreadyV2Owned: false);
		Assert.True(guard.CanUseV1);
		guard.MarkV2Owned();
		Assert.False(guard.CanUseV1);
		guard.MarkV2Owned();
		Assert.False(guard.CanUseV1);
	}

	[Fact]
	public void AnOperationAlreadyInTheLedgerNeverFallsBack() => Assert.False(new TransportV2FallbackGuard(alreadyV2Owned: true).CanUseV1);
}
