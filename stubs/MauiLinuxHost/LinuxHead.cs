// Stand-in for the MAUI platform head on Linux: starts the app, creates its window and shows its BlazorWebView in a browser via Kestrel.
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Dispatching;

namespace MauiLinuxHost
{
	public static class LinuxHead
	{
		const string Shim = """
			(() => {
				const queue = [], callbacks = [];
				const ws = new WebSocket((location.protocol === 'https:' ? 'wss://' : 'ws://') + location.host + '/_ws');
				ws.onopen = () => { for (const m of queue.splice(0)) ws.send(m); };
				ws.onmessage = e => { for (const cb of callbacks) cb(e.data); };
				ws.onclose = () => console.warn('linux head: connection closed, reload the page to reconnect');
				window.external = { sendMessage(m) { ws.readyState === 1 ? ws.send(m) : queue.push(m); }, receiveMessage(cb) { callbacks.push(cb); } };
				document.addEventListener('DOMContentLoaded', () => {
					if (document.querySelector('script[src*="blazor.webview.js"]')?.getAttribute('autostart') === 'false') Blazor.start();
				});
			})();
			""";

		/// <summary>Runs the app until Ctrl+C. <paramref name="version"/> is what AppInfo reports.</summary>
		public static void Run(Func<MauiApp> createApp, string version, string? name = null)
		{
			var asm = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
			_ = typeof(BlazorWebView).Assembly; // loaded before any XAML looks for its xmlns
			var ui = new UiThread();
			Essentials.Install(name ?? asm, version, () => ui.IsCurrent, ui.Post);
			DispatcherProvider.SetCurrent(new UiDispatcher(ui));

			var (app, window, view) = ui.Run(() =>
			{
				var app = createApp();
				var window = app.Services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(new MauiContext(app.Services)));
				var view = (window as IVisualTreeElement)?.GetVisualTreeDescendants().OfType<BlazorWebView>().FirstOrDefault()
					?? throw new InvalidOperationException("The window's page holds no BlazorWebView.");
				window.Created();
				window.Activated();
				return Task.FromResult((app, window, view));
			}).GetAwaiter().GetResult();

			var url = (Environment.GetEnvironmentVariable("PORTAL_URL") is { Length: > 0 } u ? u : "http://127.0.0.1:5080").TrimEnd('/');
			var hostPage = (view.HostPage ?? "wwwroot/index.html").Replace('\\', '/');
			var builder = WebApplication.CreateBuilder(new WebApplicationOptions
			{
				ApplicationName = asm,
				ContentRootPath = AppContext.BaseDirectory,
				WebRootPath = Path.GetDirectoryName(hostPage) is { Length: > 0 } d ? d : ".",
			});
			builder.WebHost.UseStaticWebAssets();
			builder.WebHost.UseUrls(url);
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			var web = builder.Build();
			var files = web.Environment.WebRootFileProvider;
			var hostFile = Path.GetFileName(hostPage);
			var manager = new SocketWebViewManager(app.Services, new BlazorUiDispatcher(ui), new Uri(url + "/"), files, hostFile);

			web.UseWebSockets();
			web.UseStaticFiles();
			web.MapGet("/_linuxhead/shim.js", () => Results.Text(Shim, "text/javascript"));
			web.Map("/_ws", async ctx =>
			{
				if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
				using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
				await manager.ServeAsync(ws, ctx.RequestAborted);
			});
			web.MapFallback(async ctx =>
			{
				var f = files.GetFileInfo(hostFile);
				if (!f.Exists) { ctx.Response.StatusCode = 404; await ctx.Response.WriteAsync($"host page {hostPage} not found"); return; }
				ctx.Response.ContentType = "text/html; charset=utf-8";
				await ctx.Response.SendFileAsync(f);
			});
			web.Start();

			ui.Run(async () =>
			{
				foreach (var rc in view.RootComponents)
					await manager.AddRootComponentAsync(rc.ComponentType!, rc.Selector!,
						rc.Parameters is null ? ParameterView.Empty : ParameterView.FromDictionary(rc.Parameters));
				manager.Navigate("/");
				view.RaiseInitialized();
				return 0;
			}).GetAwaiter().GetResult();

			web.WaitForShutdown();
			ui.Run(() => { window.Destroying(); return Task.FromResult(0); }).Wait(TimeSpan.FromSeconds(5));
		}
	}

	sealed class SocketWebViewManager(IServiceProvider services, Microsoft.AspNetCore.Components.Dispatcher dispatcher, Uri appBaseUri, IFileProvider files, string hostPage)
		: WebViewManager(services, dispatcher, appBaseUri, files, new JSComponentConfigurationStore(), hostPage)
	{
		readonly Uri source = new(appBaseUri, "/");
		Channel<string>? outbox;

		protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"Now listening: {absoluteUri}");
		protected override void SendMessage(string message)
		{
			if (message.StartsWith("__bwv:[\"NotifyUnhandledException\"", StringComparison.Ordinal)) Console.Error.WriteLine(message);
			outbox?.Writer.TryWrite(message);
		}

		// one page at a time: a new connection takes over, and its AttachPage message starts a new session
		public async Task ServeAsync(WebSocket ws, CancellationToken ct)
		{
			var box = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });
			Interlocked.Exchange(ref outbox, box)?.Writer.TryComplete();
			var pump = Task.Run(async () =>
			{
				try
				{
					await foreach (var m in box.Reader.ReadAllAsync())
						await ws.SendAsync(Encoding.UTF8.GetBytes(m), WebSocketMessageType.Text, true, ct);
					await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "replaced", ct);
				}
				catch (Exception e) when (e is WebSocketException or OperationCanceledException) { }
			});
			var buf = new byte[64 * 1024];
			using var msg = new MemoryStream();
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					var r = await ws.ReceiveAsync(buf, ct);
					if (r.MessageType == WebSocketMessageType.Close) break;
					msg.Write(buf, 0, r.Count);
					if (!r.EndOfMessage) continue;
					var text = Encoding.UTF8.GetString(msg.GetBuffer(), 0, (int)msg.Length);
					msg.SetLength(0);
					if (outbox == box) await Dispatcher.InvokeAsync(() => MessageReceived(source, text));
				}
			}
			catch (Exception e) when (e is WebSocketException or OperationCanceledException) { }
			box.Writer.TryComplete();
			await pump;
		}
	}
}
