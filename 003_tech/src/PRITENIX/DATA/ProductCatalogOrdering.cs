/*
 * Sorts catalog lists into one fixed order for each list kind. Each method takes selector
 * functions, treats a null source as empty and null keys as empty strings, and ends with a
 * case-insensitive ordinal comparison of a stable key, so items with equal names still come out in
 * a repeatable order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PRITENIX.DATA;

/// <summary>
/// Jediný zdroj pravdy pro seznamové řazení katalogu, WOOSHRead i nákupních polí.
/// </summary>
public static class ProductCatalogOrdering
{
    /// <summary>
    /// Culture-aware and case-insensitive, so text sorts by Czech collation rules, not by code
    /// point.
    /// </summary>
    private static readonly StringComparer CzechTextComparer = StringComparer.Create(CultureInfo.GetCultureInfo("cs-CZ"), ignoreCase: true);

    public static List<T> Standard<T>(
        IEnumerable<T> source,
        Func<T, int> prioritySelector,
        Func<T, string> nameSelector,
        Func<T, string> stableKeySelector)
    {
        ArgumentNullException.ThrowIfNull(prioritySelector);
        ArgumentNullException.ThrowIfNull(nameSelector);
        ArgumentNullException.ThrowIfNull(stableKeySelector);

        // Priority is collapsed into three bands, so 2, 7 and -1 sort together after 0 and 1 and
        // are then ordered by name.
        return (source ?? Enumerable.Empty<T>())
            .OrderBy(item => PriorityBand(prioritySelector(item)))
            .ThenBy(item => nameSelector(item) ?? string.Empty, CzechTextComparer)
            .ThenBy(item => stableKeySelector(item) ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public static List<T> Packages<T>(
        IEnumerable<T> source,
        Func<T, int> prioritySelector,
        Func<T, string> packageNumberSelector,
        Func<T, string> stableKeySelector)
    {
        ArgumentNullException.ThrowIfNull(prioritySelector);
        ArgumentNullException.ThrowIfNull(packageNumberSelector);
        ArgumentNullException.ThrowIfNull(stableKeySelector);

        // Unlike Standard, the raw priority orders packages, so 2 sorts before 7.
        return (source ?? Enumerable.Empty<T>())
            .OrderBy(prioritySelector)
            .ThenBy(item => packageNumberSelector(item) ?? string.Empty, CzechTextComparer)
            .ThenBy(item => stableKeySelector(item) ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    public static List<T> Seeds<T>(
        IEnumerable<T> source,
        Func<T, string> cropSelector,
        Func<T, string> manufacturerSelector,
        Func<T, string> varietySelector,
        Func<T, string> stableKeySelector)
    {
        ArgumentNullException.ThrowIfNull(cropSelector);
        ArgumentNullException.ThrowIfNull(manufacturerSelector);
        ArgumentNullException.ThrowIfNull(varietySelector);
        ArgumentNullException.ThrowIfNull(stableKeySelector);

        // Seeds take no priority: crop first, then manufacturer, then variety.
        return (source ?? Enumerable.Empty<T>())
            .OrderBy(item => cropSelector(item) ?? string.Empty, CzechTextComparer)
            .ThenBy(item => manufacturerSelector(item) ?? string.Empty, CzechTextComparer)
            .ThenBy(item => varietySelector(item) ?? string.Empty, CzechTextComparer)
            .ThenBy(item => stableKeySelector(item) ?? string.Empty, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static int PriorityBand(int priority) => priority switch
    {
        0 => 0,
        1 => 1,
        _ => 2
    };
}
