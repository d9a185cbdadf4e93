namespace PRITENIX.DATA;

public partial class GlobalData
{
	/// <summary>Údaje aktivní firmy do stavu stránky company-info/; TextovaAdresa až nakonec, ta změnu oznámí.</summary>
	private void Fill_Page_MojeFirma_State(CompanyItem? c)
	{
		var s = _Page_MojeFirma_State;
		// A null company clears every field to an empty string.
		s.Firma = c?.Firma ?? ""; s.Jmeno = c?.Jmeno ?? ""; s.Ulice = c?.Ulice ?? ""; s.Obec = c?.Obec ?? ""; s.PSC = c?.PSC ?? "";
		s.IC = c?.IC ?? ""; s.DIC = c?.DIC ?? ""; s.Telefon = c?.Telefon ?? ""; s.Email = c?.Email ?? "";
		s.KomiseText = c?.KomiseText ?? ""; s.VydejkyText = c?.VydejkyText ?? ""; s.PokusyText = c?.PokusyText ?? ""; s.IndiPodm = c?.IndiPodm ?? "";
		s.Zastupce_Name = c?.POWERUSER_NAME ?? ""; s.Zastupce_Email = c?.POWERUSER_EMAIL ?? ""; s.Zastupce_Phone = c?.POWERUSER_PHONE ?? "";
		// Empty parts are dropped: street "U", postcode "P", town "O" gives "U, P O". With only a
		// street, it gives "U".
		s.TextovaAdresa = c == null ? "" : string.Join(", ", new[] { c.Ulice, $"{c.PSC} {c.Obec}".Trim() }.Where(x => x.Length > 0));
	}
}
