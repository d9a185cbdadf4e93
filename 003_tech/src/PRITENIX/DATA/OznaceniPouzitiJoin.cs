/*
 * For one product key, builds label groups of type OznaceniItem, each holding the PouzitiItem rows
 * whose normalized PLODINA matches. The first pass folds the matching label records into one
 * cloned group per normalized PLODINA, merging duplicate labels field by field. The second pass
 * walks the usage rows in input order and attaches each row to its group; when no label exists for
 * that key, it synthesizes a group from the row. As a result, the output order follows each key's
 * first appearance among the usage rows, and labels with no matching usage rows never appear.
 * Input labels are not modified, but the returned groups hold the very same PouzitiItem instances
 * that were passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRITENIX.DATA
{
    internal static class OznaceniPouzitiJoin
    {
        /// <summary>
        /// Returns an empty list for a blank product key. Otherwise returns groups that each have
        /// at least one row and pass the product and PLODINA check applied at the end.
        /// </summary>
        internal static List<OznaceniItem> Build(
            string productKey,
            IReadOnlyList<OznaceniItem> oznaceni,
            IReadOnlyList<PouzitiItem> pouziti)
        {
            if (string.IsNullOrWhiteSpace(productKey))
            {
                return new List<OznaceniItem>();
            }

            // Ordinal comparison is enough here because NormalizePlodinaKey already lowercases the
            // keys and collapses their whitespace.
            Dictionary<string, OznaceniItem> groupsByCrop = new(StringComparer.Ordinal);

            foreach (OznaceniItem label in oznaceni)
            {
                if (!IsSameProduct(label.MDB_OZNACENI_KEYPRIPRAVEK, productKey))
                {
                    continue;
                }

                // A label whose PLODINA is null, empty or only whitespace normalizes to "" and is
                // skipped, so it can never anchor a group.
                string groupKey = NormalizePlodinaKey(label.MDB_OZNACENI_PLODINA);
                if (groupKey.Length == 0)
                {
                    continue;
                }

                // The first label seen for a key is cloned and becomes the group's base. Later
                // labels with the same key only fill blank identity fields and append new lines to
                // the other fields.
                if (!groupsByCrop.TryGetValue(groupKey, out OznaceniItem? group))
                {
                    group = CloneOznaceni(label);
                    groupsByCrop.Add(groupKey, group);
                }
                else
                {
                    MergeOznaceni(group, label);
                }
            }

            // This tracks which groups are already in results, so each group is added once even
            // when many rows share its key.
            Dictionary<string, OznaceniItem> attachmentsByCrop = new(StringComparer.Ordinal);
            // The capacity is an upper bound: there can never be more groups than usage rows.
            List<OznaceniItem> results = new(pouziti.Count);

            foreach (PouzitiItem use in pouziti)
            {
                if (!IsSameProduct(use.MDB_Sortiment_KeyPripravek, productKey))
                {
                    continue;
                }

                string attachmentKey = NormalizePlodinaKey(use.MDB_Pouziti_Plodina);
                if (attachmentKey.Length == 0)
                {
                    continue;
                }

                // Example: the rows "Wheat" and " wheat " both normalize to "wheat". The first row
                // creates or fetches the group and appends it to results; the second row finds the
                // group here and only adds itself.
                if (!attachmentsByCrop.TryGetValue(attachmentKey, out OznaceniItem? result))
                {
                    if (!groupsByCrop.TryGetValue(attachmentKey, out result))
                    {
                        result = CreateOznaceniGroupFromPouziti(productKey, use);
                    }

                    // This replaces the group's collection with a new one before the first row is
                    // added. MergeIdentityFromPouziti then fills any still-blank key, name or
                    // PLODINA from that first row.
                    result.PouzitiItems = new ObservableCollection<PouzitiItem>();
                    MergeIdentityFromPouziti(result, productKey, use);
                    attachmentsByCrop.Add(attachmentKey, result);
                    results.Add(result);
                }

                result.PouzitiItems.Add(use);
            }

            // A group is dropped if it has no rows, has a blank normalized PLODINA, or contains a
            // row whose product key or normalized PLODINA differs from the group's.
            results.RemoveAll(group => !SatisfiesInvariant(group, productKey));

            return results;
        }

        /// <summary>
        /// Splitting with a null separator array splits on any whitespace, and the empty pieces are
        /// discarded. Example: "  Ab \t  CD " -&gt; ["Ab","CD"] -&gt; "Ab CD" -&gt; "ab cd". Null
        /// or all-whitespace input gives "".
        /// </summary>
        internal static string NormalizePlodinaKey(string? plodina)
        {
            return string.Join(
                " ",
                (plodina ?? string.Empty).Split(
                    (char[]?)null,
                    StringSplitOptions.RemoveEmptyEntries))
                .ToLowerInvariant();
        }

        private static bool IsSameProduct(string? candidate, string productKey)
        {
            // Both sides are trimmed and compared ignoring case, so " abc" matches "ABC". A null
            // candidate stays null after ?.Trim() and never equals a non-null key.
            return string.Equals(candidate?.Trim(), productKey.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool SatisfiesInvariant(OznaceniItem group, string productKey)
        {
            if (group.PouzitiItems == null || group.PouzitiItems.Count == 0)
            {
                return false;
            }

            // The group's own PLODINA is normalized the same way as the row values, so the ordinal
            // comparison below compares like with like.
            string groupCrop = NormalizePlodinaKey(group.MDB_OZNACENI_PLODINA);
            return groupCrop.Length > 0 &&
                   group.PouzitiItems.All(use =>
                       IsSameProduct(use.MDB_Sortiment_KeyPripravek, productKey) &&
                       string.Equals(NormalizePlodinaKey(use.MDB_Pouziti_Plodina), groupCrop, StringComparison.Ordinal));
        }

        private static OznaceniItem CloneOznaceni(OznaceniItem source)
        {
            // The copy goes through the JSON constructor, so any null field in the source becomes
            // "" in the clone. The source's PouzitiItems is not copied; the clone gets a new empty
            // collection.
            OznaceniItem clone = new OznaceniItem(new OznaceniItemJSON
            {
                MDB_OZNACENI_KEYPRIPRAVEK = source.MDB_OZNACENI_KEYPRIPRAVEK,
                MDB_OZNACENI_NAZPRIPRU = source.MDB_OZNACENI_NAZPRIPRU,
                MDB_OZNACENI_PLODINA = source.MDB_OZNACENI_PLODINA,
                MDB_OZNACENI_OP1 = source.MDB_OZNACENI_OP1,
                MDB_OZNACENI_OP2 = source.MDB_OZNACENI_OP2,
                MDB_OZNACENI_POVRCH = source.MDB_OZNACENI_POVRCH,
                MDB_OZNACENI_SVAH1 = source.MDB_OZNACENI_SVAH1,
                MDB_OZNACENI_SVAH2 = source.MDB_OZNACENI_SVAH2,
                MDB_OZNACENI_OKRAJ1 = source.MDB_OZNACENI_OKRAJ1,
                MDB_OZNACENI_OKRAJ2 = source.MDB_OZNACENI_OKRAJ2,
                MDB_OZNACENI_VCELY = source.MDB_OZNACENI_VCELY,
                MDB_OZNACENI_POZEMEK = source.MDB_OZNACENI_POZEMEK
            });
            clone.PouzitiItems = new ObservableCollection<PouzitiItem>();
            return clone;
        }

        private static OznaceniItem CreateOznaceniGroupFromPouziti(string productKey, PouzitiItem use)
        {
            // A group built from a usage row has only a product key, name and PLODINA. All other
            // label fields are empty strings.
            var oznaceniItem = new OznaceniItem(new OznaceniItemJSON
            {
                MDB_OZNACENI_KEYPRIPRAVEK = productKey,
                MDB_OZNACENI_NAZPRIPRU = use.MDB_Pouziti_NazPriprU,
                MDB_OZNACENI_PLODINA = use.MDB_Pouziti_Plodina,
                MDB_OZNACENI_OP1 = string.Empty,
                MDB_OZNACENI_OP2 = string.Empty,
                MDB_OZNACENI_POVRCH = string.Empty,
                MDB_OZNACENI_SVAH1 = string.Empty,
                MDB_OZNACENI_SVAH2 = string.Empty,
                MDB_OZNACENI_OKRAJ1 = string.Empty,
                MDB_OZNACENI_OKRAJ2 = string.Empty,
                MDB_OZNACENI_VCELY = string.Empty,
                MDB_OZNACENI_POZEMEK = string.Empty
            });
            oznaceniItem.PouzitiItems = new ObservableCollection<PouzitiItem>();
            return oznaceniItem;
        }

        private static void MergeIdentityFromPouziti(OznaceniItem target, string productKey, PouzitiItem source)
        {
            // Identity fields keep their existing value and take the row's value only when the
            // current one is blank.
            target.MDB_OZNACENI_KEYPRIPRAVEK = MergeIdentityValue(target.MDB_OZNACENI_KEYPRIPRAVEK, productKey);
            target.MDB_OZNACENI_NAZPRIPRU = MergeIdentityValue(
                target.MDB_OZNACENI_NAZPRIPRU,
                source.MDB_Pouziti_NazPriprU);
            target.MDB_OZNACENI_PLODINA = MergeIdentityValue(
                target.MDB_OZNACENI_PLODINA,
                source.MDB_Pouziti_Plodina);
        }

        private static void MergeOznaceni(OznaceniItem target, OznaceniItem source)
        {
            // Identity fields keep the first non-blank value. The remaining fields gather every
            // distinct value through MergeRawValue.
            target.MDB_OZNACENI_KEYPRIPRAVEK =
                MergeIdentityValue(target.MDB_OZNACENI_KEYPRIPRAVEK, source.MDB_OZNACENI_KEYPRIPRAVEK);
            target.MDB_OZNACENI_NAZPRIPRU =
                MergeIdentityValue(target.MDB_OZNACENI_NAZPRIPRU, source.MDB_OZNACENI_NAZPRIPRU);
            target.MDB_OZNACENI_PLODINA =
                MergeIdentityValue(target.MDB_OZNACENI_PLODINA, source.MDB_OZNACENI_PLODINA);

            target.MDB_OZNACENI_OP1 = MergeRawValue(target.MDB_OZNACENI_OP1, source.MDB_OZNACENI_OP1);
            target.MDB_OZNACENI_OP2 = MergeRawValue(target.MDB_OZNACENI_OP2, source.MDB_OZNACENI_OP2);
            target.MDB_OZNACENI_POVRCH = MergeRawValue(target.MDB_OZNACENI_POVRCH, source.MDB_OZNACENI_POVRCH);
            target.MDB_OZNACENI_SVAH1 = MergeRawValue(target.MDB_OZNACENI_SVAH1, source.MDB_OZNACENI_SVAH1);
            target.MDB_OZNACENI_SVAH2 = MergeRawValue(target.MDB_OZNACENI_SVAH2, source.MDB_OZNACENI_SVAH2);
            target.MDB_OZNACENI_OKRAJ1 = MergeRawValue(target.MDB_OZNACENI_OKRAJ1, source.MDB_OZNACENI_OKRAJ1);
            target.MDB_OZNACENI_OKRAJ2 = MergeRawValue(target.MDB_OZNACENI_OKRAJ2, source.MDB_OZNACENI_OKRAJ2);
            target.MDB_OZNACENI_VCELY = MergeRawValue(target.MDB_OZNACENI_VCELY, source.MDB_OZNACENI_VCELY);
            target.MDB_OZNACENI_POZEMEK = MergeRawValue(target.MDB_OZNACENI_POZEMEK, source.MDB_OZNACENI_POZEMEK);
        }

        private static string MergeIdentityValue(string? currentValue, string? incomingValue)
        {
            // Example: ("", "X") -> "X", ("A", "B") -> "A", and (null, null) -> "".
            if (!string.IsNullOrWhiteSpace(currentValue))
            {
                return currentValue;
            }

            return incomingValue ?? string.Empty;
        }

        private static string MergeRawValue(string? currentValue, string? incomingValue)
        {
            // Cases: a blank current value takes the incoming one (or ""); a blank incoming value,
            // or one already present as a line, keeps the current value; anything else is appended
            // on a new line.
            if (string.IsNullOrWhiteSpace(currentValue))
            {
                return incomingValue ?? string.Empty;
            }

            if (string.IsNullOrWhiteSpace(incomingValue) ||
                ContainsRawValue(currentValue, incomingValue))
            {
                return currentValue;
            }

            // Example: "a " and " b" become "a" + Environment.NewLine + "b". Merging "B"
            // afterwards changes nothing, because ContainsRawValue finds the line "b" regardless
            // of case.
            return currentValue.TrimEnd() + Environment.NewLine + incomingValue.TrimStart();
        }

        private static bool ContainsRawValue(string currentValue, string incomingValue)
        {
            // Lines are found by splitting on '\n'. Trimming each line removes a trailing '\r', so
            // values joined with "\r\n" line breaks still match.
            string normalizedIncoming = incomingValue.Trim();
            int lineStart = 0;
            // The loop runs while lineStart <= Length, so a value ending in '\n' also checks a
            // final empty line. Substring(Length, 0) returns "" and does not throw.
            while (lineStart <= currentValue.Length)
            {
                int lineEnd = currentValue.IndexOf('\n', lineStart);
                // Example: for "a\r\nb", the first pass takes 'a' plus '\r' (length 2, trimmed to
                // "a"). The next pass starts at index 3 and takes the remaining "b" up to the end.
                int lineLength = lineEnd < 0 ? currentValue.Length - lineStart : lineEnd - lineStart;
                if (string.Equals(
                        currentValue.Substring(lineStart, lineLength).Trim(),
                        normalizedIncoming,
                        StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (lineEnd < 0)
                {
                    return false;
                }

                lineStart = lineEnd + 1;
            }

            return false;
        }
    }
}
