/*
 * A push token source reports its platform and whether it is supported, and fetches a token
 * asynchronously.
 */
namespace PRITENIX.Service
{
    public interface IPushTokenProvider
    {
        string Platform { get; }

        bool IsSupported { get; }

        Task<PushTokenResult> GetTokenAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Shares four member names with PushTokenState but none of their values (Unsupported is 3 here
    /// and 1 there), so converting between the two by int would mix states.
    /// </summary>
    public enum NotifyRegistrationState
    {
        Registered,
        AlreadyRegistered,
        NoIdentity,
        Unsupported,
        PermissionDenied,
        TokenPending,
        Error
    }

    public enum PushTokenState
    {
        Ready,
        Unsupported,
        PermissionDenied,
        TokenPending,
        Error
    }
}
