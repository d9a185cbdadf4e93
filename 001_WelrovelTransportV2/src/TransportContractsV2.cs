/*
 * Declares the Json.NET wire contracts for the server side of a tunnel: hello, welcome, dispatch,
 * acknowledgement, completion and heartbeat frames. It also provides a static validator with one
 * Validate overload per envelope type. Required.Always makes Json.NET reject a frame when a
 * property is missing or null. The validator then checks semantic values, such as empty GUIDs,
 * blank strings, ranges and state-dependent result/error rules, and returns a list of string error
 * codes; an empty list means the frame passed. Every version check goes through two private
 * helpers that pin protocol major 2 and contract revision 1.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrovel.Transport.V2
{
    /// <summary>
    /// First server frame sent immediately after the WebSocket handshake.
    /// </summary>
    public sealed class ServerHelloV2
    {
        /// <summary>
        /// Default 2 together with ProtocolMax keeps a freshly built hello inside the only range
        /// the validator accepts, which must include 2.
        /// </summary>
        [JsonProperty(PropertyName = "protocolMin", Required = Required.Always)]
        public int ProtocolMin { get; set; } = 2;

        [JsonProperty(PropertyName = "protocolMax", Required = Required.Always)]
        public int ProtocolMax { get; set; } = 2;

        /// <summary>
        /// Only revision 1 passes ValidateProtocolRange; any other value adds
        /// contract_revision_unsupported.
        /// </summary>
        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        [JsonProperty(PropertyName = "serverId", Required = Required.Always)]
        public string ServerId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "nodeId", Required = Required.Always)]
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Guid defaults to Guid.Empty, which Required.Always does not catch, so the validator
        /// rejects it as boot_id_required; it must be set explicitly.
        /// </summary>
        [JsonProperty(PropertyName = "bootId", Required = Required.Always)]
        public Guid BootId { get; set; }

        [JsonProperty(PropertyName = "environment", Required = Required.Always)]
        public string Environment { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "appVersion", Required = Required.Always)]
        public string AppVersion { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "build", Required = Required.Always)]
        public string Build { get; set; } = string.Empty;

        /// <summary>
        /// Required.Always means the JSON must contain the array; an empty array satisfies it, and
        /// the validator does not inspect the entries.
        /// </summary>
        [JsonProperty(PropertyName = "capabilities", Required = Required.Always)]
        public IReadOnlyList<string> Capabilities { get; set; } = Array.Empty<string>();
    }

    /// <summary>
    /// Hub response to a server hello. Accepted means the tunnel may enter Operational state.
    /// </summary>
    public sealed class ServerWelcomeV2
    {
        [JsonProperty(PropertyName = "accepted", Required = Required.Always)]
        public bool Accepted { get; set; }

        /// <summary>
        /// Unlike the hello frames, which carry a min/max range, the welcome states a single major.
        /// </summary>
        [JsonProperty(PropertyName = "protocolMajor", Required = Required.Always)]
        public int ProtocolMajor { get; set; } = 2;

        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        [JsonProperty(PropertyName = "serverTimeUtc", Required = Required.Always)]
        public DateTimeOffset ServerTimeUtc { get; set; }

        /// <summary>
        /// These three ints default to 0, and no Validate overload exists for ServerWelcomeV2, so
        /// nothing here checks that they are positive.
        /// </summary>
        [JsonProperty(PropertyName = "leaseSeconds", Required = Required.Always)]
        public int LeaseSeconds { get; set; }

        [JsonProperty(PropertyName = "heartbeatSeconds", Required = Required.Always)]
        public int HeartbeatSeconds { get; set; }

        [JsonProperty(PropertyName = "maxPayloadBytes", Required = Required.Always)]
        public int MaxPayloadBytes { get; set; }

        /// <summary>
        /// NullValueHandling.Include writes "error": null explicitly when there is no error; the
        /// property is not Required, so it may also be absent on read.
        /// </summary>
        [JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Include)]
        public TransportErrorV2? Error { get; set; }
    }

    /// <summary>Hub-side context describing the already verified session and client identity.</summary>
    public sealed class InvocationContextV2
    {
        [JsonProperty(PropertyName = "sessionId", Required = Required.Always)]
        public Guid SessionId { get; set; }

        /// <summary>
        /// Must be at least 1 where it appears on request and identity frames; the dispatch
        /// validator does not check this field on the context.
        /// </summary>
        [JsonProperty(PropertyName = "sessionRevision", Required = Required.Always)]
        public long SessionRevision { get; set; }

        [JsonProperty(PropertyName = "installationId", Required = Required.Always)]
        public Guid InstallationId { get; set; }

        [JsonProperty(PropertyName = "activeId", Required = Required.Always)]
        public Guid ActiveId { get; set; }

        [JsonProperty(PropertyName = "nextId", Required = Required.Always)]
        public Guid NextId { get; set; }

        [JsonProperty(PropertyName = "serverId", Required = Required.Always)]
        public string ServerId { get; set; } = string.Empty;

        /// <summary>
        /// Nullable and written as explicit null when unset; no validator checks TenantId or
        /// CompanyId.
        /// </summary>
        [JsonProperty(PropertyName = "tenantId", NullValueHandling = NullValueHandling.Include)]
        public string? TenantId { get; set; }

        [JsonProperty(PropertyName = "companyId", NullValueHandling = NullValueHandling.Include)]
        public string? CompanyId { get; set; }

        [JsonProperty(PropertyName = "actorId", Required = Required.Always)]
        public string ActorId { get; set; } = string.Empty;

        /// <summary>
        /// Carried as a plain int; no range is enforced here.
        /// </summary>
        [JsonProperty(PropertyName = "accessLevel", Required = Required.Always)]
        public int AccessLevel { get; set; }

        [JsonProperty(PropertyName = "hubReceivedAtUtc", Required = Required.Always)]
        public DateTimeOffset HubReceivedAtUtc { get; set; }

        [JsonProperty(PropertyName = "appId", Required = Required.Always)]
        public string AppId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "appVersion", Required = Required.Always)]
        public string AppVersion { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "platform", Required = Required.Always)]
        public string Platform { get; set; } = string.Empty;
    }

    /// <summary>
    /// Tunnel-routed request from the Hub to a connected server.
    /// </summary>
    public sealed class ServerDispatchV2
    {
        [JsonProperty(PropertyName = "protocolMajor", Required = Required.Always)]
        public int ProtocolMajor { get; set; } = 2;

        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        [JsonProperty(PropertyName = "messageId", Required = Required.Always)]
        public Guid MessageId { get; set; }

        [JsonProperty(PropertyName = "operationId", Required = Required.Always)]
        public Guid OperationId { get; set; }

        /// <summary>
        /// The dispatch validator requires this to be 1 or greater, so a default 0 fails with
        /// delivery_attempt_invalid.
        /// </summary>
        [JsonProperty(PropertyName = "deliveryAttempt", Required = Required.Always)]
        public int DeliveryAttempt { get; set; }

        [JsonProperty(PropertyName = "operation", Required = Required.Always)]
        public string Operation { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "payloadSchema", Required = Required.Always)]
        public string PayloadSchema { get; set; } = string.Empty;

        /// <summary>
        /// Only checked for being non-blank; the acknowledgement carries its own PayloadHash, which
        /// is checked the same way.
        /// </summary>
        [JsonProperty(PropertyName = "payloadHash", Required = Required.Always)]
        public string PayloadHash { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to an empty JObject so a new instance never has a null payload; Required.Always
        /// also rejects a JSON null payload on deserialization.
        /// </summary>
        [JsonProperty(PropertyName = "payload", Required = Required.Always)]
        public JToken Payload { get; set; } = new JObject();

        /// <summary>
        /// The dispatch validator checks only ServerId, InstallationId, ActiveId and NextId of this
        /// context.
        /// </summary>
        [JsonProperty(PropertyName = "context", Required = Required.Always)]
        public InvocationContextV2 Context { get; set; } = new InvocationContextV2();
    }

    /// <summary>
    /// Server acknowledgement that a request was accepted or rejected.
    /// The acknowledgement is independent from the server's later operation execution result.
    /// </summary>
    public sealed class DispatchAckV2
    {
        [JsonProperty(PropertyName = "protocolMajor", Required = Required.Always)]
        public int ProtocolMajor { get; set; } = 2;

        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        [JsonProperty(PropertyName = "messageId", Required = Required.Always)]
        public Guid MessageId { get; set; }

        [JsonProperty(PropertyName = "operationId", Required = Required.Always)]
        public Guid OperationId { get; set; }

        [JsonProperty(PropertyName = "serverId", Required = Required.Always)]
        public string ServerId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "payloadHash", Required = Required.Always)]
        public string PayloadHash { get; set; } = string.Empty;

        /// <summary>
        /// When false, Error must be non-null or validation adds error_required_for_rejection; an
        /// accepted acknowledgement that carries an Error is not flagged.
        /// </summary>
        [JsonProperty(PropertyName = "accepted", Required = Required.Always)]
        public bool Accepted { get; set; }

        /// <summary>
        /// Nullable and not validated; written as explicit null when absent.
        /// </summary>
        [JsonProperty(PropertyName = "durablyStoredAtUtc", NullValueHandling = NullValueHandling.Include)]
        public DateTimeOffset? DurablyStoredAtUtc { get; set; }

        [JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Include)]
        public TransportErrorV2? Error { get; set; }
    }

    /// <summary>
    /// Separate server completion frame for a previously accepted dispatch. This is
    /// the equivalent of a correlated response and may complete later.
    /// </summary>
    public sealed class ServerCompletionV2
    {
        [JsonProperty(PropertyName = "protocolMajor", Required = Required.Always)]
        public int ProtocolMajor { get; set; } = 2;

        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        /// <summary>
        /// Each new instance gets a fresh GUID; deserialization replaces it with the wire value,
        /// which Required.Always forces to be present.
        /// </summary>
        [JsonProperty(PropertyName = "responseMessageId", Required = Required.Always)]
        public Guid ResponseMessageId { get; set; } = Guid.NewGuid();

        [JsonProperty(PropertyName = "requestMessageId", Required = Required.Always)]
        public Guid RequestMessageId { get; set; }

        [JsonProperty(PropertyName = "operationId", Required = Required.Always)]
        public Guid OperationId { get; set; }

        [JsonProperty(PropertyName = "serverId", Required = Required.Always)]
        public string ServerId { get; set; } = string.Empty;

        /// <summary>
        /// Must be exactly one of completed, rejected, pending or outcomeUnknown, compared
        /// case-sensitively; the default of completed also demands a result and schema.
        /// </summary>
        [JsonProperty(PropertyName = "state", Required = Required.Always)]
        public string State { get; set; } = "completed";

        /// <summary>
        /// The default DateTimeOffset value fails with completed_at_required, so a sender must
        /// stamp it.
        /// </summary>
        [JsonProperty(PropertyName = "completedAtUtc", Required = Required.Always)]
        public DateTimeOffset CompletedAtUtc { get; set; }

        /// <summary>
        /// Schema and Result are required only for completed and must be blank or null for every
        /// other state.
        /// </summary>
        [JsonProperty(PropertyName = "resultSchema", NullValueHandling = NullValueHandling.Include)]
        public string? ResultSchema { get; set; }

        [JsonProperty(PropertyName = "result", NullValueHandling = NullValueHandling.Include)]
        public JToken? Result { get; set; }

        [JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Include)]
        public TransportErrorV2? Error { get; set; }
    }

    /// <summary>Server heartbeat with self-reported health.</summary>
    public sealed class ServerHeartbeatV2
    {
        [JsonProperty(PropertyName = "protocolMajor", Required = Required.Always)]
        public int ProtocolMajor { get; set; } = 2;

        [JsonProperty(PropertyName = "contractRevision", Required = Required.Always)]
        public int ContractRevision { get; set; } = 1;

        [JsonProperty(PropertyName = "serverId", Required = Required.Always)]
        public string ServerId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "nodeId", Required = Required.Always)]
        public string NodeId { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "bootId", Required = Required.Always)]
        public Guid BootId { get; set; }

        [JsonProperty(PropertyName = "sentAtUtc", Required = Required.Always)]
        public DateTimeOffset SentAtUtc { get; set; }

        /// <summary>
        /// Both counters are longs and must be non-negative; zero passes.
        /// </summary>
        [JsonProperty(PropertyName = "processUptimeSeconds", Required = Required.Always)]
        public long ProcessUptimeSeconds { get; set; }

        [JsonProperty(PropertyName = "pendingInboxCount", Required = Required.Always)]
        public long PendingInboxCount { get; set; }

        /// <summary>
        /// At most 128 entries, each key non-blank and at most 128 characters, each value finite;
        /// the ordinal comparer applies to this default instance.
        /// </summary>
        [JsonProperty(PropertyName = "metrics", Required = Required.Always)]
        public IReadOnlyDictionary<string, double> Metrics { get; set; } =
            new Dictionary<string, double>(StringComparer.Ordinal);
    }

    public static class TransportContractValidator
    {
        /// <summary>
        /// Checks a client hello: the protocol range must include 2 and the revision must be 1, the
        /// app fields must be non-blank, and all three GUIDs must be non-empty.
        /// </summary>
        public static IReadOnlyList<string> Validate(ClientHelloV2 hello)
        {
            // Errors accumulate instead of throwing, so one call reports every failing rule at
            // once.
            var errors = new List<string>();
            // A null frame returns a single code immediately, which keeps the checks below from
            // dereferencing null.
            if (hello is null) { errors.Add("hello_required"); return errors; }
            ValidateProtocolRange(hello.ProtocolMin, hello.ProtocolMax, hello.ContractRevision, errors);
            if (string.IsNullOrWhiteSpace(hello.AppId)) errors.Add("app_id_required");
            if (string.IsNullOrWhiteSpace(hello.AppVersion)) errors.Add("app_version_required");
            if (string.IsNullOrWhiteSpace(hello.Platform)) errors.Add("platform_required");
            if (hello.InstallationId == Guid.Empty) errors.Add("installation_id_required");
            if (hello.ActiveId == Guid.Empty) errors.Add("active_id_required");
            if (hello.NextId == Guid.Empty) errors.Add("next_id_required");
            return errors;
        }

        /// <summary>
        /// Identity frames use the single-major check, so the major must be exactly 2, not a range.
        /// </summary>
        public static IReadOnlyList<string> Validate(ClientIdentityV2 identity)
        {
            var errors = new List<string>();
            if (identity is null) { errors.Add("identity_required"); return errors; }
            ValidateWireVersion(identity.ProtocolMajor, identity.ContractRevision, errors);
            if (identity.SessionId == Guid.Empty) errors.Add("session_id_required");
            // Zero and negative revisions fail; 1 is the lowest accepted value.
            if (identity.SessionRevision < 1) errors.Add("session_revision_invalid");
            if (identity.InstallationId == Guid.Empty) errors.Add("installation_id_required");
            if (identity.ActiveId == Guid.Empty) errors.Add("active_id_required");
            if (identity.NextId == Guid.Empty) errors.Add("next_id_required");
            // Reason is required to be non-blank, though its content is not constrained.
            if (string.IsNullOrWhiteSpace(identity.Reason)) errors.Add("reason_required");
            return errors;
        }

        public static IReadOnlyList<string> Validate(ServerHelloV2 hello)
        {
            var errors = new List<string>();
            if (hello is null) { errors.Add("hello_required"); return errors; }
            ValidateProtocolRange(hello.ProtocolMin, hello.ProtocolMax, hello.ContractRevision, errors);
            if (string.IsNullOrWhiteSpace(hello.ServerId)) errors.Add("server_id_required");
            if (string.IsNullOrWhiteSpace(hello.NodeId)) errors.Add("node_id_required");
            if (hello.BootId == Guid.Empty) errors.Add("boot_id_required");
            if (string.IsNullOrWhiteSpace(hello.Environment)) errors.Add("environment_required");
            if (string.IsNullOrWhiteSpace(hello.AppVersion)) errors.Add("app_version_required");
            return errors;
        }

        /// <summary>
        /// Validates a request envelope, including its operation name and a payload schema
        /// cross-checked against the operation catalog.
        /// </summary>
        public static IReadOnlyList<string> Validate(RequestEnvelopeV2 request)
        {
            var errors = new List<string>();
            if (request is null) { errors.Add("request_required"); return errors; }
            ValidateWireVersion(request.ProtocolMajor, request.ContractRevision, errors);
            if (request.SessionId == Guid.Empty) errors.Add("session_id_required");
            if (request.SessionRevision < 1) errors.Add("session_revision_invalid");
            if (request.MessageId == Guid.Empty) errors.Add("message_id_required");
            if (request.OperationId == Guid.Empty) errors.Add("operation_id_required");
            // An operation absent from TransportOperationsV2.All adds operation_unknown; the
            // schema check below still runs.
            if (!TransportOperationsV2.All.Contains(request.Operation)) errors.Add("operation_unknown");
            // A blank schema reports only payload_schema_required, because the else-if skips the
            // catalog lookup.
            if (string.IsNullOrWhiteSpace(request.PayloadSchema)) errors.Add("payload_schema_required");
            else if (TransportOperationCatalogV2.TryGet(request.Operation, out var descriptor)
                && !string.Equals(request.PayloadSchema, descriptor.PayloadSchema, StringComparison.Ordinal))
                errors.Add("payload_schema_unsupported");
            // A timestamp left at its default value counts as missing.
            if (request.CreatedAtUtc == default) errors.Add("created_at_required");
            if (request.Payload is null) errors.Add("payload_required");
            return errors;
        }

        /// <summary>
        /// Same operation and schema rules as the request overload, plus delivery attempt, payload
        /// hash and context checks.
        /// </summary>
        public static IReadOnlyList<string> Validate(ServerDispatchV2 dispatch)
        {
            var errors = new List<string>();
            if (dispatch is null) { errors.Add("dispatch_required"); return errors; }
            ValidateWireVersion(dispatch.ProtocolMajor, dispatch.ContractRevision, errors);
            if (dispatch.MessageId == Guid.Empty) errors.Add("message_id_required");
            if (dispatch.OperationId == Guid.Empty) errors.Add("operation_id_required");
            if (dispatch.DeliveryAttempt < 1) errors.Add("delivery_attempt_invalid");
            if (!TransportOperationsV2.All.Contains(dispatch.Operation)) errors.Add("operation_unknown");
            if (string.IsNullOrWhiteSpace(dispatch.PayloadSchema)) errors.Add("payload_schema_required");
            else if (TransportOperationCatalogV2.TryGet(dispatch.Operation, out var descriptor)
                && !string.Equals(dispatch.PayloadSchema, descriptor.PayloadSchema, StringComparison.Ordinal))
                errors.Add("payload_schema_unsupported");
            if (string.IsNullOrWhiteSpace(dispatch.PayloadHash)) errors.Add("payload_hash_required");
            if (dispatch.Payload is null) errors.Add("payload_required");
            // Context is checked for null before its members are read; when null, none of the four
            // context errors can appear.
            if (dispatch.Context is null)
            {
                errors.Add("context_required");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(dispatch.Context.ServerId)) errors.Add("server_id_required");
                if (dispatch.Context.InstallationId == Guid.Empty) errors.Add("installation_id_required");
                if (dispatch.Context.ActiveId == Guid.Empty) errors.Add("active_id_required");
                if (dispatch.Context.NextId == Guid.Empty) errors.Add("next_id_required");
            }
            return errors;
        }

        /// <summary>
        /// Acknowledgement rules: identifiers and echoed payload hash must be present, and a
        /// rejection must explain itself through Error.
        /// </summary>
        public static IReadOnlyList<string> Validate(DispatchAckV2 acknowledgement)
        {
            var errors = new List<string>();
            if (acknowledgement is null) { errors.Add("acknowledgement_required"); return errors; }
            ValidateWireVersion(acknowledgement.ProtocolMajor, acknowledgement.ContractRevision, errors);
            if (acknowledgement.MessageId == Guid.Empty) errors.Add("message_id_required");
            if (acknowledgement.OperationId == Guid.Empty) errors.Add("operation_id_required");
            if (string.IsNullOrWhiteSpace(acknowledgement.ServerId)) errors.Add("server_id_required");
            if (string.IsNullOrWhiteSpace(acknowledgement.PayloadHash)) errors.Add("payload_hash_required");
            if (!acknowledgement.Accepted && acknowledgement.Error is null) errors.Add("error_required_for_rejection");
            return errors;
        }

        /// <summary>
        /// Completion rules: a whitelisted state, identifiers and timestamp, then a state-dependent
        /// split between result and error.
        /// </summary>
        public static IReadOnlyList<string> Validate(ServerCompletionV2 completion)
        {
            var errors = new List<string>();
            if (completion is null) { errors.Add("completion_required"); return errors; }
            ValidateWireVersion(completion.ProtocolMajor, completion.ContractRevision, errors);
            if (completion.RequestMessageId == Guid.Empty) errors.Add("request_message_id_required");
            if (completion.ResponseMessageId == Guid.Empty) errors.Add("response_message_id_required");
            if (completion.OperationId == Guid.Empty) errors.Add("operation_id_required");
            if (string.IsNullOrWhiteSpace(completion.ServerId)) errors.Add("server_id_required");
            // A null State fails the constant pattern too, so it reports completion_state_invalid;
            // an unrecognised state then falls into the non-completed branch below.
            if (completion.State is not ("completed" or "rejected" or "pending" or "outcomeUnknown")) errors.Add("completion_state_invalid");
            if (completion.CompletedAtUtc == default) errors.Add("completed_at_required");
            // The or-pattern binds before &&, so this reads as (rejected or outcomeUnknown) and no
            // error; pending needs no error.
            if (completion.State is "rejected" or "outcomeUnknown" && completion.Error is null) errors.Add("error_required_for_state");
            if (completion.State == "completed")
            {
                if (string.IsNullOrWhiteSpace(completion.ResultSchema)) errors.Add("result_schema_required_for_completed");
                // A C# null and a JSON null token both count as a missing result.
                if (completion.Result is null || completion.Result.Type == JTokenType.Null) errors.Add("result_required_for_completed");
                if (completion.Error is not null) errors.Add("error_not_allowed_for_completed");
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(completion.ResultSchema)) errors.Add("result_schema_not_allowed_for_state");
                // A JSON null token is tolerated for non-completed states, matching the
                // missing-result rule above.
                if (completion.Result is not null && completion.Result.Type != JTokenType.Null) errors.Add("result_not_allowed_for_state");
            }
            return errors;
        }

        /// <summary>
        /// Runs every base completion check first, then, only for completed frames, requires
        /// ResultSchema to equal the expected schema ordinally. For example, "a" against expected
        /// "A" adds result_schema_unsupported.
        /// </summary>
        public static IReadOnlyList<string> Validate(ServerCompletionV2 completion, string expectedResultSchema)
        {
            var errors = Validate(completion).ToList();
            // The null guard matters because the base call already returned completion_required
            // for null and this step would otherwise dereference it.
            if (completion is not null
                && completion.State == "completed"
                && !string.Equals(completion.ResultSchema, expectedResultSchema, StringComparison.Ordinal))
            {
                errors.Add("result_schema_unsupported");
            }
            return errors;
        }

        /// <summary>
        /// Heartbeat rules: identity fields, timestamp, non-negative counters and bounded metrics.
        /// </summary>
        public static IReadOnlyList<string> Validate(ServerHeartbeatV2 heartbeat)
        {
            var errors = new List<string>();
            if (heartbeat is null) { errors.Add("heartbeat_required"); return errors; }
            ValidateWireVersion(heartbeat.ProtocolMajor, heartbeat.ContractRevision, errors);
            if (string.IsNullOrWhiteSpace(heartbeat.ServerId)) errors.Add("server_id_required");
            if (string.IsNullOrWhiteSpace(heartbeat.NodeId)) errors.Add("node_id_required");
            if (heartbeat.BootId == Guid.Empty) errors.Add("boot_id_required");
            if (heartbeat.SentAtUtc == default) errors.Add("sent_at_required");
            if (heartbeat.ProcessUptimeSeconds < 0) errors.Add("process_uptime_invalid");
            if (heartbeat.PendingInboxCount < 0) errors.Add("pending_inbox_count_invalid");
            // The null test short-circuits before Count and Any are evaluated. Any flags the whole
            // map on its first bad entry: 129 entries, a 129-character key, or a NaN or infinite
            // value each yield a single metrics_invalid.
            if (heartbeat.Metrics is null || heartbeat.Metrics.Count > 128
                || heartbeat.Metrics.Any(metric => string.IsNullOrWhiteSpace(metric.Key)
                    || metric.Key.Length > 128
                    || !double.IsFinite(metric.Value)))
                errors.Add("metrics_invalid");
            return errors;
        }

        /// <summary>
        /// Checks a response envelope. The expected schema is optional and is compared only when it
        /// is non-blank and the state is completed.
        /// </summary>
        public static IReadOnlyList<string> Validate(ResponseEnvelopeV2 response, string? expectedResultSchema = null)
        {
            var errors = new List<string>();
            if (response is null) { errors.Add("response_required"); return errors; }
            ValidateWireVersion(response.ProtocolMajor, response.ContractRevision, errors);
            if (response.OperationId == Guid.Empty) errors.Add("operation_id_required");
            if (response.ResponseMessageId == Guid.Empty) errors.Add("response_message_id_required");
            // State must be one of TransportStatesV2.All; the finality and result rules below key
            // off the literal state strings.
            if (!TransportStatesV2.All.Contains(response.State)) errors.Add("response_state_invalid");
            if (string.IsNullOrWhiteSpace(response.HubReceiptId)) errors.Add("hub_receipt_id_required");
            if (response.AcceptedAtUtc == default) errors.Add("accepted_at_required");

            // IsFinal must be true exactly for completed or rejected. For example, outcomeUnknown
            // with IsFinal true, or completed with IsFinal false, each add
            // response_finality_invalid.
            var expectedFinal = response.State is "completed" or "rejected";
            if (response.IsFinal != expectedFinal) errors.Add("response_finality_invalid");

            if (response.State == "completed")
            {
                if (string.IsNullOrWhiteSpace(response.ResultSchema)) errors.Add("result_schema_required_for_completed");
                // Skipped when no expected schema is supplied, so a caller passing null only gets
                // the presence check.
                if (!string.IsNullOrWhiteSpace(expectedResultSchema)
                    && !string.Equals(response.ResultSchema, expectedResultSchema, StringComparison.Ordinal))
                {
                    errors.Add("result_schema_unsupported");
                }
                if (response.Result is null || response.Result.Type == JTokenType.Null) errors.Add("result_required_for_completed");
                if (response.Error is not null) errors.Add("error_not_allowed_for_completed");
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(response.ResultSchema)) errors.Add("result_schema_not_allowed_for_state");
                if (response.Result is not null && response.Result.Type != JTokenType.Null)
                    errors.Add("result_not_allowed_for_state");
                // Unlike completion frames, the error requirement is checked only in the
                // non-completed branch; it covers rejected and outcomeUnknown but not pending.
                if (response.State is "rejected" or "outcomeUnknown" && response.Error is null)
                {
                    errors.Add("error_required_for_state");
                }
            }
            return errors;
        }

        /// <summary>
        /// Event envelopes need only a non-empty id, non-blank name and schema, a set timestamp and
        /// a payload; the event name is not checked against any list.
        /// </summary>
        public static IReadOnlyList<string> Validate(EventEnvelopeV2 message)
        {
            var errors = new List<string>();
            if (message is null) { errors.Add("event_required"); return errors; }
            ValidateWireVersion(message.ProtocolMajor, message.ContractRevision, errors);
            if (message.EventId == Guid.Empty) errors.Add("event_id_required");
            if (string.IsNullOrWhiteSpace(message.Event)) errors.Add("event_name_required");
            if (string.IsNullOrWhiteSpace(message.PayloadSchema)) errors.Add("payload_schema_required");
            if (message.CreatedAtUtc == default) errors.Add("created_at_required");
            if (message.Payload is null) errors.Add("payload_required");
            return errors;
        }

        /// <summary>
        /// Accepts a range only if protocolMin is at least 1, protocolMax is not below it, and the
        /// range contains 2. For example, (1,3) passes, (1,1) fails because 2 is outside it, and
        /// (3,2) fails on ordering. Either failure adds the same single code.
        /// </summary>
        private static void ValidateProtocolRange(int protocolMin, int protocolMax, int contractRevision, ICollection<string> errors)
        {
            if (protocolMin < 1 || protocolMax < protocolMin
                || !(protocolMin <= 2 && 2 <= protocolMax))
                errors.Add("protocol_range_unsupported");
            // The pattern accepts only the value 1.
            if (contractRevision is < 1 or > 1)
                errors.Add("contract_revision_unsupported");
        }

        /// <summary>
        /// Frames other than hellos carry one major instead of a range, so this requires exact
        /// equality with 2 and reports the same revision code as the range check.
        /// </summary>
        private static void ValidateWireVersion(int protocolMajor, int contractRevision, ICollection<string> errors)
        {
            if (protocolMajor != 2) errors.Add("protocol_major_unsupported");
            if (contractRevision is < 1 or > 1)
                errors.Add("contract_revision_unsupported");
        }
    }
}
