/*
 * Holds the panel's parameters and drives a JS fit step. Each time parameters are set, a flag
 * marks the panel for refitting. The next render while visible then calls fitInfoPanel in a module
 * imported once, passing the element ids, the per-device line limits and the font-size range.
 * Disposal releases the panel on the JS side, then drops the module.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Notifications;

namespace tech.pritenix.portal.Components.Pages;


public partial class COMPONENT_InfoPanel : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = default!;
    // Obsah dvou řádků

    // ---- Parametry pro viditelnost a styl ----
    [Parameter] public bool IsVisible { get; set; } = true;

    [Parameter] public MessageSeverity Severity { get; set; } = MessageSeverity.Info;

    [Parameter] public MessageVariant Variant { get; set; } = MessageVariant.Outlined;

    [Parameter] public string? InfoRow1 { get; set; }
    [Parameter] public string? InfoRow2 { get; set; }
    [Parameter] public string? CssClass { get; set; }

    // Kolik maximálně řádků na jednom zobrazovacím řádku (desktop/tablet/mobil)
    [Parameter] public int DesktopLinesPerRow { get; set; } = 1;
    [Parameter] public int TabletLinesPerRow { get; set; } = 2;
    [Parameter] public int MobileLinesPerRow { get; set; } = 3;

    // Rozsah velikostí písma (rem) pro fit-to-width
    [Parameter] public double MaxFontSizeRem { get; set; } = 1.0;
    [Parameter] public double MinFontSizeRem { get; set; } = 0.80;

    // Interní
    string _rootId = $"nip-{Guid.NewGuid():N}";
    /// <summary>
    /// Each instance builds its ids from a new Guid in N format (32 hex digits, no hyphens), so
    /// several panels on one page do not share element ids.
    /// </summary>
    string _row1Id = $"nip-r1-{Guid.NewGuid():N}";
    string _row2Id = $"nip-r2-{Guid.NewGuid():N}";

    /// <summary>
    /// With CssClass "compact" this yields "welrovel-info-panel compact"; a null or blank CssClass
    /// gives the base class alone.
    /// </summary>
    string ComputedCssClass
        => string.IsNullOrWhiteSpace(CssClass) ? "welrovel-info-panel" : $"welrovel-info-panel {CssClass}";

    bool _pendingFit = true;
    IJSObjectReference? _module;



    protected override void OnParametersSet()
    {
        _pendingFit = true;
    }

    /// <summary>
    /// The flag is set only in OnParametersSet, so renders caused by StateHasChanged alone do not
    /// refit. It is cleared before the awaits, so a failed import or call is not retried until
    /// parameters are set again. While IsVisible is false the flag stays set.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (_pendingFit && IsVisible)
        {
            _pendingFit = false;
            _module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./scripts/component-infopanel.js");

            await _module.InvokeVoidAsync(
                "fitInfoPanel",
                _rootId,
                _row1Id,
                _row2Id,
                DesktopLinesPerRow,
                TabletLinesPerRow,
                MobileLinesPerRow,
                MaxFontSizeRem,
                MinFontSizeRem
            );
        }
    }

    // ---- IAsyncDisposable ----
    public async ValueTask DisposeAsync()
    {
        // Any failure from the JS calls, such as the browser connection already being gone, is
        // swallowed, so disposal does not throw.
        try
        {
            if (_module is not null)
            {
                await _module.InvokeVoidAsync("disposeInfoPanel", _rootId);
                await _module.DisposeAsync();
            }
        }
        catch
        {
            // ignore
        }
    }
}
