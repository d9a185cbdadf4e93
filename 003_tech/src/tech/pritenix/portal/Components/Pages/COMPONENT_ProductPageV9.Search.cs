/*
 * Filters the page's product list by the search text and publishes the matches as a new filtered
 * collection, resetting the mobile and desktop visible counts so paging starts again. The text is
 * lowercased and split into words. A product matches when its entry in _searchIndexByKatalog
 * contains every word. On WASM the matching runs in chunks of WasmChunkSize, awaiting
 * WaitNextFrameAsync after each chunk; elsewhere it runs inside Task.Run. A cancelled token or a
 * newer _searchSeq discards the result before it is stored.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using System.Linq; 
using System.Collections.Concurrent; 
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis; 
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using Microsoft.AspNetCore.Components.Web;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class COMPONENT_ProductPageV9<TPageState> : ProductFunctionsComponentWithUnitChange
    
        where TPageState : IPage_default_product_base
    {
        /// <summary>
        /// runSeq is compared with _searchSeq to drop stale runs; passing -1 turns that check off,
        /// so only the token can stop the run.
        /// </summary>
        private async Task ApplyFilterAsync(CancellationToken ct, int runSeq)
        {
            if (_PageState?.LIST_ProductItems == null)
                return;

            // Purge, aby se zobrazil kompletni seznam.
            if (_PageState!.SELECTED_ProductItem != null)
                _PageState!.SELECTED_ProductItem = null;

            // The ?? fallback gives an empty string when the chain yields null, which leads to the
            // empty-query branch below.
            var rawSearch = PRITENIX.U.RemoveDiacritics(_PageState?.SearchText)?.ToLowerInvariant() ?? "";
            // RemoveEmptyEntries means "red  lamp" gives ["red", "lamp"] with no empty word, so
            // extra spaces cannot match everything.
            var searchWords = rawSearch
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w.ToLowerInvariant())
                .ToArray();

            var source = _PageState.LIST_ProductItems;
            List<ProductItem> filtered;

            // An empty query copies the whole source without consulting the index, so products
            // missing from the index still show here.
            if (searchWords.Length == 0)
            {
                if (ct.IsCancellationRequested || runSeq != -1 && runSeq != _searchSeq)
                    return;

                _PageState.LIST_FilteredProductItems =
                    new ObservableCollection<ProductItem>(source);

                _mobileVisibleCount = MobileBatchSize;
                _desktopVisibleCount = DesktopBatchSize;
                await InvokeAsync(StateHasChanged);
                return;
            }

            // Na WASM je nejlepsi porad delat filtr po vetsich davkach s mezi-yieldem.
            // Task.Run pomaha hlavne na WebView/desktop, ne na browseru.
            if (IsWasm)
            {
                // The snapshot keeps indexing stable across the awaits between chunks.
                var src = source.ToList();
                // The capacity is only a starting size capped at 256; the list grows if more
                // products match.
                var tmp = new List<ProductItem>(Math.Min(src.Count, 256));

                for (int i = 0; i < src.Count; i += WasmChunkSize)
                {
                    if (ct.IsCancellationRequested)
                        return;

                    if (runSeq != -1 && runSeq != _searchSeq)
                        return;

                    // If WasmChunkSize were 300, 1000 products would be scanned as 0–299, 300–599,
                    // 600–899 and 900–999.
                    int max = Math.Min(i + WasmChunkSize, src.Count);
                    for (int j = i; j < max; j++)
                    {
                        var p = src[j];

                        // Products with no index entry never match a non-empty query.
                        if (!_searchIndexByKatalog.TryGetValue(p.Katalog, out var hay))
                            continue;

                        // Matching is AND across words and substring-based, so "lam" matches an
                        // entry containing "lamp".
                        bool ok = true;
                        for (int k = 0; k < searchWords.Length; k++)
                        {
                            if (!hay.Contains(searchWords[k]))
                            {
                                ok = false;
                                break;
                            }
                        }

                        if (ok)
                            tmp.Add(p);
                    }

                    await WaitNextFrameAsync();
                }

                filtered = tmp;
            }
            else
            {
                try
                {
                    // The token is passed to Task.Run and also checked for each product, so
                    // cancellation surfaces as OperationCanceledException and is caught below.
                    filtered = await Task.Run(() =>
                    {
                        return source.Where(p =>
                        {
                            ct.ThrowIfCancellationRequested();

                            return _searchIndexByKatalog.TryGetValue(p.Katalog, out var hay)
                                && searchWords.All(hay.Contains);
                        }).ToList();
                    }, ct);
                }
                catch (OperationCanceledException)
                {
                    // Nova klavesa - starsi search se zahazuje.
                    return;
                }
            }

            // This is re-checked after the await, so an older search that finishes late cannot
            // overwrite a newer result.
            if (ct.IsCancellationRequested || runSeq != -1 && runSeq != _searchSeq)
                return;

            _PageState.LIST_FilteredProductItems =
                new ObservableCollection<ProductItem>(filtered);

            _mobileVisibleCount = MobileBatchSize;
            _desktopVisibleCount = DesktopBatchSize;
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The numeric values are explicit, so int casts keep their meaning if members are
        /// reordered.
        /// </summary>
        private enum BlobKind
        {
            Unknown = 0,
            Pdf = 1,
            Zip = 2,
            JsonOrHtml = 3,
            Base64Text = 4,
            EncryptedIvCipher = 5
        }
    }
}
