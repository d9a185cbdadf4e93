/*
 * Renders a heading and the div with id myDiv. Inside the div, a paragraph shows currentWidth and
 * currentHeight as last set by OnResize in the code-behind.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_div_size
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Dynamická detekce velikosti divu</h3>");

        builder.OpenElement(1, "div");
        // This id must match the one the code-behind passes to observeElementResize and
        // getElementSize.
        builder.AddAttribute(2, "id", "myDiv");
        builder.AddAttribute(3, "style", "width: 100%; height: 100%; background-color: lightblue;");
        builder.AddContent(4, "Obsah divu, který může měnit velikost.");

        builder.OpenElement(5, "p");
        builder.AddContent(6, "Aktuální šířka: ");
        builder.AddContent(7, currentWidth);
        builder.AddContent(8, " px, aktuální výška: ");
        builder.AddContent(9, currentHeight);
        builder.AddContent(10, " px");
        builder.CloseElement();

        builder.CloseElement();
    }
}
