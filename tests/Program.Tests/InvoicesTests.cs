extern alias hub;
using System.Runtime.CompilerServices;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Paths;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal.Components.Pages;
using tech.pritenix.welrovel.portal;

namespace Program.Tests;

/// <summary>The invoices page (/faktury): status filter, the PDF from the stand-in hub, local delivery.</summary>
[Collection("App")]
public class InvoicesTests : BunitContext, IClassFixture<HubFixture>
{
	private readonly HubFixture _hub;
	private readonly List<string> _toasts = new();
	private readonly List<FileViewerRequest> _viewer = new();
	private GlobalData GD => Services.GetRequiredService<GlobalData>();

	public InvoicesTests(HubFixture hub)
	{
		_hub = hub;
		// Loose mode lets JS calls that have no setup return default values instead of throwing.
		JSInterop.Mode = JSRuntimeMode.Loose;
		// The module identifier has to match the page's import string exactly, query string
		// included, or the setup is never used.
		JSInterop.SetupModule("./scripts/crypto.js?v=4");
		Services.AddSyncfusionBlazor();
		Services.AddSingleton<GlobalData>();
		// Each test instance gets its own temp folder, so files saved by one test do not show up
		// in another.
		Services.AddSingleton<IPathsService>(new TempPaths(Directory.CreateTempSubdirectory("invoices").FullName));
		Services.AddSingleton<IPage_Faktury_State, DATA_Page_Faktury_State>();
		Services.AddSingleton<IPage_MojeFirma_State, Page_CompanyData_State>();
		Services.AddSingleton<IInvoiceLocalDeliveryService, InvoiceLocalDeliveryService>();
		var toast = new ToastService();
		toast.OnShow += (_, message) => _toasts.Add(message);
		Services.AddSingleton(toast);
		var viewer = new FileViewerService();
		// Viewer requests are only recorded here and nothing is displayed. The handler completes
		// at once.
		viewer.ShowRequested += r => { _viewer.Add(r); return Task.CompletedTask; };
		Services.AddSingleton(viewer);
		// a public user's page refreshes nothing from the hub, so the hub client is never called
		Services.AddSingleton((SignalRService)RuntimeHelpers.GetUninitializedObject(typeof(SignalRService)));
	}

	/// <summary>
	/// The active company carries only the given invoices. Every other company field keeps its
	/// default value.
	/// </summary>
	private void Company(params FakturaItemJSON[] invoices) =>
		GD.ACTIVE_CompanyItem = new CompanyItem(new CompanyItemJSON { OUTPUT_POHODA_Invoices = invoices.ToList() }, false, GD);

	/// <summary>
	/// Each invoice is issued 30 days ago and totals 1000, with the due date relative to today. For
	/// example, dueInDays -5 means it fell due five days ago, and unpaid is the amount still owed.
	/// </summary>
	private static FakturaItemJSON Invoice(string no, int dueInDays, decimal unpaid) => new()
	{
		OUTPUT_POHODA_Cislo = no, OUTPUT_POHODA_Datum = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"),
		OUTPUT_POHODA_DatSplat = DateTime.Today.AddDays(dueInDays).ToString("yyyy-MM-dd"), OUTPUT_POHODA_TotalTax = 1000m, OUTPUT_POHODA_KcLikv = unpaid,
	};

	[Theory]
	[InlineData("Vše", "FV1 FV2 FV3 FV4")]
	[InlineData("Neuhrazené", "FV2 FV3")]
	[InlineData("Po splatnosti", "FV3")]
	[InlineData("Uhrazené", "FV1 FV4")]
	public void Status_filter_keeps_the_invoices_of_that_state_by_due_date_and_unpaid_amount(string button, string expected)
	{
		// paid; unpaid before its due date; unpaid after it; a rounding leftover under 1 Kč counts as paid
		Company(Invoice("FV1", -5, 0m), Invoice("FV2", 10, 1000m), Invoice("FV3", -3, 500m), Invoice("FV4", -20, 0.40m));
		var cut = Render<Page_T08_FakturyPrehled>();
		// Wait until all four rows have rendered before clicking. A click made earlier would act
		// on an empty list.
		cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll(".invoice-number").Count));

		// The click runs on the renderer's dispatcher. Single fails unless exactly one filter
		// button carries that text.
		cut.InvokeAsync(() => cut.FindAll(".invoices-filter-button").Single(b => b.TextContent == button).Click()).GetAwaiter().GetResult();

		cut.WaitForAssertion(() => Assert.Equal(expected, string.Join(" ", cut.FindAll(".invoice-number").Select(e => e.TextContent))));
	}

	[Fact]
	public async Task An_invoice_whose_document_fails_the_MD5_check_shows_the_error_and_no_viewer()
	{
		var state = _hub.Services.GetRequiredService<hub::HubServer.HubState>();
		var origin = _hub.Url[..^"/v1".Length];
		var key = C_local.DATAKEY_POWERUSER_welrovel_company_PREFIX + "C1001" + C_local.DATAKEY_POWERUSER_welrovel_company_SUFIX;
		var company = JsonConvert.DeserializeObject<List<CompanyItemJSON>>(await new HttpClient().GetStringAsync(origin + "/data/" + key))![0];
		var invoice = new FakturaItem(company.OUTPUT_POHODA_Invoices!.First(i => i.OUTPUT_POHODA_Cislo == "FV2025001"));
		// The stored document is keyed by the PDF name without ".pdf". XOR with 0xFF flips every
		// bit of its last byte, so its MD5 no longer matches.
		state.Docs[invoice.PDF_File.Replace(".pdf", "")][^1] ^= 0xFF;
		GD.RECEIVED_LOCAL_DATA_KEYS = new() { [key] = origin + "/data/" + key };
		GD.ACTIVE_CompanyItem = new CompanyItem(company, false, GD);
		var cut = Render<Page_T08_FakturyPrehled>();

		// The click is retried until the grid has rendered its first PDF button.
		cut.WaitForAssertion(() => cut.FindAll("button.invoice-grid-pdf")[0].Click());

		cut.WaitForAssertion(() => Assert.Contains(_toasts, t => t.Contains("MD5")));
		Assert.Empty(_viewer);
	}

	[Fact]
	public async Task Without_the_crypto_script_the_PDF_opens_through_the_file_path()
	{
		// A failing module import makes the page take the path that hands the viewer a file.
		JSInterop.AddInvocationHandler(new FailingImport());
		var origin = _hub.Url[..^"/v1".Length];
		var key = C_local.DATAKEY_POWERUSER_welrovel_company_PREFIX + "C1001" + C_local.DATAKEY_POWERUSER_welrovel_company_SUFIX;
		var company = JsonConvert.DeserializeObject<List<CompanyItemJSON>>(await new HttpClient().GetStringAsync(origin + "/data/" + key))![0];
		GD.RECEIVED_LOCAL_DATA_KEYS = new() { [key] = origin + "/data/" + key };
		GD.ACTIVE_CompanyItem = new CompanyItem(company, false, GD);
		var cut = Render<Page_T08_FakturyPrehled>();

		cut.WaitForAssertion(() => cut.FindAll("button.invoice-grid-pdf")[0].Click());

		cut.WaitForAssertion(() => Assert.Single(_viewer), TimeSpan.FromSeconds(10));
	}

	private sealed class FailingImport : JSRuntimeInvocationHandler<Microsoft.JSInterop.IJSObjectReference>
	{
		/// <summary>
		/// This handler answers only "import" invocations. False marks it as not catch-all, and
		/// every matching call throws a JSException.
		/// </summary>
		public FailingImport() : base(i => i.Identifier == "import", false) => SetException(new Microsoft.JSInterop.JSException("import failed"));
	}

	[Fact]
	public async Task Delivery_writes_the_PDF_where_the_service_says()
	{
		MauiProgramTests.InstallEssentials();
		byte[] pdf = [.. "%PDF-1.4 faktura"u8];

		var result = await new InvoiceLocalDeliveryService().DeliverAsync(
			new InvoiceLocalDeliveryRequest(pdf, "Faktura_T" + Guid.NewGuid().ToString("N") + ".pdf", "jana.novakova@example.cz", "Faktura", null));

		try
		{
			// no mail client or share sheet on this platform: the PDF lands in the documents folder
			Assert.Equal(InvoiceLocalDeliveryStatus.FileSaved, result.Status);
			Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Path.GetDirectoryName(result.SavedPath));
			Assert.Equal(pdf, File.ReadAllBytes(result.SavedPath!));
		}
		finally
		{
			// The cleanup runs even when an assertion fails. SavedPath is null when nothing was
			// written.
			if (result.SavedPath != null) File.Delete(result.SavedPath);
		}
	}
}
