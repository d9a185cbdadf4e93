/*
 * Shows a dismissible information box with up to two text rows, and renders nothing when it is
 * hidden or both rows are blank. Dismissal goes through OnDismiss. The component never changes
 * IsVisible itself, so the parent hides the note by passing IsVisible as false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_DismissibleInfoNote : ComponentBase
{
    /// <summary>
    /// This token is added as a valueless attribute to each element built here. It is also typed
    /// literally inside the markup strings of the icon and close button, so the constant and those
    /// strings must change together.
    /// </summary>
    private const string ScopeAttribute = "b-eapkygji2d";

    [Parameter]
    public string InfoRow1 { get; set; }

    [Parameter]
    public string InfoRow2 { get; set; }

    [Parameter]
    public bool IsVisible { get; set; }

    [Parameter]
    public string AdditionalClass { get; set; }

    [Parameter]
    public string AriaLabel { get; set; } = "Informace";

    [Parameter]
    public EventCallback OnDismiss { get; set; }

    /// <summary>
    /// True if either row has non-whitespace text. For example, InfoRow1 "  " with InfoRow2 null
    /// gives false.
    /// </summary>
    private bool HasContent =>
        !string.IsNullOrWhiteSpace(InfoRow1) ||
        !string.IsNullOrWhiteSpace(InfoRow2);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning before any element is opened yields an empty render, so no empty section is
        // left in the page.
        if (!IsVisible || !HasContent)
        {
            return;
        }

        builder.OpenElement(0, "section");
        // Concatenating a null AdditionalClass yields "welrovel-info-note " with a trailing space,
        // which is harmless in a class list.
        builder.AddAttribute(1, "class", "welrovel-info-note " + AdditionalClass);
        builder.AddAttribute(2, "role", "status");
        builder.AddAttribute(3, "aria-label", AriaLabel);
        builder.AddAttribute(4, ScopeAttribute);
        builder.AddMarkupContent(5,
            "<span class=\"welrovel-info-note__icon\" aria-hidden=\"true\" b-eapkygji2d><i class=\"fas fa-info-circle\" b-eapkygji2d></i></span>\n\n        ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "welrovel-info-note__content");
        builder.AddAttribute(8, ScopeAttribute);

        // Each row is written only if it is non-blank. The fixed sequence numbers let the diff
        // match the second row correctly when the first row comes or goes.
        if (!string.IsNullOrWhiteSpace(InfoRow1))
        {
            builder.OpenElement(9, "p");
            builder.AddAttribute(10, ScopeAttribute);
            builder.AddContent(11, InfoRow1);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(InfoRow2))
        {
            builder.OpenElement(12, "p");
            builder.AddAttribute(13, ScopeAttribute);
            builder.AddContent(14, InfoRow2);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(15, "\n\n        ");

        builder.OpenElement(16, "button");
        builder.AddAttribute(17, "type", "button");
        builder.AddAttribute(18, "title", "Zavřít informaci");
        builder.AddAttribute(19, "aria-label", "Zavřít informaci");
        // Wraps OnDismiss as a mouse-click handler. The click arguments are not passed to the
        // parent.
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDismiss));
        builder.AddAttribute(21, ScopeAttribute);
        builder.AddMarkupContent(22, "<i class=\"fas fa-times\" aria-hidden=\"true\" b-eapkygji2d></i>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
