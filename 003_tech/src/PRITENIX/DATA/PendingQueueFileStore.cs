/*
 * Keeps a queue as a JSON array in one file per path, and within this process only one call at a
 * time touches a given file, through a per-path semaphore. LoadAsync and UpdateAsync both go
 * through LoadLockedAsync. It first deletes expired quarantine copies, then reads and decodes the
 * file. An empty, non-array or unparsable file is renamed aside and replaced by an empty list.
 * Items that fail to deserialize, lack a creation time or are past retention are dropped and
 * reported. Any change is written back through a temp file and a rename.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using PRITENIX.HUB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PRITENIX.DATA;

internal static class PendingQueueFileStore
{
    /// <summary>
    /// Items created more than this many days before the supplied now are dropped on every load.
    /// </summary>
    internal const int ActiveRetentionDays = 30;
    internal const int QuarantineRetentionDays = 30;

    /// <summary>
    /// Separates the queue file's base name from the quarantine timestamp, and forms the search
    /// prefix when expiring quarantine copies.
    /// </summary>
    private const string CorruptMarker = ".corrupt-";
    private const string CorruptTimestampFormat = "yyyyMMdd'T'HHmmssfff'Z'";
    /// <summary>
    /// Length of a timestamp in the format above: 8 date digits, T, 9 time digits and Z make 19
    /// characters.
    /// </summary>
    private const int CorruptTimestampLength = 19;
    /// <summary>
    /// Writes without a byte order mark. Because throwOnInvalidBytes is true, invalid UTF-8 raises
    /// DecoderFallbackException, which LoadLockedAsync treats as corruption.
    /// </summary>
    private static readonly UTF8Encoding Utf8WithoutBom = new(false, true);
    /// <summary>
    /// Holds one semaphore per full path, created on first use and never removed. Keys ignore case
    /// on Windows, so differently cased paths share a lock. These locks coordinate only callers in
    /// this process.
    /// </summary>
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> FileLocks =
        new(OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);

    internal static async Task<PendingQueueReadResult<T>> LoadAsync<T>(
        string filePath,
        DateTimeOffset nowUtc,
        Func<T, DateTime> createdAtSelector,
        Func<T, string> referenceSelector,
        string referenceJsonPropertyName,
        CancellationToken cancellationToken = default)
        where T : class
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(createdAtSelector);
        ArgumentNullException.ThrowIfNull(referenceSelector);
        ArgumentException.ThrowIfNullOrWhiteSpace(referenceJsonPropertyName);

        // Normalizing first makes relative and absolute spellings of the same path map to one lock
        // entry.
        var normalizedPath = Path.GetFullPath(filePath);
        var fileLock = FileLocks.GetOrAdd(normalizedPath, static _ => new SemaphoreSlim(1, 1));
        await fileLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // Converting to UTC keeps the retention cutoffs and quarantine names independent of
            // the caller's offset.
            return await LoadLockedAsync(
                normalizedPath,
                nowUtc.ToUniversalTime(),
                createdAtSelector,
                referenceSelector,
                referenceJsonPropertyName,
                cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            fileLock.Release();
        }
    }

    /// <summary>
    /// Overwrites the file with the given items without any retention filtering. It writes compact
    /// JSON by default, whereas load and update write indented JSON.
    /// </summary>
    internal static async Task SaveAsync<T>(
        string filePath,
        IReadOnlyCollection<T> items,
        Formatting formatting = Formatting.None,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(items);

        var normalizedPath = Path.GetFullPath(filePath);
        var fileLock = FileLocks.GetOrAdd(normalizedPath, static _ => new SemaphoreSlim(1, 1));
        await fileLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            await WriteAtomicallyLockedAsync(
                normalizedPath,
                JsonConvert.SerializeObject(items, formatting),
                cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            fileLock.Release();
        }
    }

    internal static async Task<PendingQueueReadResult<T>> UpdateAsync<T>(
        string filePath,
        DateTimeOffset nowUtc,
        Func<T, DateTime> createdAtSelector,
        Func<T, string> referenceSelector,
        string referenceJsonPropertyName,
        Func<List<T>, bool> update,
        CancellationToken cancellationToken = default)
        where T : class
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
        ArgumentNullException.ThrowIfNull(createdAtSelector);
        ArgumentNullException.ThrowIfNull(referenceSelector);
        ArgumentException.ThrowIfNullOrWhiteSpace(referenceJsonPropertyName);
        ArgumentNullException.ThrowIfNull(update);

        var normalizedPath = Path.GetFullPath(filePath);
        var fileLock = FileLocks.GetOrAdd(normalizedPath, static _ => new SemaphoreSlim(1, 1));
        await fileLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            var result = await LoadLockedAsync(
                normalizedPath,
                nowUtc.ToUniversalTime(),
                createdAtSelector,
                referenceSelector,
                referenceJsonPropertyName,
                cancellationToken).ConfigureAwait(false);

            // The callback gets the same list that is returned, so its changes reach the caller
            // even when it returns false and nothing is written.
            if (update(result.Items))
            {
                await WriteAtomicallyLockedAsync(
                    normalizedPath,
                    JsonConvert.SerializeObject(result.Items, Formatting.Indented),
                    cancellationToken).ConfigureAwait(false);
            }

            return result;
        }
        finally
        {
            fileLock.Release();
        }
    }

    private static async Task<PendingQueueReadResult<T>> LoadLockedAsync<T>(
        string filePath,
        DateTimeOffset nowUtc,
        Func<T, DateTime> createdAtSelector,
        Func<T, string> referenceSelector,
        string referenceJsonPropertyName,
        CancellationToken cancellationToken)
        where T : class
    {
        Directory.CreateDirectory(Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException("Soubor lokální fronty nemá nadřazený adresář."));

        // Quarantine expiry runs on every load, before the active file is read, and its count goes
        // into the maintenance result.
        var deletedOldQuarantineFiles = DeleteExpiredQuarantineFiles(filePath, nowUtc);
        var removedItems = new List<PendingQueueRemovedItem>();
        PendingQueueCorruption? corruption = null;
        var changed = false;
        List<T> items;

        if (!File.Exists(filePath))
        {
            // A missing file counts as an empty queue, and changed makes the write below create a
            // file with an empty array.
            items = [];
            changed = true;
        }
        else
        {
            var sourceBytes = await File.ReadAllBytesAsync(filePath, cancellationToken).ConfigureAwait(false);
            try
            {
                var json = DecodeUtf8(sourceBytes);
                if (string.IsNullOrWhiteSpace(json))
                {
                    corruption = QuarantineCorruptFile(filePath, sourceBytes, nowUtc, "EmptyFile");
                    items = [];
                    changed = true;
                }
                else if (JToken.Parse(json) is not JArray array)
                {
                    corruption = QuarantineCorruptFile(filePath, sourceBytes, nowUtc, "UnexpectedRoot");
                    items = [];
                    changed = true;
                }
                else
                {
                    // Bad elements are skipped and recorded, and the file is rewritten only if any
                    // were skipped.
                    items = DeserializeItems<T>(array, referenceJsonPropertyName, removedItems, out var invalidItemsRemoved);
                    changed = invalidItemsRemoved;
                }
            }
            catch (Exception exception) when (exception is JsonException or DecoderFallbackException)
            {
                // The exception type name, such as JsonReaderException, becomes the recorded error
                // type.
                corruption = QuarantineCorruptFile(filePath, sourceBytes, nowUtc, exception.GetType().Name);
                items = [];
                changed = true;
            }
        }

        // With a retention of 30 days, an item created 31 days before now falls below the cutoff
        // and is removed, while one created 29 days before is kept.
        var cutoffUtc = nowUtc.UtcDateTime.AddDays(-ActiveRetentionDays);
        // Walking backwards keeps the remaining indexes valid after RemoveAt.
        for (var index = items.Count - 1; index >= 0; index--)
        {
            T item;
            DateTime createdAt;
            string reference;
            try
            {
                item = items[index];
                createdAt = createdAtSelector(item);
                reference = NormalizeReference(referenceSelector(item));
            }
            catch
            {
                removedItems.Add(new PendingQueueRemovedItem(string.Empty, PendingQueueRemovalReason.InvalidItem));
                items.RemoveAt(index);
                changed = true;
                continue;
            }

            // A default DateTime counts as a missing creation time, not as an expired one.
            if (createdAt == default)
            {
                removedItems.Add(new PendingQueueRemovedItem(reference, PendingQueueRemovalReason.MissingCreatedAt));
                items.RemoveAt(index);
                changed = true;
                continue;
            }

            // A creation time of unspecified kind is read as local time before it is compared.
            if (NormalizeToUtc(createdAt) < cutoffUtc)
            {
                removedItems.Add(new PendingQueueRemovedItem(reference, PendingQueueRemovalReason.Expired));
                items.RemoveAt(index);
                changed = true;
            }
        }

        // After a quarantine this recreates the active file with an empty array.
        if (changed)
        {
            await WriteAtomicallyLockedAsync(
                filePath,
                JsonConvert.SerializeObject(items, Formatting.Indented),
                cancellationToken).ConfigureAwait(false);
        }

        return new PendingQueueReadResult<T>(
            items,
            new PendingQueueMaintenance(removedItems, corruption, deletedOldQuarantineFiles));
    }

    private static List<T> DeserializeItems<T>(
        JArray array,
        string referenceJsonPropertyName,
        ICollection<PendingQueueRemovedItem> removedItems,
        out bool invalidItemsRemoved)
        where T : class
    {
        var result = new List<T>(array.Count);
        invalidItemsRemoved = false;

        foreach (var token in array)
        {
            try
            {
                var item = token.ToObject<T>();
                if (item is null)
                {
                    // A null element becomes a serialization error, so it is recorded as invalid
                    // like other bad elements.
                    throw new JsonSerializationException("Položka lokální fronty je null.");
                }

                result.Add(item);
            }
            catch (Exception exception) when (
                exception is JsonException or FormatException or OverflowException)
            {
                // The reference comes from the raw token, so a removed element can still be
                // identified; elements that are not objects get an empty reference.
                var reference = token.Type == JTokenType.Object
                    ? NormalizeReference(token[referenceJsonPropertyName]?.ToString())
                    : string.Empty;
                removedItems.Add(new PendingQueueRemovedItem(reference, PendingQueueRemovalReason.InvalidItem));
                invalidItemsRemoved = true;
            }
        }

        return result;
    }

    private static PendingQueueCorruption QuarantineCorruptFile(
        string filePath,
        byte[] sourceBytes,
        DateTimeOffset nowUtc,
        string errorType)
    {
        // The hash and length of the original bytes let the quarantine copy be matched to this
        // report.
        var sha256 = Convert.ToHexString(SHA256.HashData(sourceBytes));
        var directory = Path.GetDirectoryName(filePath);
        var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
        // The GUID keeps two quarantines in the same millisecond apart. The timestamp layout must
        // match CorruptTimestampFormat, or TryReadQuarantineTimestamp cannot parse it and the copy
        // is never expired.
        var quarantineFileName = $"{fileNameWithoutExtension}{CorruptMarker}{nowUtc:yyyyMMdd'T'HHmmssfff'Z'}-{Guid.NewGuid():N}.json";
        var quarantinePath = Path.Combine(directory!, quarantineFileName);
        // Moving rather than copying removes the active file, so the later write creates a fresh
        // one.
        File.Move(filePath, quarantinePath);

        return new PendingQueueCorruption(
            quarantineFileName,
            sourceBytes.LongLength,
            sha256,
            errorType);
    }

    private static string DecodeUtf8(byte[] sourceBytes)
    {
        // GetString keeps a leading byte order mark as a character, so its three bytes are skipped
        // before decoding.
        var preambleLength = sourceBytes.Length >= 3
                             && sourceBytes[0] == 0xEF
                             && sourceBytes[1] == 0xBB
                             && sourceBytes[2] == 0xBF
            ? 3
            : 0;

        return Utf8WithoutBom.GetString(sourceBytes, preambleLength, sourceBytes.Length - preambleLength);
    }

    private static int DeleteExpiredQuarantineFiles(string activeFilePath, DateTimeOffset nowUtc)
    {
        var directory = Path.GetDirectoryName(activeFilePath)!;
        var prefix = Path.GetFileNameWithoutExtension(activeFilePath) + CorruptMarker;
        // The cutoff is compared with the timestamp embedded in the file name, not with file
        // system times.
        var cutoffUtc = nowUtc.AddDays(-QuarantineRetentionDays);
        var deletedCount = 0;

        foreach (var filePath in Directory.EnumerateFiles(directory, prefix + "*.json", SearchOption.TopDirectoryOnly))
        {
            // Files whose names carry no parsable timestamp are left in place.
            if (!TryReadQuarantineTimestamp(Path.GetFileName(filePath), prefix, out var timestampUtc) ||
                timestampUtc >= cutoffUtc) continue;
            // A copy that cannot be deleted is skipped, left uncounted and tried again on a later
            // load.
            try
            {
                File.Delete(filePath);
                deletedCount++;
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
            }
        }

        return deletedCount;
    }

    private static bool TryReadQuarantineTimestamp(
        string fileName,
        string prefix,
        out DateTimeOffset timestampUtc)
    {
        timestampUtc = default;
        // The prefix check is ordinal even on Windows, where the enumeration pattern may match
        // other casings, so those names are skipped.
        if (!fileName.StartsWith(prefix, StringComparison.Ordinal) ||
            fileName.Length < prefix.Length + CorruptTimestampLength)
        {
            return false;
        }

        // Only the 19 characters after the prefix are parsed, as UTC, so the GUID suffix and
        // extension are ignored.
        return DateTimeOffset.TryParseExact(
            fileName.Substring(prefix.Length, CorruptTimestampLength),
            CorruptTimestampFormat,
            CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal,
            out timestampUtc);
    }

    private static async Task WriteAtomicallyLockedAsync(string filePath, string content, CancellationToken cancellationToken)
    {
        var directory = Path.GetDirectoryName(filePath) ?? throw new InvalidOperationException("Soubor lokální fronty nemá nadřazený adresář.");
        Directory.CreateDirectory(directory);
        // The temp file sits in the same directory, so the rename stays on one volume, and its
        // leading dot and GUID keep it apart from queue and quarantine names.
        var tempPath = Path.Combine(directory, $".{Path.GetFileName(filePath)}.{Guid.NewGuid():N}.tmp");
        try
        {
            await File.WriteAllTextAsync(tempPath, content, Utf8WithoutBom, cancellationToken).ConfigureAwait(false);
            // Replacing the target in one move means readers see the old or the new content, never
            // a partial write.
            File.Move(tempPath, filePath, true);
        }
        finally
        {
            // Cleanup also runs after success, when the temp file is already gone. A failed delete
            // is swallowed so it cannot hide an earlier exception.
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
            }
        }
    }

    private static DateTime NormalizeToUtc(DateTime value) =>
        value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime()
        };

    /// <summary>
    /// Trims the text, drops control characters and caps it at 128 characters; null gives an empty
    /// string.
    /// </summary>
    private static string NormalizeReference(string? reference)
    {
        var text = reference?.Trim() ?? string.Empty;
        if (text.Length == 0)
        {
            return string.Empty;
        }

        var sanitized = new StringBuilder(Math.Min(text.Length, 128));
        foreach (var character in text)
        {
            if (!char.IsControl(character))
            {
                sanitized.Append(character);
            }

            // The cap counts kept characters, so 200 characters with 10 control characters among
            // the first 138 still yield 128.
            if (sanitized.Length == 128)
            {
                break;
            }
        }

        return sanitized.ToString();
    }
}
