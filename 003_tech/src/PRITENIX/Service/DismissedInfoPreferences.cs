/*
 * Keeps dismissed-info signatures in MAUI Preferences and can clear them all at once. Set also
 * records each key in a newline-separated registry preference, so ResetAll finds keys beyond the
 * fixed list and the generated numbered ones. Registry writes and the reset share one lock, so a
 * key registered during a reset lands either before the wipe or in the fresh registry after it.
 */
namespace PRITENIX.Service;

public static class DismissedInfoPreferences
{
    private static readonly object SyncRoot = new();
    private const string RegisteredKeysPreference = "welrovel.developer.dismissed-info-preference-keys";

    private static readonly string[] FixedPreferenceKeys =
    [
        "welrovel.packages.dismissed-info-signature",
        "welrovel.commodities.dismissed-info-signature",
        "welrovel.order-summary.dismissed-info-signature",
        "welrovel.faktury.dismissed-info-signature",
        "welrovel.objednavky.dismissed-info-signature",
        "welrovel.poptavky.dismissed-info-signature",
        "welrovel.contacts.dismissed-info-signature"
    ];

    public static void Set(string key, string signature)
    {
        Microsoft.Maui.Storage.Preferences.Default.Set(key, signature);
        RegisterKey(key);
    }

    /// <summary>
    /// The key stays in the registry; ResetAll later skips it because it is no longer stored.
    /// </summary>
    public static void Remove(string key)
    {
        Microsoft.Maui.Storage.Preferences.Default.Remove(key);
    }

    /// <summary>
    /// Counts only keys that were actually present, not all keys checked; the registry preference
    /// is removed too but is not counted.
    /// </summary>
    public static int ResetAll()
    {
        lock (SyncRoot)
        {
            var keys = GetKnownKeys();
            var removed = 0;

            foreach (var key in keys)
            {
                if (!Microsoft.Maui.Storage.Preferences.Default.ContainsKey(key))
                {
                    continue;
                }

                Microsoft.Maui.Storage.Preferences.Default.Remove(key);
                removed++;
            }

            Microsoft.Maui.Storage.Preferences.Default.Remove(RegisteredKeysPreference);
            return removed;
        }
    }

    private static void RegisterKey(string key)
    {
        // Blank keys are still stored by Set but are never registered.
        if (string.IsNullOrWhiteSpace(key))
        {
            return;
        }

        lock (SyncRoot)
        {
            var keys = LoadRegisteredKeys();
            if (!keys.Add(key))
            {
                return;
            }

            // Entries are sorted ordinally, e.g. registered b and a plus new c are saved as a, b,
            // c joined by newlines.
            Microsoft.Maui.Storage.Preferences.Default.Set(
                RegisteredKeysPreference,
                string.Join('\n', keys.Order(StringComparer.Ordinal)));
        }
    }

    private static HashSet<string> GetKnownKeys()
    {
        var keys = LoadRegisteredKeys();
        keys.UnionWith(FixedPreferenceKeys);

        // Ids 0 to 32 for both products and seeds add 66 candidate keys, whether or not they were
        // ever set.
        for (var carrierId = 0; carrierId < 33; carrierId++)
        {
            keys.Add($"welrovel.products.{carrierId}.dismissed-info-signature");
            keys.Add($"welrovel.seeds.{carrierId}.dismissed-info-signature");
        }

        return keys;
    }

    private static HashSet<string> LoadRegisteredKeys()
    {
        var value = Microsoft.Maui.Storage.Preferences.Default.Get(RegisteredKeysPreference, string.Empty);
        return value
            .Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            .ToHashSet(StringComparer.Ordinal);
    }
}
