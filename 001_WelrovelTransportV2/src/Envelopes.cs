using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welrovel.Transport.V2;

/// <summary>
/// First client message on the clean-cut transport session.
/// </summary>
public sealed class ClientHelloV2
{
    /// <summary>
    /// Required.Always makes deserialization throw when the key is absent, so older clients cannot
    /// rely on the default of 2; the default only applies when this side constructs the object.
    /// </summary>
    [JsonProperty("protocolMin", Required = Required.Always)]
    public int ProtocolMin { get; set; } = 2;

    [JsonProperty("protocolMax", Required = Required.Always)]
    public int ProtocolMax { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    [JsonProperty("installationId", Required = Required.Always)]
    public Guid InstallationId { get; set; }

    [JsonProperty("activeId", Required = Required.Always)]
    public Guid ActiveId { get; set; }

    [JsonProperty("nextId", Required = Required.Always)]
    public Guid NextId { get; set; }

    /// <summary>
    /// The key is always written, with JSON null when no account is chosen, so the receiver can
    /// tell "no selection" apart from a missing field.
    /// </summary>
    [JsonProperty("selectedAccountKey", NullValueHandling = NullValueHandling.Include)]
    public string? SelectedAccountKey { get; set; }

    [JsonProperty("appId", Required = Required.Always)]
    public string AppId { get; set; } = string.Empty;

    [JsonProperty("appVersion", Required = Required.Always)]
    public string AppVersion { get; set; } = string.Empty;

    [JsonProperty("build", Required = Required.Always)]
    public string Build { get; set; } = string.Empty;

    [JsonProperty("platform", Required = Required.Always)]
    public string Platform { get; set; } = string.Empty;

    /// <summary>
    /// An empty array satisfies Required.Always; only a missing key or an explicit null is
    /// rejected.
    /// </summary>
    [JsonProperty("capabilities", Required = Required.Always)]
    public IReadOnlyList<string> Capabilities { get; set; } = Array.Empty<string>();
}

/// <summary>
/// First server response.
/// </summary>
public sealed class ClientWelcomeV2
{
    /// <summary>
    /// When this is false, the session fields below still have to be present because they are
    /// Required.Always, so a rejection carries placeholder values (for example Guid.Empty and 0)
    /// with the reason in Error.
    /// </summary>
    [JsonProperty("accepted", Required = Required.Always)]
    public bool Accepted { get; set; }

    [JsonProperty("sessionId", Required = Required.Always)]
    public Guid SessionId { get; set; }

    [JsonProperty("sessionRevision", Required = Required.Always)]
    public long SessionRevision { get; set; }

    /// <summary>
    /// Nullable and always emitted; a client should treat null as "no token issued" rather than as
    /// a missing field.
    /// </summary>
    [JsonProperty("sessionToken", NullValueHandling = NullValueHandling.Include)]
    public string? SessionToken { get; set; }

    [JsonProperty("sessionExpiresAtUtc", NullValueHandling = NullValueHandling.Include)]
    public DateTimeOffset? SessionExpiresAtUtc { get; set; }

    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    [JsonProperty("serverTimeUtc", Required = Required.Always)]
    public DateTimeOffset ServerTimeUtc { get; set; }

    /// <summary>
    /// This is the session-wide ceiling announced to the client; each operation's descriptor
    /// carries its own MaxPayloadBytes, which is at most 1 MiB in the catalog.
    /// </summary>
    [JsonProperty("maxPayloadBytes", Required = Required.Always)]
    public int MaxPayloadBytes { get; set; }

    [JsonProperty("heartbeatSeconds", Required = Required.Always)]
    public int HeartbeatSeconds { get; set; }

    [JsonProperty("identity", NullValueHandling = NullValueHandling.Include)]
    public VerifiedIdentityV2? Identity { get; set; }

    [JsonProperty("bootstrapSchema", NullValueHandling = NullValueHandling.Include)]
    public string? BootstrapSchema { get; set; }

    /// <summary>
    /// Opaque JSON whose shape is named by BootstrapSchema, so the two are expected to be read
    /// together.
    /// </summary>
    [JsonProperty("bootstrap", NullValueHandling = NullValueHandling.Include)]
    public JToken? Bootstrap { get; set; }

    [JsonProperty("error", NullValueHandling = NullValueHandling.Include)]
    public TransportErrorV2? Error { get; set; }
}

/// <summary>
/// Client request for a new identity chain and a fresh v2 session.
/// </summary>
public sealed class ClientIdentityV2
{
    [JsonProperty("sessionId", Required = Required.Always)]
    public Guid SessionId { get; set; }

    /// <summary>
    /// Revision is echoed back with the session id, so a request can be matched against the session
    /// revision the server last issued.
    /// </summary>
    [JsonProperty("sessionRevision", Required = Required.Always)]
    public long SessionRevision { get; set; }

    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    [JsonProperty("installationId", Required = Required.Always)]
    public Guid InstallationId { get; set; }

    [JsonProperty("activeId", Required = Required.Always)]
    public Guid ActiveId { get; set; }

    [JsonProperty("nextId", Required = Required.Always)]
    public Guid NextId { get; set; }

    /// <summary>
    /// A required string, but an empty value still passes deserialization; meaning is left to the
    /// receiver.
    /// </summary>
    [JsonProperty("reason", Required = Required.Always)]
    public string Reason { get; set; } = string.Empty;
}

/// <summary>
/// Identity as established by the server; tenant and company can be null, while actor id and access
/// level are always present.
/// </summary>
public sealed class VerifiedIdentityV2
{
    [JsonProperty("actorId", Required = Required.Always)]
    public string ActorId { get; set; } = string.Empty;

    [JsonProperty("tenantId", NullValueHandling = NullValueHandling.Include)]
    public string? TenantId { get; set; }

    [JsonProperty("companyId", NullValueHandling = NullValueHandling.Include)]
    public string? CompanyId { get; set; }

    [JsonProperty("accessLevel", Required = Required.Always)]
    public int AccessLevel { get; set; }

    [JsonProperty("isAnonymous", Required = Required.Always)]
    public bool IsAnonymous { get; set; }
}

/// <summary>
/// Carries the same three identifiers as the hello and identity messages, without session fields,
/// for the server-only identity.resolve operation.
/// </summary>
public sealed class IdentityResolutionRequestV2
{
    [JsonProperty("installationId", Required = Required.Always)]
    public Guid InstallationId { get; set; }

    [JsonProperty("activeId", Required = Required.Always)]
    public Guid ActiveId { get; set; }

    [JsonProperty("nextId", Required = Required.Always)]
    public Guid NextId { get; set; }

    [JsonProperty("appVersion", Required = Required.Always)]
    public string AppVersion { get; set; } = string.Empty;
}

/// <summary>
/// Has the same accepted/identity/bootstrap/error shape as ClientWelcomeV2 minus session data, so
/// both can be handled by one code path.
/// </summary>
public sealed class IdentityResolutionResultV2
{
    [JsonProperty("accepted", Required = Required.Always)]
    public bool Accepted { get; set; }

    [JsonProperty("identity", NullValueHandling = NullValueHandling.Include)]
    public VerifiedIdentityV2? Identity { get; set; }

    [JsonProperty("bootstrapSchema", NullValueHandling = NullValueHandling.Include)]
    public string? BootstrapSchema { get; set; }

    [JsonProperty("bootstrap", NullValueHandling = NullValueHandling.Include)]
    public JToken? Bootstrap { get; set; }

    [JsonProperty("error", NullValueHandling = NullValueHandling.Include)]
    public TransportErrorV2? Error { get; set; }
}

/// <summary>
/// Additive v2 request envelope. The catalog descriptor defines whether a transport delegates this operation.
/// </summary>
public sealed class RequestEnvelopeV2
{
    [JsonProperty("sessionId", Required = Required.Always)]
    public Guid SessionId { get; set; }

    [JsonProperty("sessionRevision", Required = Required.Always)]
    public long SessionRevision { get; set; }

    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    /// <summary>
    /// MessageId identifies this frame, and OperationId is the idempotency key; a replay reuses
    /// OperationId with a new MessageId.
    /// </summary>
    [JsonProperty("messageId", Required = Required.Always)]
    public Guid MessageId { get; set; }

    [JsonProperty("operationId", Required = Required.Always)]
    public Guid OperationId { get; set; }

    [JsonProperty("createdAtUtc", Required = Required.Always)]
    public DateTimeOffset CreatedAtUtc { get; set; }

    /// <summary>
    /// Nullable and always written; a null means no trace context was propagated.
    /// </summary>
    [JsonProperty("traceParent", NullValueHandling = NullValueHandling.Include)]
    public string? TraceParent { get; set; }

    /// <summary>
    /// Expected to match a key in TransportOperationCatalogV2.ByOperation, which is looked up with
    /// ordinal, case-sensitive comparison.
    /// </summary>
    [JsonProperty("operation", Required = Required.Always)]
    public string Operation { get; set; } = string.Empty;

    /// <summary>
    /// Expected to equal the descriptor's PayloadSchema for Operation, for example
    /// "welrovel.order.submit/1".
    /// </summary>
    [JsonProperty("payloadSchema", Required = Required.Always)]
    public string PayloadSchema { get; set; } = string.Empty;

    /// <summary>
    /// A JSON null token satisfies Required.Always here, so an empty payload has to be checked by
    /// the handler.
    /// </summary>
    [JsonProperty("payload", Required = Required.Always)]
    public JToken Payload { get; set; } = new JObject();
}

public sealed class ResponseEnvelopeV2
{
    /// <summary>
    /// A new Guid is generated whenever this object is constructed; deserialization overwrites it
    /// with the value on the wire.
    /// </summary>
    [JsonProperty("responseMessageId", Required = Required.Always)]
    public Guid ResponseMessageId { get; set; } = Guid.NewGuid();

    /// <summary>
    /// Server-owned idempotency identity. For retrieval frames this is the query operation id,
    /// while <see cref="RequestMessageId"/> identifies the frame that owns the response.
    /// </summary>
    [JsonProperty("operationId", Required = Required.Always)]
    public Guid OperationId { get; set; }

    [JsonProperty("requestMessageId", NullValueHandling = NullValueHandling.Include)]
    public Guid? RequestMessageId { get; set; }

    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    /// <summary>
    /// A free-form string that starts as "pending"; IsFinal, not this value, tells whether more
    /// frames can follow.
    /// </summary>
    [JsonProperty("state", Required = Required.Always)]
    public string State { get; set; } = "pending";

    [JsonProperty("isFinal", Required = Required.Always)]
    public bool IsFinal { get; set; }

    [JsonProperty("acceptedAtUtc", Required = Required.Always)]
    public DateTimeOffset AcceptedAtUtc { get; set; }

    [JsonProperty("completedAtUtc", NullValueHandling = NullValueHandling.Include)]
    public DateTimeOffset? CompletedAtUtc { get; set; }

    /// <summary>
    /// Required, but it defaults to an empty string for responses that were not routed through the
    /// hub.
    /// </summary>
    [JsonProperty("hubReceiptId", Required = Required.Always)]
    public string HubReceiptId { get; set; } = string.Empty;

    [JsonProperty("resultSchema", NullValueHandling = NullValueHandling.Include)]
    public string? ResultSchema { get; set; }

    [JsonProperty("result", NullValueHandling = NullValueHandling.Include)]
    public JToken? Result { get; set; }

    [JsonProperty("error", NullValueHandling = NullValueHandling.Include)]
    public TransportErrorV2? Error { get; set; }

    /// <summary>
    /// Nullable hint in seconds; null means no delay was advised.
    /// </summary>
    [JsonProperty("retryAfterSeconds", NullValueHandling = NullValueHandling.Include)]
    public int? RetryAfterSeconds { get; set; }
}

/// <summary>
/// Authenticated retrieval of the durable state for a previously supplied idempotency operation id.
/// </summary>
public sealed class OperationQueryV2
{
    /// <summary>
    /// Only operationId identifies the target; session fields scope the query to the session that
    /// is making it.
    /// </summary>
    [JsonProperty("sessionId", Required = Required.Always)]
    public Guid SessionId { get; set; }

    [JsonProperty("sessionRevision", Required = Required.Always)]
    public long SessionRevision { get; set; }

    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    [JsonProperty("operationId", Required = Required.Always)]
    public Guid OperationId { get; set; }
}

public sealed class EventEnvelopeV2
{
    [JsonProperty("protocolMajor", Required = Required.Always)]
    public int ProtocolMajor { get; set; } = 2;

    [JsonProperty("contractRevision", Required = Required.Always)]
    public int ContractRevision { get; set; } = 1;

    /// <summary>
    /// Like the response id, a Guid is generated on construction and replaced when the object is
    /// deserialized.
    /// </summary>
    [JsonProperty("eventId", Required = Required.Always)]
    public Guid EventId { get; set; } = Guid.NewGuid();

    [JsonProperty("event", Required = Required.Always)]
    public string Event { get; set; } = string.Empty;

    [JsonProperty("payloadSchema", Required = Required.Always)]
    public string PayloadSchema { get; set; } = string.Empty;

    [JsonProperty("createdAtUtc", Required = Required.Always)]
    public DateTimeOffset CreatedAtUtc { get; set; }

    [JsonProperty("payload", Required = Required.Always)]
    public JToken Payload { get; set; } = new JObject();
}

public sealed class TransportErrorV2
{
    /// <summary>
    /// Error code and message are always present; Retryable alone says whether the same operation
    /// may be sent again.
    /// </summary>
    [JsonProperty("code", Required = Required.Always)]
    public string Code { get; set; } = string.Empty;

    [JsonProperty("message", Required = Required.Always)]
    public string Message { get; set; } = string.Empty;

    [JsonProperty("retryable", Required = Required.Always)]
    public bool Retryable { get; set; }
}
