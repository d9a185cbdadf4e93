// Stand-in hub for local runs: hosts the v1 and v2 SignalR hubs, serves the data files and documents and stands in
// for the notification server's push device registration (POST /api/devices/register).
using HubServer;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using PRITENIX.HUB;
using Welrovel.Transport.V2;

HubHost.Build(args).Run();

namespace HubServer
{
	/// <summary>Builds the hub app; tests start it in-process on a URL of their own.</summary>
	public static class HubHost
	{
		public static WebApplication Build(string[] args, string url = null)
		{
			var builder = WebApplication.CreateBuilder(args);
			if (url != null || string.IsNullOrEmpty(builder.Configuration["urls"]))
				builder.WebHost.UseUrls(url ?? "http://127.0.0.1:64590");
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			builder.Services.AddSingleton<HubState>();
			builder.Services.AddSignalR(o => { o.EnableDetailedErrors = true; o.MaximumReceiveMessageSize = 2 * 1024 * 1024; })
				.AddNewtonsoftJsonProtocol(o => o.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver());

			var app = builder.Build();
			app.Services.GetRequiredService<HubState>();
			app.MapHub<V1Hub>("/v1");
			app.MapHub<V2Hub>(TransportV2Constants.ClientEndpoint);
			app.MapGet("/data/{key}", (string key, HttpContext c, HubState s) =>
				s.Data(key, HubState.BaseOf(c)) is { } json ? Results.Content(json, "application/json; charset=utf-8") : Results.NotFound());
			app.MapGet("/docs/{name}", (string name, HubState s) =>
				s.Docs.TryGetValue(name, out var b) ? Results.Bytes(b, name.EndsWith(".png") ? "image/png" : "application/octet-stream") : Results.NotFound());
			// the notification server's registration (NotifyRegistrationService): project headers, every field, one device per id
			app.MapPost("/api/devices/register", (HttpRequest r, Dictionary<string, string> body, HubState s) =>
			{
				if (r.Headers["X-Project-Code"] != "welrovel" || string.IsNullOrEmpty(r.Headers["X-Project-Api-Key"])) return Results.Unauthorized();
				var missing = new[] { "identityValue", "platform", "provider", "token", "deviceId", "deviceLabel", "appVersion", "locale" }.Where(f => body.GetValueOrDefault(f) == null).ToList();
				if (missing.Count > 0) return Results.BadRequest(new { error = "missing: " + string.Join(", ", missing) });
				s.Devices[body["deviceId"]] = body;
				Console.WriteLine($"Push device {body["deviceId"]} registered for {body["identityValue"]} ({body["platform"]}/{body["provider"]}, token {body["token"]}, {body["deviceLabel"]}, app {body["appVersion"]}, {body["locale"]})");
				return Results.Ok(new { deviceId = body["deviceId"] });
			});
			app.MapGet("/", () => "Stand-in hub: v1 at /v1, v2 at " + TransportV2Constants.ClientEndpoint + ", GET /data/{key}, GET /docs/{name}, POST /api/devices/register");
			app.Lifetime.ApplicationStarted.Register(() =>
				Console.WriteLine("Stand-in hub listening on " + string.Join(", ", app.Urls) + "  (v1: /v1, v2: " + TransportV2Constants.ClientEndpoint + ")"));
			return app;
		}
	}

	public sealed class V1Hub(HubState s) : Hub
	{
		public Task ClientMethod(ClientMethodRequest request)
		{
			object data;
			try { data = s.Handle(request.MethodType, request.Data as JToken, Context.ConnectionId, HubState.BaseOf(Context.GetHttpContext())); }
			catch (HubError e) { data = new ErrorResponse { Message = e.Message }; }
			catch (Exception e) { Console.WriteLine($"v1 {request.MethodType}: {e}"); data = new ErrorResponse { Message = e.Message }; }
			return Clients.Caller.SendAsync("ClientMethodResponse", new ClientMethodResponse { CorrelationId = request.CorrelationId, Data = data });
		}
	}

	public sealed class V2Hub(HubState s) : Hub
	{
		[HubMethodName(TransportV2Constants.ClientHelloMethod)]
		public ClientWelcomeV2 HelloAsync(ClientHelloV2 hello) => s.Hello(hello, HubState.BaseOf(Context.GetHttpContext()), Context.ConnectionId);
		[HubMethodName(TransportV2Constants.ClientRefreshIdentityMethod)]
		public ClientWelcomeV2 RefreshIdentityAsync(ClientIdentityV2 identity) => s.Refresh(identity, HubState.BaseOf(Context.GetHttpContext()));
		[HubMethodName(TransportV2Constants.ClientExecuteMethod)]
		public ResponseEnvelopeV2 ExecuteAsync(RequestEnvelopeV2 request) => s.Execute(request, Context.ConnectionId, HubState.BaseOf(Context.GetHttpContext()));
		[HubMethodName(TransportV2Constants.ClientGetOperationMethod)]
		public ResponseEnvelopeV2 GetOperationAsync(OperationQueryV2 query) => s.GetOperation(query);
	}
}
