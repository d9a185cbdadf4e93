/*
 * Keeps a persisted JSON ledger of V2 operations, so a repeated send of the same operation and
 * payload resolves to the operation id already on record instead of starting a second operation.
 * Every entry point waits on one semaphore, loads the document lazily on first use and prunes old
 * final entries; calls that change it then save the whole document. AcquireAsync records a new
 * pending entry when nothing matches, ResolveExistingAsync only looks without recording, and
 * MarkFinalAsync later stamps the outcome. Each injected delegate replaces the matching file read
 * or write.
 */
using Newtonsoft.Json;

namespace PRITENIX.HUB;

/// <summary>
/// New means the proposed id may be used, Existing hands back the id already on record, and
/// Conflict means the proposed id is taken by a different operation or payload.
/// </summary>
internal enum TransportV2LedgerResolutionKind
{
    New,
    Existing,
    Conflict,
}

internal sealed record TransportV2LedgerResolution(
    TransportV2LedgerResolutionKind Kind,
    Guid OperationId,
    string? ConflictCode = null);

internal sealed class TransportV2DurableOperationLedger
{
    /// <summary>
    /// Final entries not updated for a year are pruned, except inquiry and order submissions, which
    /// are kept indefinitely; unfinished entries are never pruned.
    /// </summary>
    private static readonly TimeSpan FinalRetention = TimeSpan.FromDays(365);

    /// <summary>
    /// TypeNameHandling.None means $type hints in stored JSON are not used to pick classes when
    /// loading.
    /// </summary>
    private static readonly JsonSerializerSettings JsonSettings = new()
    {
        TypeNameHandling = TypeNameHandling.None,
        Formatting = Formatting.None,
    };

    private readonly string _path;
    private readonly Func<CancellationToken, Task<string?>>? _loadJsonAsync;
    private readonly Func<string, CancellationToken, Task>? _saveJsonAsync;
    /// <summary>
    /// Lets one caller at a time through load, prune, resolve and save, so two concurrent
    /// AcquireAsync calls for the same payload cannot both record a new entry.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);
    /// <summary>
    /// Stays null until the first call loads it. After that, the in-memory copy is authoritative
    /// and the store is only written, never re-read.
    /// </summary>
    private TransportV2LedgerDocument? _document;

    internal TransportV2DurableOperationLedger(
        string path,
        Func<CancellationToken, Task<string?>>? loadJsonAsync = null,
        Func<string, CancellationToken, Task>? saveJsonAsync = null)
    {
        _path = path;
        _loadJsonAsync = loadJsonAsync;
        _saveJsonAsync = saveJsonAsync;
    }

    /// <summary>
    /// True whenever a loader delegate exists, even before anything was saved, since its content is
    /// unknown until loading.
    /// </summary>
    internal bool Exists => _loadJsonAsync is not null
        || _document is not null
        || File.Exists(_path);

    /// <summary>
    /// Uses the same lookup as AcquireAsync but adds no entry. Pruning still changes the in-memory
    /// document, but nothing is saved here.
    /// </summary>
    internal async Task<TransportV2LedgerResolution> ResolveExistingAsync(
        string operation,
        string payloadHash,
        Guid proposedOperationId,
        bool operationIdIsAuthoritative,
        CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            await EnsureLoadedAsync(cancellationToken);
            Prune(DateTimeOffset.UtcNow);
            return ResolveExisting(
                operation,
                payloadHash,
                proposedOperationId,
                operationIdIsAuthoritative);
        }
        finally
        {
            _gate.Release();
        }
    }

    internal async Task<TransportV2LedgerResolution> AcquireAsync(
        string operation,
        string payloadHash,
        Guid proposedOperationId,
        bool operationIdIsAuthoritative,
        CancellationToken cancellationToken)
    {
        // The argument checks run before waiting on the gate, so bad input throws without
        // blocking.
        ArgumentException.ThrowIfNullOrWhiteSpace(operation);
        ArgumentException.ThrowIfNullOrWhiteSpace(payloadHash);
        if (proposedOperationId == Guid.Empty)
            throw new ArgumentException("OperationId nesmí být prázdné.", nameof(proposedOperationId));

        await _gate.WaitAsync(cancellationToken);
        try
        {
            await EnsureLoadedAsync(cancellationToken);
            var now = DateTimeOffset.UtcNow;
            Prune(now);
            var existing = ResolveExisting(
                operation,
                payloadHash,
                proposedOperationId,
                operationIdIsAuthoritative);
            // For Existing or Conflict, the ledger's answer is returned without writing anything.
            if (existing.Kind != TransportV2LedgerResolutionKind.New)
                return existing;

            // New entries start as pending and not final, so a retry with the same operation and
            // payload hash finds them as unfinished until MarkFinalAsync runs.
            _document!.Entries.Add(new TransportV2LedgerEntry
            {
                OperationId = proposedOperationId,
                Operation = operation,
                PayloadHash = payloadHash,
                IsFinal = false,
                State = "pending",
                CreatedAtUtc = now,
                UpdatedAtUtc = now,
            });
            await SaveAsync(cancellationToken);
            return new TransportV2LedgerResolution(
                TransportV2LedgerResolutionKind.New,
                proposedOperationId);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// An unknown id, such as one never acquired or already pruned, is ignored without saving.
    /// Otherwise the entry becomes final with the given state, pruning runs against its new
    /// timestamp, and the document is saved.
    /// </summary>
    internal async Task MarkFinalAsync(
        Guid operationId,
        string state,
        CancellationToken cancellationToken)
    {
        await _gate.WaitAsync(cancellationToken);
        try
        {
            await EnsureLoadedAsync(cancellationToken);
            var entry = _document!.Entries.FirstOrDefault(item => item.OperationId == operationId);
            if (entry is null) return;
            entry.IsFinal = true;
            entry.State = state;
            entry.UpdatedAtUtc = DateTimeOffset.UtcNow;
            Prune(entry.UpdatedAtUtc);
            await SaveAsync(cancellationToken);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Checks run in this order: an exact id match wins, an authoritative id with no match is New,
    /// and otherwise the first-recorded unfinished entry with the same operation and payload hash
    /// is reused.
    /// </summary>
    private TransportV2LedgerResolution ResolveExisting(
        string operation,
        string payloadHash,
        Guid proposedOperationId,
        bool operationIdIsAuthoritative)
    {
        var exact = _document!.Entries.FirstOrDefault(item => item.OperationId == proposedOperationId);
        if (exact is not null)
        {
            // The same id with a different operation or hash is a conflict rather than a reuse, so
            // one id never covers two payloads.
            if (!string.Equals(exact.Operation, operation, StringComparison.Ordinal) ||
                !string.Equals(exact.PayloadHash, payloadHash, StringComparison.Ordinal))
            {
                return new TransportV2LedgerResolution(
                    TransportV2LedgerResolutionKind.Conflict,
                    proposedOperationId,
                    "operation_id_conflict");
            }

            return new TransportV2LedgerResolution(
                TransportV2LedgerResolutionKind.Existing,
                exact.OperationId);
        }

        // An authoritative id skips matching by payload, so a different id with the same payload
        // counts as a separate operation.
        if (operationIdIsAuthoritative)
        {
            return new TransportV2LedgerResolution(
                TransportV2LedgerResolutionKind.New,
                proposedOperationId);
        }

        // Only unfinished entries match by payload. For example, once an entry is final, the same
        // payload sent with a new non-authoritative id resolves as New.
        var unfinished = _document.Entries.FirstOrDefault(item =>
            !item.IsFinal &&
            string.Equals(item.Operation, operation, StringComparison.Ordinal) &&
            string.Equals(item.PayloadHash, payloadHash, StringComparison.Ordinal));
        return unfinished is null
            ? new TransportV2LedgerResolution(
                TransportV2LedgerResolutionKind.New,
                proposedOperationId)
            : new TransportV2LedgerResolution(
                TransportV2LedgerResolutionKind.Existing,
                unfinished.OperationId);
    }

    /// <summary>
    /// A missing file or blank content yields an empty document. A JSON null, a missing required
    /// property or a version other than 1 throws and leaves _document null, so the next call tries
    /// loading again.
    /// </summary>
    private async Task EnsureLoadedAsync(CancellationToken cancellationToken)
    {
        if (_document is not null) return;
        var json = _loadJsonAsync is null
            ? File.Exists(_path)
                ? await File.ReadAllTextAsync(_path, cancellationToken)
                : null
            : await _loadJsonAsync(cancellationToken);
        if (string.IsNullOrWhiteSpace(json))
        {
            _document = new TransportV2LedgerDocument();
            return;
        }

        var document = JsonConvert.DeserializeObject<TransportV2LedgerDocument>(json, JsonSettings)
            ?? throw new InvalidDataException("V2 operation ledger má neplatný formát.");
        if (document.Version != 1)
            throw new InvalidDataException(
                $"Nepodporovaná verze v2 operation ledgeru: {document.Version}.");
        _document = document;
    }

    private void Prune(DateTimeOffset now)
    {
        _document!.Entries.RemoveAll(entry =>
            entry.IsFinal &&
            !IsPermanentBusinessReference(entry.Operation) &&
            entry.UpdatedAtUtc < now - FinalRetention);
    }

    // Poptávka a objednávka jsou obchodní registry; jejich svázání
    // s opakovaným synchronním odesláním nesmí skončit roční retencí ledgeru.
    private static bool IsPermanentBusinessReference(string operation) =>
        operation is "inquiry.submit"
            or "order.submit";

    /// <summary>
    /// Without a save delegate, writes to a ".tmp" sibling file and then moves it over the ledger,
    /// so the file is replaced whole. The directory is created first when the path names one.
    /// </summary>
    private async Task SaveAsync(CancellationToken cancellationToken)
    {
        var json = JsonConvert.SerializeObject(_document, JsonSettings);
        if (_saveJsonAsync is not null)
        {
            await _saveJsonAsync(json, cancellationToken);
            return;
        }

        var directory = Path.GetDirectoryName(_path);
        if (!string.IsNullOrWhiteSpace(directory))
            Directory.CreateDirectory(directory);
        var temporaryPath = _path + ".tmp";
        await File.WriteAllTextAsync(temporaryPath, json, cancellationToken);
        File.Move(temporaryPath, _path, overwrite: true);
    }

    private sealed class TransportV2LedgerDocument
    {
        /// <summary>
        /// Required.Always makes a stored document without "version" or "entries" fail to load, and
        /// new documents start at version 1, the only version loading accepts.
        /// </summary>
        [JsonProperty("version", Required = Required.Always)]
        public int Version { get; set; } = 1;

        [JsonProperty("entries", Required = Required.Always)]
        public List<TransportV2LedgerEntry> Entries { get; set; } = [];
    }

    private sealed class TransportV2LedgerEntry
    {
        /// <summary>
        /// Every entry property is required, so a stored entry missing any one of them makes the
        /// whole ledger fail to load.
        /// </summary>
        [JsonProperty("operationId", Required = Required.Always)]
        public Guid OperationId { get; set; }

        [JsonProperty("operation", Required = Required.Always)]
        public string Operation { get; set; } = string.Empty;

        [JsonProperty("payloadHash", Required = Required.Always)]
        public string PayloadHash { get; set; } = string.Empty;

        [JsonProperty("isFinal", Required = Required.Always)]
        public bool IsFinal { get; set; }

        [JsonProperty("state", Required = Required.Always)]
        public string State { get; set; } = string.Empty;

        [JsonProperty("createdAtUtc", Required = Required.Always)]
        public DateTimeOffset CreatedAtUtc { get; set; }

        [JsonProperty("updatedAtUtc", Required = Required.Always)]
        public DateTimeOffset UpdatedAtUtc { get; set; }
    }
}
