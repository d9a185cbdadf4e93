using PRITENIX.HUB;
using Welrovel.Transport.V2;

namespace Program.Tests;

public class TransportV2ClientPolicyTests
{
    [Fact]
    public void EveryLegacyMethodHasACatalogRoute()
    {
        // Range(11, 16) is 11 to 26: every legacy method must have exactly one route.
        Assert.Equal(Enumerable.Range(11, 16), TransportV2ClientPolicy.AllRoutes.Select(r => r.LegacyMethodType).Order());
        Assert.True(TransportV2ClientPolicy.TryGetRoute(14, out var order));
        Assert.Equal(("order.submit", true), (order.Operation, order.IsMutation));
        Assert.False(TransportV2ClientPolicy.TryGetRoute(10, out _));
    }

    [Theory]
    [InlineData(13, true)]
    [InlineData(21, true)]
    [InlineData(15, false)]
    public void OnlySubmitsAndChatMessagesReuseTheBusinessReference(int method, bool reused)
    {
        var reference = Guid.NewGuid();
        // For submits (13) and chat messages (21), the business reference becomes the operation
        // id, so a retry is recognised. Method 15 gets a different id.
        Assert.Equal(reused, TransportV2ClientPolicy.ResolveOperationId(method, reference) == reference);
    }

    /// <summary>
    /// The query string is dropped, a trailing /v1 is replaced, and a relative path keeps its own
    /// prefix.
    /// </summary>
    [Theory]
    [InlineData("http://127.0.0.1:64590/v1?x=1", "http://127.0.0.1:64590/signalr/v2/client")]
    [InlineData("https://hub.example/", "https://hub.example/signalr/v2/client")]
    [InlineData("/api/v1", "/api/signalr/v2/client")]
    public void ClientEndpointReplacesTheV1Path(string legacy, string expected) =>
        Assert.Equal(expected, TransportV2ClientPolicy.DeriveClientEndpoint(legacy));

    /// <summary>
    /// Terminal needs a settled state and IsFinal together; a non-final "completed" is not
    /// terminal.
    /// </summary>
    [Theory]
    [InlineData("completed", true, true)]
    [InlineData("rejected", true, true)]
    [InlineData("pending", true, false)]
    [InlineData("completed", false, false)]
    public void OnlyFinalSettledResponsesAreTerminal(string state, bool isFinal, bool terminal) =>
        Assert.Equal(terminal, TransportV2ClientPolicy.IsTerminalResponse(new ResponseEnvelopeV2 { State = state, IsFinal = isFinal }));
}
