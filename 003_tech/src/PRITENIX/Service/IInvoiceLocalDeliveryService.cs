/*
 * Delivers an invoice request locally and returns a result, and has a separate call to clean up
 * expired items. Both methods take an optional cancellation token. The status enum lists five
 * outcomes, from opening a mail composer or share sheet to failure.
 */
namespace PRITENIX.Service
{
    public interface IInvoiceLocalDeliveryService
    {
        Task<InvoiceLocalDeliveryResult> DeliverAsync(
            InvoiceLocalDeliveryRequest request,
            CancellationToken cancellationToken = default);

        Task CleanupExpiredAsync(CancellationToken cancellationToken = default);
    }

    public enum InvoiceLocalDeliveryStatus
    {
        EmailComposerOpened,
        ShareSheetOpened,
        FileSaved,
        Cancelled,
        Failed
    }
}
