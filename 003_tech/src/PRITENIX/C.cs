/*
 * Gathers compile-time settings: titles, server and file-server bases, an activation link
 * template, version numbers, unit abbreviations, image paths, storage and directory choices and
 * text limits, plus the two enums that AppConfig and DataDo pick from. Every member is const, so
 * C# copies each value into any assembly that reads it, and a change here needs those assemblies
 * rebuilt.
 */
namespace PRITENIX
{
	/// <summary>
	/// Build-wide constants. The public _PROSTREDI values equal the _LIVE variants, which matches
	/// AppConfig = WELROVEL_LIVE. Switching environment means changing the _PROSTREDI values
	/// together with AppConfig.
	/// </summary>
	public static class C
	{
		public const string DEACTIVATION_CODE = "X-DEACTIVATE";

		public const string csCLIENTAppTitle_PROSTREDI = "WELROVEL portál";
		private const string csCLIENTAppTitle_LIVE = "WELROVEL portál";
		private const string csCLIENTAppTitle_TEST = "WELROVEL portál test";
		private const string csCLIENTAppTitle_DEVEL = "WELROVEL portál test";

		public const string csSignarRServer_PROSTREDI = "https://apphub.example/v1";
		private const string csSignarRServer_LIVE = "https://apphub.example/v1";
		private const string csSignarRServer_TEST = "https://apphub-test.example/v1";
		private const string csSignarRServer_DEVEL = "http://localhost:64590/v1";

		public const string csServer_PROSTREDI = "https://apphub.example/";
		private const string csServer_LIVE = "https://apphub.example/";
		private const string csServer_TEST = "https://apphub-test.example/";
		private const string csServer_DEVEL = "http://localhost:64590/";

		public const string csFTP_Server_PROSTREDI = "https://appfiles.example/";
		private const string csFTP_Server_LIVE = "https://appfiles.example/";
		private const string csFTP_Server_TEST = "https://appfiles-test.example/";
		public const string csFTP_Server_downloadURLfile = "url.txt";

		public const string csRedirectLink_PROSTREDI = "https://apphub.example/redirect/";

		/// <summary>
		/// Both tokens appear verbatim in csActivationLink_PROSTREDI, so replacing {GUID} and
		/// {CODE} with real values fills the appId and registrationCode query parameters.
		/// </summary>
		public const string csCODE = "{CODE}";
		public const string csGUID = "{GUID}";
		public const string csActivationLink_PROSTREDI = "agriportal://activate?appId={GUID}&registrationCode={CODE}";
		/// <summary>
		/// Equals the scheme part of csActivationLink_PROSTREDI, the text before "://"; keep the
		/// two in step.
		/// </summary>
		public const string csActivationLinkBASE_PROSTREDI = "agriportal";

		/// <summary>
		/// Being const, any comparison against a Prostredi value is fixed when compiled rather than
		/// decided at run time.
		/// </summary>
		public const Prostredi AppConfig = Prostredi.WELROVEL_LIVE;

		public const bool ONLINE_or_WASM = false;
		public const bool bWASM_MODE = false;
		public const bool bShowGUID = true;
		public const bool bDEBUG = false;
		private const bool cbIsDEVEL_test = false;

		public const string Version = "1.1.232";
		/// <summary>
		/// Integer form of Version: 1.1.232 gives 1×100000 + 1×1000 + 232 = 101232, so keep it in
		/// step whenever Version changes.
		/// </summary>
		public const int iVersion = 101232;

		public const int DeafultniPocetDniSplatnosti = 14;

		public const string csJEDNOTKA_Default = "ks";
		public const string csJEDNOTKA_Baleni = "bal";
		public const string csJEDNOTKA_Tuna = "t";
		public const string csJEDNOTKA_Kilogram = "kg";
		public const string csJEDNOTKA_Litr = "l";

		public const string csNew = "Nová";

		public const string csIMAGE_yellow_exclamation = "images/yellow-exclamation-48px.png";
		/// <summary>
		/// All three logo tiers point at the same image path, so gold, silver and bronze look
		/// alike.
		/// </summary>
		public const string csIMAGE_welrovel_gold = "images/logo_zelene.png";
		public const string csIMAGE_welrovel_silver = "images/logo_zelene.png";
		public const string csIMAGE_welrovel_bronze = "images/logo_zelene.png";

		public const bool cbIsDEVEL = false;

		/// <summary>
		/// Const choice from DataUkladatDo; the selected member has value 1.
		/// </summary>
		public const DataUkladatDo DataDo = DataUkladatDo.ProgramData__ALLUSERS_LOCAL_ONLY;

		public const string csAppTitle_PROSTREDI = "WELROVEL portál";
		public const string csPIPE_NAME_PROSTREDI = "WELROVEL portál";

		public const string csDataDirectorySubDir_PROSTREDI = "welrovel";
		private const string csDataDirectorySubDir_LIVE = "welrovel";
		private const string csDataDirectorySubDir_TEST = "welrovel-test";

		public const string csTempDirectorySubDir_PROSTREDI = "welrovel";
		private const string cTempDirectorySubDir_LIVE = "welrovel";
		private const string csTempDirectorySubDir_TEST = "welrovel-test";

		public const string csSUBDIRECTORY_for_TASKS = "tasks";
		public const string csSUBDIRECTORY_for_FILES = "files";

		/// <summary>
		/// Separate caps for public and private comment text; the private limit is eight times the
		/// public one.
		/// </summary>
		public const int PublicCommentLengthMAX = 500;
		public const int PrivateCommentLengthMAX = 4000;
	}

	public enum DataUkladatDo
	{
		Users_User_AppData_Local__SINGLE_USER_SYNCED = 0,
		ProgramData__ALLUSERS_LOCAL_ONLY = 1,
		MAUI_AppData_Local__SINGLE_USER_SYNCED = 2
	}

	/// <summary>
	/// No member has value 0, so default(Prostredi) is an unnamed value rather than either
	/// environment.
	/// </summary>
	public enum Prostredi
	{
		WELROVEL_LIVE = 1,
		WELROVEL_TEST = 2
	}
}
