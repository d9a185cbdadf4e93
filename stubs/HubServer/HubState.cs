// Stand-in hub for local runs: in-memory state seeded from seed.json and the handler of every client method type.
using System.Globalization;
using System.Text;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PRITENIX.HUB;
using Welrovel.Transport.V2;

namespace HubServer;

public sealed class HubError(string code, string message) : Exception(message)
{
	public string Code { get; } = code;
}

public sealed class WelrovelAiAnswerResponse
{
	public string Answer { get; set; } = string.Empty;
	public List<string> Sources { get; set; } = new();
}

public sealed class Binding
{
	public string Kind = "";
	public string Key = "";
	public string Company;
}

public sealed class HubState
{
	sealed class Session { public Guid Id, Inst, Active, Next; public long Revision; }

	readonly object _lock = new();
	readonly JArray _companies, _users, _powerUsers, _admins, _chats, _news;
	readonly JObject _files;
	public readonly Dictionary<string, byte[]> Docs = new();
	/// <summary>Push devices registered at the notification server's stand-in (POST /api/devices/register), by device id.</summary>
	public readonly System.Collections.Concurrent.ConcurrentDictionary<string, Dictionary<string, string>> Devices = new();
	readonly Dictionary<Guid, Binding> _bindings = new();
	readonly Dictionary<string, Binding> _mailCodes = new(StringComparer.OrdinalIgnoreCase);
	readonly Dictionary<Guid, RESULT_UNIVERSAL_GUID_JSON> _submitted = new();
	readonly Dictionary<Guid, Session> _sessions = new();
	readonly Dictionary<string, Guid> _connections = new();
	readonly Dictionary<Guid, (string Hash, ResponseEnvelopeV2 Response)> _ops = new();
	readonly Dictionary<string, int> _opToMethod = TransportV2ClientPolicy.AllRoutes.ToDictionary(r => r.Operation, r => r.LegacyMethodType);
	readonly IHubContext<V1Hub> _v1;
	readonly IHubContext<V2Hub> _v2;
	int _docNo = 100;

	public HubState(IHubContext<V1Hub> v1, IHubContext<V2Hub> v2)
	{
		_v1 = v1; _v2 = v2;
		var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
		_companies = (JArray)seed["companies"]; _users = (JArray)seed["users"]; _powerUsers = (JArray)seed["powerUsers"]; _admins = (JArray)seed["admins"];
		_chats = (JArray)seed["chats"]; _news = (JArray)seed["news"]; _files = (JObject)seed["files"];
		BuildDocs();
		BuildProductDocs((JArray)seed["productDocs"] ?? []);
	}

	public static string BaseOf(HttpContext c) => c == null ? "http://127.0.0.1:64590" : $"{c.Request.Scheme}://{c.Request.Host}";

	void BuildDocs()
	{
		foreach (var c in _companies.Cast<JObject>())
			foreach (var inv in (c["OUTPUT_POHODA_Invoices"] as JArray ?? []).Cast<JObject>())
			{
				var no = (string)inv["OUTPUT_POHODA_Cislo"];
				var pdf = Docs_Pdf(no, c, inv);
				var (sha, md5, blob) = HubServer.Docs.Seal(no + ".pdf", pdf);
				Docs[$"{no}_{md5}"] = blob;
				inv["OUTPUT_POHODA_Key"] = $"{no}_{sha}_{md5}.pdf";
			}
		var keys = new JArray();
		var aktualne = new JArray();
		var seq = 1;
		foreach (var n in _news.Cast<JObject>())
		{
			var name = (string)n["Name"];
			var png = HubServer.Docs.Png((string)n["Color"]);
			var (sha, md5, blob) = HubServer.Docs.Seal(name + ".png", png);
			Docs[$"AKTUA_{name}_{seq:D3}_{md5}"] = blob;
			Docs[name + ".png"] = png;
			keys.Add(new JObject { ["OUTPUT_HDD_FileKey"] = $"AKTUA_{name}_{seq:D3}_{sha}_{md5}.png" });
			aktualne.Add(new JObject { ["Id"] = seq, ["ObrazekUrlWeb"] = "{base}/docs/" + name + ".png", ["Nadpis"] = n["Title"], ["Text"] = n["Text"], ["Url"] = n["Url"] });
			seq++;
		}
		foreach (var a in ((JArray)_files[C_local.DATAKEY_UNIVERSAL_welrovel_appsettings_all]).Cast<JObject>()) a["OUTPUT_HDD_FileKeys"] = keys;
		_files[C_local.DATAKEY_UNIVERSAL_welrovel_aktualne_all] = aktualne;
	}

	/// <summary>Label PDF (ETIKE) and picture (GALER) of the listed products, named as the app downloads them: TYPE_KATALOG_SEQ_MD5.</summary>
	void BuildProductDocs(JArray list)
	{
		foreach (var d in list.Cast<JObject>())
		{
			var k = (string)d["Katalog"];
			var p = _files[C_local.DATAKEY_ALL_welrovel_produkty].Cast<JObject>().First(o => (string)o["OUTPUT_MERGE_KATALOG"] == k);
			var label = HubServer.Docs.Pdf(new[] { $"Etiketa {Ascii((string)p["OUTPUT_MERGE_PRIPRAVEK"])}", $"Katalog {k}, baleni {Ascii((string)p["OUTPUT_MDB_Sortiment_Baleni"])}",
				$"Ucinna latka: {Ascii((string)p["OUTPUT_MDB_Pripravky_NazUcLatP"])}", Ascii((string)p["OUTPUT_MERGE_poznamka1"]), Ascii((string)p["OUTPUT_MERGE_poznamka2"]) });
			foreach (var (type, ext, content) in new[] { ("ETIKE", "pdf", label), ("GALER", "png", HubServer.Docs.Png((string)d["Color"])) })
			{
				var (sha, md5, blob) = HubServer.Docs.Seal($"{k}.{ext}", content);
				Docs[$"{type}_{k}_001_{md5}"] = blob;
				((JArray)p["OUTPUT_HDD_FileKeys"]).Add(new JObject { ["OUTPUT_HDD_FileKey"] = $"{type}_{k}_001_{sha}_{md5}.{ext}" });
			}
		}
	}

	static byte[] Docs_Pdf(string no, JObject c, JObject inv) => HubServer.Docs.Pdf(new[]
	{
		$"Faktura {no}",
		$"Odberatel: {Ascii((string)c["OUTPUT_POHODA_Firma"])}, ICO {c["OUTPUT_POHODA_ICO"]}",
		$"Datum vystaveni: {inv["OUTPUT_POHODA_Datum"]}   Splatnost: {inv["OUTPUT_POHODA_DatSplat"]}",
		$"Celkem bez DPH: {inv["OUTPUT_POHODA_TotalNoTax"]} Kc",
		$"Celkem s DPH: {inv["OUTPUT_POHODA_TotalTax"]} Kc",
		$"K uhrade: {inv["OUTPUT_POHODA_KcLikv"]} Kc",
		"Zkusebni doklad ze zastupneho hubu (stand-in).",
	});

	// ---------------------------------------------------------------- data files

	public string Data(string key, string b)
	{
		lock (_lock)
		{
			var t = _files[key] ?? (key == C_local.DATAKEY_POWERUSER_welrovel_produkty ? _files[C_local.DATAKEY_ALL_welrovel_produkty] : Dynamic(key));
			return t?.ToString(Formatting.None).Replace("{base}", b);
		}
	}

	JToken Dynamic(string key)
	{
		if (Mid(key, C_local.DATAKEY_USER_welrovel_user_PREFIX, C_local.DATAKEY_USER_welrovel_user_SUFIX) is { } uk && Find(_users, "Key", uk) is { } u)
		{
			var c = (JObject)Find(_companies, "OUTPUT_POHODA_COMPANY_KEY", (string)u["Company"]).DeepClone();
			c["OUTPUT_POHODA_USER_KEY"] = uk; c["OUTPUT_POHODA_Jmeno"] = u["Name"]; c["OUTPUT_POHODA_Email"] = u["Email"]; c["OUTPUT_POHODA_IsForUser"] = "1";
			return new JArray(c);
		}
		if (Mid(key, C_local.DATAKEY_POWERUSER_welrovel_company_PREFIX, C_local.DATAKEY_POWERUSER_welrovel_company_SUFIX) is { } ck && Find(_companies, "OUTPUT_POHODA_COMPANY_KEY", ck) is { } co)
			return new JArray(co);
		if (Mid(key, C_local.DATAKEY_POWERUSER_welrovel_users_poweruser_PREFIX, C_local.DATAKEY_POWERUSER_welrovel_users_poweruser_SUFIX) is { } pk && (Find(_powerUsers, "Key", pk) ?? Find(_admins, "Key", pk)) is { } p)
			return new JArray(PowerUser(p));
		if (key == C_local.DATAKEY_ADMIN_welrovel_powerusers)
			return new JArray(_powerUsers.Cast<JObject>().Select(PowerUser));
		return null;
	}

	JObject PowerUser(JObject p) => new()
	{
		["OUTPUT_POHODA_PowerUserID"] = p["PohodaId"], ["OUTPUT_POHODA_Name"] = p["Name"], ["OUTPUT_POHODA_Email"] = p["Email"],
		["OUTPUT_POHODA_Telefon"] = p["Phone"], ["OUTPUT_POHODA_PowerUserKey"] = p["Key"],
		["OUTPUT_POHODA_RIGHT_OZ"] = p["RightOZ"], ["OUTPUT_POHODA_RIGHT_LOGA"] = p["RightLOGA"], ["OUTPUT_POHODA_RIGHT_LOGB"] = p["RightLOGB"], ["OUTPUT_POHODA_RIGHT_LOGC"] = p["RightLOGC"],
		["OUTPUT_POHODA_Users"] = new JArray(p["Companies"].Select(k => Find(_companies, "OUTPUT_POHODA_COMPANY_KEY", (string)k)).Where(x => x != null)),
	};

	static string Mid(string key, string prefix, string suffix) =>
		key.StartsWith(prefix, StringComparison.Ordinal) && key.EndsWith(suffix, StringComparison.Ordinal) && key.Length > prefix.Length + suffix.Length
			? key[prefix.Length..^suffix.Length] : null;

	static JObject Find(JArray a, string prop, string value) =>
		value == null ? null : a.Cast<JObject>().FirstOrDefault(o => string.Equals((string)o[prop], value, StringComparison.OrdinalIgnoreCase));

	// ---------------------------------------------------------------- identity

	AINStatus Status(Guid inst, string b)
	{
		_bindings.TryGetValue(inst, out var bd);
		var st = new AINStatus { Status = bd == null ? ASINStatusType.@public : ASINStatusType.OK, AccessLevel = Level(bd), TimeStamp = DateTime.Now };
		foreach (var k in DataKeys(bd)) st.DataKeys[k] = $"{b}/data/{k}";
		return st;
	}

	static ASINAccessLevel Level(Binding bd) => bd == null ? ASINAccessLevel.public_user : bd.Kind == "power" ? ASINAccessLevel.power_user : bd.Kind == "admin" ? ASINAccessLevel.admin_user : ASINAccessLevel.basic_user;

	IEnumerable<string> DataKeys(Binding bd)
	{
		foreach (var p in _files.Properties()) yield return p.Name;
		if (bd == null) yield break;
		if (bd.Kind == "user")
			yield return C_local.DATAKEY_USER_welrovel_user_PREFIX + bd.Key + C_local.DATAKEY_USER_welrovel_user_SUFIX;
		else
		{
			yield return C_local.DATAKEY_POWERUSER_welrovel_users_poweruser_PREFIX + bd.Key + C_local.DATAKEY_POWERUSER_welrovel_users_poweruser_SUFIX;
			yield return C_local.DATAKEY_POWERUSER_welrovel_produkty;
			if (bd.Kind == "admin") yield return C_local.DATAKEY_ADMIN_welrovel_powerusers;
		}
		if (bd.Company != null)
			yield return C_local.DATAKEY_POWERUSER_welrovel_company_PREFIX + bd.Company + C_local.DATAKEY_POWERUSER_welrovel_company_SUFIX;
	}

	Binding Identity(string prop, string value)
	{
		if (Find(_users, prop, value) is { } u) return new Binding { Kind = "user", Key = (string)u["Key"], Company = (string)u["Company"] };
		if (Find(_powerUsers, prop, value) is { } p) return new Binding { Kind = "power", Key = (string)p["Key"] };
		if (Find(_admins, prop, value) is { } a) return new Binding { Kind = "admin", Key = (string)a["Key"] };
		return null;
	}

	IEnumerable<string> Companies(Binding bd) =>
		bd.Kind == "user" ? [(string)Find(_users, "Key", bd.Key)["Company"]] : (Find(_powerUsers, "Key", bd.Key) ?? Find(_admins, "Key", bd.Key))["Companies"].Select(k => (string)k);

	VerifiedIdentityV2 Verified(Guid inst)
	{
		_bindings.TryGetValue(inst, out var bd);
		return new VerifiedIdentityV2 { ActorId = bd?.Key ?? "anonymous:" + inst.ToString("N"), TenantId = "welrovel", CompanyId = bd?.Company, AccessLevel = (int)Level(bd), IsAnonymous = bd == null };
	}

	object Activate(Guid inst, JObject d, string b)
	{
		var code = S(d, "ActivationCode")?.Trim();
		var mail = S(d, "ActivationEmail")?.Trim();
		if (!string.IsNullOrEmpty(code))
		{
			if (inst == Guid.Empty) throw new HubError("installation_id_required", "Chybí identifikátor instalace.");
			if (code == PRITENIX.C.DEACTIVATION_CODE) { _bindings.Remove(inst); return Status(inst, b); }
			var bd = (_mailCodes.TryGetValue(code, out var m) ? m : null) ?? Identity("Code", code)
				?? throw new HubError("activation_code_invalid", "Aktivační kód není platný.");
			_mailCodes.Remove(code);
			_bindings[inst] = new Binding { Kind = bd.Kind, Key = bd.Key, Company = bd.Company };
			Console.WriteLine($"Installation {inst} activated as {bd.Kind} {bd.Key}.");
			return Status(inst, b);
		}
		if (string.IsNullOrEmpty(mail)) throw new HubError("activation_input_missing", "Chybí aktivační kód i e-mail.");
		var who = Identity("Email", mail) ?? throw new HubError("email_unknown", $"E-mail {mail} nepatří žádnému uživateli.");
		const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
		var newCode = string.Concat(Enumerable.Range(0, 4).Select(_ => alphabet[Random.Shared.Next(alphabet.Length)]));
		_mailCodes[newCode] = who;
		Mail(mail, "Aktivační kód – WELROVEL portál", $"Dobrý den,\nváš aktivační kód je: {newCode}");
		return Status(inst, b);
	}

	object Switch(Guid inst, JObject d, string b)
	{
		if (!_bindings.TryGetValue(inst, out var bd)) throw new HubError("not_activated", "Instalace není aktivována.");
		var cc = S(d, "CompanyCode");
		if (S(d, "BasicUserCode") is { Length: > 0 } uc)
			cc = (string)(Find(_users, "Key", uc) ?? throw new HubError("user_unknown", $"Uživatel {uc} neexistuje."))["Company"];
		if (!string.IsNullOrEmpty(cc))
		{
			var k = Companies(bd).FirstOrDefault(x => string.Equals(x, cc, StringComparison.OrdinalIgnoreCase))
				?? throw new HubError("company_not_allowed", $"Firma {cc} není pro tohoto uživatele dostupná.");
			bd.Company = k;
		}
		return Status(inst, b);
	}

	// ---------------------------------------------------------------- dispatch

	public object Handle(HubMethodType method, JToken raw, string connectionId, string b, Guid sessionInstallation = default)
	{
		var d = raw as JObject ?? new JObject();
		lock (_lock)
		{
			var inst = G(d, "_GUID_Activation");
			if (inst == Guid.Empty) inst = sessionInstallation;
			if (inst == Guid.Empty) inst = G(d, "_GUID_Active");
			_bindings.TryGetValue(inst, out var bd);
			if (connectionId != null && inst != Guid.Empty) _connections[connectionId] = inst;
			return (int)method switch
			{
				10 => Status(inst, b),
				11 => Activate(inst, d, b),
				12 => Switch(inst, d, b),
				13 => Submit(false, d, bd),
				14 => Submit(true, d, bd),
				15 => Lookup(raw is JValue v ? (string)v : S(d, "Ico") ?? S(d, "ICO")),
				>= 16 and <= 19 => SetState((int)method, d),
				20 => CompanyNote(d),
				21 => ChatSend(d, connectionId),
				22 => ChatDelete(d, bd, connectionId),
				23 => ChatList(S(d, "UserId")),
				24 => ChatClosed(d, connectionId),
				25 => ChatRead(d),
				26 => Ask(d),
				41 => Invite(d, bd),
				_ => throw new HubError("method_unsupported", $"Metoda {method} není na hubu podporována."),
			};
		}
	}

	// ---------------------------------------------------------------- documents

	RESULT_UNIVERSAL_GUID_JSON Submit(bool order, JObject d, Binding bd)
	{
		var s = V(d, "DATA") as JObject ?? throw new HubError("data_required", "Chybí data dokladu.");
		var reference = G(d, "_GUID_ReferenceNumber");
		if (reference == Guid.Empty) reference = (Guid?)s["r"] ?? Guid.Empty;
		if (reference == Guid.Empty) throw new HubError("reference_required", "Chybí reference dokladu.");
		if (_submitted.TryGetValue(reference, out var done)) return done;
		var company = _companies.Cast<JObject>().FirstOrDefault(c => (string)c["OUTPUT_POHODA_CUSTOMER_ID"] == (string)s["u"])
			?? Find(_companies, "OUTPUT_POHODA_COMPANY_KEY", bd?.Company)
			?? throw new HubError("company_unknown", "Doklad nepatří žádné známé firmě.");
		var n = ++_docNo;
		var number = (order ? "OBJ" : "POP") + DateTime.Now.Year + n.ToString("D3");
		var pol = order ? "OUTPUT_POHODA_VPrPLObjPol" : "OUTPUT_POHODA_VPrPLPopPol";
		var lines = new JArray();
		decimal total = 0;
		foreach (var p in (s["p"] as JObject)?.Properties() ?? [])
		{
			var x = (JObject)p.Value;
			var product = _files[C_local.DATAKEY_ALL_welrovel_produkty].Cast<JObject>()
				.FirstOrDefault(o => (string)o["OUTPUT_POHODA_ProductID"] == (string)x["x"] || (string)o["OUTPUT_MERGE_KATALOG"] == (string)x["y"]);
			decimal qty = (decimal?)x["r"] ?? 0;
			var price = (decimal?)x["c"] ?? (decimal?)x["m"]
				?? (decimal.TryParse((string)product?["OUTPUT_MERGE_Sortiment_ProdejniCena"], NumberStyles.Number, CultureInfo.InvariantCulture, out var pc) ? pc : 0);
			// nabízená komodita: množství "o", cena záporná (výkup), jak ji aplikace z dokladu čte zpět
			var offered = qty == 0 && (decimal?)x["o"] is > 0;
			if (offered) { qty = (decimal)x["o"]; price = -((decimal?)x["p"] ?? (decimal?)x["q"] ?? 0); }
			total += qty * price;
			lines.Add(new JObject
			{
				["OUTPUT_POHODA_Mnozstvi"] = qty, ["OUTPUT_POHODA_Text"] = (string)x["d"] ?? (string)product?["OUTPUT_MERGE_PRIPRAVEK"],
				["OUTPUT_POHODA_KcJedn"] = price, ["OUTPUT_POHODA_PriceNoTax"] = qty * price, ["OUTPUT_POHODA_PriceTax"] = Math.Round(qty * price * 1.21m, 2),
				["OUTPUT_POHODA_OrderFld"] = lines.Count + 1, ["OUTPUT_POHODA_ProductID"] = (string)x["x"], ["OUTPUT_POHODA_ProductKod"] = (string)x["y"],
				[pol + "Pozn"] = (string)x["n"], [pol + "PozCe"] = offered ? price : (decimal?)x["c"], [pol + "PozPr"] = (decimal?)x["s"],
			});
		}
		var now = DateTime.Now.ToString("s");
		var doc = new JObject
		{
			[order ? "OUTPUT_POHODA_OBJEDNAVKA_ID" : "OUTPUT_POHODA_POPTAVKA_ID"] = (1000 + n).ToString(),
			["OUTPUT_POHODA_Datum"] = now, ["OUTPUT_POHODA_Cislo"] = number,
			["OUTPUT_POHODA_TotalNoTax"] = total, ["OUTPUT_POHODA_TotalTax"] = Math.Round(total * 1.21m, 2),
			["OUTPUT_POHODA_Radky"] = lines,
		};
		if (order)
		{
			doc["OUTPUT_POHODA_VPrPLObjPVyriz"] = "0"; doc["OUTPUT_POHODA_VPrPLObjTermOd"] = now;
			doc["OUTPUT_POHODA_VPrPLObjPPozn"] = s["n"]; doc["OUTPUT_POHODA_VPrPLObjPzPopt"] = s["z"]; doc["OUTPUT_POHODA_VPrPLOBJPozadSpl"] = s["d"];
		}
		else
		{
			doc["OUTPUT_POHODA_VPrPLPopPPozn"] = s["n"]; doc["OUTPUT_POHODA_VPrPLPOPPozadSpl"] = s["d"];
		}
		// vyjádření obchodníka / logistiky, které doklad z košíku nese
		doc[order ? "OUTPUT_POHODA_VPrPLOBJTexVyOZ" : "OUTPUT_POHODA_VPrPLPOPOZTexVyj"] = s["y"]; doc["OUTPUT_POHODA_OZ_Komentar_Neverejny"] = s["i"];
		if (order) { doc["OUTPUT_POHODA_LOGISTIK_VYJADRENI"] = s["g"]; doc["OUTPUT_POHODA_LO_Komentar_Neverejny"] = s["h"]; }
		var listName = order ? "OUTPUT_POHODA_Orders" : "OUTPUT_POHODA_Inquiries";
		if (company[listName] is not JArray list) company[listName] = list = new JArray();
		list.Add(doc);
		Console.WriteLine($"{(order ? "Order" : "Inquiry")} {number} stored for {company["OUTPUT_POHODA_Firma"]} (reference {reference}).");
		return _submitted[reference] = new RESULT_UNIVERSAL_GUID_JSON { _GUID_ReferenceNumber = reference, Status = OrderStatus.HOTOVO, DocumentNumber = number };
	}

	RESULT_UNIVERSAL_STATE_JSON SetState(int m, JObject d)
	{
		var x = V(d, "DATA") as JObject ?? throw new HubError("data_required", "Chybí data.");
		var id = (string)x["a"];
		var ok = (bool?)x["b"] ?? false;
		var state = ok ? "2" : "3";
		var date = (x["c"] is JValue { Value: not null } c ? (DateTime)c : DateTime.Now).ToString("s");
		var inquiry = m is 16 or 17;
		var doc = _companies.SelectMany(co => co[inquiry ? "OUTPUT_POHODA_Inquiries" : "OUTPUT_POHODA_Orders"] as JArray ?? []).Cast<JObject>()
			.FirstOrDefault(o => (string)o[inquiry ? "OUTPUT_POHODA_POPTAVKA_ID" : "OUTPUT_POHODA_OBJEDNAVKA_ID"] == id)
			?? throw new HubError("document_not_found", $"Doklad {id} nebyl nalezen.");
		switch (m)
		{
			case 16:
				doc["OUTPUT_POHODA_RefVPrPLPOPOZsch"] = state; doc["OUTPUT_POHODA_VPrPLPOPOZDatVyj"] = date; doc["OUTPUT_POHODA_VPrPLPOPOZTexVyj"] = x["d"];
				doc["OUTPUT_POHODA_VPrPLObjPotvrOZj"] = x["e"]; doc["OUTPUT_POHODA_OZ_Komentar_Neverejny"] = x["f"];
				break;
			case 17:
				doc["OUTPUT_POHODA_RefVPrPLPOPZaSch"] = state; doc["OUTPUT_POHODA_VPrPLPOPZaDatVyj"] = date;
				break;
			case 18:
				doc["OUTPUT_POHODA_RefVPrPLOBJPoOZs"] = state; doc["OUTPUT_POHODA_VPrPLOBJDatVyjOZ"] = date; doc["OUTPUT_POHODA_VPrPLOBJTexVyOZ"] = x["d"];
				doc["OUTPUT_POHODA_VPrPLObjPotvrOZj"] = x["4"]; doc["OUTPUT_POHODA_OZ_Komentar_Neverejny"] = x["f"];
				break;
			default:
				doc["OUTPUT_POHODA_LOGISTIK_STAV"] = state; doc["OUTPUT_POHODA_LOGISTIK_DATUM"] = date;
				doc["OUTPUT_POHODA_LOGISTIK_VYJADRENI"] = x["d"]; doc["OUTPUT_POHODA_LO_Komentar_Neverejny"] = x["f"];
				break;
		}
		return new RESULT_UNIVERSAL_STATE_JSON { POHODA_ID = id, New_Status = ok };
	}

	RESULT_UNIVERSAL_STATE_JSON CompanyNote(JObject d)
	{
		var x = V(d, "DATA") as JObject ?? throw new HubError("data_required", "Chybí data.");
		var id = (string)x["a"];
		var c = _companies.Cast<JObject>().FirstOrDefault(o => (string)o["OUTPUT_POHODA_CUSTOMER_ID"] == id)
			?? throw new HubError("company_unknown", $"Firma {id} neexistuje.");
		c["OUTPUT_POHODA_VPrPLIndiPodm"] = (string)x["b"] ?? "";
		return new RESULT_UNIVERSAL_STATE_JSON { POHODA_ID = id, New_Status = true };
	}

	/// <summary>Prints the e-mail the hub would send.</summary>
	static void Mail(string to, string subject, string body) =>
		Console.WriteLine($"----- e-mail (stand-in, not sent) -----\nTo: {to}\nSubject: {subject}\n\n{body}\n---------------------------------------");

	/// <summary>HUB_ActionType.EMAIL_InviteUser od administrátora: vytiskne e-mail s pozvánkou, který by poslal power userovi.</summary>
	JObject Invite(JObject d, Binding bd)
	{
		if (bd?.Kind != "admin") throw new HubError("not_allowed", "Pozvánky posílá jen administrátor.");
		if ((int?)V(d, "ActionType") != (int)HUB_ActionType.EMAIL_InviteUser) throw new HubError("action_unsupported", $"Akce {V(d, "ActionType")} není podporována.");
		var key = S(d, "PowerUserKey");
		var p = Find(_powerUsers, "Key", key) ?? throw new HubError("poweruser_unknown", $"Power user {key} neexistuje.");
		Mail((string)p["Email"], "Pozvánka do aplikace – WELROVEL portál",
			$"Dobrý den, {p["Name"]},\nzveme vás do aplikace WELROVEL portál. Aktivujte ji svým e-mailem {p["Email"]}, aktivační kód vám přijde e-mailem.");
		return new JObject { ["PowerUserKey"] = p["Key"], ["Email"] = p["Email"] };
	}

	CompanyInfo Lookup(string ico)
	{
		var c = Find(_companies, "OUTPUT_POHODA_ICO", ico?.Trim()) ?? throw new HubError("company_not_found", $"Firma s IČO {ico} nebyla nalezena.");
		return new CompanyInfo
		{
			ObchodniJmeno = (string)c["OUTPUT_POHODA_Firma"], Ico = (string)c["OUTPUT_POHODA_ICO"], Dic = (string)c["OUTPUT_POHODA_DIC"] ?? "",
			TextovaAdresa = $"{c["OUTPUT_POHODA_Ulice"]}, {c["OUTPUT_POHODA_PSC"]} {c["OUTPUT_POHODA_Obec"]}",
		};
	}

	// ---------------------------------------------------------------- chat

	JObject Thread(string id) => Find(_chats, "ThreadId", id) ?? throw new HubError("thread_not_found", $"Vlákno {id} neexistuje.");

	object ChatSend(JObject d, string conn)
	{
		var msg = V(d, "ChatMessage") as JObject ?? throw new HubError("data_required", "Chybí zpráva.");
		if (!ChatMessageIdPolicy.TryNormalize((string)msg["Id"], out var id)) throw new HubError("message_id_invalid", "Neplatné ID zprávy.");
		var threadId = (string)msg["ThreadId"];
		if (string.IsNullOrEmpty(threadId)) throw new HubError("thread_id_required", "Chybí ID vlákna.");
		var t = Find(_chats, "ThreadId", threadId);
		if (t == null)
			_chats.Add(t = new JObject
			{
				["ThreadId"] = threadId, ["ThreadName"] = msg["ThreadName"], ["CompanyId"] = msg["CompanyId"], ["DocumentId"] = msg["DocumentId"],
				["Participants"] = new JArray(), ["IsClosed"] = false, ["Messages"] = new JArray(),
			});
		var messages = (JArray)t["Messages"];
		if (!messages.Any(m => (string)m["Id"] == id))
		{
			msg["Id"] = id;
			msg["Delivery"] = (int)ChatDeliveryState.Sent;
			if (msg["CreatedAt"] is not JValue { Value: DateTime ca } || ca == default) msg["CreatedAt"] = DateTime.UtcNow;
			messages.Add(msg);
			var participants = (JArray)t["Participants"];
			if (msg["SenderId"] is JValue { Value: string sid } && sid != "" && !participants.Any(p => (string)p == sid)) participants.Add(sid);
			Console.WriteLine($"Chat {threadId}: {msg["SenderName"]} ({msg["SenderId"]}): {msg["Text"]}");
			Push(120, msg.DeepClone(), conn, participants);
		}
		return new { Ok = true, ThreadId = threadId, MessageId = id };
	}

	object ChatDelete(JObject d, Binding bd, string conn)
	{
		var t = Thread(S(d, "ThreadId"));
		ChatMessageIdPolicy.TryNormalize(S(d, "MessageId"), out var id);
		var m = t["Messages"].FirstOrDefault(x => (string)x["Id"] == id) ?? throw new HubError("message_not_found", "Zpráva neexistuje.");
		m["IsDeleted"] = true; m["DeletedAt"] = DateTime.UtcNow; m["DeletedBy"] = bd?.Key;
		Push(121, new JArray(t.DeepClone()), conn, t["Participants"]);
		return new { Ok = true, ThreadId = (string)t["ThreadId"], MessageId = id };
	}

	static bool Has(JToken list, string userId) => list is JArray a && a.Any(p => string.Equals((string)p, userId, StringComparison.OrdinalIgnoreCase));

	// a user's active threads: those he takes part in and has not closed
	JArray ChatList(string userId) =>
		new(_chats.Where(t => string.IsNullOrEmpty(userId) || Has(t["Participants"], userId) && !Has(t["ClosedBy"], userId)).Select(t => t.DeepClone()));

	// a thread is closed for the user who closes it; IsClosed tells whether anyone has it closed
	object ChatClosed(JObject d, string conn)
	{
		var t = Thread(S(d, "ThreadId"));
		var user = S(d, "UserId") ?? "";
		var closedBy = new JArray((t["ClosedBy"] as JArray ?? []).Where(p => !string.Equals((string)p, user, StringComparison.OrdinalIgnoreCase)));
		if ((bool?)V(d, "IsClosed") ?? false) closedBy.Add(user);
		t["ClosedBy"] = closedBy;
		t["IsClosed"] = closedBy.Count > 0;
		Push(121, new JArray(t.DeepClone()), conn, t["Participants"]);
		return new { Ok = true, ThreadId = (string)t["ThreadId"], IsClosed = (bool)t["IsClosed"] };
	}

	object ChatRead(JObject d)
	{
		var t = Thread(S(d, "ThreadId"));
		var user = S(d, "UserId") ?? "";
		foreach (var m in t["Messages"])
		{
			if (m["ReadBy"] is not JArray rb) m["ReadBy"] = rb = new JArray();
			if (user != "" && !rb.Any(x => (string)x == user)) rb.Add(user);
		}
		return new { Ok = true, ThreadId = (string)t["ThreadId"], UserId = user };
	}

	// the id the app chats under: a user's key, a power user's or admin's POHODA id
	string ChatUserId(Binding b) => b.Kind == "user" ? b.Key : (string)(Find(_powerUsers, "Key", b.Key) ?? Find(_admins, "Key", b.Key))?["PohodaId"];

	// to the other connections of the users the thread lists as participants
	void Push(int type, JToken data, string exceptConnection, JToken participants)
	{
		var to = _connections.Where(c => c.Key != exceptConnection && _bindings.TryGetValue(c.Value, out var b) && Has(participants, ChatUserId(b))).Select(c => c.Key).ToList();
		_ = _v1.Clients.Clients(to).SendAsync("HubMethod", new ClientMethodRequest { CorrelationId = null, MethodType = (HubMethodType)type, Data = data });
		_ = _v2.Clients.Clients(to).SendAsync(TransportV2Constants.ClientNotifyMethod, new EventEnvelopeV2
		{
			Event = type == 120 ? "chat.message.received" : "chat.threads.changed",
			PayloadSchema = type == 120 ? "welrovel.chat.message/1" : TransportSchemasV2.ChatThreadsResult,
			CreatedAtUtc = DateTimeOffset.UtcNow,
			Payload = data.DeepClone(),
		});
	}

	// ---------------------------------------------------------------- AI

	static readonly HashSet<string> StopWords = ["jaky", "jake", "jaka", "jakou", "jaky", "nejaky", "nejake", "mate", "mame", "proti", "prosim", "doporucte", "doporucit", "potrebuji", "chci", "kolik", "stoji", "mohu", "muzu", "treba", "ktery", "ktere", "ktera", "nabizite", "pouzit", "hledam", "dobry", "dobre", "neco"];

	WelrovelAiAnswerResponse Ask(JObject d)
	{
		var q = S(d, "Question")?.Trim();
		if (string.IsNullOrEmpty(q)) throw new HubError("question_required", "Chybí dotaz.");
		var products = _files[C_local.DATAKEY_ALL_welrovel_produkty].Cast<JObject>().ToList();
		List<(JObject p, int score)> Hits(string text)
		{
			var words = Words(text).Where(w => w.Length >= 4 && !StopWords.Contains(w)).Select(w => w.Length > 5 ? w[..5] : w).Distinct().ToList();
			return products
				.Select(p => (p, score: words.Count(w => Words(string.Join(" ", new[] { "OUTPUT_MERGE_PRIPRAVEK", "OUTPUT_MERGE_poznamka1", "OUTPUT_MERGE_poznamka2", "OUTPUT_MDB_Pripravky_NazUcLatP", "OUTPUT_MDB_Pripravky_BioFunP" }.Select(f => (string)p[f]))).Any(t => t.StartsWith(w)))))
				.Where(x => x.score > 0).OrderByDescending(x => x.score).Take(3).ToList();
		}
		var hits = Hits(q);
		// a follow-up question without a product of its own ("Kolik to stojí?") takes the subject of the latest earlier question that had one
		foreach (var turn in (V(d, "History") as JArray ?? []).Reverse().Where(t => string.Equals((string)t["Role"], "user", StringComparison.OrdinalIgnoreCase)))
		{
			if (hits.Count > 0) break;
			hits = Hits((string)turn["Content"]);
		}
		var a = new WelrovelAiAnswerResponse();
		if (hits.Count == 0)
		{
			a.Answer = $"K dotazu „{q}“ jsem mezi {products.Count} přípravky v katalogu nenašel žádný odpovídající. Zkuste uvést název přípravku, účinnou látku, škůdce nebo plodinu.";
			return a;
		}
		var sb = new StringBuilder($"K dotazu „{q}“ se v katalogu nejlépe hodí {(hits.Count == 1 ? "tento přípravek" : "tyto přípravky")}:\n");
		foreach (var (p, score) in hits)
		{
			sb.Append($"\n- {p["OUTPUT_MERGE_PRIPRAVEK"]} (kat. č. {p["OUTPUT_MERGE_KATALOG"]}): {p["OUTPUT_MERGE_poznamka1"]}");
			if ((string)p["OUTPUT_MDB_Pripravky_NazUcLatP"] is { Length: > 0 } ul) sb.Append($" Účinná látka: {ul}.");
			if ((string)p["OUTPUT_MERGE_Sortiment_ProdejniCena"] is { Length: > 0 } price) sb.Append($" Cena: {price} Kč/{p["OUTPUT_POHODA_MJ"]}.");
			if ((string)p["OUTPUT_MERGE_DOSTUPNOST"] is { Length: > 0 } av) sb.Append($" Dostupnost: {av}.");
			a.Sources.Add($"{p["OUTPUT_MERGE_PRIPRAVEK"]} ({p["OUTPUT_MERGE_KATALOG"]})");
		}
		a.Answer = sb.ToString();
		return a;
	}

	static string Ascii(string s) => new((s ?? "").Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());

	static IEnumerable<string> Words(string s) => Ascii(s).ToLowerInvariant().Split(s.Where(c => !char.IsLetterOrDigit(c)).Distinct().Append(' ').ToArray(), StringSplitOptions.RemoveEmptyEntries);

	// ---------------------------------------------------------------- v2

	public ClientWelcomeV2 Hello(ClientHelloV2 hello, string b, string connectionId)
	{
		var errors = TransportContractValidator.Validate(hello);
		if (errors.Count > 0) return new ClientWelcomeV2 { Accepted = false, ServerTimeUtc = DateTimeOffset.UtcNow, MaxPayloadBytes = 1024 * 1024, HeartbeatSeconds = 30, Error = Err(errors[0], string.Join(",", errors)) };
		lock (_lock)
		{
			var se = new Session { Id = Guid.NewGuid(), Revision = 1, Inst = hello.InstallationId, Active = hello.ActiveId, Next = hello.NextId };
			_sessions[se.Id] = se;
			if (connectionId != null) _connections[connectionId] = se.Inst;
			return Welcome(se, b);
		}
	}

	public ClientWelcomeV2 Refresh(ClientIdentityV2 identity, string b)
	{
		var errors = TransportContractValidator.Validate(identity);
		lock (_lock)
		{
			if (errors.Count == 0 && !_sessions.TryGetValue(identity.SessionId, out _)) errors = ["session_unknown"];
			if (errors.Count > 0) return new ClientWelcomeV2 { Accepted = false, ServerTimeUtc = DateTimeOffset.UtcNow, MaxPayloadBytes = 1024 * 1024, HeartbeatSeconds = 30, Error = Err(errors[0], string.Join(",", errors)) };
			var se = _sessions[identity.SessionId];
			se.Inst = identity.InstallationId; se.Active = identity.ActiveId; se.Next = identity.NextId; se.Revision++;
			return Welcome(se, b);
		}
	}

	ClientWelcomeV2 Welcome(Session se, string b) => new()
	{
		Accepted = true, SessionId = se.Id, SessionRevision = se.Revision, SessionToken = Guid.NewGuid().ToString("N"),
		SessionExpiresAtUtc = DateTimeOffset.UtcNow.AddHours(12), ServerTimeUtc = DateTimeOffset.UtcNow,
		MaxPayloadBytes = 1024 * 1024, HeartbeatSeconds = 30, Identity = Verified(se.Inst),
		BootstrapSchema = TransportSchemasV2.LegacyAinStatusReturnValue, Bootstrap = JToken.FromObject(Status(se.Inst, b)),
	};

	public ResponseEnvelopeV2 Execute(RequestEnvelopeV2 r, string conn, string b)
	{
		var now = DateTimeOffset.UtcNow;
		var resp = new ResponseEnvelopeV2 { OperationId = r?.OperationId ?? Guid.Empty, RequestMessageId = r?.MessageId, AcceptedAtUtc = now, CompletedAtUtc = now, HubReceiptId = "hub-" + Guid.NewGuid().ToString("N") };
		var errors = TransportContractValidator.Validate(r);
		if (errors.Count > 0) return Reject(resp, errors[0], string.Join(",", errors));
		if (!TransportOperationCatalogV2.TryGet(r.Operation, out var desc) || !desc.ClientMayInvoke || !_opToMethod.TryGetValue(r.Operation, out var method))
			return Reject(resp, "operation_not_allowed", $"Operaci {r.Operation} nelze z klienta volat.");
		lock (_lock)
		{
			if (!_sessions.TryGetValue(r.SessionId, out var se)) return Reject(resp, "session_unknown", "Neznámá session, pošlete znovu HelloAsync.");
			var hash = TransportCanonicalJson.Sha256Hex(r.Payload);
			if (_ops.TryGetValue(r.OperationId, out var prev))
				return prev.Hash == hash ? prev.Response : Reject(resp, "operation_id_conflict", "Stejné OperationId bylo použito s jiným obsahem.");
			if (TransportCanonicalJson.SerializeUtf8(r.Payload).Length > desc.MaxPayloadBytes)
				Reject(resp, "payload_too_large", $"Obsah je větší než {desc.MaxPayloadBytes} B.");
			else
				try
				{
					var result = Handle((HubMethodType)method, r.Payload, conn, b, se.Inst);
					if (result is AINStatus st)
						result = new IdentityResolutionResultV2 { Accepted = true, Identity = Verified(se.Inst), BootstrapSchema = TransportSchemasV2.LegacyAinStatusReturnValue, Bootstrap = JToken.FromObject(st) };
					resp.State = TransportStatesV2.Completed; resp.IsFinal = true;
					resp.ResultSchema = desc.ResultSchema; resp.Result = result as JToken ?? JToken.FromObject(result);
				}
				catch (HubError e) { Reject(resp, e.Code, e.Message); }
			_ops[r.OperationId] = (hash, resp);
		}
		if (TransportContractValidator.Validate(resp, desc.ResultSchema) is { Count: > 0 } bad) Console.WriteLine($"WARNING: v2 response for {r.Operation} fails validation: {string.Join(",", bad)}");
		return resp;
	}

	public ResponseEnvelopeV2 GetOperation(OperationQueryV2 q)
	{
		lock (_lock)
			if (q != null && _ops.TryGetValue(q.OperationId, out var op)) return op.Response;
		var now = DateTimeOffset.UtcNow;
		return Reject(new ResponseEnvelopeV2 { OperationId = q?.OperationId ?? Guid.Empty, AcceptedAtUtc = now, CompletedAtUtc = now, HubReceiptId = "hub-" + Guid.NewGuid().ToString("N") },
			"operation_not_found", "Operace není hubu známa.");
	}

	static ResponseEnvelopeV2 Reject(ResponseEnvelopeV2 r, string code, string message)
	{
		r.State = TransportStatesV2.Rejected; r.IsFinal = true; r.ResultSchema = null; r.Result = null;
		r.Error = Err(code, message);
		return r;
	}

	static TransportErrorV2 Err(string code, string message) => new() { Code = code, Message = message, Retryable = false };

	// ---------------------------------------------------------------- JSON helpers (names case-insensitive)

	static JToken V(JObject d, string name) => d?.GetValue(name, StringComparison.OrdinalIgnoreCase);

	static string S(JObject d, string name) => V(d, name) is JValue { Value: not null } v ? v.ToString(CultureInfo.InvariantCulture) : null;

	static Guid G(JObject d, string name) => Guid.TryParse(S(d, name), out var g) ? g : Guid.Empty;
}
