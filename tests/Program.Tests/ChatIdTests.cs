using PRITENIX.HUB;

namespace Program.Tests;

public class ChatIdTests
{
    /// <summary>
    /// Normalized form: these 32 hex digits without dashes, lower case.
    /// </summary>
    private const string Id = "0f8fad5b-d9cb-469f-a165-70867728950e";

    /// <summary>
    /// Plain, "m_"-prefixed and braced upper-case ids are accepted. The UI's "msg_" prefix, the
    /// all-zero id and blanks are refused, and then the output is "".
    /// </summary>
    [Theory]
    [InlineData(Id, true)]
    [InlineData("m_" + Id, true)]
    [InlineData("{0F8FAD5B-D9CB-469F-A165-70867728950E}", true)]
    [InlineData("msg_" + Id, false)]
    [InlineData("00000000-0000-0000-0000-000000000000", false)]
    [InlineData(" ", false)]
    public void MessageIdsNormalizeToPlainGuid(string value, bool ok)
    {
        Assert.Equal(ok, ChatMessageIdPolicy.TryNormalize(value, out var normalized));
        Assert.Equal(ok ? Id.Replace("-", "") : "", normalized);
    }

    [Fact]
    public void UiIdIsEquivalentOnlyAfterTransportNormalization()
    {
        // The UI id is "msg_" plus the 32 digits.
        Assert.Equal("msg_" + Id.Replace("-", ""), ChatMessageIdPolicy.ToUiId("m_" + Id));
        Assert.True(ChatMessageIdPolicy.AreEquivalent("m_" + Id, Id.ToUpperInvariant()));
        // Transport normalization does not strip "msg_", so a UI id must be mapped back before it
        // is sent.
        Assert.NotEqual(Id.Replace("-", ""), ChatMessageIdPolicy.NormalizeForTransport("msg_" + Id));
    }

    /// <summary>
    /// The document part may be percent-encoded ("X%2F1" → "X/1"), and ":" works as a separator as
    /// well as "_".
    /// </summary>
    [Theory]
    [InlineData("doc_pop_7_X%2F1", "pop", 7, "X/1")]
    [InlineData("doc:obj:12:A_1", "obj", 12, "A_1")]
    public void ThreadKeysParse(string key, string type, int company, string document)
    {
        Assert.True(ChatThreadKeyHelper.TryParse(key, out var t, out var c, out var d));
        Assert.Equal((type, company, document), (t, c, d));
    }

    [Fact]
    public void DocumentThreadKeyRoundTrips()
    {
        var key = ChatThreadKeyHelper.ForObjednavka(12, "OBJ_2024/5");
        Assert.True(ChatThreadKeyHelper.TryParse(key, out var type, out var company, out var document));
        Assert.Equal(("obj", 12, "OBJ_2024/5"), (type, company, document));
        // A non-numeric company part is refused.
        Assert.False(ChatThreadKeyHelper.TryParse("doc_obj_x_1", out _, out _, out _));
    }
}
