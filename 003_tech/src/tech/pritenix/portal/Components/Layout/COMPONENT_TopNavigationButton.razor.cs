/*
 * Renders a top-navigation button as a Syncfusion SfButton built directly in a render tree,
 * holding an icon, a text label, an optional badge and an optional external-link icon. Clicks on
 * the inner button reach the parent's OnClick callback, and the mouse event details are dropped on
 * the way.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;

namespace tech.pritenix.portal.Components.Layout;

public class COMPONENT_TopNavigationButton : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public string Text { get; set; } = string.Empty;

    [Parameter]
    public string IconCss { get; set; } = "fas fa-compass";

    [Parameter]
    public string? BadgeText { get; set; }

    [Parameter]
    public bool IsExternal { get; set; }

    [Parameter]
    public string CssClass { get; set; } = "e-inherit topnav-btn";

    [Parameter]
    public Dictionary<string, object>? HtmlAttributes { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfButton>(0);
        builder.AddComponentParameter(1, "CssClass", CssClass);
        builder.AddComponentParameter(2, "HtmlAttributes", HtmlAttributes);
        // Creating the callback with this component as receiver means the component re-renders
        // after the parent's handler finishes.
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)RenderButtonContent);
        builder.CloseComponent();
    }

    private void RenderButtonContent(RenderTreeBuilder content)
    {
        // Sequence numbers 5 to 18 continue the outer numbering and must stay fixed for each call
        // site so the renderer can match elements between renders.
        content.OpenElement(5, "span");
        content.AddAttribute(6, "class", "topnav-item-icon");
        content.AddAttribute(7, "aria-hidden", "true");
        content.OpenElement(8, "i");
        content.AddAttribute(9, "class", IconCss);
        content.CloseElement();
        content.CloseElement();

        content.AddMarkupContent(10, "\n\n    ");

        content.OpenElement(11, "span");
        content.AddAttribute(12, "class", "topnav-item-label");
        content.AddContent(13, Text);
        content.CloseElement();

        // Null, empty and whitespace-only badge text all leave the badge element out entirely.
        if (!string.IsNullOrWhiteSpace(BadgeText))
        {
            content.OpenElement(14, "span");
            content.AddAttribute(15, "class", "e-badge e-badge-pill topnav-badge");
            content.AddAttribute(16, "aria-hidden", "true");
            content.AddContent(17, BadgeText);
            content.CloseElement();
        }

        // The external-link icon is constant, so it goes in as a single markup block instead of
        // separate elements.
        if (IsExternal)
        {
            content.AddMarkupContent(18, "<span class=\"topnav-external-icon\" aria-hidden=\"true\"><i class=\"fas fa-external-link-alt\"></i></span>");
        }
    }

    /// <summary>
    /// If the parent never set OnClick, the call finishes without running anything.
    /// </summary>
    private Task HandleClick(MouseEventArgs _)
        => OnClick.InvokeAsync();
}
