/*
 * Renders a status pill for one invoice. Its class, icon and text all come from
 * FakturaPresentation for Item, and the aria-label puts a prefix before the same status text so
 * screen readers hear it with context.
 */
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_FakturaStatusBadge : ComponentBase
{
    private const string Scope = "b-69ujzsi4xq";

    [Parameter, EditorRequired] public FakturaItem Item { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        // The status class is appended after the fixed "invoice-status" class.
        builder.AddAttribute(1, "class", "invoice-status " + FakturaPresentation.GetStatusCss(Item));
        builder.AddAttribute(2, "aria-label", "Stav faktury: " + FakturaPresentation.GetStatusText(Item));
        builder.AddAttribute(3, Scope);

        builder.OpenElement(4, "i");
        builder.AddAttribute(5, "class", FakturaPresentation.GetStatusIcon(Item));
        // The icon is hidden from assistive technology because the text already states the status.
        builder.AddAttribute(6, "aria-hidden", "true");
        builder.AddAttribute(7, Scope);
        builder.CloseElement();

        builder.AddMarkupContent(8, "\n    ");
        builder.OpenElement(9, "span");
        builder.AddAttribute(10, Scope);
        builder.AddContent(11, FakturaPresentation.GetStatusText(Item));
        builder.CloseElement();

        builder.CloseElement();
    }
}
