#nullable enable

namespace PRITENIX.Service;

/// <summary>
/// Describes the observable result of a platform-local PDF delivery attempt.
/// </summary>
/// <remarks>
/// MAUI cannot always prove whether a user sent an email after choosing a mail or share target.
/// The status therefore distinguishes observable outcomes such as opening an email editor from a
/// verified fallback save and an explicit user cancellation.
/// </remarks>
public sealed record InvoiceLocalDeliveryResult(
    InvoiceLocalDeliveryStatus Status,
    string Message,
    string? SavedPath = null,
    Exception? Exception = null)
{
    /// <summary>Gets whether the attempted platform action completed without an unhandled failure.</summary>
    public bool IsSuccessful =>
        Status is InvoiceLocalDeliveryStatus.EmailComposerOpened
            or InvoiceLocalDeliveryStatus.ShareSheetOpened
            or InvoiceLocalDeliveryStatus.FileSaved;

    /// <summary>
    /// Opening the editor counts as success even though sending cannot be confirmed.
    /// </summary>
    internal static InvoiceLocalDeliveryResult EmailComposerOpened() =>
        new(
            InvoiceLocalDeliveryStatus.EmailComposerOpened,
            "E-mailový editor byl otevřen. Aplikace nemůže ověřit, zda byl e-mail odeslán.");

    /// <summary>
    /// Used when the share sheet opens, possibly after e-mail failed; the e-mail exception is kept
    /// for logging while the result still counts as successful.
    /// </summary>
    internal static InvoiceLocalDeliveryResult ShareSheetOpened(Exception? emailException = null) =>
        new(
            InvoiceLocalDeliveryStatus.ShareSheetOpened,
            "Systémová nabídka sdílení PDF byla otevřena. Zkontrolujte cílovou aplikaci a příjemce.",
            Exception: emailException);

    /// <summary>
    /// Only this status carries SavedPath, the location of the stored PDF.
    /// </summary>
    internal static InvoiceLocalDeliveryResult FileSaved(string savedPath) =>
        new(InvoiceLocalDeliveryStatus.FileSaved, "PDF faktury bylo uloženo.", SavedPath: savedPath);

    /// <summary>
    /// Cancelled is neither successful nor Failed, so callers can skip error messages on user
    /// cancellation.
    /// </summary>
    internal static InvoiceLocalDeliveryResult Cancelled() =>
        new(InvoiceLocalDeliveryStatus.Cancelled, "Akce byla zrušena.");

    internal static InvoiceLocalDeliveryResult Failed(string message, Exception? exception = null) =>
        new(InvoiceLocalDeliveryStatus.Failed, message, Exception: exception);
}
