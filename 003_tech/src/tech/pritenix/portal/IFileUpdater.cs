/*
 * Interface with one awaitable UpdateFilesAsync call that takes no arguments.
 */
namespace tech.pritenix.portal
{
    public interface IFileUpdater
    {
        Task UpdateFilesAsync();
    }
}
