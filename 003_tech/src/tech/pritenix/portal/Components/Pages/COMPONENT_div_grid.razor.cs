/*
 * Keeps the usage grid reference and turns reported element heights into a grid height stored in
 * the injected GlobalData, refreshing the grid when that height changes. ElementSizeComponent
 * wraps a callback so JavaScript can deliver sizes through a DotNetObjectReference, which Dispose
 * releases.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Grids;
using PRITENIX.DATA;


namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_div_grid : ComponentBase, IDisposable
{
    [Inject] GlobalData _globalData { get; set; }
    [Inject] private IJSRuntime JS { get; set; }

    public class ElementSize
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }


    public class ElementSizeComponent
    {
        private readonly Action<ElementSize> _onResize;

        public ElementSizeComponent(Action<ElementSize> onResize)
        {
            _onResize = onResize;
        }

        [JSInvokable]
        public void OnResize(ElementSize size)
        {
            _onResize(size);
        }
    }

    [Parameter] public IPage_Balicky_State? _PageState { get; set; }

  


    /////////////////////////////////////////////////////////////////
    /// RAZOR COMPONENT
    /////////////////////////////////////////// 
    private SfGrid<PouzitiItem> GRID_Items;

    private double currentWidth;
    private double currentHeight;
    private DotNetObjectReference<ElementSizeComponent> dotNetRef;



    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        return;
    }




    /// <summary>
    /// The height is cut by 100 px, with a floor of 150: a reported 600.7 becomes 500, and 200
    /// becomes 150. A repeated 600 recomputes 500, but it matches previousHeight, so no refresh
    /// runs.
    /// </summary>
    public void OnResize(ElementSize size)
    {
        currentHeight = size.Height;
        var previousHeight = _globalData.currentHeight;

        if(_globalData.currentHeight != (int)currentHeight)
        {
            _globalData.currentHeight = ((int)currentHeight - 100 > 150 ? (int)currentHeight - 100 : 150);  

        }
        if(previousHeight != _globalData.currentHeight)
        {
            

            // InvokeAsync runs the refresh on the renderer's context, because the call can come
            // from JS outside that context.
            InvokeAsync(async () =>
            {
                if (GRID_Items is not null)
                    await GRID_Items.Refresh();


                StateHasChanged(); // Vynutí aktualizaci UI
            });
        }



    }


    public void Dispose()
    {
        dotNetRef?.Dispose();
    }
}
