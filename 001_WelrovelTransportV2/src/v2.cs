using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Welrovel.Transport.V2;

/// <summary>
/// Publishes the version-specific identifiers that both transport sides exchange.
/// Keeping these values in one type prevents accidental v1/v2 namespace mixing in
/// dispatch, state, capability, and operation validation.
/// </summary>
public static class TransportV2Constants
{
    /// <summary>Major protocol generation represented by this surface.</summary>
    public const int ProtocolMajor = 2;

    /// <summary>Strict same-digit contract revision for every v2 baseline.</summary>
    public const int ContractRevision = 1;

    /// <summary>Hub Client endpoint for the inbound Server-to-Hub listener.</summary>
    public const string ClientEndpoint = "/signalr/v2/client";

    /// <summary>Hub Server endpoint for the existing outbound Welrovel Server connection.</summary>
    public const string ServerEndpoint = "/signalr/v2/server";

    /// <summary>Server-to-Hub Hello method. Cannot be advanced after authentication redirect.</summary>
    public const string ClientHelloMethod = "HelloAsync";

    /// <summary>Server-to-Hub execution method. Can be advanced after authentication redirect.</summary>
    public const string ClientExecuteMethod = "ExecuteAsync";

    /// <summary>Server-to-Hub operation reconciliation query.</summary>
    public const string ClientGetOperationMethod = "GetOperationAsync";

    /// <summary>Server-to-Hub identity refresh method kept distinct from v1 identity status refresh.</summary>
    public const string ClientRefreshIdentityMethod = "RefreshIdentityAsync";

    /// <summary>Hub-to-Server v2 notification method kept separate from the v1 Notify method.</summary>
    public const string ClientNotifyMethod = "NotifyV2";

    /// <summary>Hub-to-Server Hello method.</summary>
    public const string ServerHelloMethod = "HelloAsync";

    /// <summary>Hub-to-Server inbound dispatch acknowledgement method.</summary>
    public const string ServerAcknowledgeMethod = "AcknowledgeDispatchAsync";

    /// <summary>Hub-to-Server terminal continuation method.</summary>
    public const string ServerCompleteMethod = "CompleteOperationAsync";

    /// <summary>Hub-to-Server heartbeat method.</summary>
    public const string ServerHeartbeatMethod = "HeartbeatAsync";

    /// <summary>Server-to-Hub v2 dispatch method, separate from the v1 Dispatch(JObject).</summary>
    public const string ServerDispatchMethod = "DispatchV2";
}

/// <summary>Capability names v2 peers must accept from Hello instead of assuming another peer's surface.</summary>
public static class TransportCapabilitiesV2
{
    /// <summary>Durable command inbox with at-most-once handler side effects.</summary>
    public const string DurableInbox = "durable-inbox";
    /// <summary>Authenticated status query for dispatch and business-operation reconciliation.</summary>
    public const string OperationQuery = "operation-query";
    /// <summary>Application heartbeat capability.</summary>
    public const string Heartbeat = "heartbeat";
    /// <summary>Eight-operation Hub-to-Server notification surface under a new capability name.</summary>
    public const string Notify = "notify-v2";
    /// <summary>Server business methods must atomically commit state and attempt identity.</summary>
    public const string IdempotentBusinessCommit = "idempotent-business-commit";
}

/// <summary>The only two members allowed in the distinct v2 operation registry.</summary>
public enum TransportOperationTargetV2
{
    /// <summary>Server handles a dispatched operation; Hub applies its business Result on terminal success.</summary>
    Server,
    /// <summary>Hub handles a delivered notification intent; Server applies its business Result on terminal success.</summary>
    Hub,
}

/// <summary>
/// Stable wire state spellings. They are not .NET enum names and are deliberately
/// stored as strings in the contract package so language, database, and JSON layers
/// cannot drift independently.
/// </summary>
public static class TransportStatesV2
{
    /// <summary>Hub durably stored a new operation identity.</summary>
    public const string Accepted = "accepted";
    /// <summary>Hub has started the transport dispatch side of a terminal Server operation.</summary>
    public const string Dispatching = "dispatching";
    /// <summary>A Server has durably accepted a dispatch attempt.</summary>
    public const string ServerAccepted = "serverAccepted";
    /// <summary>The operation reached a durable terminal outcome.</summary>
    public const string Completed = "completed";
    /// <summary>A stable business or contract failure was returned.</summary>
    public const string Rejected = "rejected";
    /// <summary>A transportable delivery result is outstanding.</summary>
    public const string Pending = "pending";
    /// <summary>No acceptance or terminal result proves the effective business outcome.</summary>
    public const string OutcomeUnknown = "outcomeUnknown";

    /// <summary>Closed set used by tests, diagnostics, and database check constraints.</summary>
    public static readonly IReadOnlySet<string> All = new ReadOnlySet<string>(new HashSet<string>(
        [Accepted, Dispatching, ServerAccepted, Completed, Rejected, Pending, OutcomeUnknown], StringComparer.Ordinal));
}

/// <summary>
/// Negotiationless business operation names. Both directions validate the closed
/// registry before personal settings, response schemas, or side effects are trusted.
/// </summary>
public static class TransportOperationsV2
{
    /// <summary>Hub Client identity resolution.</summary>
    public const string IdentityResolve = "identity.resolve";
    /// <summary>Hub Client activation.</summary>
    public const string ActivationActivate = "activation.activate";
    /// <summary>Identity switch operation.</summary>
    public const string IdentitySwitch = "identity.switch";
    /// <summary>Inquiry submission operation.</summary>
    public const string InquirySubmit = "inquiry.submit";
    /// <summary>Customer order submission operation.</summary>
    public const string OrderSubmit = "order.submit";
    /// <summary>Company record lookup operation.</summary>
    public const string CompanyLookup = "company.lookup";
    /// <summary>Welrovel-oz inquiry state update operation.</summary>
    public const string InquiryOzStateSet = "inquiry.oz-state.set";
    /// <summary>Customer inquiry state update operation.</summary>
    public const string InquiryCustomerStateSet = "inquiry.customer-state.set";
    /// <summary>Welrovel-oz order state update operation.</summary>
    public const string OrderOzStateSet = "order.oz-state.set";
    /// <summary>Logistics order state update operation.</summary>
    public const string OrderLogisticsStateSet = "order.logistics-state.set";
    /// <summary>Internal company note update operation.</summary>
    public const string CompanyInternalNoteSet = "company.internal-note.set";
    /// <summary>Chat message send operation.</summary>
    public const string ChatMessageSend = "chat.message.send";
    /// <summary>Chat message delete operation.</summary>
    public const string ChatMessageDelete = "chat.message.delete";
    /// <summary>Chat thread list operation.</summary>
    public const string ChatThreadsList = "chat.threads.list";
    /// <summary>Chat thread closed-state update operation.</summary>
    public const string ChatThreadClosedSet = "chat.thread.closed.set";
    /// <summary>Chat thread read-state update operation.</summary>
    public const string ChatThreadReadSet = "chat.thread.read.set";
    /// <summary>AI question operation.</summary>
    public const string AiAsk = "ai.ask";
    /// <summary>Hub invitation send intent.</summary>
    public const string HubInvitationSend = "hub.invitation.send";
    /// <summary>File update change intent.</summary>
    public const string FileUpdatesChanged = "file-updates.changed";

    /// <summary>Complete closed operation set per direction for this v2 baseline.</summary>
    public static readonly IReadOnlySet<string> All = new ReadOnlySet<string>(new HashSet<string>(
        [IdentityResolve, ActivationActivate, IdentitySwitch, InquirySubmit, OrderSubmit, CompanyLookup,
            InquiryOzStateSet, InquiryCustomerStateSet, OrderOzStateSet, OrderLogisticsStateSet,
            CompanyInternalNoteSet, ChatMessageSend, ChatMessageDelete, ChatThreadsList,
            ChatThreadClosedSet, ChatThreadReadSet, AiAsk, HubInvitationSend, FileUpdatesChanged],
        StringComparer.Ordinal));
}

/// <summary>
/// Exact schema-version spellings. Runtime request/result payloads may stay as clear JToken
/// values; persistence layers protect them together with their matching idempotency records.
/// </summary>
public static class TransportSchemasV2
{
    /// <summary>Hub Client identity resolve request payload version.</summary>
    public const string IdentityResolveRequest = "welrovel.identity.resolve/1";
    /// <summary>Hub Client identity result payload version.</summary>
    public const string IdentityResolveResult = "welrovel.identity.result/1";
    /// <summary>Legacy AIN status alias used only by the local v1 SignalR surface.</summary>
    public const string LegacyAinStatusReturnValue = "welrovel.legacy.ain-status.return-value/1";
    /// <summary>Activation inner request payload version.</summary>
    public const string ActivationRequest = "welrovel.activation.activate/1";
    /// <summary>Identity switch inner request payload version.</summary>
    public const string IdentitySwitchRequest = "welrovel.identity.switch/1";
    /// <summary>Identity mutation result payload version.</summary>
    public const string IdentityMutationResult = "welrovel.identity.result/1";
    /// <summary>Inquiry submit inner request payload version.</summary>
    public const string InquirySubmitRequest = "welrovel.inquiry.submit/1";
    /// <summary>Inquiry submit result payload version.</summary>
    public const string InquirySubmitResult = "welrovel.inquiry.result/1";
    /// <summary>Customer order submit inner request payload version.</summary>
    public const string OrderSubmitRequest = "welrovel.order.submit/1";
    /// <summary>Customer order submit result payload version.</summary>
    public const string OrderSubmitResult = "welrovel.order.result/1";
    /// <summary>Company lookup request payload version.</summary>
    public const string CompanyLookupRequest = "welrovel.company.lookup/1";
    /// <summary>Company lookup result payload version.</summary>
    public const string CompanyLookupResult = "welrovel.company.lookup.result/1";
    /// <summary>Inquiry Welrovel-oz state update payload version.</summary>
    public const string InquiryOzStateRequest = "welrovel.inquiry.oz-state.set/1";
    /// <summary>Inquiry customer state update payload version.</summary>
    public const string InquiryCustomerStateRequest = "welrovel.inquiry.customer-state.set/1";
    /// <summary>Order Welrovel-oz state update payload version.</summary>
    public const string OrderOzStateRequest = "welrovel.order.oz-state.set/1";
    /// <summary>Order logistics state update payload version.</summary>
    public const string OrderLogisticsStateRequest = "welrovel.order.logistics-state.set/1";
    /// <summary>Company internal note update payload version.</summary>
    public const string CompanyInternalNoteRequest = "welrovel.company.internal-note.set/1";
    /// <summary>State mutation business Result payload version.</summary>
    public const string StateMutationResult = "welrovel.state.result/1";
    /// <summary>Chat message send request payload version.</summary>
    public const string ChatMessageSendRequest = "welrovel.chat.message.send/1";
    /// <summary>Chat message delete request payload version.</summary>
    public const string ChatMessageDeleteRequest = "welrovel.chat.message.delete/1";
    /// <summary>Chat threads list request payload version.</summary>
    public const string ChatThreadsListRequest = "welrovel.chat.threads.list/1";
    /// <summary>Chat thread closed-state request payload version.</summary>
    public const string ChatThreadClosedRequest = "welrovel.chat.thread.closed.set/1";
    /// <summary>Chat thread read-state request payload version.</summary>
    public const string ChatThreadReadRequest = "welrovel.chat.thread.read.set/1";
    /// <summary>Chat command business result payload version.</summary>
    public const string ChatCommandResult = "welrovel.chat.command.result/1";
    /// <summary>Chat threads business result payload version.</summary>
    public const string ChatThreadsResult = "welrovel.chat.threads.result/1";
    /// <summary>AI ask request payload version.</summary>
    public const string AiAskRequest = "welrovel.ai.ask/1";
    /// <summary>AI ask result payload version.</summary>
    public const string AiAskResult = "welrovel.ai.answer/1";
    /// <summary>Hub invitation send intent payload version.</summary>
    public const string HubInvitationRequest = "welrovel.hub.invitation.send/1";
    /// <summary>Hub invitation send Result payload version.</summary>
    public const string HubInvitationResult = "welrovel.command.result/1";
    /// <summary>File update change request payload version.</summary>
    public const string FileUpdatesChangedRequest = "welrovel.file-updates.changed/1";
    /// <summary>File update change Result payload version.</summary>
    public const string FileUpdatesChangedResult = "welrovel.command.result/1";
}
