/*
 * Validates a transport V2 response to a chat-threads request and, only when every check passes,
 * returns its result as a JSON array of threads. TryRead checks in a fixed order: presence, then
 * operation id and schema, then terminal state, then completed state, then array shape. The first
 * failure sets a short error code or the server's message and returns false with threads left
 * null.
 */
using Newtonsoft.Json.Linq;
using Welrovel.Transport.V2;

namespace PRITENIX.HUB;

internal static class TransportV2ChatSnapshotResult
{
    internal static bool TryRead(
        ResponseEnvelopeV2? response,
        Guid expectedOperationId,
        out JArray? threads,
        out string error)
    {
        threads = null;
        if (response is null)
        {
            error = "response_missing";
            return false;
        }

        var schemaErrors = TransportContractValidator.Validate(
            response,
            "welrovel.chat.threads.result/1");
        // When the operation id mismatches, that is reported ahead of any schema errors, even if
        // both occur.
        if (response.OperationId != expectedOperationId || schemaErrors.Count > 0)
        {
            error = response.OperationId != expectedOperationId
                ? "operation_id_mismatch"
                : string.Join(",", schemaErrors);
            return false;
        }

        if (!TransportV2ClientPolicy.IsTerminalResponse(response))
        {
            error = "response_not_terminal";
            return false;
        }

        if (!string.Equals(
                response.State,
                "completed",
                StringComparison.Ordinal))
        {
            // A terminal state other than completed with no message gives "operation_" plus the
            // state; for example, state "failed" gives "operation_failed".
            error = string.IsNullOrWhiteSpace(response.Error?.Message)
                ? "operation_" + response.State
                : response.Error.Message;
            return false;
        }

        // Snapshot může být prázdné pole, ale výsledek musí být pole;
        // objekt se nesmí převést na UI snapshot jako array.
        if (response.Result is not JArray snapshot)
        {
            error = "chat_threads_result_not_array";
            return false;
        }

        threads = snapshot;
        error = string.Empty;
        return true;
    }
}
