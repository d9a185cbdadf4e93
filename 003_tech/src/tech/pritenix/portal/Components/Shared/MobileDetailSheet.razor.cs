/*
 * Renders a non-modal detail panel in three parts. The header holds an icon, optional eyebrow
 * text, the title and an icon close button. Below come the caller's child content and a footer
 * with a second close button. Both close buttons go through one handler that only raises OnClose,
 * so the parent decides whether and how the sheet goes away.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace tech.pritenix.portal.Components.Shared
{
    /// <summary>
    /// Keeps no open or closed state of its own; the parent decides whether it is rendered at all.
    /// </summary>
    public class MobileDetailSheet : ComponentBase
    {

        /// <summary>
        /// Added as a bare attribute to each element built in code and written by hand into the
        /// literal markup, so both must match.
        /// </summary>
        private const string Scope = "b-vz23a1st5v";

        /// <summary>
        /// A new id per instance, so aria-labelledby points at this sheet's own title when several
        /// sheets are on the page.
        /// </summary>
        private readonly string _titleId = $"mobile-detail-sheet-title-{Guid.NewGuid():N}";

        [Parameter, EditorRequired]
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// An empty or whitespace value hides the small eyebrow element entirely; the default text
        /// shows when the caller leaves the parameter unset.
        /// </summary>
        [Parameter]
        public string Eyebrow { get; set; } = "Detail produktu";

        [Parameter]
        public string IconCss { get; set; } = "fas fa-box-open";

        [Parameter]
        public string CloseAriaLabel { get; set; } = "Zavřít detail produktu";

        [Parameter]
        public string CloseText { get; set; } = "Zavřít detail";

        [Parameter]
        public string? CssClass { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public EventCallback OnClose { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            // A null CssClass gives "mobile-detail-sheet " with a trailing space; any value is
            // appended after the base class.
            builder.AddAttribute(1, "class", "mobile-detail-sheet " + CssClass);
            builder.AddAttribute(2, "role", "dialog");
            // Marked as a dialog but not modal, so content behind the sheet is still treated as
            // reachable.
            builder.AddAttribute(3, "aria-modal", "false");
            builder.AddAttribute(4, "aria-labelledby", _titleId);
            builder.AddAttribute(5, Scope);

            builder.OpenElement(6, "header");
            builder.AddAttribute(7, "class", "mobile-detail-sheet__header");
            builder.AddAttribute(8, Scope);

            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "mobile-detail-sheet__header-icon");
            builder.AddAttribute(11, "aria-hidden", "true");
            builder.AddAttribute(12, Scope);
            builder.OpenElement(13, "i");
            builder.AddAttribute(14, "class", IconCss);
            builder.AddAttribute(15, Scope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(16, "\n\n        ");

            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "mobile-detail-sheet__heading");
            builder.AddAttribute(19, Scope);
            // Sequences 20 to 22 stay reserved for the eyebrow even when it is skipped.
            if (!string.IsNullOrWhiteSpace(Eyebrow))
            {
                builder.OpenElement(20, "small");
                builder.AddAttribute(21, Scope);
                builder.AddContent(22, Eyebrow);
                builder.CloseElement();
            }
            builder.OpenElement(23, "strong");
            builder.AddAttribute(24, "id", _titleId);
            builder.AddAttribute(25, Scope);
            builder.AddContent(26, Title);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(27, "\n\n        ");

            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "type", "button");
            builder.AddAttribute(30, "class", "mobile-detail-sheet__close-icon");
            builder.AddAttribute(31, "aria-label", CloseAriaLabel);
            // The tooltip text is fixed while the aria-label comes from CloseAriaLabel, so
            // changing one leaves the other unchanged.
            builder.AddAttribute(32, "title", "Zavřít");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestCloseAsync));
            builder.AddAttribute(34, Scope);
            builder.AddMarkupContent(35, "<i class=\"fas fa-times\" aria-hidden=\"true\" b-vz23a1st5v></i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(36, "\n\n    ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "mobile-detail-sheet__body");
            builder.AddAttribute(39, Scope);
            // A null ChildContent leaves the body element empty.
            builder.AddContent(40, ChildContent);
            builder.CloseElement();
            builder.AddMarkupContent(41, "\n\n    ");

            builder.OpenElement(42, "footer");
            builder.AddAttribute(43, "class", "mobile-detail-sheet__footer");
            builder.AddAttribute(44, Scope);
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "type", "button");
            builder.AddAttribute(47, "class", "mobile-detail-sheet__close-button");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RequestCloseAsync));
            builder.AddAttribute(49, Scope);
            builder.AddMarkupContent(50, "<i class=\"fas fa-times\" aria-hidden=\"true\" b-vz23a1st5v></i>\n            ");
            builder.OpenElement(51, "span");
            builder.AddAttribute(52, Scope);
            builder.AddContent(53, CloseText);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// With no handler bound, the default OnClose callback does nothing and completes at once,
        /// so both buttons then have no effect.
        /// </summary>
        private Task RequestCloseAsync()
            => OnClose.InvokeAsync();
    }
}
