using IElement = AngleSharp.Dom.IElement;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal.Components.Pages;

namespace Program.Tests;

/// <summary>Commodities (komodity/), seeds (osiva/) and packages (balicky/) over JANA's catalogue from the stand-in hub.</summary>
[Collection("App")]
public sealed class CommoditySeedPackageTests : BunitContext, IClassFixture<HubFixture>
{
	private readonly HubFixture _hub;
	private GlobalData GD => Services.GetRequiredService<GlobalData>();

	public CommoditySeedPackageTests(HubFixture hub)
	{
		_hub = hub;
		MauiProgramTests.InstallEssentials();
		// Preferences outlive the process, so a cart kept by an earlier run would skew the offer
		// counts.
		Microsoft.Maui.Storage.Preferences.Remove("demand_state"); // the cart a previous run kept
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<IPathsService>(new TempPaths(Directory.CreateTempSubdirectory("catalogpages").FullName));
		Services.AddSingleton<GlobalData>();
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
		Services.AddSingleton<IPage_Komodity_State, Page_Komodity_State>();
		Services.AddSingleton<IPage_Osiva_State, DATA_Page_Osiva_State>();
		Services.AddSingleton<IPage_Balicky_State, DATA_Page_Balicky_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<ToastService>();
	}

	/// <summary>The data keys come from activating JANA; GlobalData downloads and loads them as the app does.</summary>
	private async Task LoadCatalogueAsync()
	{
		// Only the keys are taken from the activation. The client is disposed before this context
		// downloads the data itself.
		await using (var c = await HubClient.StartAsync(_hub.Url, code: "JANA"))
			GD.RECEIVED_LOCAL_DATA_KEYS = c.Gd.RECEIVED_LOCAL_DATA_KEYS;
		GD.IsConnectedToHub = true;
		Assert.Equal(ResultEnum__OK_Error.OK, (await GD.InitializeAsync_GlobalData("")).Result);
	}

	/// <summary>
	/// With no scope, " tr.e-row" also matches rows of grids nested in detail rows. Pass a scope to
	/// limit the search to one grid.
	/// </summary>
	private static IElement Row<T>(IRenderedComponent<T> cut, string text, string? inside = null) where T : Microsoft.AspNetCore.Components.IComponent
		=> cut.FindAll((inside ?? "") + " tr.e-row").Last(r => r.TextContent.Contains(text));

	[Fact]
	public async Task Commodity_offer_with_quantity_and_price_lands_on_the_product_and_in_the_offer_count()
	{
		await LoadCatalogueAsync();
		var cut = Render<Page_L7_Komodity>();
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.e-row").Count));

		// Column e-c3 holds the offered price. Its button turns the cell into an input.
		Row(cut, "Pšenice").QuerySelector("td.e-c3 button")!.Click();
		cut.WaitForAssertion(() => Assert.NotNull(Row(cut, "Pšenice").QuerySelector("td.e-c3 input")));
		await Row(cut, "Pšenice").QuerySelector("td.e-c3 input")!.ChangeAsync(new() { Value = "4950" });
		await cut.Find("#numericInput_70101").ChangeAsync(new() { Value = "10" });
		// The quantity is committed on blur, not on change.
		await cut.Find("#numericInput_70101").BlurAsync(new());
		await cut.InvokeAsync(() => cut.FindAll("button").Last(b => b.TextContent.Trim() == "Přidat do košíku").Click());

		var wheat = GD.Products.Single(p => p.Katalog == "70101");
		Assert.Equal(10, wheat.OBJEDNAVKAPOPTAVKA_Nabidnout);
		Assert.Equal(4950m, wheat.OBJEDNAVKAPOPTAVKA_nabizena_cena);
		Assert.Equal(1, Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>().NABIDKA_CountNakup);
		// 10 × 4950 Kč = 49500.
		Assert.Equal(49500m, Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>().NABIDKA_TotalPriceNakup_offer);
	}

	[Fact]
	public async Task A_zero_quantity_asks_nothing_and_zero_over_an_offer_asks_to_remove_it()
	{
		await LoadCatalogueAsync();
		var cut = Render<Page_L7_Komodity>();
		cut.WaitForAssertion(() => cut.Find("#numericInput_70102"));

		// Zero with no offer on the product shows no add button.
		await cut.Find("#numericInput_70102").ChangeAsync(new() { Value = "0" });
		await cut.Find("#numericInput_70102").BlurAsync(new());
		Assert.DoesNotContain("Přidat do košíku", cut.Markup);

		// The offer is set on the product directly, so the page has to be re-rendered to show it.
		GD.Products.Single(p => p.Katalog == "70102").OBJEDNAVKAPOPTAVKA_Nabidnout = 5000;
		cut.Render();
		await cut.Find("#numericInput_70102").ChangeAsync(new() { Value = "0" });
		await cut.Find("#numericInput_70102").BlurAsync(new());
		await cut.InvokeAsync(() => cut.FindAll("button").Last(b => b.TextContent.Trim() == "Odebrat").Click());
		Assert.Equal(0, Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>().NABIDKA_CountNakup);
	}

	[Fact]
	public async Task Leaving_the_box_untouched_over_an_offer_below_one_shown_unit_asks_nothing()
	{
		await LoadCatalogueAsync();
		var rapeseed = GD.Products.Single(p => p.Katalog == "70102");
		// 250 is below one unit as the box shows it. Focusing and leaving without typing must not
		// count as an edit that removes the offer or changes 250.
		rapeseed.OBJEDNAVKAPOPTAVKA_Nabidnout = 250;
		var cut = Render<Page_L7_Komodity>();
		cut.WaitForAssertion(() => cut.Find("#numericInput_70102"));

		await cut.Find("#numericInput_70102").FocusAsync(new());
		await cut.Find("#numericInput_70102").BlurAsync(new());

		Assert.DoesNotContain("Odebrat z košíku", cut.Markup);
		Assert.Equal(250, rapeseed.OBJEDNAVKAPOPTAVKA_Nabidnout);
	}

	[Fact]
	public async Task Commodity_page_lists_two_products_without_a_catalogue_number()
	{
		await LoadCatalogueAsync();
		// Products with an empty catalogue number must still be listed.
		foreach (var p in GD.Products.Where(p => p.Katalog is "70101" or "70102")) p.Katalog = "";
		var cut = Render<Page_L7_Komodity>();

		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.e-row").Count));
	}

	[Fact]
	public async Task Seeds_page_lists_only_products_with_the_seed_bit()
	{
		await LoadCatalogueAsync();
		var cut = Render<Page_L6_Osiva>();

		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll("tr.e-row").Count));
		Assert.Contains("Kukuřice LG 31.272", cut.Markup);
		Assert.Contains("Slunečnice NK Neoma", cut.Markup);
		Assert.DoesNotContain("Pšenice", cut.Markup);
		Assert.DoesNotContain("Fungisan", cut.Markup);
	}

	[Fact]
	public async Task Package_component_crop_grid_shows_its_usages()
	{
		await LoadCatalogueAsync();
		var cut = Render<Page_L3_Balicky>();
		// The package row must be selected first; its component grid only renders after that.
		Row(cut, "Balíček Řepka jaro").QuerySelector("td")!.Click();

		Row(cut, "Insekton 5 EC").QuerySelector("td.e-rowcell")!.Click();
		Assert.Contains("blýskáček řepkový", cut.Find("#myDiv").TextContent);
		// Expanding the component shows its crops. Expanding a crop in that nested grid shows the
		// dose.
		Row(cut, "Insekton 5 EC").QuerySelector("td.e-detailrowcollapse")!.Click();
		Row(cut, "řepka olejka", ".detail-grid-wrapper").QuerySelector("td.e-detailrowcollapse")!.Click();

		Assert.Contains("0,15 l/ha", cut.Find(".detail-grid-wrapper").TextContent);
	}

	[Fact]
	public async Task Package_component_without_crops_shows_the_empty_state_notes()
	{
		await LoadCatalogueAsync();
		var cut = Render<Page_L3_Balicky>();
		Row(cut, "Balíček Řepka jaro").QuerySelector("td")!.Click();
		Assert.Contains("Nejprve zvolte komponentu", cut.Find("#myDiv").TextContent);

		Row(cut, "Herbistop Extra").QuerySelector("td.e-detailrowcollapse")!.Click();
		Row(cut, "Herbistop Extra").QuerySelector("td.e-rowcell")!.Click();

		Assert.Contains("Nejsou evidovány žádné plodiny", cut.Markup);
		Assert.Contains("K této komponentě nejsou evidována použití", cut.Find("#myDiv").TextContent);
	}
}
