/*
 * Maps legacy numeric hub method types to V2 transport routes and holds the client-side rules for
 * operation ids, endpoint addresses and terminal responses. The route table is built once, during
 * type initialization, from the fixed method-to-operation map. Each operation's schemas, mutation
 * flag and payload limit are copied from the V2 operation catalog. If an operation is missing from
 * the catalog or not invocable by the client, CreateRoutes throws, and the class then fails on any
 * use instead of serving a partial table.
 */
using Welrovel.Transport.V2;

namespace PRITENIX.HUB;

internal sealed record TransportV2Route(
    int LegacyMethodType,
    string Operation,
    string PayloadSchema,
    string ResultSchema,
    bool IsMutation,
    int MaxPayloadBytes);

internal static class TransportV2ClientPolicy
{
    /// <summary>
    /// Keys 11 to 26 are the legacy method numbers, and each value must name a client-invocable
    /// operation in the V2 catalog.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> OperationsByLegacyMethod =
        new Dictionary<int, string>
        {
            [11] = "activation.activate",
            [12] = "identity.switch",
            [13] = "inquiry.submit",
            [14] = "order.submit",
            [15] = "company.lookup",
            [16] = "inquiry.oz-state.set",
            [17] = "inquiry.customer-state.set",
            [18] = "order.oz-state.set",
            [19] = "order.logistics-state.set",
            [20] = "company.internal-note.set",
            [21] = "chat.message.send",
            [22] = "chat.message.delete",
            [23] = "chat.threads.list",
            [24] = "chat.thread.closed.set",
            [25] = "chat.thread.read.set",
            [26] = "ai.ask",
        };

    /// <summary>
    /// Must stay below OperationsByLegacyMethod, because static initializers run in textual order;
    /// placed above it, CreateRoutes would read a null map.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, TransportV2Route> Routes =
        CreateRoutes();

    /// <summary>
    /// Builds a fresh array copy on every access.
    /// </summary>
    internal static IReadOnlyCollection<TransportV2Route> AllRoutes => Routes.Values.ToArray();

    internal static bool TryGetRoute(int legacyMethodType, out TransportV2Route route) =>
        Routes.TryGetValue(legacyMethodType, out route!);

    /// <summary>
    /// Only inquiry submit (13), order submit (14) and chat message send (21) reuse a caller's
    /// business reference as the operation id.
    /// </summary>
    internal static bool HasStableBusinessOperationId(int legacyMethodType) =>
        legacyMethodType is 13 or 14 or 21;

    internal static bool IsMutation(int legacyMethodType) =>
        Routes.TryGetValue(legacyMethodType, out var route) && route.IsMutation;

    /// <summary>
    /// Returns the business reference for those three method types when it is non-empty. Otherwise
    /// it returns a new id from newId, or from Guid.NewGuid when newId is null. For example, type
    /// 14 with Guid.Empty gets a fresh id, and type 15 never keeps its reference.
    /// </summary>
    internal static Guid ResolveOperationId(
        int legacyMethodType,
        Guid? businessReference,
        Func<Guid>? newId = null)
    {
        if (HasStableBusinessOperationId(legacyMethodType) &&
            businessReference is { } reference && reference != Guid.Empty)
        {
            return reference;
        }

        return (newId ?? Guid.NewGuid)();
    }

    internal static string DeriveClientEndpoint(string legacyEndpoint)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(legacyEndpoint);

        // On Unix "/api/v1" parses as an absolute file URI, so file URIs count as relative too.
        if (!Uri.TryCreate(legacyEndpoint, UriKind.Absolute, out var uri) || uri.IsFile)
        {
            var relative = legacyEndpoint.TrimEnd('/');
            if (relative.EndsWith("/v1", StringComparison.OrdinalIgnoreCase))
                relative = relative.Substring(0, relative.Length - 3);
            return relative + "/signalr/v2/client";
        }

        // Query and fragment are cleared so they cannot sit before the appended path.
        var builder = new UriBuilder(uri) { Query = string.Empty, Fragment = string.Empty };
        var path = builder.Path.TrimEnd('/');
        if (path.EndsWith("/v1", StringComparison.OrdinalIgnoreCase))
            path = path.Substring(0, path.Length - 3);
        builder.Path = path + "/signalr/v2/client";
        return builder.Uri.AbsoluteUri.TrimEnd('/');
    }

    /// <summary>
    /// Counts as terminal only when the response is flagged final and its state is none of the five
    /// in-flight or undetermined states listed. Any other state, including one not named here,
    /// counts as terminal.
    /// </summary>
    internal static bool IsTerminalResponse(ResponseEnvelopeV2 response) =>
        response.IsFinal &&
        response.State is not ("pending" or
            "accepted" or
            "dispatching" or
            "serverAccepted" or
            "outcomeUnknown");

    private static IReadOnlyDictionary<int, TransportV2Route> CreateRoutes()
    {
        var routes = new Dictionary<int, TransportV2Route>();
        foreach (var item in OperationsByLegacyMethod)
        {
            if (!TransportOperationCatalogV2.TryGet(item.Value, out var descriptor))
            {
                throw new InvalidOperationException(
                    $"V2 katalog neobsahuje operaci '{item.Value}'.");
            }
            if (!descriptor.ClientMayInvoke)
            {
                throw new InvalidOperationException(
                    $"V2 operace '{item.Value}' není povolena klientovi.");
            }

            routes.Add(item.Key, new TransportV2Route(
                item.Key,
                descriptor.Operation,
                descriptor.PayloadSchema,
                descriptor.ResultSchema,
                descriptor.IsMutation,
                descriptor.MaxPayloadBytes));
        }

        return routes;
    }
}
