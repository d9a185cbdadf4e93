using tech.pritenix.portal;

namespace Program.Tests;

[Collection("App")]
public class AppLinkTests
{
    public AppLinkTests() => MauiProgramTests.InstallEssentials();

    /// <summary>
    /// The scheme is matched without regard to case, and surrounding spaces and quotes are trimmed.
    /// A bare scheme without "://", an empty string and null are rejected.
    /// </summary>
    public static TheoryData<string?, bool> Links => new()
    {
        { "zalvovik://chat?threadId=abc&threadName=Objednávka", true },
        { "ZALVOVIKTEST://chat?threadId=abc", true },
        { PRITENIX.C.csActivationLink_PROSTREDI.Replace("{GUID}", "0f8fad5b-d9cb-469f-a165-70867728950e").Replace("{CODE}", "JANA"), true },
        { " \"zalvovik://activate?registrationCode=JANA\" ", true },
        { "https://example.com/chat?threadId=abc", false },
        { "zalvovik", false },
        { "", false },
        { null, false },
    };

    [Theory]
    [MemberData(nameof(Links))]
    public void OnlySupportedSchemesAreAccepted(string? link, bool accepted) => Assert.Equal(accepted, App.TryHandleAppLink(link));

    public static TheoryData<string, string, bool> Payloads => new()
    {
        { "deepLink", "zalvovik://chat?threadId=abc", true },
        { "URL", "zalvoviktest://chat?threadId=abc", true },
        { "threadId", "abc", true },
        { "ThreadId", "abc", true },
        { "link", "https://example.com", false },
        { "threadName", "bez vlákna", false },
    };

    [Theory]
    [MemberData(nameof(Payloads))]
    public void PushPayloadsBecomeAppLinks(string key, string value, bool accepted)
    {
        Assert.Equal(accepted, App.TryHandlePushNotificationPayload(new Dictionary<string, string> { [key] = value }));
        // A null payload is rejected in every case.
        Assert.False(App.TryHandlePushNotificationPayload(null));
    }
}
