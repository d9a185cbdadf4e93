/*
 * Declares a component whose BuildRenderTree is empty, so it renders no markup wherever it is
 * placed, and it declares no parameters, injected services or state.
 */
namespace tech.pritenix.portal.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using PRITENIX.DATA;
    using Newtonsoft.Json;
    using Syncfusion.Blazor.Grids;
    using Syncfusion.Blazor.Navigations;

    public class COMPONENT_ProductPageCompact2 : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
