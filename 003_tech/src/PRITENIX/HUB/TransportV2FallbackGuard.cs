namespace PRITENIX.HUB;

/// <summary>
/// Brání po ztrátě potvrzení dvakrát provést stejnou obchodní mutaci.
/// </summary>
internal sealed class TransportV2FallbackGuard
{
    /// <summary>
    /// Once set, it is never cleared, so no later path on this instance can fall back to V1.
    /// </summary>
    private bool _v2Owned;

    internal TransportV2FallbackGuard(bool alreadyV2Owned)
    {
        _v2Owned = alreadyV2Owned;
    }

    /// <summary>
    /// V1 fallback is allowed only while V2 has not taken ownership of the operation.
    /// </summary>
    internal bool CanUseV1 => !_v2Owned;

    internal void MarkV2Owned()
    {
        _v2Owned = true;
    }
}
