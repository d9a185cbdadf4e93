using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal.Components.Layout;
using tech.pritenix.portal.Components.Pages;

namespace Program.Tests;

/// <summary>The Gold catalogue page (V9) with JANA's products from the stand-in hub.</summary>
[Collection("App")]
public sealed class CatalogueTests : BunitContext, IClassFixture<HubFixture>, IAsyncLifetime
{
	private readonly string _dir = Directory.CreateTempSubdirectory("catalogue").FullName;
	private readonly HubFixture _hub;
	private SignalRService _client = null!;
	private GlobalData GD => Services.GetRequiredService<GlobalData>();
	private IPage_ObjednavkaPoptavkaNabidka_State Cart => Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>();

	public CatalogueTests(HubFixture hub)
	{
		_hub = hub;
		MauiProgramTests.InstallEssentials();
		// A cart saved by an earlier test would otherwise show in the catalogue.
		Microsoft.Maui.Storage.Preferences.Default.Remove("demand_state");
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<IPathsService>(new TempPaths(_dir));
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
		Services.AddSingleton<IPage_ZalvoVikGold_State, DATA_Page_ZalvoVikGold_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<GlobalData>();
		Services.AddSingleton<StoreDataService>();
		Services.AddSingleton<ToastService>();
		Services.AddSingleton<FileViewerService>();
	}

	public async Task InitializeAsync()
	{
		GD.InstallationId = Guid.NewGuid(); GD.ActiveGuid = Guid.NewGuid(); GD.NextGuid = Guid.NewGuid();
		_client = new SignalRService(_hub.Url, GD, new HubClient.MemorySecureData(), Services.GetRequiredService<ToastService>(), Cart,
			Services.GetRequiredService<StoreDataService>(), false);
		await _client.StartAsync();
		Assert.Equal(PRITENIX.ReturnValues.ResultEnum__OK_Error.OK, (await _client.ActivateClientAsync_ByCode("JANA")).Result);
	}

	/// <summary>
	/// This hides BunitContext's DisposeAsync; xUnit calls this one through IAsyncLifetime. The
	/// client is disposed before the base and before the directory is deleted.
	/// </summary>
	public new async Task DisposeAsync()
	{
		await _client.DisposeAsync();
		await base.DisposeAsync();
		Directory.Delete(_dir, true);
	}

	private IRenderedComponent<Page_L1_ZalvoVikGold> RenderGold()
	{
		var cut = Render<Page_L1_ZalvoVikGold>();
		// The grid fills asynchronously, so this waits for its first rows.
		cut.WaitForAssertion(() => Assert.NotEmpty(cut.FindAll(".e-row")));
		return cut;
	}

	private static string[] Rows(IRenderedComponent<Page_L1_ZalvoVikGold> cut) =>
		cut.FindAll(".e-row .cell-two-rows__primary").Select(e => e.TextContent).ToArray();

	private ProductItem Product(string katalog) => GD.Products.Single(p => p.Katalog == katalog);

	[Fact]
	public void Gold_page_lists_only_products_with_its_bit_and_the_search_narrows_them()
	{
		var cut = RenderGold();
		Assert.Equal(["Welrovel Gold Amino", "Biostim Kořen"], Rows(cut));
		// Every product not listed has bit 1 of BitFilterUnlimited clear.
		Assert.All(GD.Products.Where(p => !Rows(cut).Contains(p.Pripravek)), p => Assert.False(p.BitFilterUnlimited[1]));

		// "koren" finds "Kořen": the search ignores diacritics and case.
		cut.Find(".toolbar__search input").Input("koren");
		cut.WaitForAssertion(() => Assert.Equal(["Biostim Kořen"], Rows(cut)));

		cut.Find(".toolbar__search input").Input("");
		cut.WaitForAssertion(() => Assert.Equal(2, Rows(cut).Length));
	}

	[Fact]
	public void Quantity_set_in_the_box_lands_on_the_product_in_whole_packs_and_in_the_cart_badge()
	{
		var badge = Render<Component_Topbar_MenuButton>(p => p.Add(b => b.URL, "/objednavka/").Add(b => b.BadgeCssClass, "topnav-badge"));
		var cut = RenderGold();

		cut.Find("#numericInput_80202").Change("3");
		cut.Find("#numericInput_80202").Blur();
		cut.WaitForElement("button:contains('Přidat do košíku')").Click();

		// 3 typed in the base unit is rounded up to one whole pack, giving 20.
		Assert.Equal(20, Product("80202").OBJEDNAVKAPOPTAVKA_Objednat);
		// The count is of products, not of units.
		Assert.Equal(1, Cart.OBJEDNAVKAPOPTAVKA_Count);
		badge.WaitForAssertion(() => Assert.Equal("1", badge.Find(".topnav-badge").TextContent));
	}

	[Fact]
	public void Unit_chosen_in_the_picker_keeps_the_quantity_in_base_units_rounded_up_to_whole_packs()
	{
		var product = Product("80202");
		product.OBJEDNAVKAPOPTAVKA_Objednat = 30;
		var cut = RenderGold();

		cut.FindAll(".unit-cell")[0].Click();
		cut.WaitForElement(".unit-choice__button:contains('bal')").Click();

		cut.WaitForAssertion(() => Assert.Equal("bal", product.SELECTED_Jednotka));
		// 30 is 1.5 packs of 20, rounded up to 2 packs = 40 base units. The box then shows 2.
		Assert.Equal(40, product.OBJEDNAVKAPOPTAVKA_Objednat);
		cut.WaitForAssertion(() => Assert.Equal("2", cut.Find("#numericInput_80202").GetAttribute("value")));
	}

	[Fact]
	public void Label_of_a_product_opens_decrypted_in_the_file_viewer()
	{
		FileViewerRequest? shown = null;
		Services.GetRequiredService<FileViewerService>().ShowRequested += r => { shown = r; return Task.CompletedTask; };
		var cut = RenderGold();

		// The click runs on the renderer's dispatcher.
		cut.InvokeAsync(() => cut.FindAll(".e-row .cell-two-rows__primary").Single(e => e.TextContent == "Biostim Kořen").Click()).GetAwaiter().GetResult();
		cut.WaitForElement(".product-full-detail__documents button").Click();

		cut.WaitForAssertion(() => Assert.NotNull(shown));
		Assert.Equal("application/pdf", shown!.MimeType);
		// The "%PDF" header shows that the viewer got the decrypted bytes.
		Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(shown.Bytes, 0, 4));
	}
}
