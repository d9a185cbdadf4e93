/*
 * Declares a mobile update service that checks, opens the store, snoozes recommended updates and
 * raises StateChanged; MobileAppUpdateStatus lists four outcomes.
 */
namespace PRITENIX.AppUpdates
{
	public interface IMobileAppUpdateService
	{
		bool IsSupported { get; }
		MobileAppUpdateState State { get; }

		event EventHandler StateChanged;

		Task CheckAsync(bool force = false, CancellationToken cancellationToken = default);
		Task OpenStoreAsync(CancellationToken cancellationToken = default);
		Task SnoozeRecommendedAsync(CancellationToken cancellationToken = default);
	}

	public enum MobileAppUpdateStatus
	{
		None = 0,
		Recommended = 1,
		Required = 2,
		CheckFailed = 3
	}
}
