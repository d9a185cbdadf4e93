/*
 * Interface returning directory paths as strings: installation, lock, app data, temp, files and
 * tasks.
 */
using Microsoft.JSInterop.Infrastructure;
using PRITENIX.ReturnValues;

namespace PRITENIX.Paths
{
    public interface IPathsService
    {
        string getInstalationDirectory();
        string getLockDirectory();
        string getAppDataDirectory();
        string getTempDirectory();
        string getFILESDirectory();
        string getTASKSDirectory();
    }
}
