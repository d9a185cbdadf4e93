/*
 * Maps an inquiry state (Stav) plus the viewer's role (IsOZ, Mode) to a badge made of a CSS class,
 * an icon class and a label, all read from the View tuple. BuildRenderTree puts the label in the
 * outer span's title, its aria-label and its visible text, and the icon in an aria-hidden i
 * element.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using PRITENIX.HUB;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_Poptavky_StatusBadge : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            // The class string places the state class between a fixed leading badge class and
            // auto-scale.
            __builder.AddAttribute(1, "class", "welrovel-badge " + View.CssClass + " auto-scale");
            __builder.AddAttribute(2, "title", View.Text);
            __builder.AddAttribute(3, "aria-label", View.Text);
            __builder.AddAttribute(4, "b-8xswoi07yp");
            __builder.OpenElement(5, "i");
            __builder.AddAttribute(6, "class", View.Icon + " badge-icon");
            __builder.AddAttribute(7, "aria-hidden", "true");
            __builder.AddAttribute(8, "b-8xswoi07yp");
            __builder.CloseElement();
            __builder.AddMarkupContent(9, "\n    ");
            __builder.OpenElement(10, "span");
            __builder.AddAttribute(11, "class", "badge-text");
            __builder.AddAttribute(12, "b-8xswoi07yp");
            __builder.AddContent(13, View.Text);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        [Parameter]
        public StavPoptavky_GLOBAL Stav { get; set; }

        [Parameter]
        public bool IsOZ { get; set; }

        [Parameter]
        public AppUserMode Mode { get; set; }

        /// <summary>
        /// View is recomputed on every read, and BuildRenderTree reads it five times.
        /// OZ_nova_ceka_na_vyjadreni gives state-kvyjadreni only when IsOZ is true and Mode is
        /// power_user, and state-bezvyjadreni otherwise. ZAK_ceka_na_rozhodnuti checks only Mode ==
        /// basic_user and ignores IsOZ. Any state not listed, including unnamed enum values, falls
        /// to state-neznamy.
        /// </summary>
        private (string CssClass, string Icon, string Text) View => Stav switch
        {

            StavPoptavky_GLOBAL.processing =>
                ("state-processing", "fas fa-circle-notch fa-spin", "Zpracovávám"),

            StavPoptavky_GLOBAL.OZ_nova_ceka_na_vyjadreni =>
                (IsOZ && Mode == AppUserMode.power_user)
                    ? ("state-kvyjadreni", "far fa-edit", "K vyjádření")
                    : ("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

            StavPoptavky_GLOBAL.OZ_Odmitnuta =>
                ("state-odmitnuto", "far fa-times-circle", "Odmítnuto"),

            StavPoptavky_GLOBAL.ZAK_ceka_na_rozhodnuti =>
                (Mode == AppUserMode.basic_user)
                    ? ("state-kvyjadreni", "far fa-edit", "K vyjádření")
                    : ("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

            StavPoptavky_GLOBAL.ZAK_Objednano =>
                ("state-objednano", "far fa-check-circle", "Objednáno"),

            StavPoptavky_GLOBAL.ZAK_Odmitnuto =>
                ("state-odmitnuto", "far fa-times-circle", "Odmítnuto"),

            _ =>
                ("state-neznamy", "far fa-question-circle", "Neznámý")

        };
    }
}
