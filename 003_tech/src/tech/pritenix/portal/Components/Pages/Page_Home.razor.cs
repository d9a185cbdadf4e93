/*
 * Serves the root address "/" without rendering markup of its own. On first initialization it
 * passes "/aktualne" to GlobalData.NavigateToStartupDefault and leaves the next step to that
 * method.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages;

[Microsoft.AspNetCore.Components.Route("/")]
public class Page_Home : ComponentBase
{
    [global::Microsoft.AspNetCore.Components.Inject]
    private GlobalData _globalData { get; set; } = default!;
    [global::Microsoft.AspNetCore.Components.Inject]
    private NavigationManager Navigation { get; set; } = default!;

    protected override void OnInitialized()
    {
        _globalData.NavigateToStartupDefault("/aktualne");
    }
}
