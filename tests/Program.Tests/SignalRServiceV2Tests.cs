using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;

namespace Program.Tests;

public sealed class SignalRServiceV2Tests(HubFixture hub) : IClassFixture<HubFixture>
{
	[Fact]
	public async Task ActivationByCodeOverV2LoadsTheUser()
	{
		await using var c = await HubClient.StartAsync(hub.Url, v2: true);
		Assert.True(c.Gd.IsConnectedToHub);

		// Mixed case again: codes are expected to match regardless of case over V2 as well.
		Assert.Equal(ResultEnum__OK_Error.OK, (await c.Hub.ActivateClientAsync_ByCode("marI")).Result);

		Assert.Equal(AppUserMode.basic_user, c.Gd.MOD_APLIKACE__AppUserMode);
		Assert.Equal("U2003", c.Gd.ACTIVE_UserItem?.USER_KEY);
		Assert.Equal("C1002", c.Gd.ACTIVE_CompanyItem?.COMPANY_KEY);
	}

	[Fact]
	public async Task OrderOverV2IsIdempotentByReferenceAndAChangedPayloadIsRefused()
	{
		await using var c = await HubClient.StartAsync(hub.Url, v2: true, code: "JANA");
		var queued = HubClient.Order();
		await c.Store.SaveOrderAsync(queued);
		await c.Hub.CheckForPendingOrdersAsync();
		Assert.Empty(await c.Store.LoadAsync<OBJEDNAVKAPOPTAVKA_SEND_State>(STOREDATA_DATATYPE.Orders));

		var order = HubClient.Order();
		var first = await c.Hub.SubmitAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Order, order);
		// The receipt of the first submission; the repeat must return the same one, showing the
		// hub answered from its record and did not create a second order.
		var receipt = c.Hub.LastResponseV2!.HubReceiptId;
		var repeated = await c.Hub.SubmitAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Order, order);

		Assert.Equal(ResultEnum__OK_Error.OK, repeated.Result);
		Assert.Equal(first.OkObject.DocumentNumber, repeated.OkObject.DocumentNumber);
		Assert.Equal(receipt, c.Hub.LastResponseV2!.HubReceiptId);

		// Same reference with a different payload. The client's own ledger already has a different
		// hash for it, so the submission is refused.
		order.OBJEDNAVKAPOPTAVKA_poznamka = "changed";
		Assert.Equal(ResultEnum__OK_Error.ERROR, (await c.Hub.SubmitAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Order, order)).Result);
		// a client with a fresh ledger reaches the hub, which refuses the changed payload too
		await using var other = await HubClient.StartAsync(hub.Url, v2: true, code: "JANA");
		var refused = await other.Hub.SubmitAsync(HubMethodType.FROM_CLIENT__FOR_HUB__Order, order);
		Assert.Equal(ResultEnum__OK_Error.ERROR, refused.Result);
		// The hub reports the conflict with the same code the client ledger uses.
		Assert.Equal("operation_id_conflict", other.Hub.LastResponseV2!.Error!.Code);
	}
}
