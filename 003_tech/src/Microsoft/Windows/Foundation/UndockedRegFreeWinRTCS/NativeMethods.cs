/*
 * Declares a source-generated P/Invoke into Microsoft.WindowsAppRuntime.dll that makes sure the
 * Windows App Runtime is loaded.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

internal static partial class NativeMethods
{
    [LibraryImport("Microsoft.WindowsAppRuntime.dll", SetLastError = false, StringMarshalling = StringMarshalling.Utf16)]
    internal static partial int WindowsAppRuntime_EnsureIsLoaded();
}
