/*
 * Holds one constant, the preferences file name "preferences.json".
 */
using PRITENIX.ReturnValues;

namespace PRITENIX.Preferences
{
    public static class C
    {
        public const string csPreferencesFile_PROSTREDI = "preferences.json";
    }
}
