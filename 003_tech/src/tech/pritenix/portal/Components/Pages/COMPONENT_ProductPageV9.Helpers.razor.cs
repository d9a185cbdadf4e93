/*
 * Supports a product list page: it fetches and decodes attached files, builds lowercase search
 * text per catalogue number, formats regulatory-label chips and pack sizes, and does quantity and
 * unit arithmetic. LoadPreviewAsync caches data URLs under a composite file name that
 * DecryptAndExtractFileAsync and GetPreviewDataUrl_WINAPP build the same way. In the browser,
 * decryption depends on the JS module that OnAfterRenderAsync imports on first render. If that
 * import failed, decryption stops with a toast. Unit choices are stored per catalogue key in
 * _selectedUnitByKatalog, and the grid is refreshed so that it shows them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Syncfusion.Blazor.Grids;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_ProductPageV9<TPageState> : ProductFunctionsComponentWithUnitChange, IDisposable
    where TPageState : IPage_default_product_base

{
    /// <summary>
    /// Classifies the downloaded bytes and returns the plain file. A ZIP gives its first entry and
    /// a PDF comes back as is. Base64 text is decoded and classified again, and anything still
    /// unrecognised goes to the JS AES-CBC decryptor. Every failure shows a toast and returns null,
    /// and outside the browser the result is always null.
    /// </summary>
    private async Task<byte[]?> DecryptAndExtractFileAsync(FileItem fileItem)
    {
        if (fileItem == null) return null;

        // Example: FileType "ETIKE", OriginalName "a.pdf", Sequence 1, MD5Content "abc" give
        // "ETIKE_a.pdf_1_abc". The same pattern serves as the download name and as the PreviewUrls
        // key, so all three places must change together.
        string sUniqueFileName = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";

        if (OperatingSystem.IsBrowser())
        {
            // bytes přímo do .NET (původní flow)
            var dataBytes = await DownloadFileBytes_WasmAsync(sUniqueFileName);

            // null pokud nic
            if (dataBytes == null || dataBytes.Length == 0)
                return null;

            // --- Pokud už to je PDF/ZIP, netahalo JS dešifr (není co) ---
            var kind = DetectKind(dataBytes);

            if (kind == BlobKind.Zip)
                return UnzipFirstEntry_NoCrypto(dataBytes);

            if (kind == BlobKind.Pdf)
                return dataBytes;

            // --- Pokud je to "text", může to být base64 bez vnějšího HTML/JSON obalu ---
            if (kind == BlobKind.Base64Text)
            {
                try
                {
                    // The bytes are read as UTF-8 text and base64-decoded, and invalid base64
                    // lands in the catch. If the decoded bytes are neither ZIP nor PDF, they
                    // replace dataBytes. Because kind is still Base64Text, they then fall into the
                    // decryption branch below.
                    var decoded = Convert.FromBase64String(Encoding.UTF8.GetString(dataBytes));

                    var decodedKind = DetectKind(decoded);
                    if (decodedKind == BlobKind.Zip) return UnzipFirstEntry_NoCrypto(decoded);
                    if (decodedKind == BlobKind.Pdf) return decoded;

                    // nebo to je pořád šifrované (blob)
                    dataBytes = decoded;
                }
                catch
                {
                    _toastService.ShowToast("Chyba", "Nepodařilo se dekódovat base64 data.");
                    return null;
                }
            }

            if (kind == BlobKind.Base64Text || kind == BlobKind.EncryptedIvCipher)
            {
                // --- jinak pokračuj dešifrem (AES CBC) ---
                if (_cryptoJs == null)
                {
                    _toastService.ShowToast("Chyba", "Crypto modul není načten.");
                    return null;
                }

                byte[] keyBytes;
                // The key comes from the SHA256 field read as hex, so 64 hex characters give the
                // 32 bytes that AES-256 needs.
                try { keyBytes = HexToBytes_NoCrypto(fileItem.SHA256); }
                catch
                {
                    _toastService.ShowToast("Chyba", "Klíč není platný hex / nemá 32 B.");
                    return null;
                }

                if (keyBytes.Length != 32)
                {
                    _toastService.ShowToast("Chyba", "Klíč musí mít 32 B (AES-256).");
                    return null;
                }

                // The key handed to JS is re-encoded from the parsed bytes rather than taken from
                // the raw field text.
                var keyHex = ToCanonicalHex(keyBytes);

                IJSStreamReference? streamRef;
                try
                {
                    // The JS function gets the cipher bytes and the hex key and answers with a
                    // stream reference, so large results are not marshalled as one JS value.
                    streamRef = await _cryptoJs.InvokeAsync<IJSStreamReference>(
                        "decryptAesCbcPkcs7ToBlob",
                        dataBytes,
                        keyHex);
                }
                catch (JSException ex)
                {
                    _toastService.ShowToast("Chyba", "Dešifrování v prohlížeči selhalo: " + ex.Message);
                    return null;
                }

                // The read limit is 200 × 1024 × 1024 = 209,715,200 bytes, and a larger decrypted
                // stream makes the read throw.
                await using var decStream = await streamRef.OpenReadStreamAsync(200L * 1024 * 1024);
                using var msDec = new MemoryStream();
                await decStream.CopyToAsync(msDec);
                var decryptedBytes = msDec.ToArray();

                // po dešifru může být ZIP
                if (DetectKind(decryptedBytes) == BlobKind.Zip)
                    return UnzipFirstEntry_NoCrypto(decryptedBytes);

                // Decrypted output that is not a ZIP is returned as it is, for example a PDF or an
                // image.
                return decryptedBytes;
            }
            else if (kind == BlobKind.JsonOrHtml)
            {
                _toastService.ShowToast("Chyba", "Server vrátil HTML/JSON místo souboru.");
                return null;
            }
            else
            {
                // Any other classification is passed through unchanged, without decryption.
                return dataBytes;
            }

        }
        else
        {
            // --- Windows (MAUI/WinUI) ---
            return null;
        }
    }

    /// <summary>
    /// Reuses the local copy in the files directory when it exists and otherwise downloads it with
    /// an MD5 check. It then decrypts with the hex key from SHA256, unzips, and wraps the result in
    /// a base64 data URL. Exceptions from decryption or unzipping are not caught here and reach the
    /// caller.
    /// </summary>
    private async Task<string> GetPreviewDataUrl_WINAPP(FileItem fileItem)
    {
        if (fileItem == null) return string.Empty;

        string folderZAPIS = _pathService.getFILESDirectory();
        string baseName = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";
        string path = Path.Combine(folderZAPIS, baseName);

        // An existing file is used without checking its MD5 again.
        if (!File.Exists(path))
        {
            var r = await _globalData.DownloadFileFromWeb_WITHMD5_2_Async(baseName, path, fileItem.MD5Content);
            if (r.Result == ResultEnum__OK_Error.ERROR)
            {
                _toastService.ShowToast("Chyba", "Nepovedlo se získat soubor, zkuste to později!");
                return string.Empty;
            }
        }

        var dataBytes = await File.ReadAllBytesAsync(path);

        var keyBytes = PRITENIX.U.HexStringToBytes(fileItem.SHA256);
        string b64 = Convert.ToBase64String(PRITENIX.U.UnzipArchive(PRITENIX.U.DecryptBytes_AES256(dataBytes, keyBytes!)));

        // Only FileType "ETIKE" is labelled as a PDF, and every other type is announced as JPEG.
        string mimeType = fileItem.FileType == "ETIKE" ? "application/pdf" : "image/jpeg";
        string url = $"data:{mimeType};base64,{b64}";

        return url;
    }

    /// <summary>
    /// Fills PreviewUrls lazily, once per file.
    /// </summary>
    private async Task LoadPreviewAsync(FileItem? fileItem)
    {
        if (fileItem == null) return;

        string sWebKey = $"{fileItem.FileType}_{fileItem.OriginalName}_{fileItem.Sequence}_{fileItem.MD5Content}";

        if (PreviewUrls.ContainsKey(sWebKey)) return;

        // The empty placeholder is set before the await, so a second call for the same file during
        // loading returns at the ContainsKey check. On failure the key is removed, so a later call
        // tries again.
        PreviewUrls[sWebKey] = "";

        string s = await GetPreviewDataUrl(fileItem);
        if (!string.IsNullOrEmpty(s)) PreviewUrls[sWebKey] = s;
        else PreviewUrls.Remove(sWebKey);

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Gives values such as 1.2345 → "1.23s" for CSS delays. The number is formatted with the
    /// current culture, so the decimal separator may be a comma.
    /// </summary>
    private string RandomDelay()
    {
        // náhodné zpoždění od 0 do 2,5s
        var delay = _rnd.NextDouble() * 2.5;
        return $"{delay:F2}s";
    }

    /// <summary>
    /// Imports the crypto module only on the first render. On every render it also checks whether
    /// the search box still needs its one-time focus.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // --- načti crypto.js jednou při startu ---
            // Pozn.: musí sedět relativní cesta podle toho, kde je soubor v projektu.
            // U Blazor WASM (Host/Standalone) je typicky pod wwwroot, tedy:
            //   /scripts/crypto.js
            // A tady pak:
            //   ./scripts/crypto.js
            try
            {
                _cryptoJs = await _JSRuntime.InvokeAsync<IJSObjectReference>("import", "./scripts/crypto.js?v=4");
            }
            catch
            {
                // Nechceme spadnout jen proto, že JS nejde načíst – preview pak jen nepůjde.
                _cryptoJs = null;
            }
        }

        // The focus waits for the first render after loading ends, and it is skipped in the mobile
        // catalogue. The flag is set before the JS call, so a failing call is not retried.
        if (!IsLoading && !_searchFocusedOnce && !IsMobileCatalog)
        {
            _searchFocusedOnce = true;
            await _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId);
        }
    }

    /// <summary>
    /// Unlike the automatic focus, this focuses the search box unconditionally on each call.
    /// </summary>
    public Task FocusSearchAsync()
        => _JSRuntime.InvokeVoidAsync("focusElementById", SearchBoxId).AsTask();

    // ========= INDEX =========
    private static bool IsWasm => OperatingSystem.IsBrowser();

    /// <summary>
    /// In the browser this awaits the JS "waitNextFrame" call, and it falls back to Task.Yield if
    /// that call throws. Elsewhere it only yields.
    /// </summary>
    private async ValueTask WaitNextFrameAsync()
    {
        // Windows/MAUI: JS neřešíme.
        if (!IsWasm)
        {
            await Task.Yield();
            return;
        }

        // WASM: 1× RAF, pak fallback
        try { await _JSRuntime.InvokeVoidAsync("waitNextFrame"); }
        catch { await Task.Yield(); }
    }

    /// <summary>
    /// Calls JS "waitIdle" with the timeout (16 by default) directly, with no platform check and no
    /// fallback, so JS errors reach the caller.
    /// </summary>
    private ValueTask WaitIdleAsync(int timeout = 16)
    {
        return _JSRuntime.InvokeVoidAsync("waitIdle", timeout);
    }

    /// <summary>
    /// Builds a smaller index from name, maker, catalogue, biological function and active
    /// substance. ToDictionary throws ArgumentException if two products share a Katalog, because
    /// there is no DistinctBy here.
    /// </summary>
    private void BuildSearchIndexBasic(IEnumerable<ProductItem> items)
    {
        _searchIndexByKatalog = (items ?? Enumerable.Empty<ProductItem>())
            .Where(p => p != null && !string.IsNullOrWhiteSpace(p.Katalog))
            .ToDictionary(
                p => p.Katalog!,
                p =>
                {
                    // Empty parts still add separators. Pripravek "A", Katalog "K1" and all other
                    // parts null give "A  K1  ", which matters for any exact-phrase search.
                    string basic = string.Join(' ',
                        p?.Pripravek ?? "",
                        p?.VyrobceItem?.Name ?? "",
                        p?.Katalog ?? "",
                        p?.BiologickaFunkcePlnyText ?? "",
                        p?.UcinnaLatkaPlnyText ?? ""
                   );

                    return PRITENIX.U.RemoveDiacritics(basic).ToLowerInvariant();
                }
            );
    }

    private void BuildSearchIndex(IEnumerable<ProductItem> items)
    {
        // DistinctBy keeps the first product for each Katalog, so duplicates are dropped instead
        // of throwing.
        _searchIndexByKatalog = (items ?? Enumerable.Empty<ProductItem>())
            .Where(p => p != null && !string.IsNullOrWhiteSpace(p.Katalog))
            .DistinctBy(p => p.Katalog)
            .ToDictionary(
                p => p.Katalog!,
                p =>
                {
                    string basic = string.Join(' ',
                        p?.Pripravek ?? "",
                        p?.VyrobceItem?.Name ?? "",
                        p?.Katalog ?? "",
                        p?.FormaItem?.Name ?? "",
                        p?.Baleni ?? "",
                        p?.Dostupnost ?? "",
                        p?.BiologickaFunkcePlnyText ?? "",
                        p?.UcinnaLatkaPlnyText ?? "",
                        p?.DrzitelPovoleniItem?.Name ?? "");

                    // Adds the text of every usage row of the product, or nothing when the list is
                    // null.
                    string pouziti = p?.PouzitiItems != null
                        ? string.Join(' ', p.PouzitiItems.Select(pi => string.Join(' ',
                            pi.MDB_Pouziti_NazPriprU ?? "",
                            pi.MDB_Pouziti_Plodina ?? "",
                            pi.MDB_Pouziti_SkodCin ?? "",
                            pi.MDB_Pouziti_Davkovani ?? "",
                            pi.MDB_Pouziti_OchrLh ?? "",
                            pi.MDB_Pouziti_Poznamka ?? "")))
                        : "";

                    // Adds the text of each labelling row together with that row's own usage rows,
                    // so usage text can appear twice in one entry.
                    string oz = p?.OznaceniItems != null
                        ? string.Join(' ', p.OznaceniItems.Select(oz => string.Join(' ',
                            oz.MDB_OZNACENI_NAZPRIPRU ?? "",
                            oz.MDB_OZNACENI_PLODINA ?? "",
                            oz.MDB_OZNACENI_OP1 ?? "",
                            oz.MDB_OZNACENI_OP2 ?? "",
                            oz.MDB_OZNACENI_POVRCH ?? "",
                            oz.MDB_OZNACENI_SVAH1 ?? "",
                            oz.MDB_OZNACENI_SVAH2 ?? "",
                            oz.MDB_OZNACENI_OKRAJ1 ?? "",
                            oz.MDB_OZNACENI_OKRAJ2 ?? "",
                            oz.MDB_OZNACENI_VCELY ?? "",
                            oz.MDB_OZNACENI_POZEMEK ?? "",
                            oz.PouzitiItems != null
                                        ? string.Join(' ', oz.PouzitiItems.Select(pi => string.Join(' ',
                                                                                                pi.MDB_Pouziti_NazPriprU ?? "",
                                                                                                pi.MDB_Pouziti_Plodina ?? "",
                                                                                                pi.MDB_Pouziti_SkodCin ?? "",
                                                                                                pi.MDB_Pouziti_Davkovani ?? "",
                                                                                                pi.MDB_Pouziti_OchrLh ?? "",
                                                                                                pi.MDB_Pouziti_Poznamka ?? "")))
                                        : "")))
                        : "";

                    // The whole entry is flattened and lowercased with the invariant culture, and
                    // the search input must be treated the same way to match.
                    string fullRaw = string.Join(' ', basic, pouziti, oz);
                    return PRITENIX.U.RemoveDiacritics(fullRaw).ToLowerInvariant();
                }
            );
    }

    private bool ShowAkceColumn => _globalData.HasAkcniCeny;

    /// <summary>
    /// Has1 to Has5 test the same fields that ChipVal1 to ChipVal5 print. Has1 is true when either
    /// OP1 or OP2 has text, and Has3 covers SVAH, OKRAJ1 and OKRAJ2.
    /// </summary>
    private static bool Has1(OznaceniItem it) => it != null && (!string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OP1) || !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OP2));
    private static bool Has2(OznaceniItem it) => it != null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_POVRCH);
    private static bool Has3A(OznaceniItem it) => it != null && (!string.IsNullOrWhiteSpace(it.MDB_OZNACENI_SVAH1) || !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_SVAH2));
    private static bool Has3B(OznaceniItem it) => it != null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OKRAJ1);
    private static bool Has3C(OznaceniItem it) => it != null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_OKRAJ2);
    private static bool Has3(OznaceniItem it) => Has3A(it) || Has3B(it) || Has3C(it);
    private static bool Has4(OznaceniItem it) => it != null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_VCELY);
    private static bool Has5(OznaceniItem it) => it != null && !string.IsNullOrWhiteSpace(it.MDB_OZNACENI_POZEMEK);

    // "Je do čeho vypsat?" — alespoň jedna z definovaných buněk má hodnotu
    private static bool HasAnyRegulatory(OznaceniItem it) => Has1(it) || Has2(it) || Has3(it) || Has4(it) || Has5(it);

    /// <summary>
    /// Adds " m" only to values with no letters: " 20 " → "20 m", "20m" → "20m", "do 20" → "do 20".
    /// Blank input gives an empty string.
    /// </summary>
    private static string M(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return string.Empty;

        var v = s.Trim();

        bool hasLetter = v.Any(char.IsLetter);
        bool endsWithM = v.EndsWith("m", StringComparison.OrdinalIgnoreCase);

        return (hasLetter || endsWithM) ? v : v + " m";
    }

    /// <summary>
    /// OP1 and OP2 are joined with " · ", for example "podzemní: 5 · povrchové: 10". A null item
    /// gives an empty string.
    /// </summary>
    private static string ChipVal1(OznaceniItem it)
    {
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OP1)) parts.Add($"podzemní: {it!.MDB_OZNACENI_OP1}");
        if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OP2)) parts.Add($"povrchové: {it!.MDB_OZNACENI_OP2}");
        return string.Join(" · ", parts);
    }

    private static string ChipVal2(OznaceniItem it)
        => string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_POVRCH) ? string.Empty : $": {M(it!.MDB_OZNACENI_POVRCH)}";

    /// <summary>
    /// Only the first part carries the ": " prefix. SVAH1 "10" and SVAH2 "20" give ": 10 m · 20 m",
    /// and SVAH2 alone gives "20 m".
    /// </summary>
    private static string ChipVal3A(OznaceniItem it)
    {
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_SVAH1)) parts.Add($": {M(it!.MDB_OZNACENI_SVAH1)}");
        if (!string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_SVAH2)) parts.Add($"{M(it!.MDB_OZNACENI_SVAH2)}");
        return string.Join(" · ", parts);
    }

    private static string ChipVal3B(OznaceniItem it)
        => string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OKRAJ1) ? string.Empty : $"necíloví: {M(it!.MDB_OZNACENI_OKRAJ1)}";

    private static string ChipVal3C(OznaceniItem it)
        => string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_OKRAJ2) ? string.Empty : $"zranitelní: {M(it!.MDB_OZNACENI_OKRAJ2)}";

    private static string ChipVal4(OznaceniItem it)
        => string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_VCELY) ? string.Empty : $"včely: {it!.MDB_OZNACENI_VCELY}";

    /// <summary>
    /// POZEMEK "3" gives "max 3×".
    /// </summary>
    private static string ChipVal5(OznaceniItem it)
        => string.IsNullOrWhiteSpace(it?.MDB_OZNACENI_POZEMEK) ? string.Empty : $"max {it!.MDB_OZNACENI_POZEMEK}×";

    /// <summary>
    /// HTML-encodes values that go into markup, and null gives "".
    /// </summary>
    private static string H(string s) => System.Net.WebUtility.HtmlEncode(s ?? string.Empty);

    /// <summary>
    /// The value is trimmed first. AddMeters wins over ShowTimesX, so a definition with both flags
    /// gets metres, not "×".
    /// </summary>
    private static string RenderRegVal(RegDef def, string raw)
    {
        if (string.IsNullOrWhiteSpace(raw)) return string.Empty;
        var v = raw.Trim();
        if (def.AddMeters) return M(v);
        if (def.ShowTimesX) return $"{v}×";
        return v;
    }

    /// <summary>
    /// G29 drops trailing zeros, so 5.000 becomes "5" and 2.50 becomes "2.5", with the culture's
    /// separator. The no-break space keeps the unit on the same line: "Balení 5 l". A count that
    /// cannot be parsed gives an empty string.
    /// </summary>
    private static string FormatPack(object? count, string? unit)
    {
        if (!QtyHelpers.TryGetDecimal(count, out var v))
            return string.Empty;

        var num = v.ToString("G29", System.Globalization.CultureInfo.CurrentCulture);
        const string nbsp = "\u00A0";
        var u = string.IsNullOrWhiteSpace(unit) ? "" : nbsp + unit;

        return $"Balení {num}{u}";
    }

    /// <summary>
    /// Splits on any of the listed separators: "kg, l / ks" gives "kg", "l" and "ks". Trimming
    /// happens after empty entries are removed, so "kg, ,l" also yields an empty string.
    /// </summary>
    private static IEnumerable<string> SplitAltUnits(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) yield break;
        var tokens = s.Split(new[] { ',', ';', '|', '/', '\n', '\r', '\t' },
                             StringSplitOptions.RemoveEmptyEntries);
        foreach (var t in tokens)
            yield return t.Trim();
    }

    private async Task OnUnitChanged(ProductItem? p, string newCode)
    {
        if (p is null || string.IsNullOrWhiteSpace(newCode)) return;

        // Products without Katalog are keyed by their MDB id, for example EXTID_MDB 42 → "mdb:42".
        // Readers of _selectedUnitByKatalog must build the key the same way.
        var k = string.IsNullOrWhiteSpace(p.Katalog) ? $"mdb:{p.EXTID_MDB}" : p.Katalog!;
        _selectedUnitByKatalog[k] = newCode.Trim();

        // Refresh gridu + celého UI (ať se přepnou tooltipy/disabled O, aktivní jednotka itd.)
        if (GRID_List is not null)
        {
            // GRID_List.Refresh runs only if the StateHasChanged call inside try throws, and
            // StateHasChanged is then requested once more.
            try
            {
                await InvokeAsync(StateHasChanged);
            }
            catch
            {
                await GRID_List.Refresh();
            }
        }
        await InvokeAsync(StateHasChanged);
    }

    // ====== BALENÍ/JEDNOTKY ======
    private static decimal CeilToMultiple(decimal value, decimal multiple)
    {
        // Rounds up to the next multiple for non-negative values: 7 with multiple 3 has remainder
        // 1, so it becomes 9, while 6 stays 6. A multiple of zero or below returns the value
        // unchanged.
        if (multiple <= 0) return value;
        var rem = value % multiple;
        return rem == 0 ? value : value + (multiple - rem);
    }

    private static decimal GcdDecimal(decimal a, decimal b)
    {
        // Runs Euclid's algorithm on absolute values. Example: 2.5 and 1 → (1, 0.5) → (0.5, 0),
        // result 0.5. Two zeros give 0. After 64 steps the loop stops and returns the current ra.
        a = Math.Abs(a);
        b = Math.Abs(b);

        decimal A = a;
        decimal B = b;

        // Euklidovský GCD na decimálech s pojistkou proti smyčkám
        int guard = 0;
        decimal ra = A;
        decimal rb = B;

        while (rb != 0 && guard++ < 64)
        {
            var tmp = ra % rb;
            ra = rb;
            rb = tmp;
        }

        return ra; // GCD v decimal
    }

    // Nejbližší vyšší validní hodnota v ZOBRAZENÍ (celé kusy)
    private static decimal NextValidIntegerSelectedQty(decimal qtyBase, string baseUnit, string? selected, decimal packToBase)
    {
        // Converts the base quantity into the selected unit and rounds it up. When packToBase is
        // not positive or the pack unit is selected, that is the result. Otherwise it steps up by
        // one until the base equivalent is a whole multiple of a pack. After 5000 steps it returns
        // the current value even if that value is not valid.
        var cur = decimal.Ceiling(QtyInSelectedEx(qtyBase, baseUnit, selected, packToBase));
        if (packToBase <= 0m || IsBaleni(selected)) return cur;

        int guard = 0;
        while (!IsMultipleOf(UnitsToBaseEx(cur, baseUnit, selected, packToBase), packToBase))
        {
            cur += 1m;
            if (++guard > 5000) break;
        }
        return cur;
    }

    private static bool IsMultipleOf(decimal value, decimal step)
    {
        // A step of zero counts as always matching. The tolerance is 0.0000001 either side:
        // 9.99999999 with step 2.5 leaves 2.49999999, which is within the tolerance of the step,
        // so it passes.
        if (step == 0) return true;
        var rem = value % step;
        if (rem == 0) return true;
        return Math.Abs(rem) <= 0.0000001m || Math.Abs(rem - step) <= 0.0000001m;
    }

    private int GetQtyBase_Objednat(ProductItem p)
    {
        // A null product or a value that cannot be parsed gives 0. Rounding goes away from zero,
        // so 2.5 becomes 3 and -2.5 becomes -3.
        if (!QtyHelpers.TryGetDecimal(p?.OBJEDNAVKAPOPTAVKA_Objednat, out var d)) return 0;
        return (int)Math.Round(d, 0, MidpointRounding.AwayFromZero);
    }

    private void SetQtyBase_Objednat(ProductItem p, int v)
    {
        // p must not be null, because it is dereferenced without a check.
        p.OBJEDNAVKAPOPTAVKA_Objednat = v;
    }

    private async Task OnUnitPickerChanged(ProductItem p)
    {
        if (GRID_List is not null)
        {
            // Rows are refreshed before columns, and the UI is re-rendered afterwards, so
            // unit-dependent cells and headers are rebuilt.
            await GRID_List.Refresh();
            await GRID_List.RefreshColumnsAsync();
        }
        await InvokeAsync(StateHasChanged);
    }
}
