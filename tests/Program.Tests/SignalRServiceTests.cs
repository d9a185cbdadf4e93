extern alias hub;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using tech.pritenix.welrovel.portal;

namespace Program.Tests;

/// <summary>The stand-in hub started in the test process on a free loopback port.</summary>
public sealed class HubFixture : IAsyncLifetime
{
	/// <summary>
	/// Assigned in InitializeAsync, which xUnit runs before any test reads it.
	/// </summary>
	private WebApplication _app = null!;
	public string Url { get; private set; } = "";
	public IServiceProvider Services => _app.Services;

	public async Task InitializeAsync()
	{
		// Port 0 makes the OS choose a free port. The real address is read back from Urls after
		// StartAsync.
		_app = hub::HubServer.HubHost.Build([], "http://127.0.0.1:0");
		await _app.StartAsync();
		// Clients are always given the /v1 address; the V2 endpoint is derived from it.
		Url = _app.Urls.First() + "/v1";
	}

	public async Task DisposeAsync() => await _app.DisposeAsync();
}

/// <summary>A client built as the app builds it: GlobalData and StoreDataService from DI, data in a temp folder.</summary>
public sealed class HubClient : IAsyncDisposable
{
	/// <summary>
	/// Keeps mode and file list in memory only. Timestamps and file data are discarded, loads of
	/// file data return null, and the data always counts as valid.
	/// </summary>
	internal sealed class MemorySecureData : ISecureDataService
	{
		private AppUserMode _mode;
		private Dictionary<string, string> _files = new();
		public Task UpdateAppModeAsync(AppUserMode mode) { _mode = mode; return Task.CompletedTask; }
		public Task<AppUserMode> GetAppModeAsync() => Task.FromResult(_mode);
		public Task SaveFileListAsync(Dictionary<string, string> fileList) { _files = fileList; return Task.CompletedTask; }
		public Task<Dictionary<string, string>> LoadFileListAsync() => Task.FromResult(_files);
		public Task UpdateTimestampAsync(DateTime serverTimestamp) => Task.CompletedTask;
		public Task<DateTime?> GetTimestampAsync() => Task.FromResult<DateTime?>(null);
		public Task<bool> IsDataValidAsync() => Task.FromResult(true);
		public Task SaveFileDataAsync(string fileName, byte[] fileData, string encryptionKey) => Task.CompletedTask;
		public Task<byte[]?> LoadFileDataAsync(string fileName) => Task.FromResult<byte[]?>(null);
	}

	/// <summary>
	/// A separate folder for each client, removed in DisposeAsync.
	/// </summary>
	private readonly string _dir = Directory.CreateTempSubdirectory("hubclient").FullName;
	public GlobalData Gd { get; }
	public StoreDataService Store { get; }
	public IServiceProvider Services { get; }
	public SignalRService Hub { get; }

	private HubClient(string url, bool v2, Action<IServiceCollection>? services)
	{
		var collection = new ServiceCollection()
			.AddSingleton<IPathsService>(new TempPaths(_dir))
			.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>()
			.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>()
			.AddSingleton<IPage_ZalvoVik_State, DATA_Page_ZalvoVik_State>()
			.AddSingleton<IPage_Objednavky_State, DATA_Page_Objednavky_State>()
			.AddSingleton<IPage_Poptavky_State, DATA_Page_Poptavky_State>()
			.AddSingleton<GlobalData>()
			.AddSingleton<StoreDataService>();
		// Extra registrations must be added before BuildServiceProvider; later changes to the
		// collection do not reach the provider.
		services?.Invoke(collection);
		var sp = collection.BuildServiceProvider();
		Services = sp;
		Gd = sp.GetRequiredService<GlobalData>();
		// Each client gets fresh ids, so two clients in one test do not share an identity on the
		// hub.
		Gd.InstallationId = Guid.NewGuid(); Gd.ActiveGuid = Guid.NewGuid(); Gd.NextGuid = Guid.NewGuid();
		Store = sp.GetRequiredService<StoreDataService>();
		// The ToastService here is a separate instance and not taken from the provider.
		Hub = new SignalRService(url, Gd, new MemorySecureData(), new ToastService(), sp.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>(), Store, v2);
	}

	/// <summary><paramref name="services"/> adds services of the app the client's GlobalData reaches (e.g. the push registration).</summary>
	public static async Task<HubClient> StartAsync(string url, bool v2 = false, string? code = null, Action<IServiceCollection>? services = null)
	{
		var c = new HubClient(url, v2, services);
		await c.Hub.StartAsync();
		// A failed activation fails the test at setup rather than in a later assertion.
		if (code != null) Assert.Equal(ResultEnum__OK_Error.OK, (await c.Hub.ActivateClientAsync_ByCode(code)).Result);
		return c;
	}

	/// <summary>
	/// Every call makes a new reference, so two calls give two distinct orders: 2 units of product
	/// 10101 for company 1001.
	/// </summary>
	public static OBJEDNAVKAPOPTAVKA_SEND_State Order(string note = "test") => new()
	{
		OBJEDNAVKAPOPTAVKA_reference = Guid.NewGuid(), OBJEDNAVKAPOPTAVKA_vytvoreno = DateTime.UtcNow, OBJEDNAVKAPOPTAVKA_stav = OrderStatus.newOrder,
		OBJEDNAVKAPOPTAVKA_poznamka = note, OBJEDNAVKAPOPTAVKA_ID_Firmy_POHODA = "1001",
		ProductDetails = new() { ["10101"] = new() { OBJEDNAVKAPOPTAVKA_Objednat = 2, OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = "10101" } },
	};

	public async ValueTask DisposeAsync()
	{
		await Hub.DisposeAsync();
		// A folder that cannot be deleted is only left behind; it must not fail the test.
		try { Directory.Delete(_dir, true); } catch (IOException) { }
	}
}

/// <summary>
/// All tests in this class share one hub, so data one test changes on it stays visible to the
/// others.
/// </summary>
public sealed class SignalRServiceTests(HubFixture hub) : IClassFixture<HubFixture>
{
	[Fact]
	public async Task ActivationByCodeTurnsPublicClientIntoBasicUserWithHisData()
	{
		await using var c = await HubClient.StartAsync(hub.Url);
		Assert.True(c.Gd.IsConnectedToHub);
		Assert.Equal(AppUserMode.public_user, c.Gd.MOD_APLIKACE__AppUserMode);

		// The code is written in lower case here and as "JANA" elsewhere, so activation codes are
		// expected to match regardless of case.
		Assert.Equal(ResultEnum__OK_Error.OK, (await c.Hub.ActivateClientAsync_ByCode("jana")).Result);

		Assert.Equal(AppUserMode.basic_user, c.Gd.MOD_APLIKACE__AppUserMode);
		Assert.Contains("welrovel_user_U2001.json", c.Gd.RECEIVED_LOCAL_DATA_KEYS!.Keys);
		Assert.Equal("U2001", c.Gd.ACTIVE_UserItem?.USER_KEY);
		Assert.Equal("C1001", c.Gd.ACTIVE_CompanyItem?.COMPANY_KEY);
		Assert.NotEmpty(c.Gd.Products);
		// An unknown code is reported as ERROR, not thrown.
		Assert.Equal(ResultEnum__OK_Error.ERROR, (await c.Hub.ActivateClientAsync_ByCode("XXXX")).Result);
	}

	[Fact]
	public async Task QueuedOrderIsSentAndItsAnswerRemovesItFromTheQueue()
	{
		await using var c = await HubClient.StartAsync(hub.Url, code: "JANA");
		var order = HubClient.Order();
		await c.Store.SaveOrderAsync(order);

		// Sending the queue must empty it once the hub has answered.
		await c.Hub.CheckForPendingOrdersAsync();

		Assert.Empty(await c.Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders));
		// Submitting the already sent order again must return the finished state and a document
		// number the company's order list contains.
		var again = await c.Hub.SubmitAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Order, order);
		Assert.Equal(OrderStatus.HOTOVO, again.OkObject.Status);
		Assert.Contains(c.Gd.ACTIVE_CompanyItem!.Objednavky, o => o.Cislo == again.OkObject.DocumentNumber);
	}

	[Fact]
	public async Task OrderStateChangeIsConfirmedAndUnknownOrderIsAnError()
	{
		await using var c = await HubClient.StartAsync(hub.Url, code: "OZ01");
		Assert.Equal(AppUserMode.power_user, c.Gd.MOD_APLIKACE__AppUserMode);

		var r = await c.Hub.SEND_FROM_CLIENT__FOR_SERVER_ORDER_OZ_STATE("501", true, "Schváleno", "OZ01", "interní");
		Assert.Equal(ResultEnum__OK_Error.OK, r.Result);
		Assert.Equal("501", r.OkObject.POHODA_ID);
		Assert.True(r.OkObject.New_Status);

		// Unknown order 999 must be an ERROR whose message names the id.
		var bad = await c.Hub.SEND_FROM_CLIENT__FOR_SERVER_ORDER_LOGISTIK_STATE("999", false, "", "OZ01", "");
		Assert.Equal(ResultEnum__OK_Error.ERROR, bad.Result);
		Assert.Contains("999", bad.Message);
	}

	[Fact]
	public async Task ClientRefreshSwitchesThePowerUsersCompany()
	{
		await using var c = await HubClient.StartAsync(hub.Url, code: "OZ01");

		Assert.Equal(ResultEnum__OK_Error.OK, (await c.Hub.RefreshClientAsync("C1002", null, "poweruser/")).Result);
		Assert.Equal("C1002", c.Gd.ACTIVE_CompanyItem?.COMPANY_KEY);
		Assert.Equal("P3001", c.Gd.ACTIVE_PowerUserItem?.PowerUserKey);

		// A client that was never activated has no user to refresh, so the call must fail.
		await using var anonymous = await HubClient.StartAsync(hub.Url);
		Assert.Equal(ResultEnum__OK_Error.ERROR, (await anonymous.Hub.RefreshClientAsync(null, null, "")).Result);
	}

	[Fact]
	public async Task ChatMessageIsPushedToASecondClient()
	{
		await using var a = await HubClient.StartAsync(hub.Url, code: "JANA");
		await using var b = await HubClient.StartAsync(hub.Url, code: "OZ01");
		var text = "Ahoj " + Guid.NewGuid();

		var sent = await a.Hub.SendChatMessageAsync(new ChatMessage_DTO { ThreadId = "c1001-obj2025001", ThreadName = "OBJ2025001", SenderId = "U2001", Text = text });

		Assert.Equal(ResultEnum__OK_Error.OK, sent.Result);
		// Push delivery is asynchronous; the loop polls up to 50 × 100 ms = 5 s.
		for (var i = 0; i < 50 && !Received(b); i++) await Task.Delay(100);
		Assert.True(Received(b));
		Assert.True(b.Gd.CHAT_UnreadMessageCount > 0);
		var list = await a.Hub.GetActiveChatsAsync("U2001");
		Assert.Contains(list.OkObject, t => t.Messages.Any(m => m.Text == text));
		bool Received(HubClient c) => c.Gd.CHAT_State.Chats.Any(t => t.ThreadId == "c1001-obj2025001" && t.Messages.Any(m => m.Text == text));
	}

	[Fact]
	public async Task AiQuestionIsAnsweredAndCancellationReachesTheCaller()
	{
		await using var c = await HubClient.StartAsync(hub.Url);

		var r = await c.Hub.AskWelrovelAiAsync("Fungisan na plísně", [], CancellationToken.None);

		Assert.Equal(ResultEnum__OK_Error.OK, r.Result);
		Assert.Contains("Fungisan", r.OkObject.Answer);
		Assert.NotEmpty(r.OkObject.Sources);
		// An already cancelled token must surface as OperationCanceledException, not as an ERROR
		// result. ThrowsAnyAsync also accepts derived types such as TaskCanceledException.
		await Assert.ThrowsAnyAsync<OperationCanceledException>(() => c.Hub.AskWelrovelAiAsync("x", [], new CancellationToken(true)));
	}

	[Fact]
	public async Task UnreachableHubDoesNotThrowAndCallsAnswerError()
	{
		// Nothing is expected to listen on port 1, so StartAsync must absorb the failed connect.
		await using var c = await HubClient.StartAsync("http://127.0.0.1:1/v1");

		Assert.False(c.Gd.IsConnectedToHub);
		var r = await c.Hub.ActivateClientAsync_ByCode("JANA");
		Assert.Equal(ResultEnum__OK_Error.ERROR, r.Result);
		Assert.NotEmpty(r.Message);
	}
}
