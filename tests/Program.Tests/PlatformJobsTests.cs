extern alias hub;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using PRITENIX.AppUpdates;
using PRITENIX.DATA;
using PRITENIX.MSIX;
using PRITENIX.Service;
using Syncfusion.Blazor;
using tech.pritenix.portal;
using tech.pritenix.portal.Components;
using tech.pritenix.portal.Components.Layout;

namespace Program.Tests;

/// <summary>Jobs of the other platforms as the app joins them: the mobile update gate, the Windows update dialog, push registration.</summary>
[Collection("App")]
public sealed class PlatformJobsTests : BunitContext, IClassFixture<HubFixture>, IAsyncLifetime, ICloudRefreshBackgroundService, ILinkOpener, IMSIXService
{
	private readonly HubFixture _hub;
	/// <summary>
	/// _c is set by StartShellAsync or the push test. DisposeAsync skips it while it is still null.
	/// </summary>
	private HubClient _c = null!;

	public PlatformJobsTests(HubFixture hub)
	{
		_hub = hub;
		MauiProgramTests.InstallEssentials();
		JSInterop.Mode = JSRuntimeMode.Loose;
		Services.AddSyncfusionBlazor();
	}

	private async Task StartShellAsync()
	{
		_c = await HubClient.StartAsync(_hub.Url);
		// The test class itself is passed as the fake for the cloud refresh, link opener and MSIX
		// services it implements.
		ActivationTests.AddShellServices(this, _c, this);
	}

	/// <summary>
	/// This fake reports itself supported. Each check counts the call and publishes the fixed
	/// result.
	/// </summary>
	private sealed class SupportedUpdates(MobileAppUpdateStatus result) : IMobileAppUpdateService
	{
		public int Checks;
		public bool IsSupported => true;
		public MobileAppUpdateState State { get; private set; } = MobileAppUpdateState.Initial;
		public event EventHandler? StateChanged;
		public Task CheckAsync(bool force = false, CancellationToken cancellationToken = default)
		{
			Checks++;
			State = new MobileAppUpdateState { Status = result, IsChecking = false, HasCompletedCheck = true };
			// Raising StateChanged is what makes the gate re-render with the new status.
			StateChanged?.Invoke(this, EventArgs.Empty);
			return Task.CompletedTask;
		}
		public Task OpenStoreAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
		public Task SnoozeRecommendedAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
	}

	[Theory]
	[InlineData(MobileAppUpdateStatus.Required, false)]
	[InlineData(MobileAppUpdateStatus.None, true)]
	public async Task Mobile_update_gate_checks_once_after_its_first_render_and_a_required_update_blocks_the_pages(MobileAppUpdateStatus result, bool pagesShow)
	{
		var updates = new SupportedUpdates(result);
		// bUnit accepts registrations only until the first resolve, so the fake goes in before the
		// shell resolves anything.
		Services.AddSingleton<IMobileAppUpdateService>(updates);
		await StartShellAsync();
		// The counter page is the body the gate either shows or blocks.
		Services.GetRequiredService<NavigationManager>().NavigateTo("counter");

		var cut = Render<Routes>();

		cut.WaitForAssertion(() => Assert.True(updates.State.HasCompletedCheck));
		cut.WaitForAssertion(() => Assert.Equal(pagesShow, cut.Markup.Contains("Current count")));
		Assert.Equal(!pagesShow, cut.Markup.Contains("Je nutná aktualizace"));
		// Re-renders after the check must not start a second one.
		Assert.Equal(1, updates.Checks);
	}

	[Fact]
	public async Task Windows_update_dialog_shows_the_download_progress_and_enables_restart_once_the_file_is_ready()
	{
		await StartShellAsync();
		var shell = Render<MainLayout>(p => p.Add(l => l.Body, b => b.AddContent(0, "page")));
		var restart = () => shell.FindAll(".windows-update-dialog button").Single(b => b.TextContent.Contains("Restart pro dokončení"));

		_c.Gd.MSIX_UpdateRequired = true;
		_c.Gd.MSIX_ProgressPercent = 40;

		shell.WaitForAssertion(() => Assert.Equal("40 %", shell.Find(".windows-update-dialog__progress-meta strong").TextContent));
		// Restart stays disabled until the downloaded file is ready.
		Assert.True(restart().HasAttribute("disabled"));
		_c.Gd.MSIX_FileReady = true;
		shell.WaitForAssertion(() => Assert.False(restart().HasAttribute("disabled")));
	}

	[Fact]
	public async Task Activation_registers_the_users_push_device_at_the_notification_server_once_per_session()
	{
		var devices = _hub.Services.GetRequiredService<hub::HubServer.HubState>().Devices;
		_c = await HubClient.StartAsync(_hub.Url, code: "JANA", services: s => s
			.AddSingleton<IPushTokenProvider, PushTokenProvider>()
			.AddSingleton(sp => new NotifyRegistrationService(sp.GetRequiredService<IPushTokenProvider>(), new HttpClient(), _hub.Url[..^"/v1".Length]))
			.AddSingleton<PushRegistrationCoordinator>());

		// Poll every 100 ms for up to 10 s until the registration reaches the hub.
		for (var i = 0; i < 100 && devices.IsEmpty; i++) await Task.Delay(100);
		var device = Assert.Single(devices.Values);
		Assert.Equal("jana.novakova@example.cz", device["identityValue"]);
		Assert.StartsWith("linux-standin-", device["token"]);

		// The same address in different letter case counts as already registered, and no second
		// device entry is added.
		var repeat = await _c.Services.GetRequiredService<NotifyRegistrationService>().TryRegisterLoggedInUserAsync("Jana.Novakova@example.cz");
		Assert.Equal(NotifyRegistrationState.AlreadyRegistered, repeat.State);
		Assert.Same(device, Assert.Single(devices.Values));
	}

	Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
	/// <summary>
	/// _c is still null when a test fails before starting a client.
	/// </summary>
	async Task IAsyncLifetime.DisposeAsync() { if (_c != null) await _c.DisposeAsync(); }

	/// <summary>
	/// No-op implementations for the shell services these tests do not exercise.
	/// </summary>
	Task ICloudRefreshBackgroundService.EnsureStartedAsync() => Task.CompletedTask;
	Task ILinkOpener.OpenAsync(string url) => Task.CompletedTask;
	Task IMSIXService.CheckAppUpdateAsync() => Task.CompletedTask;
	Task IMSIXService.GetAndInstallNewVersionAsync(bool a, bool b) => Task.CompletedTask;
	Task IMSIXService.ExecuteUpdateAsync(string f) => Task.CompletedTask;
}
