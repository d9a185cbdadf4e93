/*
 * Tells whether an order in a given status should be retried: the four listed statuses stop
 * retries, and every other status retries.
 */
using PRITENIX.HUB;

namespace PRITENIX.DATA;

internal static class PendingQueueRetryPolicy
{
    internal static bool ShouldRetry(OrderStatus status) => status switch
    {
        OrderStatus.pohodaready or
            OrderStatus.CHYBA or
            OrderStatus.DELETED or
            OrderStatus.rejected => false,

        _ => true
    };
}
