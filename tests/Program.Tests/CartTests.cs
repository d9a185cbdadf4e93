using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal.Components.Pages;
using tech.pritenix.welrovel.portal;

namespace Program.Tests;

/// <summary>The saved cart is app-wide (Preferences): these tests run alone, after the parallel ones.</summary>
[CollectionDefinition(nameof(CartTests), DisableParallelization = true)]
public sealed class CartTestsCollection;

/// <summary>The cart (/objednavka): sending an order or inquiry through the pending queue to the stand-in hub, sales rep's refusal.</summary>
[Collection(nameof(CartTests))]
public sealed class CartTests : BunitContext, IClassFixture<HubFixture>
{
	/// <summary>
	/// xUnit makes a new instance per test, so each test gets its own temp directory.
	/// </summary>
	private readonly string _dir = Directory.CreateTempSubdirectory("cart").FullName;
	private readonly SignalRService _signalR;
	private GlobalData GD => Services.GetRequiredService<GlobalData>();
	private IPage_ObjednavkaPoptavkaNabidka_State Cart => Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>();
	private StoreDataService Store => Services.GetRequiredService<StoreDataService>();

	public CartTests(HubFixture hub)
	{
		MauiProgramTests.InstallEssentials();
		// A cart saved by an earlier test would otherwise be loaded into this one.
		Microsoft.Maui.Storage.Preferences.Remove("demand_state");
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		// These are built by hand so that SignalRService and the pages share the same gd, cart and
		// store.
		var cart = new DATA_Page_ObjednavkaPoptavkaNabidka_State();
		var gd = new GlobalData(Services);
		var store = new StoreDataService(new TempPaths(_dir), gd, cart);
		_signalR = new SignalRService(hub.Url, gd, new HubClient.MemorySecureData(), new ToastService(), cart, store, false);
		Services.AddSingleton<IPathsService>(new TempPaths(_dir));
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State>(cart);
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<IPage_Doporucujeme_State, DATA_Page_Doporucujeme_State>();
		Services.AddSingleton<IPage_Objednavky_State, DATA_Page_Objednavky_State>();
		Services.AddSingleton<IPage_Poptavky_State, DATA_Page_Poptavky_State>();
		Services.AddSingleton(gd);
		Services.AddSingleton(store);
		Services.AddSingleton(new ToastService());
		Services.AddSingleton(_signalR);
	}

	private async Task<SignalRService> ActivateAsync(string code)
	{
		var hub = _signalR;
		// Fresh ids in each test, so no two tests show the same installation to the shared hub.
		GD.InstallationId = Guid.NewGuid(); GD.ActiveGuid = Guid.NewGuid(); GD.NextGuid = Guid.NewGuid();
		await hub.StartAsync();
		Assert.Equal(ResultEnum__OK_Error.OK, (await hub.ActivateClientAsync_ByCode(code)).Result);
		GD.SetNavigationManager(Services.GetRequiredService<NavigationManager>());
		return hub;
	}

	private void Put(string katalog, int qty) => GD.Products.First(p => p.Katalog == katalog).OBJEDNAVKAPOPTAVKA_Objednat = qty;

	private static AngleSharp.Dom.IElement Button(IRenderedComponent<Page_T07_SouhrnObjednavkyPoptavkyNabidky> cut, string text) =>
		cut.FindAll("button").First(b => b.TextContent.Trim() == text);

	private void Confirm(IRenderedComponent<Page_T07_SouhrnObjednavkyPoptavkyNabidky> cut, string footerButton)
	{
		cut.WaitForElement("section.cart-lines");
		Button(cut, footerButton).Click();
		// The click is retried until the confirmation dialog has rendered its Potvrdit button.
		cut.WaitForAssertion(() => Button(cut, "Potvrdit").Click());
	}

	[Fact]
	public async Task Order_from_the_cart_reaches_the_hub_through_the_queue_with_its_lines()
	{
		await ActivateAsync("JANA");
		var before = GD.ACTIVE_CompanyItem!.Objednavky.Select(o => o.Cislo).ToList();
		Put("10101", 3);
		Put("10202", 5);
		GD.Products.First(p => p.Katalog == "70101").OBJEDNAVKAPOPTAVKA_Nabidnout = 30;
		var cut = Render<Page_T07_SouhrnObjednavkyPoptavkyNabidky>();
		// Only the two ordered lines have a price cell. The offered 70101 is listed under
		// "Nabízené komodity" instead.
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".cart-lines .price-cell").Count));
		Assert.Contains("Nabízené komodity (1)", cut.Markup);
		// Total = 3 × price of 10101 + 5 × price of 10202, with the offered line left out. It is
		// formatted with N2 in the current culture.
		Assert.Contains((3 * GD.Products.First(p => p.Katalog == "10101").MojeCena + 5 * GD.Products.First(p => p.Katalog == "10202").MojeCena).ToString("N2"), cut.Find(".cart-total").TextContent);

		Confirm(cut, "OBJEDNAT");

		cut.WaitForAssertion(() => Assert.EndsWith("/objednavky/", Services.GetRequiredService<NavigationManager>().Uri), TimeSpan.FromSeconds(10));
		Assert.False(GD.ObjednavkaVirtualExists); // delivered and in the data: no "odesílá se" row beside it
		var sent = Assert.Single(GD.ACTIVE_CompanyItem!.Objednavky, o => !before.Contains(o.Cislo));
		// The offered 70101 travels in the same order with its quantity of 30.
		Assert.Equal(new[] { ("10101", 3), ("10202", 5), ("70101", 30) }, sent.Radky.Select(r => (r.Product_POHODA_Katalog!, r.Mnozstvi)).OrderBy(r => r.Item1));
		// The send queue is empty once the hub has the order.
		Assert.Empty(await Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders));
		Assert.All(GD.Products, p => Assert.Equal(0, p.OBJEDNAVKAPOPTAVKA_Objednat));
		// The cart saved in Preferences is emptied too.
		Assert.Empty(Newtonsoft.Json.JsonConvert.DeserializeObject<StoreDataService.OBJEDNAVKAPOPTAVKA_State>(Microsoft.Maui.Storage.Preferences.Get("demand_state", ""))!.ProductDetails);
	}

	[Fact]
	public async Task Inquiry_from_the_cart_reaches_the_hub_as_an_inquiry()
	{
		await ActivateAsync("JANA");
		var before = GD.ACTIVE_CompanyItem!.Poptavky.Select(o => o.Cislo).ToList();
		Put("10303", 7);
		var cut = Render<Page_T07_SouhrnObjednavkyPoptavkyNabidky>();

		Confirm(cut, "POPTAT");

		cut.WaitForAssertion(() => Assert.EndsWith("/poptavky/", Services.GetRequiredService<NavigationManager>().Uri), TimeSpan.FromSeconds(10));
		Assert.False(GD.PoptavkaVirtualExists);
		var sent = Assert.Single(GD.ACTIVE_CompanyItem!.Poptavky, o => !before.Contains(o.Cislo));
		Assert.Equal(("10303", 7), sent.Radky.Select(r => (r.Product_POHODA_Katalog, r.Mnozstvi)).Single());
		Assert.Empty(await Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Inquiries));
	}

	[Fact]
	public async Task Empty_cart_is_not_sent()
	{
		await ActivateAsync("JANA");
		var orders = GD.ACTIVE_CompanyItem!.Objednavky.Count;
		var cut = Render<Page_T07_SouhrnObjednavkyPoptavkyNabidky>();
		cut.WaitForAssertion(() => Assert.Contains("Košík je prázdný", cut.Markup));

		Confirm(cut, "OBJEDNAT");

		// With an empty cart, confirming queues nothing, stays on the page and adds no order.
		Assert.Empty(await Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders));
		Assert.DoesNotContain("/objednavky/", Services.GetRequiredService<NavigationManager>().Uri);
		Assert.Equal(orders, GD.ACTIVE_CompanyItem!.Objednavky.Count);
	}

	[Fact]
	public async Task Customer_cart_footer_offers_ordering_but_not_the_sales_rep_steps()
	{
		await ActivateAsync("JANA");
		var cut = Render<Page_T07_SouhrnObjednavkyPoptavkyNabidky>();
		cut.WaitForElement("section.cart-lines");

		Assert.Equal(new[] { "Poznámka", "OBJEDNAT", "POPTAT", "SMAZAT" }, cut.FindAll(".orderlist-footer button").Select(b => b.TextContent.Trim()));
	}

	[Fact]
	public async Task Sales_rep_sending_a_modified_order_refuses_the_original_with_a_comment()
	{
		var hub = await ActivateAsync("OZ01");
		// This loads customer C1001, whose order OBJ2025001 the rep replaces below.
		Assert.Equal(ResultEnum__OK_Error.OK, (await hub.RefreshClientAsync("C1001", null, "")).Result);
		var original = GD.ACTIVE_CompanyItem!.Objednavky.First(o => o.Cislo == "OBJ2025001");
		GD._Page_Objednavky_State.LIST_Items = new(GD.ACTIVE_CompanyItem.Objednavky);
		Put("10101", 25);
		Cart.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = original.Cislo;
		var cut = Render<Page_T07_SouhrnObjednavkyPoptavkyNabidky>();

		cut.WaitForAssertion(() => Button(cut, "OZ: upravená objednávka místo OBJ2025001").Click());
		cut.Find("#poweruserComment").Change("Navýšeno na 25 l");
		Button(cut, "Odeslat").Click();

		// The original is refused at once in local data with a fixed text. The rep's comment goes
		// to the new order.
		cut.WaitForAssertion(() => Assert.Equal(StavObjednavky_GLOBAL.OZ_Odmitnuta, original.StavObjednavky_GLOBAL), TimeSpan.FromSeconds(10));
		Assert.Equal("vytvořena modifikovaná objednávka", original.OZ_VyjadreniText);
		// Refreshing from the hub shows what it stored, not the local copy.
		Assert.Equal(ResultEnum__OK_Error.OK, (await hub.RefreshClientAsync("C1001", null, "")).Result);
		var stored = GD.ACTIVE_CompanyItem!.Objednavky;
		Assert.Equal(OZ_Stav.Zamitnuta, stored.First(o => o.Cislo == "OBJ2025001").OZ_StavVyjadreni);
		Assert.Contains(stored, o => o.OZ_VyjadreniText == "Navýšeno na 25 l" && o.Radky.Any(r => r.Mnozstvi == 25));
	}

	protected override void Dispose(bool disposing)
	{
		// Dispose is synchronous here, so the client's async dispose is waited on. A directory
		// whose files are still locked is left behind.
		_signalR.DisposeAsync().AsTask().GetAwaiter().GetResult();
		base.Dispose(disposing);
		try { Directory.Delete(_dir, true); } catch (IOException) { }
	}
}
