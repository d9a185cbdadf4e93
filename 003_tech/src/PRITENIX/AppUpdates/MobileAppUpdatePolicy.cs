/*
 * Describes a mobile app update policy as JSON: a document holding a schema version and optional
 * Android and iOS settings, each with an enabled flag, version strings, a store link and a
 * message. A source-generated context supplies serializer metadata for the document and matches
 * property names case-insensitively.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace PRITENIX.AppUpdates;

public sealed class MobileAppUpdatePolicyDocument
{
    /// <summary>
    /// When the JSON omits this field, the property keeps its default, the current schema version
    /// from MobileAppUpdatePolicyCheck.
    /// </summary>
    [JsonPropertyName("schemaVersion")]
    public int SchemaVersion { get; init; } = MobileAppUpdatePolicyCheck.CurrentSchemaVersion;

    [JsonPropertyName("android")]
    public MobileAppUpdatePlatformPolicy? Android { get; init; }

    [JsonPropertyName("ios")]
    public MobileAppUpdatePlatformPolicy? Ios { get; init; }
}

public sealed class MobileAppUpdatePlatformPolicy
{
    [JsonPropertyName("enabled")]
    public bool Enabled { get; init; }

    [JsonPropertyName("latestVersion")]
    public string? LatestVersion { get; init; }

    [JsonPropertyName("minimumSupportedVersion")]
    public string? MinimumSupportedVersion { get; init; }

    [JsonPropertyName("storeUrl")]
    public string? StoreUrl { get; init; }

    [JsonPropertyName("message")]
    public string? Message { get; init; }
}

[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(MobileAppUpdatePolicyDocument))]
internal sealed partial class MobileAppUpdateJsonContext : JsonSerializerContext
{
}
