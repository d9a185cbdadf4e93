/*
 * Interface with one awaitable call that opens a URL given as a string.
 */
namespace PRITENIX.Service
{
    public interface ILinkOpener
    {
        Task OpenAsync(string url);
    }
}
