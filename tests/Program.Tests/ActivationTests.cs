using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.MSIX;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal;
using tech.pritenix.portal.Components.Layout;
using tech.pritenix.portal.Components.Pages;
using tech.pritenix.welrovel.portal;

namespace Program.Tests;

/// <summary>Activation, the company page, logout/deactivation and the supplier card against the in-process stand-in hub.</summary>
[Collection("App")]
public sealed class ActivationTests : BunitContext, IClassFixture<HubFixture>, IAsyncLifetime, ICloudRefreshBackgroundService, ILinkOpener, IMSIXService
{
	private readonly HubFixture _hub;
	private HubClient _c = null!;
	private NavigationManager Nav => Services.GetRequiredService<NavigationManager>();

	public ActivationTests(HubFixture hub)
	{
		_hub = hub;
		MauiProgramTests.InstallEssentials();
		// Loose mode lets the Syncfusion components' JS calls return defaults instead of failing
		// for lack of a planned result.
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
	}

	/// <summary>The pages get the client's own GlobalData, SignalRService and states, as in the app.</summary>
	private async Task StartAsync(string? code = null)
	{
		_c = await HubClient.StartAsync(_hub.Url, code: code);
		AddShellServices(this, _c, this);
	}

	/// <summary>The shell's services: the client's own GlobalData, SignalRService and states, <paramref name="platform"/> for the platform's services.</summary>
	internal static void AddShellServices<T>(BunitContext ctx, HubClient c, T platform) where T : ICloudRefreshBackgroundService, ILinkOpener, IMSIXService
	{
		var services = ctx.Services;
		// These are copied from the client's own container, so the pages read the same instances
		// the client updates. Fresh registrations would leave the pages with state the hub never
		// fills.
		foreach (var t in new[] { typeof(GlobalData), typeof(StoreDataService), typeof(IPage_ObjednavkaPoptavkaNabidka_State), typeof(IPage_MojeFirma_State), typeof(PRITENIX.Paths.IPathsService) })
			services.AddSingleton(t, c.Services.GetRequiredService(t));
		services.AddSingleton(c.Hub);
		services.AddSingleton<ToastService>();
		services.AddSingleton<FileViewerService>();
		services.AddSingleton(new HttpClient());
		services.AddSingleton<ICloudRefreshBackgroundService>(platform);
		services.AddSingleton<ILinkOpener>(platform);
		services.AddSingleton<IMSIXService>(platform);
		services.AddSingleton<IDeactivationService, DeactivationService>();
		// No constructor runs, so every field of this MainPage is left at its default. It can only
		// serve code that needs the instance and not its state.
		services.AddSingleton((MainPage)RuntimeHelpers.GetUninitializedObject(typeof(MainPage)));
		// This hands bUnit's NavigationManager to the client, so its navigations show up in
		// Nav.Uri.
		c.Gd.SetNavigationManager(services.GetRequiredService<NavigationManager>());
	}

	private static void Activate(IRenderedComponent<Page_T14_Activate> cut, string email, string code)
	{
		cut.Find("#login-email").Input(email);
		cut.Find("button.login-submit").Click();
		cut.WaitForAssertion(() => cut.Find("#login-code"), TimeSpan.FromSeconds(10));
		cut.Find("#login-code").Input(code);
		cut.Find("button.login-submit").Click();
	}

	[Fact]
	public async Task Email_then_code_activates_the_user_and_lands_on_the_company_page_with_his_data()
	{
		await StartAsync();
		var company = Render<Page_T11_MojeFirmaKontakt>();
		Assert.DoesNotContain("Zemědělské družstvo Horní Ves", company.Markup);

		var cut = Render<Page_T14_Activate>();
		// The email has a trailing space and different case, and the code is lower case with a
		// hyphen. The test expects both to be accepted.
		Activate(cut, "Jana.Novakova@example.cz ", "ja-na");

		cut.WaitForAssertion(() => Assert.EndsWith("/company-info/", Nav.Uri), TimeSpan.FromSeconds(10));
		Assert.Equal(AppUserMode.basic_user, _c.Gd.MOD_APLIKACE__AppUserMode);
		Assert.Contains("Zemědělské družstvo Horní Ves", company.Markup);
		Assert.Contains("Karel Obchodník", company.Markup);
		Assert.Contains("Návesní 12, 39301 Horní Ves", company.Markup);
		Assert.DoesNotContain("Volat až po 14. hodině.", company.Markup); // the power users' internal note
	}

	[Fact]
	public async Task A_wrong_code_leaves_the_device_not_activated_and_says_so()
	{
		await StartAsync();
		var cut = Render<Page_T14_Activate>();

		Activate(cut, "jana.novakova@example.cz", "ZZZZ");

		cut.WaitForAssertion(() => Assert.Contains("Ověřovací kód není platný", cut.Markup), TimeSpan.FromSeconds(10));
		Assert.Equal(AppUserMode.public_user, _c.Gd.MOD_APLIKACE__AppUserMode);
		Assert.DoesNotContain("company-info", Nav.Uri);
	}

	[Fact]
	public async Task An_unknown_email_gets_no_code_step_but_a_message()
	{
		await StartAsync();
		var cut = Render<Page_T14_Activate>();
		// Submit stays disabled until an email has been typed.
		Assert.True(cut.Find("button.login-submit").HasAttribute("disabled"));

		cut.Find("#login-email").Input("nikdo@example.cz");
		cut.Find("button.login-submit").Click();

		cut.WaitForAssertion(() => Assert.Contains("Ověřovací kód se nepodařilo odeslat", cut.Markup), TimeSpan.FromSeconds(10));
		Assert.Empty(cut.FindAll("#login-code"));
	}

	[Fact]
	public async Task Logout_from_the_shell_returns_to_public_mode_with_the_cart_cleared()
	{
		await StartAsync("JANA");
		_c.Gd.Products.First().OBJEDNAVKAPOPTAVKA_Objednat = 3;
		// The chats are loaded first, so the later check has a thread that logout must clear.
		await _c.Hub.GetActiveChatsAsync("U2001");
		var shell = Render<MainLayout>(p => p.Add(l => l.Body, b => b.AddContent(0, "page")));

		shell.Find(".lf-link-btn--logout").Click();
		shell.Find(".e-footer-content button.e-primary").Click();

		shell.WaitForAssertion(() => Assert.EndsWith("/activate/", Nav.Uri), TimeSpan.FromSeconds(10));
		Assert.Equal(AppUserMode.public_user, _c.Gd.MOD_APLIKACE__AppUserMode);
		Assert.Contains("Přihlásit", shell.Markup);
		Assert.DoesNotContain(">Faktury<", shell.Markup);
		Assert.Equal("", _c.Gd._Page_MojeFirma_State.Firma);
		Assert.DoesNotContain(_c.Gd.CHAT_State.Chats, t => t.ThreadId == "c1001-obj2025001");
		// the deactivation's data load opens the login page before the shell clears the cart; wait for that (on the renderer, where the shell runs)
		var full = true;
		// This polls at most 100 × 100 ms = 10 s. The read runs on the renderer because the shell
		// changes the cart there.
		for (var i = 0; full && i < 100; i++)
		{
			await shell.InvokeAsync(() => full = _c.Gd.Products.Any(p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0));
			if (full) await Task.Delay(100);
		}
		// After activating again, the cart must stay empty: the cleared cart is not restored.
		Assert.Equal(ResultEnum__OK_Error.OK, (await _c.Hub.ActivateClientAsync_ByCode("JANA")).Result);
		Assert.All(_c.Gd.Products, p => Assert.Equal(0, p.OBJEDNAVKAPOPTAVKA_Objednat));
	}

	[Fact]
	public async Task Deactivation_page_deactivates_after_confirmation_even_when_the_app_was_opened_at_the_start_page()
	{
		await StartAsync("OZ01");
		_c.Gd.Products.First().OBJEDNAVKAPOPTAVKA_Objednat = 2;
		Render<Page_Home>();
		var cut = Render<Page_T13_Deactivate>();

		cut.Find("button.e-danger").Click();
		cut.Find(".e-footer-content button.e-primary").Click();

		cut.WaitForAssertion(() => Assert.EndsWith("/activate/", Nav.Uri), TimeSpan.FromSeconds(10));
		Assert.Equal(AppUserMode.public_user, _c.Gd.MOD_APLIKACE__AppUserMode);
		cut.WaitForAssertion(() => Assert.Contains("Aplikace byla úspěšně deaktivována.", cut.Markup));
		Assert.All(_c.Gd.Products, p => Assert.Equal(0, p.OBJEDNAVKAPOPTAVKA_Objednat));
	}

	[Fact]
	public async Task Supplier_card_shows_the_hub_settings()
	{
		await StartAsync();
		var cut = Render<Page_T12_ZalvoVik>();
		Assert.Contains("Welrovel CZ s.r.o.", cut.Markup);
		Assert.Contains("CZ11223344", cut.Markup);
		Assert.Contains("Dodavatel přípravků na ochranu rostlin", cut.Markup);
	}

	Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
	/// <summary>
	/// _c is still null when the test failed before StartAsync.
	/// </summary>
	async Task IAsyncLifetime.DisposeAsync() { if (_c != null) await _c.DisposeAsync(); }

	/// <summary>
	/// The test class stands in for the platform services, and each of these calls does nothing.
	/// </summary>
	Task ICloudRefreshBackgroundService.EnsureStartedAsync() => Task.CompletedTask;
	Task ILinkOpener.OpenAsync(string url) => Task.CompletedTask;
	Task IMSIXService.CheckAppUpdateAsync() => Task.CompletedTask;
	Task IMSIXService.GetAndInstallNewVersionAsync(bool a, bool b) => Task.CompletedTask;
	Task IMSIXService.ExecuteUpdateAsync(string f) => Task.CompletedTask;
}
