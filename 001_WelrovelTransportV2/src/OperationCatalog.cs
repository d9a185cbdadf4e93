using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Welrovel.Transport.V2;

/// <summary>
/// Closed, concrete operation registry. This is a set of business operations, never a generic dispatcher.
/// </summary>
public sealed record TransportOperationDescriptorV2(
    string Operation,
    string PayloadSchema,
    string ResultSchema,
    TransportOperationTargetV2 Target,
    bool ClientMayInvoke,
    bool IsMutation,
    bool SafeAutomaticReplay,
    int MaxPayloadBytes);

/// <summary>
/// A fixed table built once at type initialization; a duplicate Operation key makes ToDictionary
/// throw, which fails the whole type.
/// </summary>
public static class TransportOperationCatalogV2
{
    /// <summary>
    /// 1 MiB (1,048,576 bytes) for the submit operations, which can carry larger payloads.
    /// </summary>
    private const int StandardMax = 1024 * 1024;
    /// <summary>
    /// 64 KiB (65,536 bytes) for everything else.
    /// </summary>
    private const int SmallMax = 64 * 1024;

    /// <summary>
    /// A lookup in ByOperation, which uses ordinal comparison, so "Order.Submit" is not found;
    /// unknown names return false with descriptor set to null.
    /// </summary>
    public static bool TryGet(string operation, out TransportOperationDescriptorV2 descriptor)
        => ByOperation.TryGetValue(operation, out descriptor!);

    private static TransportOperationDescriptorV2 Server(
        string operation,
        string payloadSchema,
        string resultSchema,
        bool clientMayInvoke,
        bool mutation,
        bool safeReplay,
        int maxPayloadBytes)
        => new(operation, payloadSchema, resultSchema, TransportOperationTargetV2.Server, clientMayInvoke, mutation, safeReplay, maxPayloadBytes);

    private static TransportOperationDescriptorV2 Hub(
        string operation,
        string payloadSchema,
        string resultSchema,
        bool clientMayInvoke,
        bool mutation,
        bool safeReplay,
        int maxPayloadBytes)
        => new(operation, payloadSchema, resultSchema, TransportOperationTargetV2.Hub, clientMayInvoke, mutation, safeReplay, maxPayloadBytes);

    /// <summary>
    /// This field is declared after the private constants but before nothing that depends on it, so
    /// static initialization order is safe as written; moving another static field that reads it
    /// above it would see null.
    /// </summary>
    public static readonly IReadOnlyDictionary<string, TransportOperationDescriptorV2> ByOperation =
        new ReadOnlyDictionary<string, TransportOperationDescriptorV2>(new[]
        {
            Server("identity.resolve", "welrovel.identity.resolve/1", "welrovel.identity.result/1", false, true, false, SmallMax),
            Server("activation.activate", "welrovel.activation.activate/1", "welrovel.identity.result/1", true, true, false, SmallMax),
            Server("identity.switch", "welrovel.identity.switch/1", "welrovel.identity.result/1", true, true, false, SmallMax),
            Server("inquiry.submit", "welrovel.inquiry.submit/1", "welrovel.inquiry.result/1", true, true, true, StandardMax),
            Server("order.submit", "welrovel.order.submit/1", "welrovel.order.result/1", true, true, true, StandardMax),
            Hub("company.lookup", "welrovel.company.lookup/1", "welrovel.company.lookup.result/1", true, false, true, SmallMax),
            Server("inquiry.oz-state.set", "welrovel.inquiry.oz-state.set/1", "welrovel.state.result/1", true, true, false, SmallMax),
            Server("inquiry.customer-state.set", "welrovel.inquiry.customer-state.set/1", "welrovel.state.result/1", true, true, false, SmallMax),
            Server("order.oz-state.set", "welrovel.order.oz-state.set/1", "welrovel.state.result/1", true, true, false, SmallMax),
            Server("order.logistics-state.set", "welrovel.order.logistics-state.set/1", "welrovel.state.result/1", true, true, false, SmallMax),
            Server("company.internal-note.set", "welrovel.company.internal-note.set/1", "welrovel.state.result/1", true, true, false, SmallMax),
            Hub("chat.message.send", "welrovel.chat.message.send/1", "welrovel.chat.command.result/1", true, true, true, SmallMax),
            Hub("chat.message.delete", "welrovel.chat.message.delete/1", "welrovel.chat.command.result/1", true, true, true, SmallMax),
            Hub("chat.threads.list", "welrovel.chat.threads.list/1", "welrovel.chat.threads.result/1", true, false, true, SmallMax),
            Hub("chat.thread.closed.set", "welrovel.chat.thread.closed.set/1", "welrovel.chat.command.result/1", true, true, true, SmallMax),
            Hub("chat.thread.read.set", "welrovel.chat.thread.read.set/1", "welrovel.chat.command.result/1", true, true, true, SmallMax),
            Hub("ai.ask", "welrovel.ai.ask/1", "welrovel.ai.answer/1", true, false, false, SmallMax),
            Hub("hub.invitation.send", "welrovel.hub.invitation.send/1", "welrovel.command.result/1", false, true, false, SmallMax),
            Server("file-updates.changed", "welrovel.file-updates.changed/1", "welrovel.command.result/1", false, false, true, SmallMax)
        }.ToDictionary(x => x.Operation, StringComparer.Ordinal));
}
