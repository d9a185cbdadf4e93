/*
 * Internal storage targets: preferences, temp files and portal data are all stored in the
 * all-users ProgramData location, local only.
 */
using PRITENIX.ReturnValues;

namespace PRITENIX.Paths
{
    internal static class C
    {
        public const DataUkladatDo ULOZIT_Preferences = DataUkladatDo.ProgramData__ALLUSERS_LOCAL_ONLY;
        public const DataUkladatDo ULOZIT_Temp = DataUkladatDo.ProgramData__ALLUSERS_LOCAL_ONLY;
        public const DataUkladatDo ULOZIT_Portal_Data = DataUkladatDo.ProgramData__ALLUSERS_LOCAL_ONLY;
    }
}
