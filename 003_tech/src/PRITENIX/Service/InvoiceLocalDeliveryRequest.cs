#nullable enable

namespace PRITENIX.Service;

/// <summary>
/// Data required to hand a prepared PDF invoice to platform-local delivery paths.
/// </summary>
public sealed record InvoiceLocalDeliveryRequest(
    byte[] PdfBytes,
    string FileName,
    string RecipientEmail,
    string Subject,
    string? PlainTextBody,
    TimeSpan? CacheTtl = null);
