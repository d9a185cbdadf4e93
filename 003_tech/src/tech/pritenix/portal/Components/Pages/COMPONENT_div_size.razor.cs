/*
 * Measures the element with id myDiv and shows its size. After the first render it registers a
 * DotNetObjectReference with the JS function observeElementResize. It then reads the initial size
 * through getElementSize, so numbers show before any resize event.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_div_size : ComponentBase, IDisposable
{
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


    private double currentWidth;
    private double currentHeight;
    private DotNetObjectReference<ElementSizeComponent> dotNetRef;


    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The reference has to stay alive while JS may call back through it; Dispose releases
            // it.
            dotNetRef = DotNetObjectReference.Create(new ElementSizeComponent(OnResize));
            await JS.InvokeVoidAsync("observeElementResize", "myDiv", dotNetRef);

            var size = await JS.InvokeAsync<ElementSize>("getElementSize", "myDiv");
            OnResize(size);
        }
    }




    /// <summary>
    /// Stores the values and requests a re-render so the displayed numbers update.
    /// </summary>
    public void OnResize(ElementSize size)
    {
        currentWidth = size.Width;
        currentHeight = size.Height;
        // InvokeAsync is used because JS callbacks may arrive outside the renderer's context. The
        // discard means the re-render is not awaited.
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        dotNetRef?.Dispose();
    }
}
