using PRITENIX.HUB;
using PRITENIX.ReturnValues;

namespace PRITENIX.DATA;

/// <summary>Bity produktu, podle kterých košík vybírá své řádky.</summary>
public enum EnumFlagList_ProductFilterRule
{
	/// <summary>
	/// Values are taken from the HUB.C bit constants, so the enum stays aligned with those bits.
	/// </summary>
	Rule_ProductV__NABIDKA = HUB.C.ciStaticBit_VNabidce,
	Rule_ProductV__OBJEDNAVKAPOPTAVKA = HUB.C.ciStaticBit_NaObjednavcePoptavce,
}

/// <summary>Košík: rozpracovaná objednávka/poptávka jako doklad k odeslání.</summary>
public partial class GlobalData
{
	/// <summary>
	/// Rozpracovaný stav (StoreDataService.GetActualOrderJSON) doplněný o firmu, obchodníka a údaje produktů;
	/// každé volání dává novou referenci, doklad jde do fronty ve stavu status.
	/// </summary>
	public ReturnValue_Property__OK_Error<OBJEDNAVKAPOPTAVKA_SEND_State> GetActualOrderJSON_TOSEND(OrderStatus status = default)
	{
		var pageState = S<IPage_ObjednavkaPoptavkaNabidka_State>();
		var actual = StoreDataService.GetActualOrderJSON(this, pageState);
		// A failed read or a missing object returns ERROR with the source message.
		if (actual.Result != ResultEnum__OK_Error.OK || actual.OkObject == null)
			return new() { Result = ResultEnum__OK_Error.ERROR, Message = actual.Message };
		var a = actual.OkObject;
		// Every call creates a new Guid reference and stamps the local time from DateTime.Now.
		return new()
		{
			Result = ResultEnum__OK_Error.OK,
			OkObject = new OBJEDNAVKAPOPTAVKA_SEND_State
			{
				OBJEDNAVKAPOPTAVKA_stav = status,
				OBJEDNAVKAPOPTAVKA_reference = Guid.NewGuid(),
				OBJEDNAVKAPOPTAVKA_vytvoreno = DateTime.Now,
				OBJEDNAVKAPOPTAVKA_poznamka = a.OBJEDNAVKAPOPTAVKA_poznamka,
				OBJEDNAVKAPOPTAVKA_pozadovaneDatum = a.OBJEDNAVKAPOPTAVKA_pozadovaneDatum,
				OBJEDNAVKAPOPTAVKA_ID_Firmy_POHODA = ACTIVE_CompanyItem?.POHODA_CUSTOMER_ID.ToString(),
				OBJEDNAVKAPOPTAVKA_Email_Firmy_POHODA = ACTIVE_CompanyItem?.Email,
				OBJEDNAVKAPOPTAVKA_Email_PowerUser_POHODA = ACTIVE_CompanyItem?.POWERUSER_EMAIL,
				OBJEDNAVKAPOPTAVKA_ID_PowerUser_POHODA = ACTIVE_PowerUserItem?.PowerUserKey,
				OBJEDNAVKAPOPTAVKA_ID_PowerUser_Name = ACTIVE_PowerUserItem?.POHODA_PowerUserID,
				OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ = a.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ,
				OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni = a.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni,
				OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK = a.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK,
				OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni = a.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni,
				OBJEDNAVKAPOPTAVKA_Jmeno_OZ = pageState.OBJEDNAVKAPOPTAVKA_jmenoOZ,
				OBJEDNAVKAPOPTAVKA_Datum_OZ = pageState.OBJEDNAVKAPOPTAVKA_datumOZ,
				OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = a.OBJEDNAVKAPOPTAVKA_puvodniPoptavka,
				OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = a.OBJEDNAVKAPOPTAVKA_puvodniObjednavka,
				ProductDetails = a.ProductDetails.ToDictionary(kv => kv.Key, kv =>
				{
					// First throws when a cart entry's catalog code is not in Products.
					var p = Products.First(x => x.Katalog == kv.Key);
					var d = kv.Value;
					// My price is filled only for a positive ordered quantity and the purchase
					// price only for a positive offered quantity; otherwise both are null.
					return new OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
					{
						OBJEDNAVKAPOPTAVKA_popis = p.Pripravek,
						OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA = p.POHODA_ProductID,
						OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = p.Katalog,
						OBJEDNAVKAPOPTAVKA_poznamka = d.OBJEDNAVKAPOPTAVKA_poznamka,
						OBJEDNAVKAPOPTAVKA_Objednat = d.OBJEDNAVKAPOPTAVKA_Objednat,
						OBJEDNAVKAPOPTAVKA_moje_cena = d.OBJEDNAVKAPOPTAVKA_Objednat > 0 ? p.MojeCena : null,
						OBJEDNAVKAPOPTAVKA_pozadovana_cena = d.OBJEDNAVKAPOPTAVKA_pozadovana_cena,
						OBJEDNAVKAPOPTAVKA_pozadovana_sleva = d.OBJEDNAVKAPOPTAVKA_pozadovana_sleva,
						OBJEDNAVKAPOPTAVKA_Nabidnout = d.OBJEDNAVKAPOPTAVKA_Nabidnout,
						OBJEDNAVKAPOPTAVKA_prodejni_moje_cena = d.OBJEDNAVKAPOPTAVKA_Nabidnout > 0 ? p.CenaNakup : null,
						OBJEDNAVKAPOPTAVKA_nabizena_cena = d.OBJEDNAVKAPOPTAVKA_nabizena_cena,
						OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI = p.ZAKLADNI_Jednotka,
						OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA = d.OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA,
						OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNICH_JEDNOTEK_V_JEDNOM_BALENI = p.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI,
					};
				}),
			},
		};
	}
}
