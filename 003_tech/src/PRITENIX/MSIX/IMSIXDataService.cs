/*
 * Settable MSIX update state: the update file name, readiness and required flags, and an int
 * progress percentage.
 */
using PRITENIX.ReturnValues;

namespace PRITENIX.MSIX
{
    public interface IMSIXDataService
    {
        string MSIX_UpdateFileName { get; set; }
        bool MSIX_UpdateReady { get; set; }
        int MSIX_ProgressPercent { get; set; }
        bool MSIX_FileReady { get; set; }
        bool MSIX_UpdateRequired { get; set; }
    }
}
