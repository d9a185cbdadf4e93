namespace PRITENIX.DATA;

/// <summary>Členy, které volají přehledy objednávek a poptávek (úprava, kopie → košík).</summary>
public partial class GlobalData
{
	/// <summary>Košík = řádky objednávky; dosavadní obsah košíku se nahradí.</summary>
	public void UpdateProductsFromObjednavka(ObjednavkaItem objednavka) =>
		UpdateProductsFromRadky(objednavka.Radky.Select(r => (r.Product_POHODA_ID, r.Product_POHODA_Katalog, r.Mnozstvi, r.Polozka_Pozadovana_Cena, r.Polozka_Poznamka_Zakaznik)));

	/// <summary>Košík = řádky poptávky; dosavadní obsah košíku se nahradí.</summary>
	public void UpdateProductsFromPoptavka(PoptavkaItem poptavka) =>
		UpdateProductsFromRadky(poptavka.Radky.Select(r => (r.Product_POHODA_ID, r.Product_POHODA_Katalog, r.Mnozstvi, r.Polozka_Pozadovana_Cena, r.Polozka_Poznamka_Zakaznik)));

	void UpdateProductsFromRadky(IEnumerable<(string? id, string? kod, int mnozstvi, decimal? pozadovanaCena, string? poznamka)> radky)
	{
		// The cart is cleared first, so the rows replace it; rows for the same product add up
		// their quantities.
		ClearOrderAndInquiry();
		// Saving stays off during the bulk change and is switched back on in finally even if a row
		// throws.
		IsOrderInquiryOfferSaveEnabled = false;
		try
		{
			foreach (var r in radky)
			{
				// Rows whose product cannot be found are skipped.
				if (TryFindProduct(this, r.id, r.kod) is not { } p) continue;
				p.OBJEDNAVKAPOPTAVKA_Objednat += r.mnozstvi;
				// Only a positive requested price is taken, and it also allows an inquiry.
				if (r.pozadovanaCena is decimal cena && cena > 0) { p.OBJEDNAVKAPOPTAVKA_pozadovana_cena = cena; p.OBJEDNAVKAPOPTAVKA_povolit_poptavku = true; }
				p.OBJEDNAVKAPOPTAVKA_Poznamka = r.poznamka ?? string.Empty;
				// Bit 29 follows whether the product has a positive quantity.
				p.BitFilterUnlimited.Set(29, p.OBJEDNAVKAPOPTAVKA_Objednat > 0);
			}
		}
		finally
		{
			IsOrderInquiryOfferSaveEnabled = true;
		}
		var state = S<IPage_ObjednavkaPoptavkaNabidka_State>();
		// The count and the saved state are updated once, after all rows.
		U.LOCAL_OBJEDNAVKAPOPTAVKA_Count__UPDATE(this, state);
		StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(this, state);
	}
}
