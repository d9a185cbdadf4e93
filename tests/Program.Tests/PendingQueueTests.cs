using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;

// the app keeps its state in statics (Essentials' Preferences, the saved cart): test classes run one after another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests;

/// <summary>Every app folder points at one temp folder.</summary>
internal sealed class TempPaths(string dir) : IPathsService
{
    /// <summary>
    /// All six folders point at the same directory, so every file the store writes lands in _dir.
    /// </summary>
    public string getInstalationDirectory() => dir;
    public string getLockDirectory() => dir;
    public string getAppDataDirectory() => dir;
    public string getTempDirectory() => dir;
    public string getFILESDirectory() => dir;
    public string getTASKSDirectory() => dir;
}

public sealed class PendingQueueTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("queue").FullName;
    /// <summary>
    /// A new store per call makes a load prove the data went through the folder, not through
    /// memory.
    /// </summary>
    private StoreDataService Store() => new(new TempPaths(_dir), new GlobalData(null!), null!);
    private static OBJEDNAVKAPOPTAVKA_SEND_State Item(OrderStatus status = OrderStatus.newOrder) =>
        new() { OBJEDNAVKAPOPTAVKA_reference = Guid.NewGuid(), OBJEDNAVKAPOPTAVKA_vytvoreno = DateTime.UtcNow, OBJEDNAVKAPOPTAVKA_stav = status };

    /// <summary>
    /// The delete is recursive, which also removes the quarantined corrupt files.
    /// </summary>
    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task SavedOrderIsLoadedAgainByANewStore()
    {
        var order = Item();
        await Store().SaveOrderAsync(order);

        var loaded = await Store().LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders);

        Assert.Equal(order.OBJEDNAVKAPOPTAVKA_reference, Assert.Single(loaded).OBJEDNAVKAPOPTAVKA_reference);
    }

    [Theory]
    [InlineData(OrderStatus.HOTOVO, false)]
    [InlineData(OrderStatus.pohodaready, true)]
    public async Task SendResultStoresNumberAndRemovesFinishedItem(OrderStatus status, bool kept)
    {
        var store = Store();
        var order = Item();
        await store.SaveOrderAsync(order);

        // HOTOVO removes the item. pohodaready keeps it, now with the document number and the new
        // state.
        await store.ApplyPendingSendResultAsync(STOREDATA_DATATYPE.Orders, order.OBJEDNAVKAPOPTAVKA_reference,
            new RESULT_UNIVERSAL_GUID_JSON { _GUID_ReferenceNumber = order.OBJEDNAVKAPOPTAVKA_reference, Status = status, DocumentNumber = "OBJ-1" });

        var left = await store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders);
        Assert.Equal(kept, left.Any(i => i.OBJEDNAVKAPOPTAVKA_pohodacislo == "OBJ-1" && i.OBJEDNAVKAPOPTAVKA_stav == status));
        Assert.Equal(kept ? 1 : 0, left.Count);
    }

    [Fact]
    public async Task CleanupDropsOnlyReadyInquiriesTheHubNoLongerLists()
    {
        var store = Store();
        var listed = Item(OrderStatus.pohodaready);
        var gone = Item(OrderStatus.pohodaready);
        var waiting = Item();
        foreach (var i in new[] { listed, gone, waiting }) await store.SaveInquiryAsync(i);

        // listed stays because the hub still lists it, and waiting stays because it is not ready.
        // Only gone is dropped.
        await store.CleanupInquiriesAsync(new List<Guid> { listed.OBJEDNAVKAPOPTAVKA_reference });

        var left = (await store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Inquiries)).Select(i => i.OBJEDNAVKAPOPTAVKA_reference);
        Assert.Equal(new[] { listed.OBJEDNAVKAPOPTAVKA_reference, waiting.OBJEDNAVKAPOPTAVKA_reference }.Order(), left.Order());
    }

    [Fact]
    public async Task CorruptQueueFileIsQuarantinedAndReadAsEmpty()
    {
        // Invalid JSON is written under the orders queue file name.
        await File.WriteAllTextAsync(Path.Combine(_dir, "orders.json"), "{ not json");

        var loaded = await Store().LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders);

        Assert.Empty(loaded);
        // The bad file is moved aside under a "corrupt-" name rather than deleted.
        Assert.Single(Directory.GetFiles(_dir, "orders.corrupt-*.json"));
    }

    [Theory]
    [InlineData(OrderStatus.newOrder, true)]
    [InlineData(OrderStatus.newOrderLogistik, true)]
    [InlineData(OrderStatus.pohodaready, false)]
    [InlineData(OrderStatus.rejected, false)]
    [InlineData(OrderStatus.CHYBA, false)]
    public void RetryPolicyRetriesOnlyUnfinishedStates(OrderStatus status, bool retry) =>
        Assert.Equal(retry, PendingQueueRetryPolicy.ShouldRetry(status));
}
