namespace PRITENIX.HUB
{
	/// <summary>
	/// Shared constants used across client, hub and templates. The string values act as contracts,
	/// so changing one breaks existing templates or stored data files that use the old text.
	/// </summary>
	public static class C_local
    {
        public const string GLOBAL_CHAT_Name = " - volný - ";
        public const string GLOBAL_CHAT_ID = "00000000000000000000000000000000";
        //PARAMETRY POSÍLANÉ VE STRINGU Z FUNKCE Embedded.GetText (DATA Z JSON SOUBORU S ŠABLONOU)
        public const string PLACEHOLDER_ico = "{{ico}}";
        /// <summary>
        /// Placeholders are matched as literal text, including the double braces, so a rename here
        /// must be made in the template JSON too.
        /// </summary>
        public const string PLACEHOLDER_telefon = "{{telefon}}";
        public const string PLACEHOLDER_email = "{{email}}";
        public const string PLACEHOLDER_firma = "{{firma}}";
		public const string PLACEHOLDER_dic = "{{dic}}";
        public const string PLACEHOLDER_textovaadresa = "{{textova_adresa}}";
		public const string PLACEHOLDER_nazevaplikace = "{{nazev_aplikace}}";
		public const string PLACEHOLDER_verzeaplikace = "{{verze_aplikace}}";
		public const string PLACEHOLDER_download_link = "{{download_link}}";
        public const string PLACEHOLDER_activation_code = "{{activation_code}}";
        public const string PLACEHOLDER_redirect_link = "{{redirect_link}}";
        public const string PLACEHOLDER_activation_link = "{{activation_link}}";
        public const string PLACEHOLDER_status_recipient_name = "{{status_recipient_name}}";
        public const string PLACEHOLDER_status_access_link = "{{status_access_link}}";
        public const string PLACEHOLDER_status_access_minutes = "{{status_access_minutes}}";


        //KVÓLI SCHVALOVÁNÍ INSTANCE NA ADMINOVI A PROVIZORNÍMU PŘIŘAZENÍ INSTANCE
        //V JINÉM POWERUSEROVI KDYŽ TO ADMIN SCHVÁLENÍ NEUDELÁ
        //VLOŽENO TADY, ABY TO BYLO V EntityKeyProvider.cs
        //KLÍČ NA ADMINOVI NA UŽIVATELE ZAŘÍZENÍ
        public const string DATAKEY_ALL_welrovel_produkty = "welrovel_produkty_all.json";
        /// <summary>
        /// These are file names for stored JSON data. Renaming one leaves data already saved under
        /// the old name unreachable.
        /// </summary>
        public const string DATAKEY_ADMIN_welrovel_powerusers = "welrovel_powerusers_admin.json";
        public const string DATAKEY_ADMIN_welrovel_users = "welrovel_users_admin.json";
        public const string DATAKEY_POWERUSER_welrovel_produkty = "welrovel_produkty_poweruser.json";

        //KLÍČE NA ULOŽENÍ JSON DAT NA ADMINOVI A POWERUSEROVI
        public const string DATAKEY_UNIVERSAL_welrovel_ucinnelatky_all = "welrovel_ucinnelatky_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_produkty_poweruser = DATAKEY_POWERUSER_welrovel_produkty;
		public const string DATAKEY_UNIVERSAL_welrovel_drzitelpovoleni_all = "welrovel_drzitelpovoleni_all.json";
		public const string DATAKEY_UNIVERSAL_welrovel_rozhodnuti_all = "welrovel_rozhodnuti_all.json";
		public const string DATAKEY_UNIVERSAL_welrovel_forma_all = "welrovel_forma_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_biologickefunkce_all = "welrovel_biologickefunkce_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_vyrobce_all = "welrovel_vyrobce_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_pouziti_all = "welrovel_pouziti_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_oznaceni_all = "welrovel_oznaceni_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_appsettings_all = "welrovel_appsettings_all.json";
        public const string DATAKEY_UNIVERSAL_welrovel_aktualne_all = "welrovel_aktualne_all.json";
        /// <summary>
        /// Per-entity file names are built as PREFIX + id + SUFIX. For example, "welrovel_poweruser_"
        /// + "42" + ".json" gives "welrovel_poweruser_42.json".
        /// </summary>
        public const string DATAKEY_POWERUSER_welrovel_users_poweruser_PREFIX = "welrovel_poweruser_";
        public const string DATAKEY_POWERUSER_welrovel_users_poweruser_SUFIX = ".json";
		/// <summary>
		/// Built the same way: "welrovel_user_" + id + ".json".
		/// </summary>
		public const string DATAKEY_USER_welrovel_user_PREFIX = "welrovel_user_";
		public const string DATAKEY_USER_welrovel_user_SUFIX = ".json";
		/// <summary>
		/// Built the same way: "welrovel_company_" + id + ".json".
		/// </summary>
		public const string DATAKEY_POWERUSER_welrovel_company_PREFIX = "welrovel_company_";
		public const string DATAKEY_POWERUSER_welrovel_company_SUFIX = ".json";
	}
}
