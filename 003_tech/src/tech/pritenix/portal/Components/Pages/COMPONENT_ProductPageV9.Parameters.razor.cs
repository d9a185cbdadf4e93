/*
 * Holds the state of a generic product page component and a set of helpers for it. The state
 * covers loading, search debounce, breakpoint and paging counts, expanded rows, preview URLs and
 * per-catalog search and unit choices. A static table of RegDef entries says how each regulatory
 * marking field of an OznaceniItem becomes a chip with a heading, CSS key, icon and tooltip HTML.
 * File bytes are fetched through GlobalData, and failures are reported with a toast. Byte helpers
 * classify a blob by its leading bytes, convert between hex and bytes, and extract the first ZIP
 * entry.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using tech.pritenix.portal.Components;
using tech.pritenix.portal.Components.Pages;
using Syncfusion.Blazor.SplitButtons;
using PRITENIX.DATA;
using PRITENIX.Paths;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using System.Runtime.InteropServices;
using tech.pritenix.welrovel.portal;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_ProductPageV9<TPageState>
    : ProductFunctionsComponentWithUnitChange, IDisposable
    where TPageState : IPage_default_product_base
{
    private bool IsLoading { get; set; } = true;
    [Inject] private IPathsService _pathService { get; set; } = default!;
    [Inject] private ToastService _toastService { get; set; } = default!;
    [Inject] private IJSRuntime _JSRuntime { get; set; } = default!;
    [Inject] private GlobalData _globalData { get; set; } = default!;
    [Inject] private FileViewerService FileViewer { get; set; } = default!;
    /// <summary>
    /// Delay applied to search input before it is acted on.
    /// </summary>
    private readonly TimeSpan _searchDebounce = TimeSpan.FromMilliseconds(350);

    private string _catalogBreakpoint = "Large";

    /// <summary>
    /// Starts at one mobile batch.
    /// </summary>
    private int _mobileVisibleCount = MobileBatchSize;

    /// <summary>
    /// Starts at one desktop batch.
    /// </summary>
    private int _desktopVisibleCount = DesktopBatchSize;

    /// <summary>
    /// Membership uses the default equality of ProductItem and OznaceniItem, so expansion is
    /// tracked per item as those types compare them.
    /// </summary>
    private readonly HashSet<ProductItem> _expandedDesktopProducts = new();
    private readonly HashSet<OznaceniItem> _expandedDesktopUsageGroups = new();

    /// <summary>
    /// Keys are compared case-insensitively, so keys that differ only in letter case share one
    /// preview URL.
    /// </summary>
    private readonly Dictionary<string, string> PreviewUrls = new(StringComparer.OrdinalIgnoreCase);

    //###############################################################
    //###########   Potřebné parametry z web stránky  ###############
    //###############################################################

    [Parameter] public short _FiltracniBit { get; set; } = 1;

    [Parameter] public bool VisibleOchrannaLhutaMoreniLeteckaAplikace { get; set; } = true;

    /// <summary>
    /// The N format gives 32 hex digits with no dashes, so each component instance gets its own
    /// element id even when several are on one page.
    /// </summary>
    private string SearchBoxId { get; } = $"searchbox_{Guid.NewGuid():N}";

    /// <summary>
    /// Unlike the unit map below, keys here are case-sensitive.
    /// </summary>
    private Dictionary<string, string> _searchIndexByKatalog = new();

    [Parameter] public bool RegChipsColored { get; set; } = true;

    /// <summary>
    /// Keys are case-insensitive, so differently cased catalog keys share one selected unit.
    /// </summary>
    private readonly Dictionary<string, string> _selectedUnitByKatalog = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Immutable description of one regulatory chip, built only by the RegDefs table.
    /// </summary>
    private sealed class RegDef
    {
        /// <summary>
        /// Reads the raw marking value for this chip from an item.
        /// </summary>
        public Func<OznaceniItem, string> Sel { get; }
        public string Nadpis { get; }
        public string CssKey { get; }
        public string IconCss { get; }
        /// <summary>
        /// True only for the five distance entries in RegDefs (OrganPovrch, VodSvah1, VodSvah2,
        /// Necílové, Obyvatel).
        /// </summary>
        public bool AddMeters { get; }
        /// <summary>
        /// True only for the Pozemek entry.
        /// </summary>
        public bool ShowTimesX { get; }
        /// <summary>
        /// Takes the raw value returned by Sel and returns the tooltip markup.
        /// </summary>
        public Func<string, string> TooltipHtmlFactory { get; }

        public RegDef(
            Func<OznaceniItem, string> sel,
            string nadpis,
            string cssKey,
            string iconCss,
            Func<string, string> tooltipHtmlFactory,
            bool addMeters = false,
            bool showTimesX = false)
        {
            Sel = sel;
            Nadpis = nadpis;
            CssKey = cssKey;
            IconCss = iconCss;
            TooltipHtmlFactory = tooltipHtmlFactory;
            AddMeters = addMeters;
            ShowTimesX = showTimesX;
        }
    }

    /// <summary>
    /// Nine entries in display order. Some CSS keys are shared: both water protection zones use
    /// "1", and both slope entries use "3A". The tooltips pass the raw value through H, and the
    /// distance entries pass it through M first. Because the field is static in a generic class,
    /// each closed TPageState type gets its own copy of the array.
    /// </summary>
    private static readonly COMPONENT_ProductPageV9<TPageState>.RegDef[] RegDefs =
    [
        new(
            it => it.MDB_OZNACENI_OP1,
            "PodzVoda",
            "1",
            "fas fa-shield-alt",
            raw =>
            $"Ochranná pásma vod - <b>OP II.st. podzemní vody.</b>" +
            $"<div><b>{H(raw)}</b></div>",
            addMeters: false,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_OP2,
            "PovrchVoda",
            "1",
            "fas fa-shield-alt",
            raw =>
            $"Ochranná pásma vod - <b>OP II.st. povrchové vody.</b>" +
            $"<div><b>{H(raw)}</b></div>",
            addMeters: false,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_POVRCH,
            "OrganPovrch",
            "2",
            "fas fa-water",
            raw =>
            "Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, " +
            "Bez redukce [tryska 50 %|75 %|90 %], Vodní organismy, <b>Ochranná vzdálenost od povrchové vody. " +
            $"{H(M(raw))}</b>.",
            addMeters: true,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_SVAH1,
            "VodSvah1",
            "3A",
            "fas fa-fish",
            raw =>
            $"Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, " +
            $"Bez redukce [tryska 50 %|75 %|90 %], " +
            $"<b>Vodní organismy – Pozemek ( ≥ 30) svažující se k povrchovým vodám. Přípravek lze aplikovat pouze při použití vegetačního pásu o šířce nejméně {H(M(raw))} m.</b>",
            addMeters: true,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_SVAH2,
            "VodSvah2",
            "3A",
            "fas fa-fish",
            raw =>
            $"Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, " +
            $"Bez redukce [tryska 50 %|75 %|90 %], " +
            $"<b>Vodní organismy – Neaplikujte na svažitých pozemcích ( ≥ 30), jejichž okraje jsou vzdáleny od povrchových vod &lt; {H(M(raw))} m.</b>",
            addMeters: true,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_OKRAJ1,
            "Necílové",
            "3B",
            "fas fa-leaf",
            raw =>
            $"Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, " +
            $"Bez redukce [tryska 50 %|75 %|90 %], " +
            $"<b>Necílové rostliny/Necíloví členovci – Ochranná vzdálenost od okraje ošetřovaného pozemku {H(M(raw))}.</b>",
            addMeters: true,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_OKRAJ2,
            "Obyvatel",
            "3C",
            "fas fa-user-shield",
            raw =>
            $"Ochranné vzdálenosti z hlediska ochrany vodních organismů a dalších necílových organismů, " +
            $"Bez redukce [tryska 50 %|75 %|90 %], " +
            $"<b>Zranitelná skupina obyvatel – Ochranná vzdálenost mezi hranicí ošetřené plochy od hranice oblasti využívané zranitelnými skupinami obyvatel (nesmí být menší než {H(M(raw))} m.</b>",
            addMeters: true,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_VCELY,
            "Včely",
            "4",
            "fas fa-bug",
            raw =>
            $"<b>Riziko pro včely. {H(raw)}</b>",
            addMeters: false,
            showTimesX: false
        ),

        new(
            it => it.MDB_OZNACENI_POZEMEK,
            "Pozemek",
            "5",
            "fas fa-seedling",
            raw =>
            $"Podzemní voda/půdní organismy – <b>SPe 1: Za účelem ochrany (podzemní vody/půdních organismů) neaplikujte tento přípravek vícekrát než {H(raw)} na stejném pozemku.</b>",
            addMeters: false,
            showTimesX: true
        )
    ];

    /// <summary>
    /// Returns bytes only when the call reports OK and the payload is non-null and non-empty.
    /// Otherwise it returns null. For example, an OK result with a zero-length array still yields
    /// null.
    /// </summary>
    private async Task<byte[]?> DownloadFileBytes_WasmAsync(string sWebKey)
    {
        var rv = await _globalData.DownloadFileFromWeb_WITHMD5_Async_ONLINE(sWebKey, false);

        if (rv.Result == ResultEnum__OK_Error.OK)
        {
            var bytes = rv.OkObject;
            if (bytes is not null && bytes.Length > 0)
                return bytes;
        }

        // Runs on every non-byte path, including OK with empty data, but only shows a toast when a
        // message text exists.
        if (!string.IsNullOrWhiteSpace(rv.Message))
            _toastService.ShowToast("Chyba", rv.Message);

        return null;
    }

    /// <summary>
    /// A single instance shared by all component instances of the same closed generic type.
    /// </summary>
    private static System.Random _rnd = new System.Random();

    /// <summary>
    /// The checks run in a fixed order, and the first match wins. So a buffer starting with "PK" is
    /// Zip even if the rest looks like Base64, and any buffer starting with '{' or '&lt;' is
    /// JsonOrHtml without inspecting further.
    /// </summary>
    private static BlobKind DetectKind(ReadOnlySpan<byte> data)
    {
        // Magic bytes (PDF / ZIP / JSON / HTML)
        if (data.Length >= 4 && data[0] == 0x25 && data[1] == 0x50 && data[2] == 0x44 && data[3] == 0x46) // %PDF
            return BlobKind.Pdf;
        if (data.Length >= 2 && data[0] == 0x50 && data[1] == 0x4B) // PK
            return BlobKind.Zip;
        if (data.Length >= 1)
        {
            var b0 = data[0];
            if (b0 == 0x7B || b0 == 0x3C) // { nebo <
            {
                return BlobKind.JsonOrHtml;
            }
        }
        // Base64 is tested before the length rule, so ASCII text of a block-aligned length is
        // reported as Base64Text.
        if (LooksLikeBase64Ascii(data)) return BlobKind.Base64Text;
        // Requires at least 32 bytes, with the length minus 16 a multiple of 16. For example, 48
        // bytes gives 32 % 16 = 0 and matches, while 40 bytes gives 24 % 16 = 8 and falls to
        // Unknown.
        if (data.Length >= 32 && (data.Length - 16) % 16 == 0) return BlobKind.EncryptedIvCipher;
        return BlobKind.Unknown;
    }

    /// <summary>
    /// Samples at most the first 2048 bytes and counts those in the Base64 alphabet, padding or
    /// CR/LF.
    /// </summary>
    private static bool LooksLikeBase64Ascii(ReadOnlySpan<byte> data)
    {
        int n = Math.Min(data.Length, 2048);
        int good = 0;
        for (int i = 0; i < n; i++)
        {
            byte b = data[i];
            bool ok =
                (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') ||
                b == '+' || b == '/' || b == '=' || b == '\r' || b == '\n';
            if (ok) good++;
        }
        // The rule needs more than 32 sampled bytes and more than 90% good bytes, using integer
        // math. With n = 100 the threshold is 90, so 91 good bytes pass and 90 fail. Any buffer of
        // 32 bytes or fewer is rejected.
        return n > 32 && good > n * 9 / 10;
    }

    private static byte[] HexToBytes_NoCrypto(string hex)
    {
        // Null becomes empty, and spaces, CR and LF are removed anywhere in the string. Trim then
        // removes other leading or trailing whitespace, such as tabs.
        hex = (hex ?? "").Replace(" ", "").Replace("\n", "").Replace("\r", "").Trim();
        // Empty input or an odd digit count throws before any parsing. A non-hex pair later throws
        // from byte.Parse.
        if (hex.Length == 0 || (hex.Length % 2) != 0) throw new ArgumentException("Invalid hex");
        int len = hex.Length / 2;
        var b = new byte[len];
        // Each pair of digits becomes one byte. For example, "0a ff" becomes "0aff" and then
        // {0x0A, 0xFF}.
        for (int i = 0; i < len; i++) b[i] = byte.Parse(hex.AsSpan(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        return b;
    }

    /// <summary>
    /// BitConverter yields "0A-FF". Removing the dashes and lowercasing gives "0aff", which
    /// HexToBytes_NoCrypto parses back to the same bytes.
    /// </summary>
    private static string ToCanonicalHex(byte[] bytes)
        => BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();

    /// <summary>
    /// Reads only the first entry in archive order and ignores the others. An archive with no
    /// entries throws InvalidOperationException.
    /// </summary>
    private static byte[] UnzipFirstEntry_NoCrypto(byte[] zipData)
    {
        using var ms = new MemoryStream(zipData);
        using var zip = new ZipArchive(ms, ZipArchiveMode.Read);
        var entry = zip.Entries.FirstOrDefault() ?? throw new InvalidOperationException("ZIP neobsahuje žádnou položku.");
        using var es = entry.Open();
        using var outMs = new MemoryStream();
        // The whole decompressed entry is buffered in memory before it is returned, so large
        // entries need a matching amount of memory.
        es.CopyTo(outMs);
        return outMs.ToArray();
    }
}
