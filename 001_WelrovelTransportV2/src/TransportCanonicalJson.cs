using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welrovel.Transport.V2;

/// <summary>
/// Deterministic JSON for hashes and deduplication. This is RFC 8785-style canonical
/// JSON: object properties are sorted by ordinal UTF-16 comparison, whitespace is absent,
/// invariant-culture floating-point text is used, and arrays preserve their order.
/// Number text is not lexically normalized; callers must preserve the intended JSON value.
/// </summary>
public static class TransportCanonicalJson
{
    /// <summary>
    /// Fixed culture, UTC dates and no indentation keep the text, and so the SHA-256 digest,
    /// identical across machines; changing any setting changes every stored hash.
    /// </summary>
    private static readonly JsonSerializerSettings Settings = new()
    {
        Culture = CultureInfo.InvariantCulture,
        DateFormatHandling = DateFormatHandling.IsoDateFormat,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        FloatFormatHandling = FloatFormatHandling.String,
        Formatting = Formatting.None,
        NullValueHandling = NullValueHandling.Include,
        TypeNameHandling = TypeNameHandling.None,
    };

    /// <summary>Serializes a token after deterministic object-property ordering.</summary>
    public static string Serialize(JToken value)
    {
        // A null token is rejected here rather than serialized as the JSON literal null.
        ArgumentNullException.ThrowIfNull(value);
        return JsonConvert.SerializeObject(Normalize(value), Settings);
    }

    /// <summary>Deterministic UTF-8 bytes for digesting an operation payload.</summary>
    public static byte[] SerializeUtf8(JToken value) => Encoding.UTF8.GetBytes(Serialize(value));

    /// <summary>Uppercase hexadecimal SHA-256 digest of the canonical payload.</summary>
    public static string Sha256Hex(JToken value) => Convert.ToHexString(
        System.Security.Cryptography.SHA256.HashData(SerializeUtf8(value)));

    /// <summary>
    /// Rebuilds objects with properties in ordinal name order at every depth, so two payloads
    /// differing only in key order hash alike. Array order is kept, so [1,2] and [2,1] hash
    /// differently. Leaves are cloned, leaving the caller's token untouched.
    /// </summary>
    private static JToken Normalize(JToken value) => value switch
    {
        JObject obj => new JObject(obj.Properties()
            .OrderBy(p => p.Name, StringComparer.Ordinal)
            .Select(p => new JProperty(p.Name, Normalize(p.Value)))),
        JArray arr => new JArray(arr.Select(Normalize)),
        _ => value.DeepClone(),
    };
}
