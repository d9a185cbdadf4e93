/*
 * Exposes a single awaitable EnsureStartedAsync call for the cloud refresh background work.
 */
namespace PRITENIX.Service
{
    public interface ICloudRefreshBackgroundService
    {
        Task EnsureStartedAsync();
    }
}
