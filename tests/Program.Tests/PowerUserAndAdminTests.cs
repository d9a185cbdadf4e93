using IElement = AngleSharp.Dom.IElement;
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
using tech.pritenix.welrovel.contracts;

namespace Program.Tests;

/// <summary>The power-user page (customers, switch, internal note) and the admin page (power users, invitation) against the stand-in hub.</summary>
public sealed class PowerUserAndAdminTests : BunitContext, IClassFixture<HubFixture>, IAsyncLifetime
{
	private readonly string _dir = Directory.CreateTempSubdirectory("powerusertests").FullName;
	private readonly List<(string Title, string Text)> _toasts = new();
	private GlobalData GD => Services.GetRequiredService<GlobalData>();
	private string Uri => Services.GetRequiredService<NavigationManager>().Uri;

	public PowerUserAndAdminTests(HubFixture hub)
	{
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<IPathsService>(new TempPaths(_dir));
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
		Services.AddSingleton<IPage_PowerUser_State, DATA_Page_PowerUser_State>();
		Services.AddSingleton<IPage_Admin_State, DATA_Page_Admin_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<GlobalData>();
		Services.AddSingleton<StoreDataService>();
		Services.AddSingleton<ToastService>();
		Services.AddSingleton(sp => new SignalRService(hub.Url, sp.GetRequiredService<GlobalData>(), new HubClient.MemorySecureData(), sp.GetRequiredService<ToastService>(),
			sp.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>(), sp.GetRequiredService<StoreDataService>(), false));
		// This resolve ends registration, so nothing more can be added to Services after this
		// line.
		Services.GetRequiredService<ToastService>().OnShow += (t, m) => _toasts.Add((t, m));
	}

	private async Task ActivateAsync(string code)
	{
		// Fresh identifiers make each activation look like a new installation.
		GD.InstallationId = Guid.NewGuid(); GD.ActiveGuid = Guid.NewGuid(); GD.NextGuid = Guid.NewGuid();
		GD.SetNavigationManager(Services.GetRequiredService<NavigationManager>());
		var sr = Services.GetRequiredService<SignalRService>();
		await sr.StartAsync();
		// Activation must succeed before any page renders against the hub.
		Assert.Equal(ResultEnum__OK_Error.OK, (await sr.ActivateClientAsync_ByCode(code)).Result);
	}

	private IRenderedComponent<Page_T02_PowerUser> RenderCustomers()
	{
		var cut = Render<Page_T02_PowerUser>();
		// OZ01 has two customers. Wait for both rows before acting on either.
		cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".e-grid tr.e-row").Count), TimeSpan.FromSeconds(10));
		return cut;
	}

	/// <summary>
	/// The row is found by company name and the button by its text. Single fails if either match is
	/// ambiguous.
	/// </summary>
	private static IElement Button(IRenderedComponent<Page_T02_PowerUser> cut, string company, string text) =>
		cut.FindAll(".e-grid tr.e-row").Single(r => r.TextContent.Contains(company)).QuerySelectorAll("button").Single(b => b.TextContent.Contains(text));

	[Fact]
	public async Task Switching_to_another_customer_loads_its_data_and_opens_the_company_page()
	{
		await ActivateAsync("OZ01");
		var cut = RenderCustomers();

		Button(cut, "Agro Dolní Lhota", "Přepnout").Click();

		cut.WaitForAssertion(() => Assert.EndsWith("/company-info/", Uri), TimeSpan.FromSeconds(10));
		Assert.Equal("C1002", GD.ACTIVE_CompanyItem?.COMPANY_KEY);
		Assert.Equal("Agro Dolní Lhota s.r.o.", GD.ACTIVE_CompanyItem?.Firma);
		Assert.Contains("welrovel_company_C1002.json", GD.RECEIVED_LOCAL_DATA_KEYS!.Keys);
		Assert.True(GD.FULL_APP_READY_Keys_data);
	}

	[Fact]
	public async Task A_switch_the_hub_refuses_shows_an_error_and_leaves_the_app_ready()
	{
		await ActivateAsync("OZ01");
		var cut = RenderCustomers();
		// Renaming the key locally to one the hub does not know makes the switch fail.
		GD.COMPANIES_LIST.Single(c => c.COMPANY_KEY == "C1002").COMPANY_KEY = "C9999";

		Button(cut, "Agro Dolní Lhota", "Přepnout").Click();

		cut.WaitForAssertion(() => Assert.Contains(_toasts, t => t.Title == "Chyba" && t.Text.StartsWith("Nepodařilo se přepnout firmu")), TimeSpan.FromSeconds(10));
		Assert.True(GD.FULL_APP_READY_Keys_data);
		// After the failure the app returns to data-refresh mode, not to a loading state.
		Assert.Equal(AppReadyType.AKTUALIZACE_DAT, GD.AppReadyType);
	}

	[Fact]
	public async Task Internal_note_is_stored_by_the_hub_and_comes_back_with_the_company()
	{
		await ActivateAsync("OZ01");
		var cut = RenderCustomers();
		// A random suffix stops a note left by an earlier run from satisfying the assertion.
		var note = "Sleva 3 % " + Guid.NewGuid().ToString("N")[..6];

		Button(cut, "Horní Ves", "Poznámka").Click();
		cut.WaitForElement("textarea").Input(note);
		await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent == "Uložit").Click());
		cut.WaitForAssertion(() => Assert.Contains(("OK", "Interní poznámka byla uložena."), _toasts), TimeSpan.FromSeconds(10));
		// Refreshing reloads the customers from the hub, so the note must have been stored there.
		cut.Find("#Button_RefreshCustomers").Click();

		cut.WaitForAssertion(() => Assert.Equal(note, GD.COMPANIES_LIST.Single(c => c.COMPANY_KEY == "C1001").IndiPodm), TimeSpan.FromSeconds(10));
		// Clicking the row's first cell opens the detail that shows the note.
		await cut.InvokeAsync(() => cut.FindAll(".e-grid tr.e-row").Single(r => r.TextContent.Contains("Horní Ves")).QuerySelector("td")!.Click());
		cut.WaitForAssertion(() => Assert.Contains(note, cut.Find(".company-note").TextContent), TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task A_note_the_hub_refuses_leaves_the_company_unchanged_and_the_dialog_open()
	{
		await ActivateAsync("OZ01");
		var cut = RenderCustomers();
		var company = GD.COMPANIES_LIST.Single(c => c.COMPANY_KEY == "C1002");
		// A customer id the hub does not know makes it refuse the note.
		company.POHODA_CUSTOMER_ID = 9999;

		Button(cut, "Agro Dolní Lhota", "Poznámka").Click();
		cut.WaitForElement("textarea").Input("nová");
		await cut.InvokeAsync(() => cut.FindAll("button").Single(b => b.TextContent == "Uložit").Click());

		cut.WaitForAssertion(() => Assert.Contains(("Chyba", "Interní poznámku se nepodařilo uložit."), _toasts), TimeSpan.FromSeconds(10));
		// The note stays the empty string it had before the save.
		Assert.Equal("", company.IndiPodm);
		Assert.NotNull(cut.Find("textarea"));
	}

	[Fact]
	public async Task Admin_send_button_makes_the_hub_send_the_invitation_to_that_power_user()
	{
		await ActivateAsync("ADM1");
		Assert.Equal(AppUserMode.admin_user, GD.MOD_APLIKACE__AppUserMode);
		var cut = Render<Page_T01_Admin>();
		cut.WaitForAssertion(() => Assert.Contains("karel.obchodnik@example.cz", cut.Find(".e-grid tr.e-row").TextContent));
		var printed = new StringWriter();
		var stdout = Console.Out;
		// The hub prints the invitation mail to the console from its own threads. Synchronized
		// keeps those writes safe, and finally restores the console.
		Console.SetOut(TextWriter.Synchronized(printed));
		try
		{
			cut.Find(".e-grid tr.e-row button").Click();
			cut.WaitForAssertion(() => Assert.Contains(_toasts, t => t.Title == "OK" && t.Text.Contains("Karel Obchodník")), TimeSpan.FromSeconds(10));
		}
		finally { Console.SetOut(stdout); }
		// The printed mail uses "\n" line endings.
		Assert.Contains("To: karel.obchodnik@example.cz\nSubject: Pozvánka do aplikace", printed.ToString());
	}

	[Fact]
	public async Task An_invitation_the_hub_refuses_is_reported_as_an_error()
	{
		await ActivateAsync("OZ01");
		// OZ01 is not an admin. The list is filled locally so a send button exists for the hub to
		// refuse.
		GD.PowerUsers = new() { new(new PowerUserItemJSON { OUTPUT_POHODA_Name = "Karel Obchodník", OUTPUT_POHODA_PowerUserKey = "P3001" }) };
		var cut = Render<Page_T01_Admin>();

		cut.WaitForElement(".e-grid tr.e-row button").Click();

		cut.WaitForAssertion(() => Assert.Contains(_toasts, t => t.Title == "Chyba" && t.Text.Contains("jen administrátor")), TimeSpan.FromSeconds(10));
	}

	[Fact]
	public void Power_user_search_narrows_by_name_email_or_key()
	{
		GD.PowerUsers = new()
		{
			new(new PowerUserItemJSON { OUTPUT_POHODA_Name = "Karel Obchodník", OUTPUT_POHODA_Email = "karel@example.cz", OUTPUT_POHODA_PowerUserKey = "P3001" }),
			new(new PowerUserItemJSON { OUTPUT_POHODA_Name = "Lucie Logistická", OUTPUT_POHODA_Email = "sklad@example.cz", OUTPUT_POHODA_PowerUserKey = "P3002" }),
			new(new PowerUserItemJSON { OUTPUT_POHODA_Name = "Petr Nákupčí", OUTPUT_POHODA_Email = "petr@example.cz", OUTPUT_POHODA_PowerUserKey = "X9" }),
		};
		var cut = Render<Page_T01_Admin>();
		string[] Names() => cut.FindAll(".e-grid tr.e-row").Select(r => r.QuerySelector("td")!.TextContent).ToArray();
		cut.WaitForAssertion(() => Assert.Equal(3, Names().Length));

		// The search matches the name regardless of case, part of the email, and the key
		// regardless of case.
		cut.Find("input.e-textbox").Input("KAREL");
		cut.WaitForAssertion(() => Assert.Equal(["Karel Obchodník"], Names()));
		cut.Find("input.e-textbox").Input("sklad@");
		cut.WaitForAssertion(() => Assert.Equal(["Lucie Logistická"], Names()));
		cut.Find("input.e-textbox").Input("x9");
		cut.WaitForAssertion(() => Assert.Equal(["Petr Nákupčí"], Names()));
	}

	Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

	async Task IAsyncLifetime.DisposeAsync()
	{
		// Disposing the context first ends the renders before the folder is removed.
		await DisposeAsync();
		// A file still locked leaves the folder behind rather than failing the test.
		try { Directory.Delete(_dir, true); } catch (IOException) { }
	}
}
