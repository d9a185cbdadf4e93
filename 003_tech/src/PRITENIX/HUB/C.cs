/*
 * Defines access levels, status and readiness codes, user modes, and a static class holding bit
 * positions for the product menu plus the route and label strings of the left and main menus. Bits
 * 0–32 are fixed menu and attribute positions, and dynamic positions start at ciFirstDynamicBit.
 * Route constants pair with TEXT constants that hold the label for the same entry.
 */
namespace PRITENIX.HUB
{
	/// <summary>
	/// Same numbers 0–3 as the first four AppUserMode members.
	/// </summary>
	public enum ASINAccessLevel
	{
		public_user = 0,
		basic_user = 1,
		power_user = 2,
		admin_user = 3
	}

	public enum ASINStatusType
	{
		/// <summary>
		/// The @ lets the keyword public serve as a member name. OK is 2 and WrongAciveNext is 3,
		/// so values do not follow declaration order.
		/// </summary>
		@public = 0,
		WrongActive = 1,
		WrongAciveNext = 3,
		OK = 2
	}

	public enum AppReadyType
	{
		AKTUALIZACE_DAT = 1,
		AKTIVACE_UZIVATELE = 2,
		DEAKTIVACE = 3,
		PREPNUTI_FIRMY = 4
	}

	/// <summary>
	/// Several names share each value: Enum.Parse on "developer" or "super_user" returns admin_user
	/// (3), while ToString on 3 may return any of its names.
	/// </summary>
	public enum AppUserMode
	{
		public_user = 0,
		basic_user = 1,
		power_user = 2,
		admin_user = 3,
		// názvy režimů, pod kterými je čtou stránky
		Public = public_user,
		guest = public_user,
		admin = admin_user,
		super_user = admin_user,
		Administrator = admin_user,
		developer = admin_user,
		Developer = admin_user
	}

	public static class C
	{
		public const string ciBitUrlParam = "bit";
		/// <summary>
		/// 2048 positions, of which 0–32 are the static ones below ciFirstDynamicBit.
		/// </summary>
		public const short ciBitCount = 2048;

		/// <summary>
		/// Subcategory bits follow their parent directly: OchranaRostin is 2 with subcategories
		/// 3–12, Hnojiva 14 with 15–16, Biostimulanty 17 with 18–20, Osiva 21 with 22–25. Adding a
		/// subcategory shifts every later bit, so ciFirstDynamicBit has to stay one past the last
		/// static bit.
		/// </summary>
		public const short ciStaticBit_Menu_00_Vse = 0;
		public const short ciStaticBit_Menu_01_ZalvoVikGold = 1;
		public const short ciStaticBit_Menu_02_OchranaRostin = 2;
		public const short ciStaticBit_Menu_02_01_OchranaRostin = 3;
		public const short ciStaticBit_Menu_02_02_OchranaRostin = 4;
		public const short ciStaticBit_Menu_02_03_OchranaRostin = 5;
		public const short ciStaticBit_Menu_02_04_OchranaRostin = 6;
		public const short ciStaticBit_Menu_02_05_OchranaRostin = 7;
		public const short ciStaticBit_Menu_02_06_OchranaRostin = 8;
		public const short ciStaticBit_Menu_02_07_OchranaRostin = 9;
		public const short ciStaticBit_Menu_02_08_OchranaRostin = 10;
		public const short ciStaticBit_Menu_02_09_OchranaRostin = 11;
		public const short ciStaticBit_Menu_02_10_OchranaRostin = 12;
		public const short ciStaticBit_Menu_03_BalickyProduktu = 13;
		public const short ciStaticBit_Menu_04_Hnojiva = 14;
		public const short ciStaticBit_Menu_04_01_Hnojiva = 15;
		public const short ciStaticBit_Menu_04_02_Hnojiva = 16;
		public const short ciStaticBit_Menu_05_Biostimulanty = 17;
		public const short ciStaticBit_Menu_05_01_Biostimulanty = 18;
		public const short ciStaticBit_Menu_05_02_Biostimulanty = 19;
		public const short ciStaticBit_Menu_05_03_Biostimulanty = 20;
		public const short ciStaticBit_Menu_06_Osiva = 21;
		public const short ciStaticBit_Menu_06_01_Kukurice = 22;
		public const short ciStaticBit_Menu_06_02_Slunecnice = 23;
		public const short ciStaticBit_Menu_06_03_Repka = 24;
		public const short ciStaticBit_Menu_06_04_Soja = 25;
		public const short ciStaticBit_Menu_07_Komodity = 26;
		public const short ciStaticBit_Akce = 27;
		public const short ciStaticBit_VNabidce = 28;
		public const short ciStaticBit_NaObjednavcePoptavce = 29;
		public const short ciStaticBit_DOPORUCUREJME_vip_1_2 = 30;
		public const short ciStaticBit_PUBLIC = 31;
		public const short ciStaticBit_jiny_napriklad_skladovost = 32;
		/// <summary>
		/// One past the last static bit (32 + 1 = 33); static bits above 32 would overlap dynamic
		/// ones.
		/// </summary>
		public const short ciFirstDynamicBit = 33;

		/// <summary>
		/// Subcategory routes append a two-digit number to the parent route, e.g. "osiva/" + "01/"
		/// gives "osiva/01/"; every left-menu route ends in a slash.
		/// </summary>
		public const string csLEFTMENU_URL_Biostimulanty = "biostimulanty/";
		public const string csLEFTMENU_URL_Biostimulanty_01 = "biostimulanty/01/";
		public const string csLEFTMENU_URL_Biostimulanty_02 = "biostimulanty/02/";
		public const string csLEFTMENU_URL_Biostimulanty_03 = "biostimulanty/03/";
		public const string csLEFTMENU_URL_Osiva = "osiva/";
		/// <summary>
		/// Named by menu number rather than crop, yet these four extend csLEFTMENU_URL_Osiva like
		/// the other subcategory routes.
		/// </summary>
		public const string csLEFTMENU_URL_06_01 = "osiva/01/";
		public const string csLEFTMENU_URL_06_02 = "osiva/02/";
		public const string csLEFTMENU_URL_06_03 = "osiva/03/";
		public const string csLEFTMENU_URL_06_04 = "osiva/04/";
		public const string csLEFTMENU_URL_Komodity = "komodity/";
		public const string csLEFTMENU_URL_Pripravujeme = "02/";
		public const string csLEFTMENU_TEXT_Biostimulanty = "Speciální produkty";
		public const string csLEFTMENU_TEXT_Osiva = "Osiva";
		public const string csLEFTMENU_TEXT_Komodity = "Komodity";
		public const string csLEFTMENU_TEXT_Pripravujeme = "Pripravujeme";

		/// <summary>
		/// Same route as csMAINMENU_URL_ZalvoVikGold.
		/// </summary>
		public const string csLEFTMENU_URL_ZalvoVikGold = "zalvovikgold/";
		public const string csLEFTMENU_TEXT_ZalvoVikGold = "Welrovel CZech Gold";

		/// <summary>
		/// Ten subcategory routes, as many as the static bits 3–12 under
		/// ciStaticBit_Menu_02_OchranaRostin.
		/// </summary>
		public const string csLEFTMENU_URL_OchranaRostlin = "ochranarostlin/";
		public const string csLEFTMENU_URL_OchranaRostlin_01 = "ochranarostlin/01/";
		public const string csLEFTMENU_URL_OchranaRostlin_02 = "ochranarostlin/02/";
		public const string csLEFTMENU_URL_OchranaRostlin_03 = "ochranarostlin/03/";
		public const string csLEFTMENU_URL_OchranaRostlin_04 = "ochranarostlin/04/";
		public const string csLEFTMENU_URL_OchranaRostlin_05 = "ochranarostlin/05/";
		public const string csLEFTMENU_URL_OchranaRostlin_06 = "ochranarostlin/06/";
		public const string csLEFTMENU_URL_OchranaRostlin_07 = "ochranarostlin/07/";
		public const string csLEFTMENU_URL_OchranaRostlin_08 = "ochranarostlin/08/";
		public const string csLEFTMENU_URL_OchranaRostlin_09 = "ochranarostlin/09/";
		public const string csLEFTMENU_URL_OchranaRostlin_10 = "ochranarostlin/10/";
		public const string csLEFTMENU_TEXT_OchranaRostlin = "Agrochemie";

		/// <summary>
		/// Balicky has a static bit (13) but no subcategory routes.
		/// </summary>
		public const string csLEFTMENU_URL_BalickyProduktu = "balicky/";
		public const string csLEFTMENU_TEXT_BalickyProduktu = "Agrochemie balíčky";

		public const string csLEFTMENU_URL_Hnojiva = "hnojiva/";
		public const string csLEFTMENU_URL_Hnojiva_01 = "hnojiva/01/";
		public const string csLEFTMENU_URL_Hnojiva_02 = "hnojiva/02/";
		public const string csLEFTMENU_TEXT_Hnojiva = "Hnojiva";

		/// <summary>
		/// The Dle_pouziti routes have no static bit of their own.
		/// </summary>
		public const string csLEFTMENU_URL_Dle_pouziti = "dle_pouziti/";
		public const string csLEFTMENU_TEXT_Dle_pouziti = "Dle použití";
		public const string csLEFTMENU_URL_Dle_pouziti2 = "dle_pouziti2/";
		public const string csLEFTMENU_TEXT_Dle_pouziti2 = "Dle použití 2";

		public const string csURL_Deaktivace = "deactivation/";
		public const string csTEXT_MENU_Deaktivace = "Deaktivace";
		public const string csURL_Aktivace = "activate/";
		public const string csTEXT_MENU_Aktivace = "Aktivace";

		/// <summary>
		/// Main-menu routes mix forms: with a leading slash ("/aktualne") a route is root-relative,
		/// without one ("akce/") it resolves against the current base, so the two differ when the
		/// app runs under a sub-path.
		/// </summary>
		public const string csMAINMENU_URL_Aktualne = "/aktualne";
		public const string csMAINMENU_URL_ZalvoVikGold = "zalvovikgold/";
		public const string csMAINMENU_URL_Doporucujeme = "/doporucujeme/";
		public const string csMAINMENU_URL_Akce = "akce/";
		public const string csMAINMENU_URL_PoptavkaObjednavka = "/objednavka-poptavka/";
		public const string csMAINMENU_URL_PoptavkaObjednavkaNabidka = "/objednavka/";
		public const string csMAINMENU_URL_Faktury = "/faktury/";
		public const string csMAINMENU_URL_SeznamPoptavek = "/poptavky/";
		public const string csMAINMENU_URL_Odberatel = "company-info/";
		/// <summary>
		/// The only absolute address among the main-menu routes, so following it leaves the app.
		/// </summary>
		public const string csMAINMENU_URL_ZalvoVikKontakt = "https://www.supplier-web.example";

		public const string csMAINMENU_TEXT_Aktualne = "Novinky";
		public const string csMAINMENU_TEXT_ZalvoVikGold = "Welrovel Gold výhradně";
		public const string csMAINMENU_TEXT_Doporucujeme = "Welrovel doporučuje";
		public const string csMAINMENU_TEXT_Akce = "Akce";
		public const string csMAINMENU_TEXT_PoptavkaObjednavka = "Košík";
		/// <summary>
		/// Same label as csMAINMENU_TEXT_PoptavkaObjednavka, so /objednavka-poptavka/ and
		/// /objednavka/ appear under one text.
		/// </summary>
		public const string csMAINMENU_TEXT_PoptavkaObjednavkaNabidka = "Košík";
		public const string csMAINMENU_TEXT_Faktury = "Faktury";
		public const string csMAINMENU_TEXT_SeznamPoptavek = "Poptávky";
		public const string csMAINMENU_TEXT_Odberatel = "Kontakt";
		public const string csMAINMENU_TEXT_ZalvoVikKontakt = "Welrovel web";
		public const string csMAINMENU_TEXT_SeznamObjednavek = "Objednávky";
		public const string csMAINMENU_URL_SeznamObjednavek = "/objednavky/";

		public const string csMAINMENU_URL_Devel = "devel/";
		public const string csMAINMENU_TEXT_Devel = "DEVEL";
		public const string csMAINMENU_TEXT_Admin = "Admin";
		public const string csMAINMENU_URL_Admin = "admin/";
		public const string csMAINMENU_TEXT_PowerUser = "Zákazníci";
		public const string csMAINMENU_URL_PowerUser = "poweruser/";
		public const string csMAINMENU_TEXT_Chat = "Chat";
		public const string csMAINMENU_URL_Chat = "zalvovik-chat/";
		public const string csMAINMENU_TEXT_AiPoradna = "AI poradna";
		public const string csMAINMENU_URL_AiPoradna = "ai-poradna/";

		/// <summary>
		/// Keys for stored cart and demand state; a changed value would no longer match entries
		/// saved under the old one.
		/// </summary>
		public const string csPREFERENCES_stav_kosiku = "cart_state";
		public const string csPREFERENCES_stav_objednavkypoptavkynabidky = "demand_state";
	}
}
