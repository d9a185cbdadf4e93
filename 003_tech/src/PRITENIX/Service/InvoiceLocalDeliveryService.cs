using System.Globalization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Storage;

namespace PRITENIX.Service
{
    /// <summary>
    /// PDF faktury: nejdřív e-mailový editor s přílohou, pak systémové sdílení, nakonec uložení do Dokumentů.
    /// PDF leží v cache ve složce pojmenované časem vypršení (UTC ticks), CleanupExpiredAsync maže prošlé.
    /// </summary>
    public sealed class InvoiceLocalDeliveryService : IInvoiceLocalDeliveryService
    {
        private static readonly TimeSpan DefaultTtl = TimeSpan.FromDays(1);

        private static string CacheRoot => Path.Combine(FileSystem.Current.CacheDirectory, "invoices");

        public async Task<InvoiceLocalDeliveryResult> DeliverAsync(InvoiceLocalDeliveryRequest request, CancellationToken cancellationToken = default)
        {
            // Null and zero-length PDFs fail before anything is written to disk.
            if (request.PdfBytes is not { Length: > 0 })
                return InvoiceLocalDeliveryResult.Failed("PDF faktury je prázdné.");
            // GetFileName keeps only the last segment of the supplied name, so the file is written
            // inside the new cache folder.
            var fileName = Path.GetFileName(string.IsNullOrWhiteSpace(request.FileName) ? "faktura.pdf" : request.FileName);
            string path;
            try
            {
                // The folder name starts with the expiry ticks, which CleanupExpiredAsync parses
                // back. With the default TTL that is now plus 864,000,000,000 ticks (one day). The
                // GUID suffix keeps deliveries that share the same expiry apart.
                var expiry = DateTime.UtcNow + (request.CacheTtl ?? DefaultTtl);
                var dir = Directory.CreateDirectory(Path.Combine(CacheRoot, expiry.Ticks.ToString(CultureInfo.InvariantCulture) + "_" + Guid.NewGuid().ToString("N")));
                path = Path.Combine(dir.FullName, fileName);
                await File.WriteAllBytesAsync(path, request.PdfBytes, cancellationToken);

                Exception? emailException = null;
                try
                {
                    // Email compose comes first. If it is unsupported, or it throws, the code
                    // falls through to the share sheet.
                    if (Email.Default.IsComposeSupported)
                    {
                        var message = new EmailMessage { Subject = request.Subject, Body = request.PlainTextBody ?? string.Empty, To = { request.RecipientEmail } };
                        message.Attachments!.Add(new EmailAttachment(path));
                        await Email.Default.ComposeAsync(message);
                        return InvoiceLocalDeliveryResult.EmailComposerOpened();
                    }
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                    // The filter lets cancellation through to the outer catch, so it returns
                    // Cancelled rather than a fallback. Other email errors are kept and reported
                    // with the share result.
                    emailException = e;
                }

                // Share errors are dropped and the code falls through to saving a copy in
                // Documents.
                try
                {
                    await Share.Default.RequestAsync(new ShareFileRequest { Title = request.Subject, File = new ShareFile(path) });
                    return InvoiceLocalDeliveryResult.ShareSheetOpened(emailException);
                }
                catch (Exception e) when (e is not OperationCanceledException)
                {
                }

                var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
                var target = Path.Combine(documents, fileName);
                // An existing name gets a counter: faktura.pdf, then "faktura (1).pdf", "faktura
                // (2).pdf" and so on.
                for (var i = 1; File.Exists(target); i++)
                    target = Path.Combine(documents, $"{Path.GetFileNameWithoutExtension(fileName)} ({i}){Path.GetExtension(fileName)}");
                File.Copy(path, target);
                return InvoiceLocalDeliveryResult.FileSaved(target);
            }
            catch (OperationCanceledException)
            {
                return InvoiceLocalDeliveryResult.Cancelled();
            }
            catch (Exception e)
            {
                return InvoiceLocalDeliveryResult.Failed("PDF faktury se nepodařilo předat ani uložit.", e);
            }
        }

        /// <summary>
        /// The work is synchronous despite the Task return. Cancellation is checked between folders
        /// and throws OperationCanceledException.
        /// </summary>
        public Task CleanupExpiredAsync(CancellationToken cancellationToken = default)
        {
            if (!Directory.Exists(CacheRoot)) return Task.CompletedTask;
            var now = DateTime.UtcNow.Ticks;
            foreach (var dir in Directory.GetDirectories(CacheRoot))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Folders whose name does not start with a number are kept. A folder is deleted
                // only once its expiry ticks are in the past, and one that is in use (IOException)
                // is left for a later run.
                if (long.TryParse(Path.GetFileName(dir).Split('_')[0], out var ticks) && ticks < now)
                    try { Directory.Delete(dir, true); } catch (IOException) { }
            }
            return Task.CompletedTask;
        }
    }
}
