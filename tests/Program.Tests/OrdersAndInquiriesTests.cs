using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal.Components.Pages;

namespace Program.Tests;

/// <summary>The order overview (/objednavky) and the inquiry overview (/poptavky) against the stand-in hub.</summary>
[Collection("App")]
public sealed class OrdersAndInquiriesTests(HubFixture hub) : BunitContext, IClassFixture<HubFixture>
{
	/// <summary>
	/// One timeout covers every hub round trip in these tests.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

	private async Task<HubClient> ClientAsync(string code, string? company = null)
	{
		// Essentials must be installed before the client starts.
		MauiProgramTests.InstallEssentials();
		var c = await HubClient.StartAsync(hub.Url, code: code);
		// A company is loaded from the hub only when a key is passed.
		if (company != null) await c.Hub.RefreshClientAsync(company, null, "");
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		// The client's own instances are registered, so the page and the test assertions share one
		// state.
		Services.AddSingleton(c.Gd).AddSingleton(c.Store).AddSingleton(c.Hub).AddSingleton(new ToastService())
			.AddSingleton(c.Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>());
		return c;
	}

	private static void Confirm<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent
	{
		// Wait until the confirmation button is rendered. Trim lets surrounding whitespace in its
		// text still match.
		cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("button"), b => b.TextContent.Trim() == text), Wait);
		cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click()).GetAwaiter().GetResult();
	}

	[Fact]
	public async Task Order_list_shows_the_companys_orders_and_the_search_narrows_them()
	{
		await using var c = await ClientAsync("JANA");
		var cut = Render<Page_T09_ObjednavkyPrehled>();
		cut.WaitForAssertion(() => Assert.Contains("OBJ2025002", cut.Markup), Wait);
		Assert.Contains("OBJ2025001", cut.Markup);

		// In the hub data only OBJ2025001 matches this text.
		cut.Find("#orders-search").Input("konce brezna");

		cut.WaitForAssertion(() => Assert.DoesNotContain("OBJ2025002", cut.Markup), Wait);
		Assert.Contains("OBJ2025001", cut.Markup);
	}

	[Fact]
	public async Task Copying_an_order_fills_the_cart_with_its_lines_and_sends_nothing()
	{
		await using var c = await ClientAsync("JANA");
		var cut = Render<Page_T09_ObjednavkyPrehled>();
		cut.WaitForAssertion(() => cut.Find("#btn_copy_501"), Wait);
		var before = c.Gd.ACTIVE_CompanyItem!.Objednavky.Count;
		var nav = Services.GetRequiredService<Microsoft.AspNetCore.Components.NavigationManager>();
		// GD navigates through bUnit's navigation manager, so the redirect can be read from
		// nav.Uri.
		c.Gd.SetNavigationManager(nav);
		cut.Find("#btn_copy_501").Click();
		Confirm(cut, "Vytvořit kopii");

		cut.WaitForAssertion(() => Assert.EndsWith("/objednavka/", nav.Uri), Wait);
		var line = Assert.Single(c.Gd.Products, p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0);
		Assert.Equal(("10101", 20), (line.Katalog, line.OBJEDNAVKAPOPTAVKA_Objednat));
		// A copy queues nothing locally for sending.
		Assert.Empty(await c.Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders));
		// A second user's fresh view keeps the old count, showing nothing reached the hub.
		await using var other = await HubClient.StartAsync(hub.Url, code: "PETR");
		Assert.Equal(before, other.Gd.ACTIVE_CompanyItem!.Objednavky.Count);
	}

	[Fact]
	public async Task Editing_an_order_fills_the_cart_with_its_lines()
	{
		await using var c = await ClientAsync("JANA");
		var cut = Render<Page_T09_ObjednavkyPrehled>();
		cut.WaitForAssertion(() => cut.Find("#btn_edit_502"), Wait);

		cut.Find("#btn_edit_502").Click();
		Confirm(cut, "Pokračovat");

		cut.WaitForAssertion(() => Assert.Equal("10202", Assert.Single(c.Gd.Products, p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0).Katalog), Wait);
		var cart = c.Gd.Products.Where(p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0).ToList();
		Assert.Equal(5, cart[0].OBJEDNAVKAPOPTAVKA_Objednat);
		// The edited order brings exactly one line into the cart.
		Assert.Equal(1, Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>().OBJEDNAVKAPOPTAVKA_Count);
	}

	[Fact]
	public async Task Sales_rep_approves_an_order_with_a_comment_and_the_row_shows_the_next_state()
	{
		await using var c = await ClientAsync("OZ01", "C1001");
		var cut = Render<Page_T09_ObjednavkyPrehled>();
		cut.WaitForAssertion(() => cut.Find("#btn_oz_ok_502"), Wait);

		cut.Find("#btn_oz_ok_502").Click();
		cut.WaitForElement(".note-public textarea", Wait).Input("Schváleno");
		Confirm(cut, "Odeslat");

		// The logistics approve button appears only once the sales rep has approved.
		cut.WaitForAssertion(() => Assert.Contains("btn_log_ok_502", cut.Markup), Wait);
		var order = c.Gd._Page_Objednavky_State.LIST_Items.Single(o => o.POHODA_OBJEDNAVKA_ID == "502");
		Assert.Equal(StavObjednavky_GLOBAL.schvalenoOZ, order.StavObjednavky_GLOBAL);
		Assert.Equal("Schváleno", order.OZ_VyjadreniText);
	}

	[Fact]
	public async Task Customers_acceptance_of_an_offer_reaches_the_hub_and_orders_the_inquiry()
	{
		await using var c = await ClientAsync("JANA");
		var cut = Render<Page_T10_PoptavkyPrehled>();
		cut.WaitForAssertion(() => cut.Find("#Button_ZAKAZNIK_SCHVALENA"), Wait);

		cut.Find("#Button_ZAKAZNIK_SCHVALENA").Click();
		Confirm(cut, "Pokračovat");

		cut.WaitForAssertion(() => Assert.Contains("Objednáno", cut.Markup), Wait);
		// A new client reads the state straight from the hub, not from this client's cache.
		await using var other = await HubClient.StartAsync(hub.Url, code: "PETR");
		Assert.Equal(StavPoptavky_GLOBAL.ZAK_Objednano, other.Gd.ACTIVE_CompanyItem!.Poptavky.Single(p => p.Cislo == "POP2025002").StavPoptavky_GLOBAL);
		Assert.Contains(other.Gd.ACTIVE_CompanyItem.Objednavky, o => o.ORDER_PuvodniPoptavkaCislo == "POP2025002");
	}

	[Fact]
	public async Task Sales_reps_refusal_with_a_comment_over_the_limit_is_not_sent()
	{
		await using var c = await ClientAsync("OZ01", "C1001");
		var cut = Render<Page_T10_PoptavkyPrehled>();
		cut.WaitForAssertion(() => cut.Find("#btn_oz_odmitnout_601"), Wait);

		cut.Find("#btn_oz_odmitnout_601").Click();
		// 501 characters is one over the comment limit.
		cut.WaitForElement(".note-public textarea", Wait).Input(new string('x', 501));

		var send = cut.FindAll("button").First(b => b.TextContent.Trim() == "Odeslat");
		Assert.True(send.HasAttribute("disabled"));
		// The inquiry keeps its waiting state because nothing was sent.
		Assert.Equal(StavPoptavky_GLOBAL.OZ_nova_ceka_na_vyjadreni, c.Gd._Page_Poptavky_State.LIST_Items.Single(p => p.POHODA_POPTAVKA_ID == "601").StavPoptavky_GLOBAL);
	}
}
