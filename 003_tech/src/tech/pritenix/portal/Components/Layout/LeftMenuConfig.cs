using PRITENIX.DATA;
using PRITENIX.HUB;
using C = PRITENIX.HUB.C;

namespace tech.pritenix.portal.Components.Layout;

/// <summary>Odkazy levého a horního menu z konstant v PRITENIX.HUB.C; jen stránky, které aplikace má. Viditelnost podle uživatele řeší GlobalData.IsVisibleForThisUser.</summary>
public static class LeftMenuConfig
{
	/// <summary>
	/// Every entry gets C.ciBitCount and five FilterState.Default values. Only the bit, text, url,
	/// icon and audience differ between entries.
	/// </summary>
	private static Item_LeftMenu L(short bit, string text, string url, string icon, TargetAudience audience)
		=> new(C.ciBitCount, bit, text, url, icon, audience, FilterState.Default, FilterState.Default, FilterState.Default, FilterState.Default, FilterState.Default);

	/// <summary>
	/// Runs synchronously and returns a completed task. Whether a user sees an entry is decided
	/// later from its TargetAudience, not here.
	/// </summary>
	public static Task BuildLinksAsync(GlobalData gd)
	{
		// A new list is assigned on every call, so code still holding the previous top list keeps
		// the old entries. The order of entries here is the order the top navs render them and
		// search them.
		gd.TopMenuLinks = new List<Item_LeftMenu>
		{
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_Aktualne, C.csMAINMENU_URL_Aktualne, "fas fa-newspaper", TargetAudience.all),
			L(C.ciStaticBit_Menu_01_ZalvoVikGold, C.csMAINMENU_TEXT_ZalvoVikGold, C.csMAINMENU_URL_ZalvoVikGold, "fas fa-star", TargetAudience.all),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_PoptavkaObjednavkaNabidka, C.csMAINMENU_URL_PoptavkaObjednavkaNabidka, "fas fa-shopping-basket", TargetAudience.basic_admin_or_power_user),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_Chat, C.csMAINMENU_URL_Chat, "fas fa-comments", TargetAudience.basic_admin_or_power_user),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_AiPoradna, C.csMAINMENU_URL_AiPoradna, "fas fa-robot", TargetAudience.power_user_or_admin),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_Admin, C.csMAINMENU_URL_Admin, "fas fa-user-shield", TargetAudience.only_admin),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_ZalvoVikKontakt, C.csMAINMENU_URL_ZalvoVikKontakt, "fas fa-globe", TargetAudience.all),
		};
		// This is also assigned as a new list, which replaces whatever list the caller cleared
		// beforehand. The layout draws the entry whose Url equals "poweruser/" (ignoring case) as
		// the separate customers button, not among the command links.
		gd.LEFT_MENU_LINKS = new List<Item_LeftMenu>
		{
			L(C.ciStaticBit_Menu_01_ZalvoVikGold, C.csLEFTMENU_TEXT_ZalvoVikGold, C.csLEFTMENU_URL_ZalvoVikGold, "fas fa-star", TargetAudience.all),
			L(C.ciStaticBit_Menu_02_01_OchranaRostin, C.csLEFTMENU_TEXT_OchranaRostlin, C.csLEFTMENU_URL_OchranaRostlin_01, "fas fa-seedling", TargetAudience.all),
			L(C.ciStaticBit_Menu_03_BalickyProduktu, C.csLEFTMENU_TEXT_BalickyProduktu, C.csLEFTMENU_URL_BalickyProduktu, "fas fa-box-open", TargetAudience.all),
			L(C.ciStaticBit_Menu_06_Osiva, C.csLEFTMENU_TEXT_Osiva, C.csLEFTMENU_URL_Osiva, "fas fa-leaf", TargetAudience.all),
			L(C.ciStaticBit_Menu_07_Komodity, C.csLEFTMENU_TEXT_Komodity, C.csLEFTMENU_URL_Komodity, "fas fa-wheat-awn", TargetAudience.all),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_PowerUser, C.csMAINMENU_URL_PowerUser, "fas fa-users", TargetAudience.power_user_or_admin),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_SeznamObjednavek, C.csMAINMENU_URL_SeznamObjednavek, "fas fa-file-alt", TargetAudience.basic_admin_or_power_user),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_SeznamPoptavek, C.csMAINMENU_URL_SeznamPoptavek, "fas fa-clipboard-list", TargetAudience.basic_admin_or_power_user),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_Faktury, C.csMAINMENU_URL_Faktury, "fas fa-file-invoice-dollar", TargetAudience.basic_admin_or_power_user),
			L(C.ciStaticBit_Menu_00_Vse, C.csMAINMENU_TEXT_Odberatel, C.csMAINMENU_URL_Odberatel, "fas fa-address-card", TargetAudience.basic_admin_or_power_user),
		};
		return Task.CompletedTask;
	}
}

/// <summary>Názvy, pod kterými layout čte položku menu.</summary>
public static class Item_LeftMenuLayoutExtensions
{
	extension(Item_LeftMenu link)
	{
		public string Label => link.Text;
		public string IconCss => link.Icon;
		// Matches any Url that begins with "http" in any letter case, which includes "https".
		// Every other Url counts as an internal route.
		public bool ExternalLink => link.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase);
		// Only the letters and digits of the Url are kept, so "poweruser/" gives "poweruser". The
		// compact overflow menu builds item ids from this value. Two URLs that differ only in
		// punctuation therefore get the same id, and the one earlier in the list is opened for
		// both.
		public string Thumb => new(link.Url.Where(char.IsLetterOrDigit).ToArray());
	}
}
