using PRITENIX.HUB;

namespace Program.Tests;

public class TransportV2DurableOperationLedgerTests
{
    [Fact]
    public async Task LedgerResolvesNewExistingAndConflictAcrossRestarts()
    {
        // A second ledger over the same file acts as a restart, so entries must survive on disk.
        var path = Path.Combine(Directory.CreateTempSubdirectory("ledger").FullName, "ops.json");
        var id = Guid.NewGuid();
        var first = new TransportV2DurableOperationLedger(path);

        var created = await first.AcquireAsync("order.submit", "hash-a", id, true, default);
        var restarted = new TransportV2DurableOperationLedger(path);
        var again = await restarted.AcquireAsync("order.submit", "hash-a", id, true, default);
        // Same id with a different payload hash is a conflict, not a reuse.
        var conflict = await restarted.AcquireAsync("order.submit", "hash-b", id, true, default);

        Assert.Equal(TransportV2LedgerResolutionKind.New, created.Kind);
        Assert.Equal((TransportV2LedgerResolutionKind.Existing, id), (again.Kind, again.OperationId));
        Assert.Equal((TransportV2LedgerResolutionKind.Conflict, "operation_id_conflict"), (conflict.Kind, conflict.ConflictCode));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public async Task RetryWithoutAuthoritativeIdReusesOnlyUnfinishedEntry(bool finished, bool reused)
    {
        var ledger = new TransportV2DurableOperationLedger(Path.Combine(Directory.CreateTempSubdirectory("ledger").FullName, "ops.json"));
        var original = Guid.NewGuid();
        await ledger.AcquireAsync("chat.threads.list", "h", original, false, default);
        // Once an entry is final, a retry gets its own new id; only an unfinished entry is taken
        // over.
        if (finished) await ledger.MarkFinalAsync(original, "completed", default);

        var retry = await ledger.AcquireAsync("chat.threads.list", "h", Guid.NewGuid(), false, default);

        Assert.Equal(reused, retry.OperationId == original);
    }

    [Fact]
    public async Task LedgerOfUnsupportedVersionIsRejectedOnEveryCallAndKeptOnDisk()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("ledger").FullName, "ops.json");
        // A ledger file with an unsupported version must not be read as empty or overwritten.
        const string stored = "{\"version\":2,\"entries\":[]}";
        File.WriteAllText(path, stored);
        var ledger = new TransportV2DurableOperationLedger(path);

        await Assert.ThrowsAsync<InvalidDataException>(() => ledger.AcquireAsync("order.submit", "h", Guid.NewGuid(), true, default));
        // The second call must fail too, so the first failure leaves no usable empty state.
        await Assert.ThrowsAsync<InvalidDataException>(() => ledger.AcquireAsync("order.submit", "h", Guid.NewGuid(), true, default));

        Assert.Equal(stored, File.ReadAllText(path));
    }
}
