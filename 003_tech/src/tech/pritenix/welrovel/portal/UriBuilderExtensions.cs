/*
 * Sets or replaces one query parameter on a UriBuilder and returns the same builder for chaining.
 * The existing query is parsed, the key is overwritten, and the query is rebuilt with keys and
 * values escaped.
 */
using System;

namespace tech.pritenix.welrovel.portal;

public static class UriBuilderExtensions
{
    public static UriBuilder SetQueryParameter(
        this UriBuilder uriBuilder,
        string key,
        string value)
    {
        if (uriBuilder is null)
        {
            throw new ArgumentNullException(nameof(uriBuilder));
        }

        if (key is null)
        {
            throw new ArgumentNullException(nameof(key));
        }

        var nvc = System.Web.HttpUtility.ParseQueryString(uriBuilder.Query ?? string.Empty);

        // Entries without a key are dropped, and a repeated key collapses to one comma-joined
        // value, so "a=1&a=2" comes back as "a=1%2C2".
        var parameters = nvc.AllKeys
            .Where(k => !string.IsNullOrEmpty(k))
            .ToDictionary(k => k!, k => nvc[k] ?? string.Empty, StringComparer.Ordinal);

        parameters[key] = value ?? string.Empty;

        var newQuery = string.Join(
            "&",
            parameters.Select(kv =>
                $"{Uri.EscapeDataString(kv.Key)}={Uri.EscapeDataString(kv.Value)}"));

        uriBuilder.Query = newQuery;
        return uriBuilder;
    }
}
