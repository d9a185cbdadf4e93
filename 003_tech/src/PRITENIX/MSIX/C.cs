/*
 * Constants for the MSIX update flow: URLs of the version and download-location text files, local
 * file names for the icon, run script and force-update lock, and package names for the old and
 * current app. Each public constant that has private LIVE and TEST twins holds the same literal as
 * its LIVE twin. The TEST twins point at a test host or add a "-test" suffix.
 */
using PRITENIX.ReturnValues;

namespace PRITENIX.MSIX
{
    public static class C
    {
        public const string csURL_LatestVersionInfo_txt = "https://updates.example/version.txt";
        private const string lateastVersionInfoLIVE = "https://updates.example/version.txt";
        private const string lateastVersionInfoTEST = "https://updates-test.example/version.txt";

        public const string csURL_DownloadFromUrl_txt = "https://updates.example/url.txt";
        private const string urlToDownloadFromLIVE = "https://updates.example/url.txt";
        private const string urlToDownloadFromTEST = "https://updates-test.example/url.txt";

        /// <summary>
        /// Plain file names with no directory part.
        /// </summary>
        public const string csIconName_PROSTREDI = "Welrovel.ico";
        public const string csRunAppScriptName_PROSTREDI = "run.ps1";
        public const string csForceUpdateLock_PROSTREDI = "forceupdate.lock";

        /// <summary>
        /// The old package name is the same literal in LIVE and TEST.
        /// </summary>
        public const string nazevAplikaceProOdinstalovaniPokudExistuje_STARY_PROSTREDI = "com.companyname.pritenix.maui.os.demonet8";
        private const string nazevAplikaceSTARY_LIVE = "com.companyname.pritenix.maui.os.demonet8";
        private const string nazevAplikaceSTARY_TEST = "com.companyname.pritenix.maui.os.demonet8";

        public const string nazevAplikaceProOdinstalovaniPokudExistuje_AKTUALNI_PROSTREDI = "tech.pritenix.welrovel.portal";
        private const string nazevAplikace_AKTUALNI_LIVE = "tech.pritenix.welrovel.portal";
        private const string nazevAplikace_AKTUALNI_TEST = "tech.pritenix.welrovel.portal-test";

        /// <summary>
        /// Holds the same literal as the uninstall-target constant above.
        /// </summary>
        public const string nazevAplikace_Aktualni_PROSTREDI = "tech.pritenix.welrovel.portal";
        private const string nazyAplikaci_aktualni_LIVE = "tech.pritenix.welrovel.portal";
        private const string nazyAplikaci_aktualni_TEST = "tech.pritenix.welrovel.portal-test";

        /// <summary>
        /// PowerShell command that starts the app through shell:AppsFolder, using the package
        /// family name plus the app id "App". It names the live package, not the "-test" one.
        /// </summary>
        public const string csRunScriptContent_PROSTREDI = "Start-Process \"shell:AppsFolder\\tech.pritenix.welrovel.portal_efqsbe9ee3jwg!App\"";
    }
}
