using Newtonsoft.Json.Linq;
using Welrovel.Transport.V2;

namespace Program.Tests;

public class TransportCanonicalJsonTests
{
	[Fact]
	public void KeyOrderChangesNeitherTextNorHash()
	{
		// Object keys are sorted at every depth while array order is kept. Both inputs give
		// {"a":{"x":"s","y":[1,{"p":1,"q":2}]},"b":1}.
		var a = JToken.Parse("""{"b":1,"a":{"y":[1,{"q":2,"p":1}],"x":"s"}}""");
		var b = JToken.Parse("""{"a":{"x":"s","y":[1,{"p":1,"q":2}]},"b":1}""");

		Assert.Equal("""{"a":{"x":"s","y":[1,{"p":1,"q":2}]},"b":1}""", TransportCanonicalJson.Serialize(a));
		Assert.Equal(TransportCanonicalJson.Serialize(a), TransportCanonicalJson.Serialize(b));
		Assert.Equal(TransportCanonicalJson.Sha256Hex(a), TransportCanonicalJson.Sha256Hex(b));
		// Arrays are ordered data, so [1,2] and [2,1] must hash differently.
		Assert.NotEqual(TransportCanonicalJson.Sha256Hex(JToken.Parse("[1,2]")), TransportCanonicalJson.Sha256Hex(JToken.Parse("[2,1]")));
	}
}

public class TransportContractValidatorTests
{
	/// <summary>
	/// A valid baseline; each case below breaks exactly one field.
	/// </summary>
	private static RequestEnvelopeV2 Request() => new()
	{
		SessionId = Guid.NewGuid(),
		SessionRevision = 1,
		MessageId = Guid.NewGuid(),
		OperationId = Guid.NewGuid(),
		CreatedAtUtc = DateTimeOffset.UtcNow,
		Operation = TransportOperationsV2.OrderSubmit,
		PayloadSchema = TransportSchemasV2.OrderSubmitRequest,
		Payload = new JObject { ["r"] = "x" },
	};

	private static ResponseEnvelopeV2 Response() => new()
	{
		OperationId = Guid.NewGuid(),
		State = TransportStatesV2.Completed,
		IsFinal = true,
		AcceptedAtUtc = DateTimeOffset.UtcNow,
		HubReceiptId = "r1",
		ResultSchema = TransportSchemasV2.OrderSubmitResult,
		Result = new JObject { ["ok"] = true },
	};

	[Fact]
	public void WellFormedRequestAndResponsePass()
	{
		Assert.Empty(TransportContractValidator.Validate(Request()));
		Assert.Empty(TransportContractValidator.Validate(Response(), TransportSchemasV2.OrderSubmitResult));
	}

	[Theory]
	[InlineData("protocol", "protocol_major_unsupported")]
	[InlineData("session", "session_id_required")]
	[InlineData("revision", "session_revision_invalid")]
	[InlineData("operationId", "operation_id_required")]
	[InlineData("unknown", "operation_unknown")]
	[InlineData("schema", "payload_schema_unsupported")]
	[InlineData("created", "created_at_required")]
	public void MalformedRequestNamesTheBrokenRule(string broken, string code)
	{
		var r = Request();
		switch (broken)
		{
			// Only this protocol major is set explicitly; the other cases keep the default, which
			// must pass.
			case "protocol": r.ProtocolMajor = 1; break;
			case "session": r.SessionId = Guid.Empty; break;
			case "revision": r.SessionRevision = 0; break;
			case "operationId": r.OperationId = Guid.Empty; break;
			// Operation names are case-sensitive: "order.Submit" is not order.submit.
			case "unknown": r.Operation = "order.Submit"; break;
			// A valid schema belonging to another operation must still be refused.
			case "schema": r.PayloadSchema = TransportSchemasV2.InquirySubmitRequest; break;
			// default(DateTimeOffset) counts as a missing timestamp.
			case "created": r.CreatedAtUtc = default; break;
		}
		// Equal and not Contains: one broken request field must produce exactly one code.
		Assert.Equal(new[] { code }, TransportContractValidator.Validate(r));
	}

	[Theory]
	[InlineData("receipt", "hub_receipt_id_required")]
	[InlineData("finality", "response_finality_invalid")]
	[InlineData("state", "response_state_invalid")]
	[InlineData("schema", "result_schema_unsupported")]
	[InlineData("result", "result_required_for_completed")]
	[InlineData("rejected", "error_required_for_state")]
	public void MalformedResponseNamesTheBrokenRule(string broken, string code)
	{
		var r = Response();
		switch (broken)
		{
			case "receipt": r.HubReceiptId = ""; break;
			case "finality": r.IsFinal = false; break;
			case "state": r.State = "Completed"; break;
			case "schema": r.ResultSchema = TransportSchemasV2.InquirySubmitResult; break;
			// A JSON null result counts as missing for a completed response.
			case "result": r.Result = JValue.CreateNull(); break;
			// A rejected response needs an error, but neither a result nor a result schema.
			case "rejected": r.State = TransportStatesV2.Rejected; r.ResultSchema = null; r.Result = null; break;
		}
		// Contains, because one broken response field may produce more than one code.
		Assert.Contains(code, TransportContractValidator.Validate(r, TransportSchemasV2.OrderSubmitResult));
	}
}

public class TransportOperationCatalogTests
{
	[Fact]
	public void CatalogKnowsEveryOperationAndRefusesAnUnknownOne()
	{
		Assert.All(TransportOperationsV2.All, op => Assert.True(TransportOperationCatalogV2.TryGet(op, out var d) && d.Operation == op));
		// Equal counts plus the lookups above mean the catalog holds each operation once and
		// nothing more.
		Assert.Equal(TransportOperationsV2.All.Count, TransportOperationCatalogV2.ByOperation.Count);
		Assert.False(TransportOperationCatalogV2.TryGet("order.delete", out var none));
		Assert.Null(none);
	}
}
