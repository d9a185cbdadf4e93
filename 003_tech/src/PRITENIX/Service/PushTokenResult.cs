/*
 * Describes the outcome of obtaining a push notification token, built through static factories
 * that pair each PushTokenState with its fields.
 */
#nullable enable

namespace PRITENIX.Service;

public sealed record PushTokenResult(
    PushTokenState State,
    string Platform,
    string Reason,
    string? Token = null,
    Exception? Exception = null)
{
    /// <summary>
    /// Only Ready carries a token; Ready and Unsupported use fixed reason codes, while the other
    /// factories take the caller's reason.
    /// </summary>
    public static PushTokenResult Ready(string platform, string token) =>
        new(PushTokenState.Ready, platform, "token_ready", token);

    public static PushTokenResult Unsupported(string platform) =>
        new(PushTokenState.Unsupported, platform, "platform_not_supported");

    public static PushTokenResult PermissionDenied(string platform, string reason) =>
        new(PushTokenState.PermissionDenied, platform, reason);

    public static PushTokenResult Pending(string platform, string reason) =>
        new(PushTokenState.TokenPending, platform, reason);

    /// <summary>
    /// Error is the only factory that requires an exception.
    /// </summary>
    public static PushTokenResult Error(string platform, string reason, Exception exception) =>
        new(PushTokenState.Error, platform, reason, Exception: exception);
}
