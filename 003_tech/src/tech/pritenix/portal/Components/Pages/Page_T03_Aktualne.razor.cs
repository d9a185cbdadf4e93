/*
 * Shows a gallery of images taken from the app settings' file keys of type AKTUA. Each file is
 * downloaded, decrypted by an imported browser JS module, and unzipped, and its first entry
 * becomes a base64 data URI. OnInitialized first shows the sources kept in the injected page state
 * and subscribes to GlobalData changes. The first render imports the module and runs one reload,
 * and later AktualneChanged notifications start further reloads. Each reload cancels the previous
 * one. It skips downloading when the content key matches the stored one and keeps visible images
 * until a complete new set is ready. Outside the browser, decoded images are also cached on disk.
 * The two flags _isLoading and _loadFailed choose the placeholder shown while the list is empty.
 */
using PRITENIX;
using PRITENIX.DATA;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace tech.pritenix.portal.Components.Pages {
    [Route("/aktualne")]
    public class Page_T03_Aktualne : ComponentBase, IDisposable {
        [Inject] private IJSRuntime JS { get; set; } = default!;
        /// <summary>
        /// This is null until the first render imports the module. ReloadAsync and the download
        /// method test it and do nothing while it is null.
        /// </summary>
        private IJSObjectReference _cryptoJs=default!;
        [Inject] private IPage_Novinky_State _pageState { get; set; } = default!;
        [Inject] private PRITENIX.Paths.IPathsService _pathService { get; set; } = null!;
        [Inject] private GlobalData _globalData { get; set; } = default!;


        /// <summary>
        /// This list is refilled in place through ReplaceVisibleImages, and its count drives both
        /// the markup branch and the loading and failure decisions.
        /// </summary>
        private readonly List<string> _imagesSrc = new();
        private bool _isLoading = true;
        /// <summary>
        /// One token source per reload run. A new run cancels and replaces it, and Dispose cancels
        /// the last one.
        /// </summary>
        private CancellationTokenSource? _reloadCts;
        private bool _loadFailed;

        protected override void BuildRenderTree(RenderTreeBuilder __builder) {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "page-container mobile-page");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "content");
            __builder.AddAttribute(4, "id", "aktualne-scroll");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "gallery-container");
            __builder.AddAttribute(7, "role", "list");
            // While any image is listed, the gallery is shown. Only an empty list shows the
            // loading, error or empty-state box.
            if (_imagesSrc.Count > 0) {
                for (var index = 0; index < _imagesSrc.Count; index++) {
                    var src = _imagesSrc[index];
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "gallery-item");
                    __builder.AddAttribute(10, "role", "listitem");
                    // Keying by the data URI lets Blazor keep an existing img element when the
                    // list is rebuilt, instead of reloading the image. Identical images are told
                    // apart by how many times the same URI occurred before them.
                    __builder.SetKey((src, _imagesSrc.Take(index).Count(s => string.Equals(s, src, StringComparison.Ordinal))));
                    __builder.OpenElement(11, "img");
                    __builder.AddAttribute(12, "src", src);
                    __builder.AddAttribute(13, "alt", "Grafika z portálu");
                    // Only the first image loads eagerly, so the top of the page appears at once
                    // while later images wait for scrolling.
                    __builder.AddAttribute(14, "loading", index == 0 ? "eager" : "lazy");
                    __builder.AddAttribute(15, "decoding", "async");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
            } else {
                __builder.OpenElement(16, "div");
                // Concatenating null adds nothing, so the box carries only the base class unless
                // loading failed.
                __builder.AddAttribute(17, "class", "gallery-state " + (_loadFailed ? "is-error" : null));
                __builder.AddAttribute(18, "role", "status");
                // Loading takes precedence over failure, and the "no news" message shows only when
                // neither flag is set.
                if (_isLoading) {
                    __builder.AddMarkupContent(19, "<span class=\"gallery-state__spinner\" aria-hidden=\"true\"></span>\n                        ");
                    __builder.AddMarkupContent(20, "<strong>Načítám novinky…</strong>");
                } else if (_loadFailed) {
                    __builder.AddMarkupContent(21, "<i class=\"fas fa-exclamation-circle\" aria-hidden=\"true\"></i>\n                        ");
                    __builder.AddMarkupContent(22, "<strong>Novinky se nepodařilo načíst.</strong>\n                        ");
                    __builder.AddMarkupContent(23, "<span>Zkontrolujte připojení a zkuste stránku otevřít znovu.</span>");
                } else {
                    __builder.AddMarkupContent(24, "<i class=\"fas fa-info-circle\" aria-hidden=\"true\"></i>\n                        ");
                    __builder.AddMarkupContent(25, "<strong>Aktuálně nejsou k dispozici žádné novinky.</strong>");
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(26, "\r\n\r\n\r\n\r\n\r\n");
            // This page-local stylesheet is emitted with every render. It makes .content the only
            // vertical scroller and keeps the gallery cards at a fixed width and aspect ratio.
            __builder.AddMarkupContent(27, "<style>\r\n    /* =========================================================\r\n           PAGE-LOCAL LAYOUT\r\n           - Info panel nahoře\r\n           - Svislý scroll uvnitř .content (bez horizontálního)\r\n           ========================================================= */\r\n\r\n    /* Rodičovský article z MainLayout: nescroluje, jen drží výšku */\r\n    article:has(.mobile-page) {\r\n        display: flex;\r\n        flex-direction: column;\r\n        min-height: 0; /* dovolí dětem zkrátit se */\r\n        overflow: hidden; /* žádný vnější scrollbar */\r\n        padding-bottom: 0 !important;\r\n    }\r\n\r\n    /* Kořen stránky – sloupce, overflow vypnutý; scroll až v .content */\r\n    .page-container {\r\n        display: flex;\r\n        flex-direction: column;\r\n        height: 100%;\r\n        min-height: 0;\r\n        overflow: hidden;\r\n    }\r\n\r\n    /* Skutečný skrolovatelný prostor stránky (pouze svisle) */\r\n    .content {\r\n        flex: 1 1 auto;\r\n        min-height: 0; /* zásadní pro vnořený scroll */\r\n        overflow-y: auto;\r\n        overflow-x: hidden; /* blok horizontálního scrollu */\r\n        overscroll-behavior: contain; /* gesta nepropadají nahoru */\r\n        -webkit-overflow-scrolling: touch;\r\n        scrollbar-gutter: stable both-edges;\r\n        padding-block-end: 16px; /* malá rezerva u spodního okraje */\r\n    }\r\n\r\n    /* =========================================================\n           GALERIE — stabilní karty 350 px, zalamování bez overflow X\n           ========================================================= */\n\n    .gallery-state {\n        display: flex;\n        width: min(420px, calc(100% - 24px));\n        min-height: 150px;\n        margin: 24px auto;\n        padding: 20px;\n        align-items: center;\n        justify-content: center;\n        flex-direction: column;\n        gap: 8px;\n        box-sizing: border-box;\n        border: 1px solid #dce7e3;\n        border-radius: 14px;\n        background: #f7faf9;\n        color: #496159;\n        text-align: center;\n    }\n\n    .gallery-state > i {\n        color: #08745b;\n        font-size: 1.25rem;\n    }\n\n    .gallery-state.is-error > i {\n        color: #b5473c;\n    }\n\n    .gallery-state strong {\n        color: #173f35;\n        font-size: .88rem;\n    }\n\n    .gallery-state span {\n        font-size: .75rem;\n        line-height: 1.35;\n    }\n\n    .gallery-state__spinner {\n        display: block;\n        width: 24px;\n        height: 24px;\n        border: 3px solid #cfe2dc;\n        border-top-color: #08745b;\n        border-radius: 50%;\n        animation: aktualne-spin .75s linear infinite;\n    }\n\n    @keyframes aktualne-spin {\n        to {\n            transform: rotate(360deg);\n        }\n    }\n\n    .gallery-container {\n        --card-w: 350px; /* pevná šířka „karty“ = velikost obrázku */\r\n        --gap: 1rem;\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n        gap: var(--gap);\r\n        padding: var(--gap) 0; /* vodorovné odsazení drží layout */\r\n        width: 100%;\r\n        box-sizing: border-box;\r\n        /* max. 4 sloupce uprostřed; na užších viewportech se to zalomí */\r\n        max-width: calc(4 * var(--card-w) + 3 * var(--gap));\r\n        margin-inline: auto;\r\n    }\r\n\r\n    .gallery-item {\r\n        /* stabilní „dlaždice“ 350 px — neroste při breakpointech */\r\n        flex: 0 0 var(--card-w); /* grow=0, shrink=0, basis=350px */\r\n        width: var(--card-w);\r\n        aspect-ratio: 350 / 623; /* drží poměr banneru */\r\n        overflow: hidden;\r\n        border-radius: 8px;\r\n        box-sizing: border-box;\r\n    }\r\n\r\n        .gallery-item img {\r\n            display: block;\r\n            width: 100%;\r\n            height: 100%;\r\n            object-fit: cover; /* ořez bez deformace */\r\n        }\r\n\r\n    /* =========================================================\r\n           MOBILNÍ BREAKPOINT ≤ 580 px\r\n           - Vždy 1 sloupec\r\n           - Karta se NIKDY nezvětšuje nad 350 px; zúží se, když je potřeba\r\n           - Žádný horizontální overflow\r\n           ========================================================= */\r\n    @media (max-width: 580px) {\r\n        .page-container {\r\n            /* bezpečné okraje – pokud má zařízení notch/home-indicator */\r\n            min-height: 100vh;\r\n            min-height: 100dvh;\r\n            padding-top: env(safe-area-inset-top);\r\n            padding-bottom: 0; /* safe-area spodku řeší .content */\r\n        }\r\n\r\n        .content {\r\n            padding-block-end: calc(16px + env(safe-area-inset-bottom));\r\n        }\r\n\r\n        .gallery-container {\r\n            justify-content: center; /* 1 sloupec uprostřed; zruš pro zarovnání vlevo */\r\n            padding-inline: 12px; /* malé boční odsazení */\r\n            gap: 12px;\r\n            max-width: none; /* žádný strop šířky kontejneru */\r\n        }\r\n\r\n        .gallery-item {\r\n            /* vynutíme 1 položku na řádek */\r\n            flex: 1 0 100%;\r\n            /* nezvětšuj nad 350 px, ale dovol zúžit se až na 100 % */\r\n            width: min(100%, var(--card-w));\r\n            max-width: min(100%, var(--card-w));\r\n        }\r\n    }\r\n\r\n    /* Respektování preferencí uživatele (žádné animace) */\r\n    @media (prefers-reduced-motion: reduce) {\n        .gallery-item, .gallery-item img, .gallery-state__spinner {\n            transition: none !important;\n            animation: none !important;\n        }\n    }\n</style>");
        }

        protected override void OnInitialized() {
            // This subscription is removed in Dispose. The handler goes through InvokeAsync
            // because the event may be raised outside the renderer's context.
            _globalData.PropertyChanged += OnGlobalDataChanged;
            // Images kept in page state are shown immediately when the page is revisited. The
            // spinner starts only if there are none.
            ReplaceVisibleImages(_pageState.CachedImageSources);
            _isLoading = _imagesSrc.Count == 0;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender) {
            // JS interop is used only after the first render. If the import fails, _cryptoJs stays
            // null, so the following ReloadAsync returns at once and the render below shows the
            // cached images or the error box.
            if (firstRender) {
                try {
                    var js = await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/crypto.js?v=4");
                    _cryptoJs = js;
                } catch {
                    // Without the module nothing can be decrypted: the cached images stay, otherwise
                    // the error state shows.
                    _isLoading = false;
                    _loadFailed = _imagesSrc.Count == 0;
                }
                await ReloadAsync();                 // ← JEN JEDNO KOLO
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>Reaguje na AktualneChanged z GlobalData a reloaduje obrázky.</summary>
        private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e) {
            // Only the AktualneChanged property triggers a reload. The returned task is discarded
            // because ReloadAsync handles its own errors.
            if (e.PropertyName == nameof(_globalData.AktualneChanged))
                _ = InvokeAsync(ReloadAsync);
        }

        /// <summary>Načte AKTUA soubory, stáhne je, dešifruje, rozbalí a vykreslí.</summary>
        private async Task ReloadAsync() {
            // Reloads requested before the module is imported are ignored. The first-render call
            // picks up the state at that point.
            if (_cryptoJs is null) return;
            // Cancelling the earlier run means only the newest run finishes: a superseded run sees
            // its token cancelled and skips the final flag update.
            _reloadCts?.Cancel();
            _reloadCts?.Dispose();
            _reloadCts = new CancellationTokenSource();
            var ct = _reloadCts.Token;
            // The spinner appears only when nothing is visible. Existing images stay on screen
            // during a background refresh.
            _isLoading = _imagesSrc.Count == 0;
            _loadFailed = false;
            if (_isLoading)
                await InvokeAsync(StateHasChanged);

            try {
                try {
                    await BuildAktualneImagesAsync(ct);
                } catch (OperationCanceledException) {
                    // Aktualizace byla nahrazena novější. Neměň vizuální stav.
                } catch {
                    // Errors surface only on an empty gallery. With images visible, a failed
                    // reload silently keeps them.
                    if (_imagesSrc.Count == 0)
                        _loadFailed = true;
                }
            } finally {
                // A cancelled run leaves the flags to the run that replaced it. Dispose also
                // cancels, so no render is requested after disposal.
                if (!ct.IsCancellationRequested) {
                    _isLoading = false;
                    await InvokeAsync(StateHasChanged);
                }
            }
        }

        private async Task BuildAktualneImagesAsync(CancellationToken ct)
        {
            var appSetting = _globalData.appSettingsJSON;
        
            // Without settings or a key list, the current images stay unchanged. If the list is
            // empty, the caller then shows the "no news" box.
            if (appSetting?.OUTPUT_HDD_FileKeys is null)
                return;
        
            // 1) Připrav seznam AKTUA souborů
            var files = new List<(FileItem FileItem, string DownloadName)>();
        
            foreach (var kv in appSetting.OUTPUT_HDD_FileKeys) {
                ct.ThrowIfCancellationRequested();
                var signedFileName = kv.OUTPUT_HDD_FileKey?.Trim();
                // Blank keys, keys the parser rejects, and files of any other type are skipped, so
                // only parsable AKTUA entries are downloaded.
                if (string.IsNullOrWhiteSpace(signedFileName)) continue;
        
                FileItem fi;
                try {
                    fi = U.ProcessFileName(signedFileName);
                }
                catch {
                    continue;
                }
        
                if (!string.Equals(fi.FileType, "AKTUA", StringComparison.OrdinalIgnoreCase)) continue;
        
                // For example, type AKTUA, name banner, sequence 3 and MD5 abc give
                // "AKTUA_banner_3_abc". Because the MD5 is part of the name, changed content gives
                // a new name.
                var downloadName = $"{fi.FileType}_{fi.OriginalName}_{fi.Sequence}_{fi.MD5Content}";
                files.Add((fi, downloadName));
            }

            // The key joins the download names in settings order, so any change in content,
            // membership or order produces a different key.
            var contentKey = "aktualne:v2:" + string.Join("|", files.Select(x => x.DownloadName));
            // A matching key means the stored sources belong to exactly this file list, so they
            // are shown without any download. A key is stored only after a complete load, so
            // partial loads are retried later.
            if (string.Equals(_pageState.CachedContentKey, contentKey, StringComparison.Ordinal)) {
                ReplaceVisibleImages(_pageState.CachedImageSources);
                return;
            }

            // An empty AKTUA list is cached under its own key, so later reloads also skip work and
            // show the empty state.
            if (files.Count == 0) {
                ReplaceVisibleImages(Array.Empty<string>());
                _pageState.StoreCachedImages(contentKey, Array.Empty<string>());
                return;
            }

            var freshSources = new List<string>(files.Count);
            // With nothing visible, each image appears as soon as it is decoded and is stored
            // without a key. With images visible, the old set stays until the whole new set
            // succeeds.
            var hadVisibleCache = _imagesSrc.Count > 0;
            var complete = true;
            foreach (var file in files) {
                ct.ThrowIfCancellationRequested();
                byte[]? decBytes;
                try {
                    decBytes = await DownloadDecryptUnzipAsync(file.FileItem, file.DownloadName, ct);
                } catch (OperationCanceledException) {
                    // Cancellation is rethrown to abandon the run. Any other failure counts as a
                    // missing file.
                    throw;
                } catch {
                    decBytes = null;
                }

                if (decBytes is null || decBytes.Length == 0) {
                    complete = false;
                    continue;
                }

                var mime = U.GuessImageMime(decBytes);
                // Base64 turns every 3 bytes into 4 characters, so a 300,000-byte image becomes a
                // 400,000-character URI.
                var base64 = Convert.ToBase64String(decBytes);
                freshSources.Add($"data:{mime};base64,{base64}");

                if (!hadVisibleCache) {
                    ReplaceVisibleImages(freshSources);
                    _pageState.StoreCachedImages(null, freshSources);
                    await InvokeAsync(StateHasChanged);
                }
            }

            // Only a result with every file decoded replaces the images and stores the key. If no
            // cache was visible and none succeeded, the error state is set. Any other partial
            // outcome keeps whatever is on screen.
            if (complete && freshSources.Count == files.Count) {
                ReplaceVisibleImages(freshSources);
                _pageState.StoreCachedImages(contentKey, freshSources);
                await InvokeAsync(StateHasChanged);
            } else if (!hadVisibleCache && freshSources.Count == 0) {
                _loadFailed = true;
            }
        }

        private void ReplaceVisibleImages(IEnumerable<string> sources) {
            // The list is cleared and refilled rather than reassigned, so the same list object is
            // used for rendering.
            _imagesSrc.Clear();
            _imagesSrc.AddRange(sources);
        }


        // Stažení, dešifrování a rozbalení obrázku (první položka ZIPu)
        private async Task<byte[]?> DownloadDecryptUnzipAsync(FileItem fileItem, string downloadName, CancellationToken ct)
        {
            if (_cryptoJs is null) return null;

            string? cachePath = null;
            // The disk cache is used only outside the browser. It stores unzipped image bytes, so
            // a hit skips the download, decryption and unzip. An empty cached file is ignored. Any
            // other error clears cachePath, which disables both the read and the later write for
            // this call.
            if (!OperatingSystem.IsBrowser()) {
                try {
                    var cacheDirectory = Path.Combine(_pathService.getFILESDirectory(), "aktualne_cache");
                    Directory.CreateDirectory(cacheDirectory);
                    cachePath = Path.Combine(cacheDirectory, GetAktualneCacheFileName(fileItem, downloadName));
                    if (File.Exists(cachePath)) {
                        var cachedBytes = await File.ReadAllBytesAsync(cachePath, ct);
                        if (cachedBytes.Length > 0)
                            return cachedBytes;
                    }
                } catch (OperationCanceledException) {
                    throw;
                } catch {
                    cachePath = null;
                }
            }

            // 1) Stáhni binárku
            var fromWeb = await _globalData.DownloadFileFromWeb_WITHMD5_Async_ONLINE(downloadName, false);
            var encryptedBytes = fromWeb.OkObject;
            if (fromWeb.Result != PRITENIX.ReturnValues.ResultEnum__OK_Error.OK || encryptedBytes is null || encryptedBytes.Length == 0)
                return null;

            // The download call does not take the token, so cancellation is checked here, after
            // the network step and before decryption.
            ct.ThrowIfCancellationRequested();

            // 2) SHA256 key (lowercase)
            var keyHex = fileItem.SHA256.Trim().ToLowerInvariant();

            // 3) JS dešifrování → výsledkem je “stream/blob” (stejně jako VIDEO)
            var decRef = await _cryptoJs.InvokeAsync<IJSStreamReference>(
                "decryptAesCbcPkcs7ToBlob",
                encryptedBytes, keyHex);

            // A decrypted stream larger than this limit fails to read, which the caller also
            // counts as a failed file.
            await using var decStream = await decRef.OpenReadStreamAsync(200L * 1024L * 1024L); // limit dle VIDEO (200 MB)
            await using var ms = new MemoryStream();
            await decStream.CopyToAsync(ms, ct);
            var decBytes = ms.ToArray();

            // The decrypted payload is a ZIP archive, and only its first entry is used.
            var raw = UnzipFirstEntry_NoCrypto(decBytes);
            if (!OperatingSystem.IsBrowser() && cachePath is not null && raw.Length > 0) {
                // Writing to a uniquely named temp file and then moving it over the cache path
                // means readers never see a half-written cache file, and parallel writers do not
                // collide.
                var tmpPath = $"{cachePath}.{Guid.NewGuid():N}.tmp";
                try {
                    await File.WriteAllBytesAsync(tmpPath, raw, ct);
                    File.Move(tmpPath, cachePath, overwrite: true);
                } catch (OperationCanceledException) {
                    throw;
                } catch {
                    // Disk cache je jen optimalizace; síťové bajty už máme a vrátíme je.
                } finally {
                    // After a successful move, the temp file no longer exists. After a failed
                    // write, this removes the leftover file.
                    try {
                        if (File.Exists(tmpPath))
                            File.Delete(tmpPath);
                    } catch {
                        // Nedokončený temp soubor není fungující cache.
                    }
                }
            }
            return raw;
        }

        private static string GetAktualneCacheFileName(FileItem fileItem, string downloadName) {
            // The file name comes from MD5Content, or from SHA256 if that is blank, keeping only
            // letters and digits: "ab-12" becomes "ab12.image". If nothing remains, the uppercase
            // hex SHA-256 of the download name is used instead.
            var hashBasis = string.IsNullOrWhiteSpace(fileItem.MD5Content)
                ? fileItem.SHA256
                : fileItem.MD5Content;
            hashBasis ??= string.Empty;
            var safeName = new string(hashBasis.Where(char.IsLetterOrDigit).ToArray());
            if (safeName.Length == 0)
                safeName = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(downloadName)));
            return safeName + ".image";
        }

        // Rozbal PRVNÍ entry bez dalšího dešifrování
        private static byte[] UnzipFirstEntry_NoCrypto(byte[] zipData) {
            using var input = new MemoryStream(zipData);
            using var archive = new System.IO.Compression.ZipArchive(input, System.IO.Compression.ZipArchiveMode.Read, leaveOpen: false);
            // An archive with no entries throws, and the caller treats that as a failed file.
            // Entries after the first are ignored.
            using var entryStream = (archive.Entries.FirstOrDefault() ?? throw new InvalidOperationException("ZIP neobsahuje žádnou položku.")).Open();
            using var output = new MemoryStream();
            entryStream.CopyTo(output);
            return output.ToArray();
        }

        public void Dispose() {
            // Unsubscribing stops GlobalData from keeping this page alive and from starting
            // reloads after disposal. Cancelling lets an in-flight reload stop without requesting
            // a render.
            _globalData.PropertyChanged -= OnGlobalDataChanged;
            _reloadCts?.Cancel();
            _reloadCts?.Dispose();
        }
    }
}
