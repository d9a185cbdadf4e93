using System.Collections.Concurrent;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using PRITENIX.AI.Models;
using PRITENIX.DATA;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using tech.pritenix.welrovel.portal;
using Welrovel.Transport.V2;

namespace PRITENIX.HUB;

/// <summary>
/// Klient hubu. v1: ClientMethod → odpověď ClientMethodResponse podle CorrelationId, pushe "HubMethod" (120/121).
/// v2 (useTransportV2): HelloAsync/ExecuteAsync s ledgerem operací, pushe NotifyV2.
/// Odpovědi mění GlobalData (připojení, režim, klíče dat a jejich stažení, chat).
/// </summary>
public class SignalRService : IAsyncDisposable
{
	/// <summary>
	/// AiTimeout reaches only v1 calls. v2 waits up to the CallTimeout polling deadline.
	/// </summary>
	static readonly TimeSpan CallTimeout = TimeSpan.FromSeconds(60), AiTimeout = TimeSpan.FromSeconds(120);
	const string StartUrl = "/aktualne";

	readonly string _hubUrl;
	readonly GlobalData _gd;
	readonly ISecureDataService _secure;
	readonly ToastService _toast;
	readonly IPage_ObjednavkaPoptavkaNabidka_State _orderState;
	readonly StoreDataService _storage;
	readonly bool _v2;
	readonly HubConnection _conn;
	HubConnection? _v1Fallback;
	/// <summary>
	/// The same policy instance drives the built-in reconnect and RetryLoopAsync.
	/// </summary>
	readonly ExponentialJitterRetryPolicy _retry = new(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(30));
	/// <summary>
	/// v1 calls waiting for ClientMethodResponse, keyed by CorrelationId.
	/// </summary>
	readonly ConcurrentDictionary<string, TaskCompletionSource<JToken?>> _pending = new();
	readonly TransportV2DurableOperationLedger? _ledger;
	/// <summary>
	/// _initLock makes a second data load wait instead of being refused by GlobalData's own lock.
	/// _queueLock allows one queue pass at a time, and _startLock one connect attempt at a time.
	/// </summary>
	readonly SemaphoreSlim _initLock = new(1, 1), _queueLock = new(1, 1), _startLock = new(1, 1);
	ClientWelcomeV2? _welcome;
	/// <summary>
	/// 0/1 flag, set with Interlocked so only one retry loop runs.
	/// </summary>
	int _retrying;
	bool _stopped;

	/// <summary>Poslední odpověď v2 (po dotazování), pro kontrolu.</summary>
	internal ResponseEnvelopeV2? LastResponseV2 { get; private set; }

	public SignalRService(string hubUrl, GlobalData globalData, ISecureDataService secureData, ToastService toast,
		IPage_ObjednavkaPoptavkaNabidka_State orderState, StoreDataService storage, bool useTransportV2)
	{
		_hubUrl = hubUrl; _gd = globalData; _secure = secureData; _toast = toast; _orderState = orderState; _storage = storage; _v2 = useTransportV2;
		// v2 connects to an endpoint derived from hubUrl. The v1 fallback connection uses hubUrl
		// itself.
		_conn = Build(_v2 ? TransportV2ClientPolicy.DeriveClientEndpoint(hubUrl) : hubUrl);
		_conn.Reconnecting += _ => { Disconnected(); return Task.CompletedTask; };
		// After an automatic reconnect: new hello or connect and data reload, then the queued
		// sends.
		_conn.Reconnected += async _ => { if (await TryConnectAsync()) await CheckQueuesAsync(); };
		// Closed means automatic reconnect gave up. An own retry loop starts unless the service
		// was disposed.
		_conn.Closed += e => { Disconnected(); if (!_stopped) _ = RetryLoopAsync(); return Task.CompletedTask; };
		// jen soubor: SecureDataService háčky ledgeru nepřepisuje (vracejí null), s nimi by ledger nic neuchoval
		if (_v2) _ledger = new TransportV2DurableOperationLedger(storage.GetTransportV2OperationLedgerPath());
	}

	HubConnection Build(string url)
	{
		var c = new HubConnectionBuilder().WithUrl(url)
			.AddNewtonsoftJsonProtocol(o => o.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver())
			.WithAutomaticReconnect(_retry).Build();
		c.On<ClientMethodResponse>("ClientMethodResponse", r =>
		{
			// A response with no waiting call, for example after a timeout, is dropped.
			if (r?.CorrelationId != null && _pending.TryRemove(r.CorrelationId, out var tcs)) tcs.TrySetResult(r.Data as JToken);
		});
		c.On<ClientMethodRequest>("HubMethod", r => OnPush((int)r.MethodType, r.Data as JToken));
		// v2 events map onto the v1 push codes: a received chat message becomes 120, any other
		// event 121.
		c.On<EventEnvelopeV2>(TransportV2Constants.ClientNotifyMethod, e => OnPush(e.Event == "chat.message.received" ? 120 : 121, e.Payload));
		return c;
	}

	#region start, připojení
	/// <summary>Nevyhazuje: bez hubu načte poslední lokální data a připojuje se dál na pozadí.</summary>
	public async Task StartAsync()
	{
		// App nastaví identifikátory instalace až po spuštění (MauiProgram); chvíli na ně počkáme.
		for (var i = 0; i < 50 && _gd.InstallationId == Guid.Empty; i++) await Task.Delay(100);
		// On success ApplyStatusAsync has already loaded the data.
		if (await TryConnectAsync()) return;
		try
		{
			// Local data is loaded only when nothing has set keys in this run yet.
			if (_gd.RECEIVED_LOCAL_DATA_KEYS == null && await _secure.LoadFileListAsync() is { Count: > 0 } keys)
			{
				_gd.MOD_APLIKACE__AppUserMode = await _secure.GetAppModeAsync();
				_gd.RECEIVED_LOCAL_DATA_KEYS = keys;
				await InitDataAsync(StartUrl);
			}
		}
		catch (Exception e) { Log("Načtení lokálních dat selhalo", e); }
		// Keeps trying in the background even after local data has loaded.
		_ = RetryLoopAsync();
	}

	async Task RetryLoopAsync()
	{
		// A second caller returns at once while a loop is running.
		if (Interlocked.Exchange(ref _retrying, 1) == 1) return;
		try
		{
			// The delay depends on the attempt number i. The loop stops when the service is
			// disposed.
			for (long i = 0; !_stopped && !await TryConnectAsync(); i++) await Task.Delay(_retry.GetDelay(i));
			// Sends what queued up while offline.
			if (!_stopped) await CheckQueuesAsync();
		}
		finally { _retrying = 0; }
	}

	async Task<bool> TryConnectAsync()
	{
		await _startLock.WaitAsync();
		try
		{
			// StartAsync is called only from Disconnected. In other states the handshake below
			// runs on the existing connection.
			if (_conn.State == HubConnectionState.Disconnected) await _conn.StartAsync();
			AINStatus st;
			// v2 takes the status from the welcome bootstrap, v1 from the ConnectAsClient answer.
			if (_v2) { await HelloAsync(); st = As<AINStatus>(_welcome!.Bootstrap)!; }
			else
			{
				var (d, err) = await CallV1Async(_conn, HubMethodType.FROM_CLIENT__FOR_HUB__ConnectAsClient, Fill(new DATA_FROM_CLIENT__FOR_HUB__ConnectAsClient()), CancellationToken.None);
				st = As<AINStatus>(d) ?? throw new InvalidOperationException(err);
			}
			// Set before the data load so InitializeAsync_GlobalData downloads fresh files instead
			// of using the disk.
			_gd.IsConnectedToHub = true;
			await ApplyStatusAsync(st, StartUrl);
			return true;
		}
		catch (Exception e)
		{
			Log($"Připojení k hubu {_hubUrl} selhalo", e);
			// Also fails every pending v1 call.
			Disconnected();
			return false;
		}
		finally { _startLock.Release(); }
	}

	void Disconnected()
	{
		_gd.IsConnectedToHub = false;
		// Waiting calls fail now instead of running until their timeout.
		foreach (var id in _pending.Keys)
			if (_pending.TryRemove(id, out var t)) t.TrySetException(new InvalidOperationException("Spojení s hubem bylo přerušeno."));
	}

	async Task HelloAsync()
	{
		var hello = new ClientHelloV2
		{
			InstallationId = _gd.InstallationId, ActiveId = _gd.ActiveGuid, NextId = _gd.NextGuid, SelectedAccountKey = _gd.ACTIVE_CompanyItem?.COMPANY_KEY,
			AppId = "tech.pritenix.portal", AppVersion = PRITENIX.C.Version, Build = PRITENIX.C.Version, Platform = Environment.OSVersion.Platform.ToString(),
			Capabilities = [TransportCapabilitiesV2.OperationQuery, TransportCapabilitiesV2.Notify, TransportCapabilitiesV2.IdempotentBusinessCommit],
		};
		if (TransportContractValidator.Validate(hello) is { Count: > 0 } errors) throw new InvalidOperationException(string.Join(",", errors));
		SetWelcome(await _conn.InvokeAsync<ClientWelcomeV2>(TransportV2Constants.ClientHelloMethod, hello));
	}

	void SetWelcome(ClientWelcomeV2 w)
	{
		// Only protocol major 2 with contract revision 1 is accepted. Anything else throws and the
		// connect attempt fails.
		if (w == null || !w.Accepted || w.ProtocolMajor != 2 || w.ContractRevision != 1)
			throw new InvalidOperationException("Hub odmítl relaci: " + (w?.Error?.Message ?? "neplatná odpověď"));
		_welcome = w;
	}

	async Task RefreshIdentityAsync(string reason)
	{
		if (_welcome == null) return;
		var w = await _conn.InvokeAsync<ClientWelcomeV2>(TransportV2Constants.ClientRefreshIdentityMethod, new ClientIdentityV2
		{
			SessionId = _welcome.SessionId, SessionRevision = _welcome.SessionRevision,
			InstallationId = _gd.InstallationId, ActiveId = _gd.ActiveGuid, NextId = _gd.NextGuid, Reason = reason,
		});
		// A refused refresh drops the session, and the next v2 call does a new hello.
		if (w?.Accepted == true) SetWelcome(w); else _welcome = null;
	}

	/// <summary>Režim, klíče dat a jejich stažení (GlobalData.InitializeAsync_GlobalData).</summary>
	async Task<ReturnValue__OK_Error> ApplyStatusAsync(AINStatus st, string url)
	{
		// Any non-OK status means public_user, whatever AccessLevel holds. On OK, AccessLevel is
		// cast straight to AppUserMode.
		var mode = st.Status == ASINStatusType.OK ? (AppUserMode)st.AccessLevel : AppUserMode.public_user;
		_gd.MOD_APLIKACE__AppUserMode = mode;
		if (mode == AppUserMode.public_user) { _gd.CHAT_State = new(); _gd.CHAT_UnreadMessageCount = 0; } // vlákna odhlášeného uživatele pryč
		// Set before the load so InitializeAsync_GlobalData uses this status's keys.
		_gd.RECEIVED_LOCAL_DATA_KEYS = st.DataKeys;
		try
		{
			await _secure.UpdateAppModeAsync(mode);
			await _secure.SaveFileListAsync(st.DataKeys);
			await _secure.UpdateTimestampAsync(st.TimeStamp);
		}
		catch (Exception e) { Log("Uložení stavu aktivace selhalo", e); }
		return await InitDataAsync(url);
	}

	async Task<ReturnValue__OK_Error> InitDataAsync(string url)
	{
		await _initLock.WaitAsync();
		try { return await _gd.InitializeAsync_GlobalData(url); }
		finally { _initLock.Release(); }
	}
	#endregion

	#region volání hubu
	T Fill<T>(T dto) where T : senderBase
	{
		// Every request carries the installation GUIDs current at send time.
		dto._GUID_Active = _gd.ActiveGuid; dto._GUID_Next = _gd.NextGuid; dto._GUID_Activation = _gd.InstallationId;
		if (dto is senderBase_Version v) v.Version = PRITENIX.C.Version;
		return dto;
	}

	/// <summary>
	/// A missing or JSON-null token gives default(T).
	/// </summary>
	static T? As<T>(JToken? t) => t == null || t.Type == JTokenType.Null ? default : t.ToObject<T>();

	static ReturnValue_Property__OK_Error<T> Error<T>(string message) => new() { Result = ResultEnum__OK_Error.ERROR, Message = message };

	async Task<ReturnValue_Property__OK_Error<T>> SendAsync<T>(HubMethodType method, object dto, Guid? reference = null, CancellationToken ct = default, TimeSpan? timeout = null)
	{
		try
		{
			var (data, err) = _v2 ? await ExecuteV2Async((int)method, dto, reference, ct) : await CallV1Async(_conn, method, dto, ct, timeout);
			// OK with a null token gives a default OkObject.
			return err != null ? Error<T>(err) : new() { Result = ResultEnum__OK_Error.OK, OkObject = As<T>(data)! };
		}
		catch (Exception e) when (!(e is OperationCanceledException && ct.IsCancellationRequested))
		{
			Log($"Volání hubu {method} selhalo", e);
			return Error<T>("Komunikace s hubem selhala: " + e.Message);
		}
	}

	async Task<(JToken? Data, string? Error)> CallV1Async(HubConnection c, HubMethodType method, object dto, CancellationToken ct, TimeSpan? timeout = null)
	{
		if (c.State != HubConnectionState.Connected) return (null, "Není spojení s hubem.");
		var id = Guid.NewGuid().ToString("N");
		// RunContinuationsAsynchronously keeps the awaiting code off the SignalR receive callback.
		var tcs = new TaskCompletionSource<JToken?>(TaskCreationOptions.RunContinuationsAsynchronously);
		// Registered before invoking so an early response is not lost.
		_pending[id] = tcs;
		try
		{
			await c.InvokeAsync("ClientMethod", new ClientMethodRequest { CorrelationId = id, MethodType = method, Data = dto }, ct);
			// A timeout throws TimeoutException, which SendAsync reports as ERROR.
			var d = await tcs.Task.WaitAsync(timeout ?? CallTimeout, ct);
			// chyba ⇔ objekt s jedinou vlastností Message (ErrorResponse)
			return d is JObject { Count: 1 } o && o.GetValue("Message", StringComparison.OrdinalIgnoreCase) is { } m ? (null, (string?)m ?? "Chyba hubu.") : (d, null);
		}
		finally { _pending.TryRemove(id, out _); }
	}

	async Task<(JToken? Data, string? Error)> ExecuteV2Async(int method, object dto, Guid? reference, CancellationToken ct)
	{
		// A method with no v2 route fails and is not sent over v1.
		if (!TransportV2ClientPolicy.TryGetRoute(method, out var route)) return (null, $"Operace {method} nemá cestu v2.");
		var payload = JToken.FromObject(dto);
		var opId = TransportV2ClientPolicy.ResolveOperationId(method, reference);
		var guard = new TransportV2FallbackGuard(alreadyV2Owned: false);
		if (route.IsMutation)
		{
			// Mutations go through the ledger, keyed by operation and payload hash. Resending the
			// same content reuses the stored operation; different content is a conflict.
			var r = await _ledger!.AcquireAsync(route.Operation, TransportCanonicalJson.Sha256Hex(payload), opId, TransportV2ClientPolicy.HasStableBusinessOperationId(method), ct);
			if (r.Kind == TransportV2LedgerResolutionKind.Conflict) return (null, $"Operace {opId} už byla odeslána s jiným obsahem ({r.ConflictCode}).");
			// Reusing an existing operation starts the guard as v2-owned.
			if (r.Kind == TransportV2LedgerResolutionKind.Existing) { opId = r.OperationId; guard = new TransportV2FallbackGuard(alreadyV2Owned: true); }
		}
		// The size limit applies to the canonical UTF-8 form of the payload.
		if (TransportCanonicalJson.SerializeUtf8(payload).Length > route.MaxPayloadBytes) return (null, "Zpráva je příliš velká.");
		ResponseEnvelopeV2 resp;
		try
		{
			resp = await InvokeV2Async(route, opId, payload, guard, ct);
			// One retry with a fresh hello when the hub no longer knows the session.
			if (resp.Error?.Code == "session_unknown") { _welcome = null; resp = await InvokeV2Async(route, opId, payload, guard, ct); }
		}
		catch (Exception e) when (guard.CanUseV1 && !(e is OperationCanceledException && ct.IsCancellationRequested))
		{
			Log("v2 nedostupné, volá se v1", e);
			// The fallback runs on the separate v1 connection with the default CallTimeout.
			return await CallV1Async(await V1FallbackAsync(), (HubMethodType)method, dto, ct);
		}
		// A non-terminal answer is polled until it is terminal or 60 s have passed.
		var deadline = DateTime.UtcNow + CallTimeout;
		while (!TransportV2ClientPolicy.IsTerminalResponse(resp) && DateTime.UtcNow < deadline)
		{
			// The poll delay follows RetryAfterSeconds, clamped to 1–30 s, with 1 s when absent.
			await Task.Delay(TimeSpan.FromSeconds(Math.Clamp(resp.RetryAfterSeconds ?? 1, 1, 30)), ct);
			resp = await _conn.InvokeAsync<ResponseEnvelopeV2>(TransportV2Constants.ClientGetOperationMethod,
				new OperationQueryV2 { SessionId = _welcome!.SessionId, SessionRevision = _welcome.SessionRevision, OperationId = opId }, ct);
		}
		LastResponseV2 = resp;
		// Still pending at the deadline: the caller gets an error and the ledger entry is not
		// finalised.
		if (!TransportV2ClientPolicy.IsTerminalResponse(resp)) return (null, "Hub operaci zatím nedokončil.");
		if (TransportContractValidator.Validate(resp, route.ResultSchema) is { Count: > 0 } bad) return (null, "Neplatná odpověď hubu: " + string.Join(",", bad));
		// Finalised only after validation, whatever the terminal state.
		if (route.IsMutation) await _ledger!.MarkFinalAsync(opId, resp.State, ct);
		// Method 23 answers are read as a chat snapshot before the Completed check.
		if (method == 23)
			return TransportV2ChatSnapshotResult.TryRead(resp, opId, out var threads, out var error) ? (threads, null) : (null, error);
		if (resp.State != TransportStatesV2.Completed) return (null, resp.Error?.Message ?? resp.State);
		// aktivace a přepnutí: IdentityResolutionResultV2, AINStatus je v bootstrap; identita relace se obnoví
		if (method is 11 or 12)
		{
			await RefreshIdentityAsync(method == 11 ? "activation" : "switch");
			return (resp.Result?["bootstrap"], null);
		}
		return (resp.Result, null);
	}

	async Task<ResponseEnvelopeV2> InvokeV2Async(TransportV2Route route, Guid opId, JToken payload, TransportV2FallbackGuard guard, CancellationToken ct)
	{
		if (_conn.State != HubConnectionState.Connected) throw new InvalidOperationException("Není spojení s hubem.");
		if (_welcome == null) await HelloAsync();
		var req = new RequestEnvelopeV2
		{
			SessionId = _welcome!.SessionId, SessionRevision = _welcome.SessionRevision, MessageId = Guid.NewGuid(), OperationId = opId,
			CreatedAtUtc = DateTimeOffset.UtcNow, Operation = route.Operation, PayloadSchema = route.PayloadSchema, Payload = payload,
		};
		if (TransportContractValidator.Validate(req) is { Count: > 0 } errors) throw new InvalidOperationException(string.Join(",", errors));
		// Marked before sending, so the guard treats a failure during the invoke as after v2 took
		// the operation.
		guard.MarkV2Owned();
		return await _conn.InvokeAsync<ResponseEnvelopeV2>(TransportV2Constants.ClientExecuteMethod, req, ct);
	}

	async Task<HubConnection> V1FallbackAsync()
	{
		// Built once, on the first fallback.
		_v1Fallback ??= Build(_hubUrl);
		if (_v1Fallback.State == HubConnectionState.Disconnected) await _v1Fallback.StartAsync();
		return _v1Fallback;
	}
	#endregion

	#region aktivace, přepnutí
	public async Task<ReturnValue__OK_Error> SEND_FROM_CLIENT__FOR_HUB_Activate_ByEmail(string email) =>
		await SendAsync<AINStatus>(HubMethodType.FROM_CLIENT__FOR_HUB__Activate, Fill(new DATA_FROM_CLIENT__FOR_HUB__Activate { ActivationEmail = email }));

	public Task<ReturnValue__OK_Error> ActivateClientAsync_ByCode(string code) => IdentityStepAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Activate,
		Fill(new DATA_FROM_CLIENT__FOR_HUB__Activate { ActivationCode = code }), "company-info/", st => st.Status == ASINStatusType.OK, "Aktivace se nezdařila.");

	public Task<ReturnValue__OK_Error> DeactivateClientAsync(string RedirectPath) => IdentityStepAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Activate,
		Fill(new DATA_FROM_CLIENT__FOR_HUB__Activate { ActivationCode = PRITENIX.C.DEACTIVATION_CODE }), RedirectPath, st => st.Status != ASINStatusType.OK, "Deaktivace se nezdařila.");

	public Task<ReturnValue__OK_Error> SwitchClientAsync(string? COMPANY_KEY, string? USER_KEY, string RedirectPath) => RefreshClientAsync(COMPANY_KEY, USER_KEY, RedirectPath);

	/// <summary>Obnoví (i přepne) firmu/uživatele na hubu a znovu stáhne data.</summary>
	public Task<ReturnValue__OK_Error> RefreshClientAsync(string? COMPANY_KEY, string? USER_KEY, string RedirectPath) => IdentityStepAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Switch,
		Fill(new DATA_FROM_CLIENT__FOR_HUB__Switch { CompanyCode = COMPANY_KEY, BasicUserCode = USER_KEY }), RedirectPath, st => st.Status == ASINStatusType.OK, "Aplikace není aktivována.");

	async Task<ReturnValue__OK_Error> IdentityStepAsync(HubMethodType method, object dto, string url, Func<AINStatus, bool> ok, string failMessage)
	{
		var r = await SendAsync<AINStatus>(method, dto);
		if (r.Result != ResultEnum__OK_Error.OK) return r;
		// A missing status or one failing ok() yields failMessage, and nothing is applied.
		if (r.OkObject == null || !ok(r.OkObject)) return Error<AINStatus>(failMessage);
		return await ApplyStatusAsync(r.OkObject, url);
	}
	#endregion

	#region objednávky, poptávky
	public Task CheckForPendingOrdersAsync() => CheckQueueAsync(STOREDATA_DATATYPE.Orders, HubMethodType.FROM_CLIENT__FOR_HUB__Order);

	public Task CheckForPendingInquiriesAsync() => CheckQueueAsync(STOREDATA_DATATYPE.Inquiries, HubMethodType.FROM_CLIENT__FOR_HUB__Inquiry);

	async Task CheckQueuesAsync()
	{
		// Inquiries are sent before orders.
		await CheckForPendingInquiriesAsync();
		await CheckForPendingOrdersAsync();
	}

	/// <summary>Odešle z fronty, co PendingQueueRetryPolicy dovolí, a zapíše odpovědi (HOTOVO z fronty zmizí).</summary>
	async Task CheckQueueAsync(STOREDATA_DATATYPE type, HubMethodType method)
	{
		// Offline the queue is untouched and the pending counts stay as they were.
		if (!_gd.IsConnectedToHub) return;
		await _queueLock.WaitAsync();
		try
		{
			var answered = new List<Guid>();
			var items = await _storage.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(type);
			foreach (var item in items)
			{
				if (!PendingQueueRetryPolicy.ShouldRetry(item.OBJEDNAVKAPOPTAVKA_stav)) continue;
				var r = await SubmitAsync(method, item);
				// A failed item stays in the queue and counts as pending.
				if (r.Result != ResultEnum__OK_Error.OK || r.OkObject == null) { Log($"{method} {item.OBJEDNAVKAPOPTAVKA_reference}: {r.Message}"); continue; }
				await _storage.ApplyPendingSendResultAsync(type, item.OBJEDNAVKAPOPTAVKA_reference, r.OkObject);
				answered.Add(item.OBJEDNAVKAPOPTAVKA_reference);
			}
			// Cleanup runs for inquiries only.
			if (type == STOREDATA_DATATYPE.Inquiries) await _storage.CleanupInquiriesAsync(answered);
			// Pending = loaded minus answered, including items the retry policy skipped. For
			// example, 5 items with 2 answered leaves 3.
			if (type == STOREDATA_DATATYPE.Orders) _gd.PendingOrdersCount = items.Count - answered.Count; else _gd.PendingInquiriesCount = items.Count - answered.Count;
			// The empty url reloads without navigating.
			if (answered.Count > 0) await InitDataAsync(string.Empty);
		}
		catch (Exception e) { Log($"Fronta {type} selhala", e); }
		finally { _queueLock.Release(); }
	}

	internal Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_GUID_JSON>> SubmitAsync(HubMethodType method, OBJEDNAVKAPOPTAVKA_SEND_State item) =>
		SendAsync<RESULT_UNIVERSAL_GUID_JSON>(method, Fill(new DATA_OBJEDNAVKAPOPTAVKA_SEND_State_GUIDs_Reference
		{ _GUID_ReferenceNumber = item.OBJEDNAVKAPOPTAVKA_reference, DATA = item }), item.OBJEDNAVKAPOPTAVKA_reference);

	public Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_STATE_JSON>> SEND_FROM_CLIENT__FOR_SERVER_INQUIRY_OZ_STATE(string id, bool confirmed, string text, string? ozName, string? textInterni) =>
		SendAsync<RESULT_UNIVERSAL_STATE_JSON>(HubMethodType.FROM_CLIENT__FOR_HUB__Inquiry_OZ_State, Fill(new DATA_OBJEDNAVKAPOPTAVKA_SEND_Inquiry_OZ_State
		{ DATA = new() { OBJEDNAVKAPOPTAVKA_POHODA_ID = id, OBJEDNAVKAPOPTAVKA_Confirmed = confirmed, OBJEDNAVKAPOPTAVKA_Datum = DateTime.Now, OBJEDNAVKAPOPTAVKA_Vyjadreni = text, OBJEDNAVKAPOPTAVKA_OZ_Name = ozName, OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni = textInterni } }));

	public Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_STATE_JSON>> SEND_FROM_CLIENT__FOR_SERVER_INQUIRY_CUSTOMER_STATE(string id, bool confirmed) =>
		SendAsync<RESULT_UNIVERSAL_STATE_JSON>(HubMethodType.FROM_CLIENT__FOR_HUB__Inquiry_Customer_State, Fill(new DATA_OBJEDNAVKAPOPTAVKA_SEND_Poptavka_Customer_State
		{ DATA = new() { OBJEDNAVKAPOPTAVKA_POHODA_ID = id, OBJEDNAVKAPOPTAVKA_Confirmed = confirmed, OBJEDNAVKAPOPTAVKA_Datum = DateTime.Now, OBJEDNAVKAPOPTAVKA_Vyjadreni = string.Empty } }));

	public Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_STATE_JSON>> SEND_FROM_CLIENT__FOR_SERVER_ORDER_OZ_STATE(string id, bool confirmed, string text, string? ozName, string? textInterni) =>
		SendAsync<RESULT_UNIVERSAL_STATE_JSON>(HubMethodType.FROM_CLIENT__FOR_HUB__Order_OZ_State, Fill(new DATA_OBJEDNAVKAPOPTAVKA_SEND_Order_OZ_State
		{ DATA = new() { OBJEDNAVKAPOPTAVKA_POHODA_ID = id, OBJEDNAVKAPOPTAVKA_Confirmed = confirmed, OBJEDNAVKAPOPTAVKA_Datum = DateTime.Now, OBJEDNAVKAPOPTAVKA_Vyjadreni = text, OBJEDNAVKAPOPTAVKA_OZ_Name = ozName, OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni = textInterni } }));

	public Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_STATE_JSON>> SEND_FROM_CLIENT__FOR_SERVER_ORDER_LOGISTIK_STATE(string id, bool confirmed, string text, string? logistikName, string? textInterni) =>
		SendAsync<RESULT_UNIVERSAL_STATE_JSON>(HubMethodType.FROM_CLIENT__FOR_HUB__Order_LOGISTIK_State, Fill(new DATA_OBJEDNAVKAPOPTAVKA_SEND_Order_LOGISTIK_State
		{ DATA = new() { OBJEDNAVKAPOPTAVKA_POHODA_ID = id, OBJEDNAVKAPOPTAVKA_Confirmed = confirmed, OBJEDNAVKAPOPTAVKA_Datum = DateTime.Now, OBJEDNAVKAPOPTAVKA_Vyjadreni = text, OBJEDNAVKAPOPTAVKA_LOGISTIK_Name = logistikName, OBJEDNAVKAPOPTAVKA_Vyjadreni_Interni = textInterni } }));

	public Task<ReturnValue_Property__OK_Error<RESULT_UNIVERSAL_STATE_JSON>> SEND_FROM_CLIENT__FOR_SERVER_UPDATE_COMPANY_NOTE_INTERNAL(int pohodaCustomerId, string note) =>
		SendAsync<RESULT_UNIVERSAL_STATE_JSON>(HubMethodType.FROM_CLIENT__FOR_HUB__CompanyInternalNoteEdit, Fill(new DATA_COMPANY_INTERNAL_NOTE_EDIT
		{ DATA = new() { POHODA_ID_Firmy = pohodaCustomerId.ToString(), CompanyInternalNote = note } }));
	#endregion

	#region admin
	/// <summary>Akce hubu pro power usera (EMAIL_InviteUser: hub mu pošle e-mail s pozvánkou); v2 ji klientovi nenabízí.</summary>
	public async Task<ReturnValue__OK_Error> SEND_FROM_CLIENT__FOR_HUB_Action(HUB_ActionType action, string powerUserKey) =>
		await SendAsync<JObject>(HubMethodType.FROM_SERVER__FOR_HUB_AKCE_SENDEMAIL_SendInvitation, Fill(new DATA_FROM_CLIENT__FOR_HUB__Action { ActionType = action, PowerUserKey = powerUserKey }));
	#endregion

	#region chat, AI
	public async Task<ReturnValue__OK_Error> SendChatMessageAsync(ChatMessage_DTO message)
	{
		// Guid.Parse below needs the normalised id to be a GUID string; otherwise it throws to the
		// caller.
		message.Id = ChatMessageIdPolicy.NormalizeForTransport(message.Id);
		if (message.CreatedAt == default) message.CreatedAt = DateTime.UtcNow;
		var r = await SendAsync<JObject>(HubMethodType.FROM_CLIENT__FOR_HUB__ChatMessage, Fill(new DATA_FROM_CLIENT__FOR_HUB_ChatMessage { ChatMessage = message }), Guid.Parse(message.Id));
		message.Delivery = r.Result == ResultEnum__OK_Error.OK ? ChatDeliveryState.Sent : ChatDeliveryState.Failed;
		// An own sent message does not raise the unread count. A later push with an equivalent id
		// is skipped as a duplicate.
		if (r.Result == ResultEnum__OK_Error.OK) ApplyMessage(message, false);
		return r;
	}

	public async Task<ReturnValue__OK_Error> DeleteChatMessageAsync(string threadId, string messageId) =>
		await SendAsync<JObject>(HubMethodType.FROM_CLIENT__FOR_HUB__ChatMessage_Delete, Fill(new DATA_FROM_CLIENT__FOR_HUB_ChatDeleteMessage { ThreadId = threadId, MessageId = messageId }));

	/// <summary>Vlákna uživatele (prázdné = všechna) do GlobalData.CHAT_State.</summary>
	public async Task<ReturnValue_Property__OK_Error<List<ChatThread>>> GetActiveChatsAsync(string userId)
	{
		var r = await SendAsync<JArray>(HubMethodType.FROM_CLIENT__FOR_HUB__Chat_GetActiveThreads, Fill(new DATA_FROM_CLIENT__FOR_HUB_GetActiveChats { UserId = userId ?? "" }));
		// On failure CHAT_State is left as it was.
		if (r.Result != ResultEnum__OK_Error.OK) return Error<List<ChatThread>>(r.Message);
		ApplyThreads(r.OkObject);
		return new() { Result = ResultEnum__OK_Error.OK, OkObject = _gd.CHAT_State.Chats };
	}

	public async Task<ReturnValue__OK_Error> SetChatThreadClosedAsync(string threadId, string userId, bool isClosed) =>
		await SendAsync<JObject>(HubMethodType.FROM_CLIENT__FOR_HUB__Chat_SetThreadClosed, Fill(new DATA_FROM_CLIENT__FOR_HUB_ChatSetThreadClosed { ThreadId = threadId, UserId = userId, IsClosed = isClosed }));

	public async Task<ReturnValue__OK_Error> MarkChatThreadReadAsync(string threadId, string userId)
	{
		var r = await SendAsync<JObject>(HubMethodType.FROM_CLIENT__FOR_HUB__Chat_MarkThreadRead, Fill(new DATA_FROM_CLIENT__FOR_HUB_ChatMarkThreadRead { ThreadId = threadId, UserId = userId }));
		if (r.Result != ResultEnum__OK_Error.OK) return r;
		// Same lock as ApplyMessage and ApplyThreads.
		lock (_gd.CHAT_State)
		{
			foreach (var m in _gd.CHAT_State.Chats.Where(t => t.ThreadId == threadId).SelectMany(t => t.Messages)) m.ReadBy.Add(userId);
			// Recounted over all threads: messages from others that userId has not read.
			_gd.CHAT_UnreadMessageCount = _gd.CHAT_State.Chats.Sum(t => t.Messages.Count(m => m.SenderId != userId && !m.ReadBy.Contains(userId)));
		}
		_gd.NotifyPropertyChanged(nameof(GlobalData.CHAT_State));
		return r;
	}

	/// <summary>Zrušení tokenu projde k volajícímu jako OperationCanceledException.</summary>
	public Task<ReturnValue_Property__OK_Error<WelrovelAiAnswerResponse>> AskWelrovelAiAsync(string question, List<WelrovelAiConversationTurn> history, CancellationToken cancellationToken) =>
		SendAsync<WelrovelAiAnswerResponse>(HubMethodType.FROM_CLIENT__FOR_HUB__WelrovelAiAsk,
			Fill(new WelrovelAiQuestionRequest { Question = question, History = history ?? new() }), null, cancellationToken, AiTimeout);

	void OnPush(int type, JToken? data)
	{
		try
		{
			// Unknown types and unexpected payload shapes are ignored.
			if (type == 120 && As<ChatMessage_DTO>(data) is { } m) ApplyMessage(m, true);
			else if (type == 121 && data is JArray threads) ApplyThreads(threads);
		}
		catch (Exception e) { Log($"Push {type} selhal", e); }
	}

	static APP_ChatMessage ToApp(ChatMessage_DTO m) => new()
	{
		Id = m.Id, ThreadId = m.ThreadId, ThreadNAme = m.ThreadName, CompanyId = m.CompanyId ?? "", DocumentId = m.DocumentId ?? "", SenderId = m.SenderId ?? "",
		SenderName = m.SenderName, Text = m.Text, CreatedAt = m.CreatedAt, Delivery = m.Delivery, ReadBy = m.ReadBy ?? new(),
	};

	ChatThread Thread(string id, string? name)
	{
		var t = _gd.CHAT_State.Chats.FirstOrDefault(c => c.ThreadId == id);
		// A new thread is named by its id when the name is empty.
		if (t == null) _gd.CHAT_State.Chats.Add(t = new ChatThread { ThreadId = id, ThreadName = string.IsNullOrEmpty(name) ? id : name });
		return t;
	}

	void ApplyMessage(ChatMessage_DTO m, bool pushed)
	{
		lock (_gd.CHAT_State)
		{
			var t = Thread(m.ThreadId, m.ThreadName);
			if (t.Messages.Any(x => ChatMessageIdPolicy.AreEquivalent(x.Id, m.Id))) return;
			t.Messages.Add(ToApp(m));
		}
		// Only pushed messages raise the unread count; it is not recounted here.
		if (pushed) _gd.CHAT_UnreadMessageCount++;
		_gd.NotifyPropertyChanged(nameof(GlobalData.CHAT_State));
	}

	void ApplyThreads(JArray? threads)
	{
		lock (_gd.CHAT_State)
			foreach (var j in (threads ?? new JArray()).OfType<JObject>())
			{
				// A thread without ThreadId is filed under the empty id.
				var t = Thread((string?)j["ThreadId"] ?? "", (string?)j["ThreadName"]);
				t.Participants = j["Participants"]?.ToObject<List<string>>() ?? new();
				// A listed thread's messages are replaced wholly and deleted ones dropped. Threads
				// missing from the array are kept.
				t.Messages = (j["Messages"]?.ToObject<List<ChatMessage_DTO>>() ?? new()).Where(m => !m.IsDeleted).Select(ToApp).ToList();
			}
		_gd.NotifyPropertyChanged(nameof(GlobalData.CHAT_State));
	}
	#endregion

	static void Log(string message, Exception? e = null)
	{
		Console.WriteLine($"[SignalRService] {message}{(e == null ? "" : ": " + e.Message)}");
		if (e != null) Sentry.SentrySdk.CaptureException(e);
	}

	public async ValueTask DisposeAsync()
	{
		// Set first so a Closed event during dispose starts no retry loop.
		_stopped = true;
		await _conn.DisposeAsync();
		if (_v1Fallback != null) await _v1Fallback.DisposeAsync();
	}
}
