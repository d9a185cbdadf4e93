/*
 * Models an app version number with four parts that can be parsed from text, ordered and printed
 * back. TryParse takes only a three-part string and fills the fourth part with zero. The
 * comparison operators all go through CompareTo, so they rank versions part by part.
 */
using System.Globalization;

namespace PRITENIX.AppUpdates;

/// <summary>
/// Four-part version MAJOR.MINOR.PATCH.REVISION, for example 1.1.0.12.
/// Parsed from MAJOR.MINOR.PATCH; the revision is then 0.
/// </summary>
public readonly record struct MobileAppVersion(
    int Major,
    int Minor,
    int Patch,
    int Revision)
    : IComparable<MobileAppVersion>
{
    /// Returns true when the string contains exactly three non-negative decimal integers separated by '.'.
    public static bool TryParse(string? value, out MobileAppVersion version)
    {
        version = default;
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        var parts = value.Trim().Split('.');
        if (parts.Length != 3)
        {
            return false;
        }

        // Four slots but only three parsed parts, so numbers[3] keeps its zero value and becomes
        // the revision.
        Span<int> numbers = stackalloc int[4];
        for (var index = 0; index < parts.Length; index++)
        {
            // NumberStyles.None rejects signs, spaces and separators, so "1.-2.3" and "1. 2.3"
            // fail, and a value above int.MaxValue fails too. An empty part such as in "1..3" is
            // rejected as well.
            if (parts[index].Length == 0 ||
                !int.TryParse(parts[index], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[index]))
            {
                return false;
            }
        }

        version = new MobileAppVersion(numbers[0], numbers[1], numbers[2], numbers[3]);
        return true;
    }

    /// Compares major, minor, patch and revision in that order.
    public int CompareTo(MobileAppVersion other)
    {
        // Each later part decides only on a tie in the earlier ones, so 1.10.0 ranks above 1.9.5
        // because 10 is greater than 9, whatever the patch.
        var comparison = Major.CompareTo(other.Major);
        if (comparison != 0)
        {
            return comparison;
        }

        comparison = Minor.CompareTo(other.Minor);
        if (comparison != 0)
        {
            return comparison;
        }

        comparison = Patch.CompareTo(other.Patch);
        return comparison != 0 ? comparison : Revision.CompareTo(other.Revision);
    }

    public string ToNormalizedString() =>
        Revision == 0 ? $"{Major}.{Minor}.{Patch}" : $"{Major}.{Minor}.{Patch}.{Revision}";

    public override string ToString() => ToNormalizedString();

    public static bool operator <(MobileAppVersion left, MobileAppVersion right) =>
        left.CompareTo(right) < 0;

    public static bool operator >(MobileAppVersion left, MobileAppVersion right) =>
        left.CompareTo(right) > 0;

    public static bool operator <=(MobileAppVersion left, MobileAppVersion right) =>
        left.CompareTo(right) <= 0;

    public static bool operator >=(MobileAppVersion left, MobileAppVersion right) =>
        left.CompareTo(right) >= 0;
}
