/*
 * Turns chat message IDs into one canonical form, a 32-digit lowercase hex GUID with no hyphens,
 * and builds the UI and transport forms from it. TryNormalize does the shared work. ToUiId throws
 * on input it rejects, NormalizeForTransport swaps that input for a fresh ID, and AreEquivalent
 * compares the normalized forms.
 */
namespace PRITENIX.HUB;

public static class ChatMessageIdPolicy
{
    private const string LegacyPrefix = "m_";
    private const string UiPrefix = "msg_";

    public static string CreateNewId()
        => Guid.NewGuid().ToString("N");

    public static string ToUiId(string value)
    {
        if (!TryNormalize(value, out var guid))
            throw new ArgumentException("Chat message ID must be a non-empty GUID.", nameof(value));

        return UiPrefix + guid;
    }

    public static string NormalizeForTransport(string value)
    {
        // Invalid or empty input is not an error here: the caller gets a newly generated ID
        // instead.
        if (!TryNormalize(value, out var guid))
            return CreateNewId();

        return guid;
    }

    public static bool TryNormalize(string value, out string normalized)
    {
        normalized = string.Empty;

        if (string.IsNullOrWhiteSpace(value))
            return false;

        var candidate = value.Trim();
        // The prefix check ignores case, so "M_" is stripped too. The "msg_" prefix added by
        // ToUiId is not stripped, so a UI ID fails here.
        if (candidate.StartsWith(LegacyPrefix, StringComparison.OrdinalIgnoreCase))
            candidate = candidate[LegacyPrefix.Length..];

        // Guid.TryParse accepts hyphenated, braced and plain formats. An all-zero GUID is rejected
        // like an unparsable one.
        if (!Guid.TryParse(candidate, out var guid) || guid == Guid.Empty)
            return false;

        normalized = guid.ToString("N");
        return true;
    }

    public static bool AreEquivalent(string left, string right)
    {
        if (string.IsNullOrWhiteSpace(left) || string.IsNullOrWhiteSpace(right))
            return false;

        // Identical strings match at once, even when they are not GUIDs.
        if (string.Equals(left, right, StringComparison.Ordinal))
            return true;

        return TryNormalize(left, out var leftNormalized)
            && TryNormalize(right, out var rightNormalized)
            && string.Equals(leftNormalized, rightNormalized, StringComparison.Ordinal);
    }
}
