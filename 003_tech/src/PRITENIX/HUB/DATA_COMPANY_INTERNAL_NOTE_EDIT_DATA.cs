/*
 * Payload for setting a company's internal note, which Newtonsoft.Json serializes under the short
 * keys "a" and "b".
 */
using Newtonsoft.Json;

namespace PRITENIX.HUB;

public class DATA_COMPANY_INTERNAL_NOTE_EDIT_DATA()
{
    [JsonProperty("a")]
    public string? POHODA_ID_Firmy { get; set; }

    [JsonProperty("b")]
    public string? CompanyInternalNote { get; set; }
}
