/*
 * Payload carrying an order's confirmation flag, date, logistics name and comments.
 * Newtonsoft.Json maps each property to a one-character key, so renaming a property keeps the wire
 * format but changing a key does not.
 */
using Newtonsoft.Json;

namespace PRITENIX.HUB;

public class POPTAVKA_SEND_Order_LOGISTIK_State()
{
    [JsonProperty("a")]
    public string? OBJEDNAVKAPOPTAVKA_POHODA_ID { get; set; }

    /// <summary>
    /// Defaults to false, so JSON without the "b" key leaves the order unconfirmed.
    /// </summary>
    [JsonProperty("b")]
    public bool OBJEDNAVKAPOPTAVKA_Confirmed { get; set; } = false;

    [JsonProperty("c")]
    public DateTime OBJEDNAVKAPOPTAVKA_Datum { get; set; }
    
    [JsonProperty("d")]
    public string? OBJEDNAVKAPOPTAVKA_Vyjadreni { get; set; }

    [JsonProperty("4")]
    public string? OBJEDNAVKAPOPTAVKA_LOGISTIK_Name { get; set; }

    [JsonProperty("f")]
    public string? OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni { get; set; }
}
