/*
 * Removes repeated catalog numbers from a caller's list in place and returns how many items went.
 * When any did, it sends one Sentry message whose scope carries the count and the sorted affected
 * catalogs. The linear variant keeps the first occurrence of each numeric key, trimmed and checked
 * by TryNormalizeCatalogKey. The other walks backward and keeps the last occurrence of any
 * non-blank trimmed key, ignoring case. In both, items without a usable key are never removed, and
 * lists of zero or one item return 0 untouched.
 */
using Sentry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace tech.pritenix.welrovel.portal;

public static class DedupHelpers
{
    /// <summary>
    /// Makes a single forward pass: items whose key fails normalization and first sightings go to
    /// kept, and later sightings are counted per key. Example: catalogs "012", " 012", "A1", "012"
    /// give keys 012, 012, none, 012, so kept is "012", "A1" and 2 is returned.
    /// </summary>
    public static int RemoveDuplicatesByCatalog_LINEAR<T>(IList<T> items, Func<T, string> catalogSelector, Func<T, string>? idSelector = null, int? expectedLength = null)
    {
        if (items == null || items.Count <= 1) return 0;
        var seen = new HashSet<string>(StringComparer.Ordinal);
        var removedByCatalog = new Dictionary<string, int>(StringComparer.Ordinal);
        var kept = new List<T>(items.Count);
        var removed = 0;
        foreach (var item in items)
        {
            if (!TryNormalizeCatalogKey(catalogSelector(item), expectedLength, out var key))
            {
                kept.Add(item);
                continue;
            }
            if (seen.Add(key))
            {
                kept.Add(item);
                continue;
            }
            removed++;
            removedByCatalog[key] = removedByCatalog.TryGetValue(key, out var current) ? current + 1 : 1;
        }
        if (removed <= 0) return 0;
        // The list is rewritten only after the pass, so the caller's instance stays the same; a
        // List<T> gets a bulk copy, and other IList<T> types are refilled one by one.
        if (items is List<T> list)
        {
            list.Clear();
            list.AddRange(kept);
        }
        else
        {
            items.Clear();
            foreach (var value in kept) items.Add(value);
        }
        // PushScope limits the tags and extras set here to this capture, so they do not stick to
        // later events.
        using (SentrySdk.PushScope())
        {
            SentrySdk.ConfigureScope(scope =>
           {
               scope.Level = SentryLevel.Warning;
               scope.SetTag("module", "ProductDedup");
               scope.SetTag("policy", "keep_first_nonempty_numeric");
               if (expectedLength.HasValue) scope.SetExtra("expected_length", expectedLength.Value);
               scope.SetExtra("duplicates_total_removed", removed);
               scope.SetExtra("affected_catalogs_count", removedByCatalog.Count);
               scope.SetExtra("affected_catalogs", string.Join(", ", removedByCatalog.Keys.OrderBy(k => k)));
           });
            SentrySdk.CaptureMessage("Duplicates by catalog number removed.", SentryLevel.Info);
        }
        return removed;
    }

    /// <summary>
    /// Accepts only ASCII digits 0-9 after trimming, plus an exact length when one is given: "
    /// 00123 " with length 5 yields "00123", while length 6 or the input "12a" fails.
    /// </summary>
    private static bool TryNormalizeCatalogKey(string? raw, int? expectedLength, out string key)
    {
        key = string.Empty;
        if (string.IsNullOrWhiteSpace(raw)) return false;
        var normalized = raw.Trim();
        for (var i = 0; i < normalized.Length; i++)
        {
            var c = normalized[i];
            if (c < '0' || c > '9') return false;
        }
        if (expectedLength.HasValue && normalized.Length != expectedLength.Value) return false;
        key = normalized;
        return true;
    }
    public static int RemoveDuplicatesByCatalog<T>(
     IList<T> items,
     Func<T, string> catalogSelector,
     Func<T, string>? idSelector = null)
    {
        if (items == null || items.Count <= 1) return 0;

        var comparer = StringComparer.OrdinalIgnoreCase;
        var seen = new HashSet<string>(comparer);
        var removedByCatalog = new Dictionary<string, List<T>>(comparer);

        // Walking from the end keeps RemoveAt from shifting items not yet visited, and it means
        // the last copy of a key survives: "ab", "AB", " ab" leaves only " ab" and returns 2.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            var item = items[i];
            var catalog = catalogSelector(item);

            var c = string.IsNullOrWhiteSpace(catalog) ? null : catalog.Trim();
            if (c is null) continue;

            if (!seen.Add(c))
            {
                if (!removedByCatalog.TryGetValue(c, out var list))
                {
                    list = new List<T>();
                    removedByCatalog[c] = list;
                }
                list.Add(item);
                items.RemoveAt(i);
            }
        }

        // The total is summed from the per-catalog lists of removed items, which also supply the
        // logged keys.
        var removedCount = removedByCatalog.Sum(kv => kv.Value.Count);

        if (removedCount > 0)
        {
            using (SentrySdk.PushScope())
            {
                SentrySdk.ConfigureScope(scope =>
                {
                    scope.Level = SentryLevel.Warning;
                    scope.SetTag("module", "ProductDedup");
                    scope.SetTag("reason", "duplicate_catalog_number");

                    scope.SetExtra("duplicates_total_removed", removedCount);
                    scope.SetExtra("affected_catalogs_count", removedByCatalog.Count);

                    scope.SetExtra("affected_catalogs",
                                   string.Join(", ", removedByCatalog.Keys.OrderBy(k => k)));
                });

                SentrySdk.CaptureMessage("Duplicates by catalog number detected and removed.",
                                         SentryLevel.Info);
            }
        }

        return removedCount;
    }
}
