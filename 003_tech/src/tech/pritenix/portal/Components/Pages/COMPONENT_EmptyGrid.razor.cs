/*
 * Renders a decorative empty-state panel. It has accent and orbit spans, an icon, a live message
 * block with optional eyebrow, description and hint, and an optional footer. The footer holds an
 * action button and/or caller-supplied content. Computed properties derive the root classes, the
 * clamped heading level and whether a footer or button appears. HandleAction gates clicks on
 * ActionDisabled. Parameter defaults supply Czech texts and icons whenever the caller leaves them
 * unset.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_EmptyGrid : ComponentBase
{
    /// <summary>
    /// Also written literally in the markup strings below, so any change must be applied to those
    /// strings as well.
    /// </summary>
    private const string ScopeAttribute = "b-b7mw5ku2j1";

    [Parameter]
    public string Eyebrow { get; set; } = "Aktuálně bez záznamů";

    [Parameter]
    public string Title { get; set; } = "Žádné položky k zobrazení";

    [Parameter]
    public string Description { get; set; } =
        "V aktuálním přehledu nejsou žádné položky. Pokud používáte vyhledávání nebo filtry, zkuste je upravit.";

    [Parameter]
    public string? Hint { get; set; }

    [Parameter]
    public bool Compact { get; set; }

    [Parameter]
    public string AdditionalClass { get; set; }

    [Parameter]
    public string IconCssClass { get; set; } = "fas fa-search";

    /// <summary>
    /// Sent as aria-live on the message region so screen readers announce changes politely by
    /// default.
    /// </summary>
    [Parameter]
    public string AriaLive { get; set; } = "polite";

    /// <summary>
    /// Values outside 1–6 are clamped before use.
    /// </summary>
    [Parameter]
    public int HeadingLevel { get; set; } = 3;

    [Parameter]
    public string? ActionText { get; set; }

    [Parameter]
    public string ActionIconCssClass { get; set; } = "fas fa-redo-alt";

    [Parameter]
    public bool ActionDisabled { get; set; }

    [Parameter]
    public EventCallback OnAction { get; set; }

    [Parameter]
    public RenderFragment? FooterContent { get; set; }

    /// <summary>
    /// A button needs both non-blank text and a bound handler. Text without OnAction, or a handler
    /// without text, shows no button.
    /// </summary>
    private bool HasAction =>
        !string.IsNullOrWhiteSpace(ActionText) && OnAction.HasDelegate;

    /// <summary>
    /// The footer wrapper appears when there is a button, caller footer content, or both.
    /// </summary>
    private bool HasFooter =>
        HasAction || FooterContent is not null;

    /// <summary>
    /// For example, 0 becomes 1 and 9 becomes 6, so aria-level stays within the heading range.
    /// </summary>
    private int NormalizedHeadingLevel =>
        Math.Clamp(HeadingLevel, 1, 6);

    /// <summary>
    /// Blank entries are filtered before joining, so Compact true with a null AdditionalClass gives
    /// "empty-grid empty-grid--compact" without stray spaces.
    /// </summary>
    private string RootCssClass =>
        string.Join(" ", new[]
        {
            "empty-grid",
            Compact ? "empty-grid--compact" : null,
            AdditionalClass
        }.Where(value => !string.IsNullOrWhiteSpace(value)));

    /// <summary>
    /// Checks ActionDisabled in code as well as through the disabled attribute. A click that still
    /// arrives is then dropped, and an already completed task is returned.
    /// </summary>
    private Task HandleAction()
    {
        if (ActionDisabled)
        {
            return Task.CompletedTask;
        }

        return OnAction.InvokeAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", RootCssClass);
        builder.AddAttribute(2, ScopeAttribute);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "empty-grid__surface");
        builder.AddAttribute(5, ScopeAttribute);
        // These spans are purely decorative and hidden from assistive technology.
        builder.AddMarkupContent(6,
            "<span class=\"empty-grid__accent\" aria-hidden=\"true\" b-b7mw5ku2j1></span>\n" +
            "        <span class=\"empty-grid__decoration empty-grid__decoration--one\" aria-hidden=\"true\" b-b7mw5ku2j1></span>\n" +
            "        <span class=\"empty-grid__decoration empty-grid__decoration--two\" aria-hidden=\"true\" b-b7mw5ku2j1></span>\n\n        ");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "empty-grid__visual");
        builder.AddAttribute(9, "aria-hidden", "true");
        builder.AddAttribute(10, ScopeAttribute);
        builder.AddMarkupContent(11,
            "<span class=\"empty-grid__orbit empty-grid__orbit--outer\" b-b7mw5ku2j1></span>\n" +
            "            <span class=\"empty-grid__orbit empty-grid__orbit--inner\" b-b7mw5ku2j1></span>\n            ");
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "empty-grid__icon");
        builder.AddAttribute(14, ScopeAttribute);
        // The icon element is emitted even if IconCssClass is blank.
        builder.OpenElement(15, "i");
        builder.AddAttribute(16, "class", IconCssClass);
        builder.AddAttribute(17, ScopeAttribute);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(18,
            "\n            <span class=\"empty-grid__spark empty-grid__spark--one\" b-b7mw5ku2j1></span>\n" +
            "            <span class=\"empty-grid__spark empty-grid__spark--two\" b-b7mw5ku2j1></span>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\n\n        ");

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "empty-grid__content");
        builder.AddAttribute(22, ScopeAttribute);

        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "empty-grid__message");
        builder.AddAttribute(25, "role", "status");
        // aria-atomic "true" makes assistive technology read the whole message, not only the
        // changed part.
        builder.AddAttribute(26, "aria-live", AriaLive);
        builder.AddAttribute(27, "aria-atomic", "true");
        builder.AddAttribute(28, ScopeAttribute);

        if (!string.IsNullOrWhiteSpace(Eyebrow))
        {
            builder.OpenElement(29, "span");
            builder.AddAttribute(30, "class", "empty-grid__eyebrow");
            builder.AddAttribute(31, ScopeAttribute);
            builder.AddContent(32, Eyebrow);
            builder.CloseElement();
        }

        // The title is always rendered, as a div with role heading. Its level therefore comes from
        // the clamped number rather than from an h1–h6 tag.
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "empty-grid__title");
        builder.AddAttribute(35, "role", "heading");
        builder.AddAttribute(36, "aria-level", NormalizedHeadingLevel);
        builder.AddAttribute(37, ScopeAttribute);
        builder.AddContent(38, Title);
        builder.CloseElement();

        if (!string.IsNullOrWhiteSpace(Description))
        {
            builder.OpenElement(39, "p");
            builder.AddAttribute(40, "class", "empty-grid__description");
            builder.AddAttribute(41, ScopeAttribute);
            builder.AddContent(42, Description);
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(Hint))
        {
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "empty-grid__hint");
            builder.AddAttribute(45, ScopeAttribute);
            // Fixed lightbulb icon markup, written only when a hint exists.
            builder.AddMarkupContent(46,
                "<span class=\"empty-grid__hint-icon\" aria-hidden=\"true\" b-b7mw5ku2j1><i class=\"fas fa-lightbulb\" b-b7mw5ku2j1></i></span>\n                        ");
            builder.OpenElement(47, "span");
            builder.AddAttribute(48, ScopeAttribute);
            builder.AddContent(49, Hint);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        if (HasFooter)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "empty-grid__footer");
            builder.AddAttribute(52, ScopeAttribute);

            if (HasAction)
            {
                builder.OpenElement(53, "button");
                builder.AddAttribute(54, "type", "button");
                builder.AddAttribute(55, "class", "empty-grid__action");
                // In Blazor a false boolean attribute is omitted, so the button is enabled unless
                // ActionDisabled is true.
                builder.AddAttribute(56, "disabled", ActionDisabled);
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleAction));
                // Stops the click from bubbling to handlers on ancestor elements, such as a
                // clickable grid row.
                builder.AddEventStopPropagationAttribute(58, "onclick", true);
                builder.AddAttribute(59, ScopeAttribute);

                if (!string.IsNullOrWhiteSpace(ActionIconCssClass))
                {
                    builder.OpenElement(60, "i");
                    builder.AddAttribute(61, "class", ActionIconCssClass);
                    builder.AddAttribute(62, "aria-hidden", "true");
                    builder.AddAttribute(63, ScopeAttribute);
                    builder.CloseElement();
                }

                builder.OpenElement(64, "span");
                builder.AddAttribute(65, ScopeAttribute);
                builder.AddContent(66, ActionText);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Caller content follows the button. A null fragment adds nothing.
            builder.AddContent(67, FooterContent);
            builder.CloseElement();
        }

        // Closes, in order, the content block, the surface and the root section opened at the
        // start.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
