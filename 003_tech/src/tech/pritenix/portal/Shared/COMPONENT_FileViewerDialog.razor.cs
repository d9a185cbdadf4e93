/*
 * Shows a byte array in a modal dialog as a PDF, an image or an error message. The parent drives
 * it through Visible, Bytes and MimeType. OnParametersSet detects open and close edges and content
 * changes, PrepareContent classifies the bytes with DetectKind, and BuildRenderTree picks markup
 * by the resulting kind. Images are embedded as a base64 data URI. PDFs are drawn only after the
 * markup exists: OnAfterRenderAsync passes the bytes as a stream to a JavaScript module, which
 * fills the host div. Closing from inside the dialog goes through HandleSfVisibleChanged, which
 * clears state and then reports the new value to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.IO;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Shared
{
    public partial class COMPONENT_FileViewerDialog : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;

        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }

        [Parameter] public byte[]? Bytes { get; set; }
        [Parameter] public string? MimeType { get; set; }

        [Parameter] public string? BasePath { get; set; }

        [Parameter] public string Title { get; set; } = "Náhled souboru";

        [Parameter] public double PdfScale { get; set; } = 1.25;

        [Parameter] public string Width { get; set; } = "85vw";
        [Parameter] public string Height { get; set; } = "85vh";

        /// <summary>
        /// Unique per component instance, so the JavaScript module can find this dialog's PDF
        /// container by id even when several viewers are on one page.
        /// </summary>
        private readonly string PdfHostId = $"pdfHost_{Guid.NewGuid():N}";
        private enum FileKind { Unknown, Pdf, Image, Error }

        // Stav "visible" pro Syncfusion dialog: lokální field _sfVisible aktualizovaný
        // v OnParametersSet a VisibleChanged callback pro propagaci změn zpět k rodiči.
        private bool _sfVisible;
        /// <summary>
        /// Also written by HandleSfVisibleChanged, so a close started inside the dialog is not seen
        /// again as a falling edge when the parent later passes Visible false.
        /// </summary>
        private bool _prevVisible; // detekce rising/falling edge

        // Nastaví se při falling edge v OnParametersSet; OnAfterRenderAsync ho po
        // vyčištění PDF hostu vypne.
        private bool _cleanupQueued;

        // Aktuální zdroj obrázku (data URI).
        private string? _imgSrc;

        /// <summary>
        /// Module handle imported on first render and null until then; every JS call checks it
        /// first.
        /// </summary>
        private IJSObjectReference? _pdfRendererJs;

        /// <summary>
        /// Set by PrepareContent for PDFs and consumed once by OnAfterRenderAsync, so a PDF is
        /// drawn once per new content rather than on every render.
        /// </summary>
        private bool _renderQueued;

        /// <summary>
        /// Chooses the branch BuildRenderTree renders. Unknown covers both missing bytes and
        /// unrecognised data, and Error is set only when the PDF render throws.
        /// </summary>
        private FileKind _kind = FileKind.Unknown;
        private string? _errorMessage;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<global::Syncfusion.Blazor.Popups.SfDialog>(0);
            __builder.AddComponentParameter(1, "Width", (object?)Width);
            __builder.AddComponentParameter(2, "Height", (object?)Height);
            __builder.AddComponentParameter(3, "IsModal", (object?)true);
            __builder.AddComponentParameter(4, "ShowCloseIcon", (object?)true);
            __builder.AddComponentParameter(5, "CssClass", (object?)"file-viewer-dialog");
            __builder.AddComponentParameter(6, "Header", (object?)(Title));
            __builder.AddComponentParameter(7, "ZIndex", (object?)(10000d));
            // The dialog is bound to the local copy, not the Visible parameter. Its close icon
            // reports through HandleSfVisibleChanged, so internal state is reset before the parent
            // hears about it.
            __builder.AddComponentParameter(8, "Visible", (object?)(_sfVisible));
            __builder.AddComponentParameter(
                9,
                "VisibleChanged",
                (object?)(EventCallback.Factory.Create<bool>(this, HandleSfVisibleChanged)));
            __builder.AddAttribute(10, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenComponent<global::Syncfusion.Blazor.Popups.DialogTemplates>(11);
                __builder2.AddAttribute(12, "Content", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(13, "div");
                    __builder3.AddAttribute(14, "class", "viewer-body");

                    if (_kind == FileKind.Pdf)
                    {
                        __builder3.OpenElement(15, "div");
                        // Empty container that the JavaScript renderer fills. It exists only while
                        // the kind is Pdf, which is why drawing waits for OnAfterRenderAsync.
                        __builder3.AddAttribute(16, "id", PdfHostId);
                        __builder3.AddAttribute(17, "class", "pdf-host");
                        __builder3.CloseElement();
                    }
                    else if (_kind == FileKind.Image)
                    {
                        __builder3.OpenElement(18, "div");
                        __builder3.AddAttribute(19, "class", "img-host");
                        __builder3.OpenElement(20, "img");
                        __builder3.AddAttribute(21, "src", (object?)_imgSrc);
                        __builder3.AddAttribute(22, "alt", (object?)Title);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    else if (_kind == FileKind.Error)
                    {
                        __builder3.OpenElement(23, "div");
                        __builder3.AddAttribute(24, "class", "viewer-error");
                        __builder3.AddMarkupContent(25, "<div class=\"viewer-error__title\">Soubor se nepodařilo zobrazit</div>\r\n                        ");
                        __builder3.OpenElement(26, "div");
                        __builder3.AddAttribute(27, "class", "viewer-error__msg");
                        __builder3.AddContent(28, (object?)_errorMessage);
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }
                    else
                    {
                        // Reached for FileKind.Unknown, which includes empty input and the state
                        // after a close resets the kind.
                        __builder3.AddMarkupContent(29, "<div class=\"viewer-error\"><div class=\"viewer-error__title\">Nelze zobrazit</div>\r\n                        <div class=\"viewer-error__msg\">Neznámý nebo nepodporovaný formát.</div></div>");
                    }

                    __builder3.CloseElement();
                }));
                __builder2.AddAttribute(30, "FooterTemplate", (RenderFragment)((__builder3) =>
                {
                    __builder3.OpenElement(31, "div");
                    __builder3.AddAttribute(32, "class", "viewer-footer");
                    __builder3.OpenComponent<global::Syncfusion.Blazor.Buttons.SfButton>(33);
                    // The footer button closes through the same handler as the close icon.
                    __builder3.AddComponentParameter(34, "OnClick", (object?)(EventCallback.Factory.Create<MouseEventArgs>(this, RequestClose)));
                    __builder3.AddAttribute(35, "ChildContent", (RenderFragment)((__builder4) =>
                    {
                        __builder4.AddMarkupContent(36, "Zavřít");
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(37, "\r\n\r\n\r\n");
            // Emitted after the dialog as global rules, scoped by the file-viewer-dialog class
            // passed in CssClass.
            __builder.AddMarkupContent(38, "<style>\r\n    /* Syncfusion dialog se renderuje do body, proto CSS globálně */\r\n    .file-viewer-dialog .e-dlg-content {\r\n        padding: 0 !important;\r\n        height: 100% !important;\r\n    }\r\n\r\n    .file-viewer-dialog .viewer-body {\r\n        height: 100%;\r\n        display: flex;\r\n        flex-direction: column;\r\n    }\r\n\r\n    .file-viewer-dialog .viewer-footer {\r\n        display: flex;\r\n        gap: 8px;\r\n        justify-content: flex-end;\r\n    }\r\n\r\n    .file-viewer-dialog .pdf-host {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        overflow: auto;\r\n        background: #2b2b2b;\r\n        padding: 12px;\r\n    }\r\n\r\n    .file-viewer-dialog .pdf-host canvas {\r\n        background: #fff;\r\n        display: block;\r\n        margin: 0 auto 12px auto;\r\n        box-shadow: 0 2px 8px rgba(0,0,0,.25);\r\n    }\r\n\r\n    .file-viewer-dialog .img-host {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        overflow: auto;\r\n        background: #111;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        padding: 12px;\r\n    }\r\n\r\n    .file-viewer-dialog .img-host img {\r\n        max-width: 100%;\r\n        height: auto;\r\n        display: block;\r\n        background: #fff;\r\n        box-shadow: 0 2px 8px rgba(0,0,0,.25);\r\n    }\r\n\r\n    .file-viewer-dialog .viewer-error {\r\n        padding: 16px;\r\n    }\r\n\r\n    .file-viewer-dialog .viewer-error__title {\r\n        font-weight: 600;\r\n        margin-bottom: 8px;\r\n    }\r\n\r\n    .file-viewer-dialog .viewer-error__msg {\r\n        opacity: .8;\r\n        white-space: pre-wrap;\r\n    }\r\n</style>");
        }

        protected override void OnParametersSet()
        {
            // Parameters can arrive for reasons unrelated to visibility, so edges are computed
            // against _prevVisible rather than acting on Visible alone.
            _sfVisible = Visible;

            // rising edge = dialog se otvírá
            bool risingEdge = _sfVisible && !_prevVisible;
            // falling edge = dialog se zavírá
            bool fallingEdge = !_sfVisible && _prevVisible;

            // Content is cleared here, but the JS clear is deferred to OnAfterRenderAsync because
            // this method is synchronous and cannot await interop.
            if (fallingEdge)
            {
                _imgSrc = null;
                _errorMessage = null;
                _kind = FileKind.Unknown;
                _renderQueued = false;
                _cleanupQueued = true;
            }
            // Re-render kvůli změně Bytes nebo MimeType i když dialog zůstává otevřený.
            // Reference comparison pro Bytes je bezpečná — každý nový byte[] má jinou
            // referenci.
            bool bytesChanged = !ReferenceEquals(Bytes, _lastBytesRef);
            bool mimeChanged = !string.Equals(MimeType, _lastMimeType, StringComparison.OrdinalIgnoreCase);
            // Content is prepared only while visible, and a Bytes change while closed leaves the
            // last-seen references as they were. Example: the parent sets new Bytes with Visible
            // false, then Visible true; risingEdge is true and PrepareContent runs once.
            if ((risingEdge || bytesChanged || mimeChanged) && _sfVisible)
            {
                _lastBytesRef = Bytes;
                _lastMimeType = MimeType;
                PrepareContent();
            }

            // Recorded last, so the next call compares against this call's visibility.
            _prevVisible = _sfVisible;
        }

        // Reference na naposledy zpracovaná Bytes/MimeType — porovnání v OnParametersSet.
        private byte[]? _lastBytesRef;
        private string? _lastMimeType;

        private void PrepareContent()
        {
            // Resetting every flag first keeps a pending render or cleanup from earlier content
            // from carrying over.
            _errorMessage = null;
            _imgSrc = null;
            _renderQueued = false;
            _cleanupQueued = false;

            // Null or empty input shows the unsupported-format message rather than an error.
            if (Bytes == null || Bytes.Length == 0)
            {
                _kind = FileKind.Unknown;
                return;
            }

            _kind = DetectKind(Bytes, MimeType);
            // Obrázek: base64 data URI.
            if (_kind == FileKind.Image)
            {
                // A caller-supplied image MIME type wins; otherwise the type comes from
                // PRITENIX.U.GuessImageMime over the bytes. Example: MimeType null with bytes
                // matching the JPEG signature is classed Image by DetectKind, and its MIME is
                // guessed.
                var mime = !string.IsNullOrWhiteSpace(MimeType) && MimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                    ? MimeType
                    : PRITENIX.U.GuessImageMime(Bytes);

                _imgSrc = $"data:{mime};base64,{Convert.ToBase64String(Bytes)}";
            }
            else if (_kind == FileKind.Pdf)
            {
                // A PDF needs its host div in the DOM first, so only a flag is set here.
                _renderQueued = true;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Loaded once per component instance and reused afterwards for both rendering and
                // clearing.
                _pdfRendererJs = await JS.InvokeAsync<IJSObjectReference>(
                                        "import",
                                        "./scripts/pdf-renderer.js");
            }

            // Falling edge z OnParametersSet: vyčistit PDF host a skončit.
            if (_cleanupQueued)
            {
                // Cleanup takes priority and ends this pass, because after a falling edge the kind
                // is Unknown and there is nothing to draw.
                _cleanupQueued = false;
                await SafeClearPdfAsync();
                return;
            }

            // Each guard below returns without touching _renderQueued, so the request stays
            // pending until a later render pass in which all conditions hold.
            if (!_sfVisible) return;

            if (_kind != FileKind.Pdf) return;

            if (!_renderQueued) return;
            if (Bytes == null || Bytes.Length == 0) return;

            if (_pdfRendererJs == null) return;

            // Cleared before the awaits, so a render pass that happens during the JS call does not
            // start a second render of the same bytes.
            _renderQueued = false;

            try
            {
                // Clears the host first, so output from a previously shown file is not left in it.
                await SafeClearPdfAsync();

                using var stream = new MemoryStream(Bytes);
                // Lets the JS side read the bytes as a stream. Both the reference and the stream
                // are disposed when the try block exits, after the JS call has completed.
                using var dotNetStreamRef = new DotNetStreamReference(
                    stream: stream,
                    leaveOpen: false);

                // The options object carries the scale and BasePath, which are passed through
                // unchanged.
                await _pdfRendererJs.InvokeVoidAsync(
                    "renderPdfFromStream",
                    dotNetStreamRef,
                    PdfHostId,
                    new { scale = PdfScale, basePath = BasePath });
            }
            catch (JSException ex)
            {
                // Switching to Error removes the PDF host and shows the message. StateHasChanged
                // is needed because this code runs after rendering.
                _kind = FileKind.Error;
                _errorMessage = "PDF render selhal: " + ex.Message;
                await InvokeAsync(StateHasChanged);
            }
            catch (Exception ex)
            {
                // Other failures get a different message prefix but the same handling.
                _kind = FileKind.Error;
                _errorMessage = "Render selhal: " + ex.Message;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task HandleSfVisibleChanged(bool newValue)
        {
            // Ignores a value equal to the current state, so a repeated close neither clears twice
            // nor notifies the parent again.
            if (_sfVisible == newValue)
                return;

            _sfVisible = newValue;
            // _prevVisible follows, so the parent's matching Visible on the next OnParametersSet
            // is not treated as an edge.
            _prevVisible = newValue;

            if (!newValue)
            {
                // Dialog se zavírá — vymazat obsah
                _imgSrc = null;
                _errorMessage = null;
                _kind = FileKind.Unknown;
                _renderQueued = false;
                // Unlike the falling-edge path, this handler is async and can clear the PDF host
                // directly.
                await SafeClearPdfAsync();
            }
            else
            {
                // Dialog se otevírá — připravit obsah podle typu
                PrepareContent();
            }

            // Propagace změny zpět do rodiče
            await VisibleChanged.InvokeAsync(newValue);
        }

        private Task RequestClose() => HandleSfVisibleChanged(false);

        // Chyby při volání clearPdf se ignorují.
        private async Task SafeClearPdfAsync()
        {
            try
            {
                // Skipped until the module has been imported.
                if (_pdfRendererJs != null)
                    await _pdfRendererJs.InvokeVoidAsync("clearPdf", PdfHostId);
            }
            catch
            {
                // JS context lost or released; safe to ignore.
            }
        }

        /// <summary>
        /// A non-empty MIME type decides first, by prefix; magic bytes are checked only when it
        /// matches neither prefix. Example: "application/octet-stream" with bytes that start with
        /// the PDF signature yields Pdf, while "image/png" yields Image whatever the bytes are.
        /// </summary>
        private static FileKind DetectKind(byte[] data, string? mime)
        {
            if (!string.IsNullOrWhiteSpace(mime))
            {
                if (mime.StartsWith("application/pdf", StringComparison.OrdinalIgnoreCase))
                    return FileKind.Pdf;

                if (mime.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                    return FileKind.Image;
            }

            // PDF: %PDF
            if (data.Length >= 4 &&
                data[0] == 0x25 && data[1] == 0x50 && data[2] == 0x44 && data[3] == 0x46)
                return FileKind.Pdf;

            // JPEG: FF D8
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xD8)
                return FileKind.Image;

            // PNG: 89 50 4E 47
            if (data.Length >= 4 &&
                data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
                return FileKind.Image;

            // GIF: GIF
            if (data.Length >= 3 &&
                data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46)
                return FileKind.Image;

            // Data matching neither MIME prefix nor any signature ends here and shows the
            // unsupported-format message.
            return FileKind.Unknown;
        }
    }
}
