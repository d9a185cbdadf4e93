using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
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

namespace Program.Tests;

/// <summary>The pages' info notes: texts from the hub's settings file, closing a note, the developer-tools reset.</summary>
[Collection("App")]
public sealed class InfoNoteTests : BunitContext, IClassFixture<HubFixture>, ICloudRefreshBackgroundService, ILinkOpener, IMSIXService, IDeactivationService
{
	/// <summary>
	/// Preference that remembers the closed note on the invoices page.
	/// </summary>
	private const string FakturyKey = "welrovel.faktury.dismissed-info-signature";
	private readonly HubFixture _hub;
	private GlobalData GD => Services.GetRequiredService<GlobalData>();

	public InfoNoteTests(HubFixture hub)
	{
		_hub = hub;
		MauiProgramTests.InstallEssentials();
		// A dismissal kept by an earlier run would hide the note before the test closes it.
		DismissedInfoPreferences.Remove(FakturyKey);
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<GlobalData>();
		Services.AddSingleton<IPathsService>(new TempPaths(Directory.CreateTempSubdirectory("infonotes").FullName));
		// The test class serves these four interfaces itself. Its members at the bottom do nothing
		// and report OK.
		Services.AddSingleton<ICloudRefreshBackgroundService>(this);
		Services.AddSingleton<ILinkOpener>(this);
		Services.AddSingleton<IMSIXService>(this);
		Services.AddSingleton<IDeactivationService>(this);
		Services.AddSingleton<IPage_Faktury_State, DATA_Page_Faktury_State>();
		Services.AddSingleton<IPage_ZalvoVikGold_State, DATA_Page_ZalvoVikGold_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<IPage_ObjednavkaPoptavkaNabidka_State, DATA_Page_ObjednavkaPoptavkaNabidka_State>();
		Services.AddSingleton<IInvoiceLocalDeliveryService, InvoiceLocalDeliveryService>();
		Services.AddSingleton<StoreDataService>();
		Services.AddSingleton<ToastService>();
		Services.AddSingleton<FileViewerService>();
		Services.AddSingleton(new HttpClient());
		// Built without running a constructor, so every field is default. These exist only so the
		// layout's injections resolve.
		Services.AddSingleton((SignalRService)RuntimeHelpers.GetUninitializedObject(typeof(SignalRService)));
		Services.AddSingleton((MainPage)RuntimeHelpers.GetUninitializedObject(typeof(MainPage)));
	}

	[Fact]
	public async Task The_hub_settings_texts_land_in_the_states_of_their_pages()
	{
		await using (var c = await HubClient.StartAsync(_hub.Url, code: "JANA"))
			GD.RECEIVED_LOCAL_DATA_KEYS = c.Gd.RECEIVED_LOCAL_DATA_KEYS;
		GD.IsConnectedToHub = true;
		Assert.Equal(ResultEnum__OK_Error.OK, (await GD.InitializeAsync_GlobalData("")).Result);

		Assert.Equal("Přehled vašich faktur a jejich úhrad.", Services.GetRequiredService<IPage_Faktury_State>().InfoRow1);
		Assert.Equal("Ceny jsou bez DPH.", Services.GetRequiredService<IPage_ZalvoVikGold_State>().InfoRow2);
		Assert.StartsWith("Košík:", Services.GetRequiredService<IPage_ObjednavkaPoptavkaNabidka_State>().InfoRow1);
	}

	[Fact]
	public async Task A_closed_note_stays_closed_on_the_next_visit_until_the_developer_tools_reset()
	{
		// The text is set directly; the note test needs no hub data.
		Services.GetRequiredService<IPage_Faktury_State>().InfoRow1 = "Přehled vašich faktur.";
		var page = Render<Page_T08_FakturyPrehled>();
		await page.InvokeAsync(() => page.Find("button[aria-label='Zavřít informaci']").Click());
		Assert.Empty(page.FindAll("section.welrovel-info-note"));

		// A fresh page inside the layout must still honour the dismissal kept in preferences.
		var shell = Render<MainLayout>(p => p.Add(l => l.Body, b => { b.OpenComponent<Page_T08_FakturyPrehled>(0); b.CloseComponent(); }));
		Assert.Empty(shell.FindAll("section.welrovel-info-note"));

		// Seven clicks on the version button open the developer tools that hold the reset.
		for (var i = 0; i < 7; i++) await shell.InvokeAsync(() => shell.Find(".lf-version-button").Click());
		await shell.InvokeAsync(() => shell.FindAll("button").First(b => b.TextContent.Contains("Obnovit informační texty")).Click());
		shell.WaitForAssertion(() => Assert.Contains("Přehled vašich faktur.", shell.Find("section.welrovel-info-note").TextContent));
	}

	Task ICloudRefreshBackgroundService.EnsureStartedAsync() => Task.CompletedTask;
	Task ILinkOpener.OpenAsync(string url) => Task.CompletedTask;
	Task IMSIXService.CheckAppUpdateAsync() => Task.CompletedTask;
	Task IMSIXService.GetAndInstallNewVersionAsync(bool a, bool b) => Task.CompletedTask;
	Task IMSIXService.ExecuteUpdateAsync(string f) => Task.CompletedTask;
	Task<ReturnValue__OK_Error> IDeactivationService.DeactivateAppAsync() => Task.FromResult(new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.OK });
}
