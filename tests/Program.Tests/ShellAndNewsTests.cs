using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.MSIX;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal;
using tech.pritenix.portal.Components.Layout;
using tech.pritenix.portal.Components.Pages;
using tech.pritenix.welrovel.contracts;
using tech.pritenix.welrovel.portal;

namespace Program.Tests;

/// <summary>The shell (MainLayout with its menu, toast and developer tools) and the news page.</summary>
public class ShellAndNewsTests : BunitContext, IPathsService, ICloudRefreshBackgroundService, ILinkOpener, IMSIXService, IDeactivationService
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own temp folder. Every
	/// path the services ask for resolves to it.
	/// </summary>
	private readonly string _dir = Directory.CreateTempSubdirectory("shelltests").FullName;
	private GlobalData GD => Services.GetRequiredService<GlobalData>();

	public ShellAndNewsTests()
	{
		// Loose mode lets JS calls without a setup return defaults instead of failing the render.
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<GlobalData>();
		// The test class itself implements these services. Its members at the bottom complete at
		// once and do nothing.
		Services.AddSingleton<IPathsService>(this);
		Services.AddSingleton<ICloudRefreshBackgroundService>(this);
		Services.AddSingleton<ILinkOpener>(this);
		Services.AddSingleton<IMSIXService>(this);
		Services.AddSingleton<IDeactivationService>(this);
		Services.AddSingleton<IPage_Novinky_State, DATA_Page_Novinky_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
		Services.AddSingleton<StoreDataService>();
		Services.AddSingleton<ToastService>();
		Services.AddSingleton<FileViewerService>();
		Services.AddSingleton(new HttpClient());
		// only CompleteStartupAppearanceAsync is called on the page; a MAUI page cannot be built without a platform
		Services.AddSingleton((MainPage)RuntimeHelpers.GetUninitializedObject(typeof(MainPage)));
	}

	[Fact]
	public void News_page_shows_the_AKTUA_images_it_is_given()
	{
		// Each cached file is named after the last segment of a key plus ".image". Appending that
		// segment makes the two files' contents differ.
		Directory.CreateDirectory(Path.Combine(_dir, "aktualne_cache"));
		foreach (var md5 in new[] { "aa11", "bb22" })
			File.WriteAllBytes(Path.Combine(_dir, "aktualne_cache", md5 + ".image"), [0x89, 0x50, 0x4E, 0x47, .. System.Text.Encoding.ASCII.GetBytes(md5)]);
		// Only the two AKTUA keys should reach the gallery. The ETIKE key must be filtered out,
		// which is why the count below is 2, not 3.
		GD.appSettingsJSON = new AppSettingsJSON
		{
			OUTPUT_HDD_FileKeys = new() { Key("AKTUA_jaro_001_00ff_aa11.png"), Key("AKTUA_leto_002_00ff_bb22.png"), Key("ETIKE_x_001_00ff_cc33.pdf") }
		};
		// bUnit matches module identifiers as exact strings, so the version query is part of the
		// registered name.
		JSInterop.SetupModule("./scripts/crypto.js?v=4");

		var cut = Render<Page_T03_Aktualne>();

		// The images appear only after asynchronous loading, so the count is polled rather than
		// read once.
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".gallery-item img").Count));
		Assert.All(cut.FindAll(".gallery-item img"), img => Assert.StartsWith("data:image/png;base64,", img.GetAttribute("src")));
	}

	[Fact]
	public void News_page_shows_two_news_files_with_the_same_image_both()
	{
		Directory.CreateDirectory(Path.Combine(_dir, "aktualne_cache"));
		// One cache file serves both keys below, because they share the segment aa11.
		File.WriteAllBytes(Path.Combine(_dir, "aktualne_cache", "aa11.image"), [0x89, 0x50, 0x4E, 0x47]);
		// Both news keys point at the same image, yet each must keep its own gallery item and not
		// be dropped as a duplicate.
		GD.appSettingsJSON = new AppSettingsJSON { OUTPUT_HDD_FileKeys = new() { Key("AKTUA_jaro_001_00ff_aa11.png"), Key("AKTUA_leto_002_00ff_aa11.png") } };
		JSInterop.SetupModule("./scripts/crypto.js?v=4");

		var cut = Render<Page_T03_Aktualne>();

		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".gallery-item img").Count));
	}

	private static FileItemJSON Key(string name) => new() { OUTPUT_HDD_FileKey = name };

	/// <summary>
	/// Shown texts are checked as plain substrings. Hidden texts are checked as whole element text
	/// between "&gt;" and "&lt;", so a word inside an attribute or longer text does not fail the
	/// check.
	/// </summary>
	[Theory]
	[InlineData(AppUserMode.public_user, new[] { "Novinky", "Přihlásit" }, new[] { "Košík", "Faktury", "Admin" })]
	[InlineData(AppUserMode.basic_user, new[] { "Novinky", "Košík", "Faktury", "Kontakt", "Odhlásit se" }, new[] { "Admin", "AI poradna" })]
	[InlineData(AppUserMode.admin_user, new[] { "Novinky", "Košík", "Admin", "AI poradna" }, new string[0])]
	public void Menu_from_the_constants_shows_the_links_of_the_user_mode(AppUserMode mode, string[] shown, string[] hidden)
	{
		GD.MOD_APLIKACE__AppUserMode = mode;
		var cut = RenderShell();
		// Waiting for the title makes sure the menu has been built before the links are checked.
		cut.WaitForAssertion(() => Assert.Contains("Welrovel CZech Gold", cut.Markup));
		foreach (var text in shown) Assert.Contains(text, cut.Markup);
		foreach (var text in hidden) Assert.DoesNotContain(">" + text + "<", cut.Markup);
	}

	[Fact]
	public void A_ToastService_toast_shows_and_seven_version_taps_open_the_developer_tools()
	{
		var cut = RenderShell();
		Services.GetRequiredService<ToastService>().ShowToast("Hotovo", "Objednávka odeslána");
		cut.WaitForAssertion(() => Assert.Contains("Objednávka odeslána", cut.Markup));

		// Exactly seven separate clicks are made; the developer tools are expected only after
		// them.
		for (var i = 0; i < 7; i++) cut.Find(".lf-version-button").Click();
		cut.WaitForAssertion(() => Assert.Contains("Obnovit informační texty", cut.Markup));
	}

	[Fact]
	public void Login_button_leads_to_activation()
	{
		var cut = RenderShell();
		cut.Find(".lf-link-btn--login").Click();
		// bUnit's fake NavigationManager records the target, so no page for the activation route
		// has to exist.
		Assert.EndsWith("/activate/", Services.GetRequiredService<NavigationManager>().Uri);
	}

	/// <summary>
	/// MainLayout is given plain text as its Body, so only the shell's own components render.
	/// </summary>
	private IRenderedComponent<MainLayout> RenderShell() => Render<MainLayout>(p => p.Add(l => l.Body, b => b.AddContent(0, "page")));

	string IPathsService.getInstalationDirectory() => _dir;
	string IPathsService.getLockDirectory() => _dir;
	string IPathsService.getAppDataDirectory() => _dir;
	string IPathsService.getTempDirectory() => _dir;
	string IPathsService.getFILESDirectory() => _dir;
	string IPathsService.getTASKSDirectory() => _dir;
	Task ICloudRefreshBackgroundService.EnsureStartedAsync() => Task.CompletedTask;
	Task ILinkOpener.OpenAsync(string url) => Task.CompletedTask;
	Task IMSIXService.CheckAppUpdateAsync() => Task.CompletedTask;
	Task IMSIXService.GetAndInstallNewVersionAsync(bool a, bool b) => Task.CompletedTask;
	Task IMSIXService.ExecuteUpdateAsync(string f) => Task.CompletedTask;
	Task<ReturnValue__OK_Error> IDeactivationService.DeactivateAppAsync() => Task.FromResult(new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.OK });
}
