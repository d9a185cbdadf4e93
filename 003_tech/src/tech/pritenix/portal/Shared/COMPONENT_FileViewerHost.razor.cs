/*
 * Hosts a single file viewer dialog and drives it from FileViewerService events, so other code can
 * open or close a preview without rendering the dialog itself. A show request copies the request
 * fields into local state and opens the dialog. A hide request and a close inside the dialog both
 * reset those fields to their defaults. Handlers are attached in OnInitialized and detached in
 * Dispose.
 */
using PRITENIX.Service;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Shared;

public partial class COMPONENT_FileViewerHost : ComponentBase, IDisposable
{
    [Inject] private FileViewerService FileViewer { get; set; } = default!;

    private bool _visible;
    private byte[]? _bytes;
    private string _title = "Náhled souboru";
    private string? _mimeType;
    private double _pdfScale = 1.25;
    private string? _basePath;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<COMPONENT_FileViewerDialog>(0);
        __builder.AddComponentParameter(1, "Visible", (object?)(_visible));
        __builder.AddComponentParameter(2, "VisibleChanged", (object?)(EventCallback.Factory.Create<bool>(this, OnDialogVisibleChanged)));
        __builder.AddComponentParameter(3, "Title", (object?)(_title));
        __builder.AddComponentParameter(4, "Bytes", (object?)(_bytes));
        __builder.AddComponentParameter(5, "MimeType", (object?)(_mimeType));
        __builder.AddComponentParameter(6, "PdfScale", (object?)(_pdfScale));
        __builder.AddComponentParameter(7, "BasePath", (object?)(_basePath));
        __builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        FileViewer.ShowRequested += HandleShowRequested;
        FileViewer.HideRequested += HandleHideRequested;
    }

    public void Dispose()
    {
        FileViewer.ShowRequested -= HandleShowRequested;
        FileViewer.HideRequested -= HandleHideRequested;
    }

    private Task HandleShowRequested(FileViewerRequest req)
    {
        _bytes = req.Bytes;
        _title = req.Title;
        _mimeType = req.MimeType;
        _pdfScale = req.PdfScale;
        _basePath = req.BasePath;
        _visible = true;
        // InvokeAsync runs the re-render on the component's dispatcher, since the service event
        // may be raised outside it.
        return InvokeAsync(StateHasChanged);
    }

    private Task HandleHideRequested()
    {
        // A hide while already hidden does nothing and avoids a needless render.
        if (!_visible)
            return Task.CompletedTask;

        _visible = false;
        _bytes = null;
        _mimeType = null;
        _title = "Náhled souboru";
        _pdfScale = 1.25;
        _basePath = null;
        return InvokeAsync(StateHasChanged);
    }

    private Task OnDialogVisibleChanged(bool newValue)
    {
        if (_visible == newValue)
            return Task.CompletedTask;

        _visible = newValue;
        // A close from the dialog resets the same fields as HandleHideRequested, so the next show
        // starts from defaults.
        if (!newValue)
        {
            _bytes = null;
            _mimeType = null;
            _title = "Náhled souboru";
            _pdfScale = 1.25;
            _basePath = null;
        }
        return InvokeAsync(StateHasChanged);
    }
}
