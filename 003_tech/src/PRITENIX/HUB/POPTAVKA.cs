/*
 * Describes order and inquiry state payloads that Newtonsoft.Json writes under short JsonProperty
 * keys instead of the C# property names, which keeps the JSON compact.
 * OBJEDNAVKAPOPTAVKA_SEND_State holds the full document together with a string-keyed dictionary of
 * product details. The three smaller classes each carry one party's confirmation flag, date and
 * statement. Every class has its own key map, so the same letter can stand for different fields in
 * different classes. Changing a JsonProperty value changes the wire format for any JSON that is
 * already stored or exchanged.
 */
using Newtonsoft.Json;

namespace PRITENIX.HUB;

public class POPTAVKA_SEND_Order_OZ_State
{
	[JsonProperty("a")]
	public string OBJEDNAVKAPOPTAVKA_POHODA_ID { get; set; }

	[JsonProperty("b")]
	public bool OBJEDNAVKAPOPTAVKA_Confirmed { get; set; }

	[JsonProperty("c")]
	public DateTime OBJEDNAVKAPOPTAVKA_Datum { get; set; }

	[JsonProperty("d")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni { get; set; }

	/// <summary>
	/// Serialized under key "4", whereas the matching field in POPTAVKA_SEND_Inquiry_OZ_State uses
	/// "e".
	/// </summary>
	[JsonProperty("4")]
	public string? OBJEDNAVKAPOPTAVKA_OZ_Name { get; set; }

	[JsonProperty("f")]
	public string? OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni { get; set; }
}

/// <summary>
/// Uses only the four shared keys "a" to "d" and has no OZ name or internal statement.
/// </summary>
public class POPTAVKA_SEND_Inquiry_Customer_State
{
	[JsonProperty("a")]
	public string OBJEDNAVKAPOPTAVKA_POHODA_ID { get; set; }

	[JsonProperty("b")]
	public bool OBJEDNAVKAPOPTAVKA_Confirmed { get; set; }

	[JsonProperty("c")]
	public DateTime OBJEDNAVKAPOPTAVKA_Datum { get; set; }

	[JsonProperty("d")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni { get; set; }
}

public class POPTAVKA_SEND_Inquiry_OZ_State
{
	[JsonProperty("a")]
	public string OBJEDNAVKAPOPTAVKA_POHODA_ID { get; set; }

	[JsonProperty("b")]
	public bool OBJEDNAVKAPOPTAVKA_Confirmed { get; set; }

	[JsonProperty("c")]
	public DateTime OBJEDNAVKAPOPTAVKA_Datum { get; set; }

	[JsonProperty("d")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni { get; set; }

	[JsonProperty("e")]
	public string? OBJEDNAVKAPOPTAVKA_OZ_Name { get; set; }

	[JsonProperty("f")]
	public string? OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni { get; set; }
}

public class OBJEDNAVKAPOPTAVKA_SEND_State
{
	/// <summary>
	/// Letters here are reused from the smaller classes with other meanings; for example, "d" is
	/// the requested date in this class but the statement text in POPTAVKA_SEND_Inquiry_OZ_State,
	/// and "e" is a string number here but the OZ name there.
	/// </summary>
	[JsonProperty("s")]
	public OrderStatus OBJEDNAVKAPOPTAVKA_stav { get; set; }

	[JsonProperty("e")]
	public string OBJEDNAVKAPOPTAVKA_pohodacislo { get; set; }

	[JsonProperty("r")]
	public Guid OBJEDNAVKAPOPTAVKA_reference { get; set; }

	[JsonProperty("n")]
	public string OBJEDNAVKAPOPTAVKA_poznamka { get; set; }

	[JsonProperty("d")]
	public DateTime OBJEDNAVKAPOPTAVKA_pozadovaneDatum { get; set; }

	/// <summary>
	/// Each product entry is stored under a string key, and each value also carries its own product
	/// id and code under "x" and "y".
	/// </summary>
	[JsonProperty("p")]
	public Dictionary<string, OBJEDNAVKAPOPTAVKA_SEND_ProductDetails> ProductDetails { get; set; }

	[JsonProperty("c")]
	public DateTime OBJEDNAVKAPOPTAVKA_vytvoreno { get; set; }

	[JsonProperty("u")]
	public string OBJEDNAVKAPOPTAVKA_ID_Firmy_POHODA { get; set; }

	[JsonProperty("t")]
	public string OBJEDNAVKAPOPTAVKA_Telefon_Firmy_POHODA { get; set; }

	[JsonProperty("v")]
	public string OBJEDNAVKAPOPTAVKA_Email_Firmy_POHODA { get; set; }

	[JsonProperty("o")]
	public string OBJEDNAVKAPOPTAVKA_ID_PowerUser_Name { get; set; }

	[JsonProperty("w")]
	public string OBJEDNAVKAPOPTAVKA_ID_PowerUser_POHODA { get; set; }

	[JsonProperty("x")]
	public string OBJEDNAVKAPOPTAVKA_Email_PowerUser_POHODA { get; set; }

	[JsonProperty("y")]
	public string? OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ { get; set; }

	[JsonProperty("z")]
	public string? OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo { get; set; }

	[JsonProperty("a")]
	public string OBJEDNAVKAPOPTAVKA_Jmeno_OZ { get; set; }

	/// <summary>
	/// Nullable, so a missing OZ date deserializes as null, while the non-nullable dates under "d"
	/// and "c" keep their default of DateTime.MinValue.
	/// </summary>
	[JsonProperty("b")]
	public DateTime? OBJEDNAVKAPOPTAVKA_Datum_OZ { get; set; }

	[JsonProperty("f")]
	public string OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo { get; set; }

	[JsonProperty("g")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK { get; set; }

	[JsonProperty("h")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni { get; set; }

	[JsonProperty("i")]
	public string OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni { get; set; }
}

public class OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
{
	/// <summary>
	/// OBJEDNAVKAPOPTAVKA_Objednat and OBJEDNAVKAPOPTAVKA_Nabidnout are ints that default to 0,
	/// while the price and discount fields are nullable decimals, so an absent value stays null
	/// instead of becoming 0.
	/// </summary>
	[JsonProperty("r")]
	public int OBJEDNAVKAPOPTAVKA_Objednat { get; set; }

	[JsonProperty("m")]
	public decimal? OBJEDNAVKAPOPTAVKA_moje_cena { get; set; }

	[JsonProperty("c")]
	public decimal? OBJEDNAVKAPOPTAVKA_pozadovana_cena { get; set; }

	[JsonProperty("s")]
	public decimal? OBJEDNAVKAPOPTAVKA_pozadovana_sleva { get; set; }

	[JsonProperty("o")]
	public int OBJEDNAVKAPOPTAVKA_Nabidnout { get; set; }

	[JsonProperty("p")]
	public decimal? OBJEDNAVKAPOPTAVKA_nabizena_cena { get; set; }

	[JsonProperty("q")]
	public decimal? OBJEDNAVKAPOPTAVKA_prodejni_moje_cena { get; set; }

	[JsonProperty("n")]
	public string OBJEDNAVKAPOPTAVKA_poznamka { get; set; }

	[JsonProperty("d")]
	public string OBJEDNAVKAPOPTAVKA_popis { get; set; }

	[JsonProperty("x")]
	public string OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA { get; set; }

	[JsonProperty("y")]
	public string OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA { get; set; }

	[JsonProperty("a")]
	public string OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI { get; set; }

	[JsonProperty("b")]
	public string OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA { get; set; }

	/// <summary>
	/// Nullable like the price fields, so a missing value can be told apart from 0.
	/// </summary>
	[JsonProperty("e")]
	public decimal? OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNICH_JEDNOTEK_V_JEDNOM_BALENI { get; set; }
}
