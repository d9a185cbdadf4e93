/*
 * Builds the approval-button cells for the order overview grid as two templates: one for the
 * logistics decision and one for the OZ decision. Each template takes the grid's row context,
 * casts it to ObjednavkaItem and checks the order state. A row in the processing state gets only a
 * spinner. A row in the state awaiting that role's decision gets an approve, reject and modify
 * button, each wrapped in a tooltip. Any other state, or a context that is not an ObjednavkaItem,
 * renders nothing, so the buttons appear only while the decision is pending.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
        #region Logistická potvrzení

        /// <summary>
        /// The grid calls this once per row with that row's data as context. Reading the property
        /// builds a new fragment each time, and every handler closes over the row it was built for,
        /// so a click always acts on its own order.
        /// </summary>
        private RenderFragment<object> LogistikaPotvrzeniTemplate => context => __builder4 =>
        {
            // The cast uses as, so a non-ObjednavkaItem context gives null. Both state checks
            // below then compare against null and fail, and the cell stays empty without throwing.
            var item = context as ObjednavkaItem;

            // The spinner replaces the buttons while the order is being processed, which keeps a
            // second decision from being clicked before the first finishes.
            if (item?.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.processing)
            {
                __builder4.OpenComponent<COMPONENT_Spinner>(641);
                __builder4.CloseComponent();
                // The early return is required here. Without it the spinner would be followed by
                // the state check below, and that check can never match at this point anyway.
                return;
            }

            if (item?.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA)
            {
                // IDs combine a role prefix with the order ID, for example "btn_log_ok_42" for
                // order 42. This keeps them unique across rows, and the log/oz prefixes keep them
                // apart from the OZ template. The tooltip Target finds its button through this ID,
                // so any change must stay identical in both places.
                string btnOK = "btn_log_ok_" + item.POHODA_OBJEDNAVKA_ID;
                string btnNO = "btn_log_no_" + item.POHODA_OBJEDNAVKA_ID;
                string btnMD = "btn_log_md_" + item.POHODA_OBJEDNAVKA_ID;

                // Every integer passed to the builder is a fixed sequence number that lets the
                // renderer match frames between renders. Each must stay a literal unique within
                // the fragment, and these run 641 to 685 without reuse.
                __builder4.OpenElement(642, "div");
                __builder4.AddAttribute(643, "class", "center-items");
                __builder4.AddAttribute(644, "b-oon8ntiv82");

                // The tooltip is attached by the CSS selector "#" plus the button ID rather than
                // by nesting alone. A mismatch between Target and ID silently leaves the button
                // without a tooltip.
                __builder4.OpenComponent<SfTooltip>(645);
                __builder4.AddComponentParameter(646, "Target", "#" + btnOK);
                __builder4.AddComponentParameter(647, "Position", Position.BottomLeft);
                // Delays are in milliseconds: the tooltip waits 750 ms before showing and 250 ms
                // before hiding, so a quick pass of the mouse over the buttons does not flash it.
                __builder4.AddComponentParameter(648, "OpenDelay", 750d);
                __builder4.AddComponentParameter(649, "CloseDelay", 250d);
                __builder4.AddAttribute(650, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(651, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Schválit objednávku</div>")));
                __builder4.AddAttribute(652, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(653);
                    __builder5.AddComponentParameter(654, "ID", btnOK);
                    __builder5.AddComponentParameter(655, "IconCss", "fas fa-thumbs-up fa-sm");
                    __builder5.AddComponentParameter(656, "CssClass", "e-primary e-small icon-only-button");
                    // Passing this as the receiver makes the page re-render after the awaited
                    // handler finishes, so the row's new state, and with it the spinner or an
                    // empty cell, shows up without a manual refresh.
                    __builder5.AddComponentParameter(657, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OBJEDNAVKA_LOGISTIK_SCHVALENA_YES_NO_COMMENT(item)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                // The whitespace text between the tooltip components puts a gap between the inline
                // buttons, the same as line breaks between tags in markup would.
                __builder4.AddMarkupContent(658, "\r\n\r\n");

                __builder4.OpenComponent<SfTooltip>(659);
                __builder4.AddComponentParameter(660, "Target", "#" + btnNO);
                __builder4.AddComponentParameter(661, "Position", Position.BottomLeft);
                __builder4.AddComponentParameter(662, "OpenDelay", 750d);
                __builder4.AddComponentParameter(663, "CloseDelay", 250d);
                __builder4.AddAttribute(664, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(665, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Odmítnout objednávku</div>")));
                __builder4.AddAttribute(666, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(667);
                    __builder5.AddComponentParameter(668, "ID", btnNO);
                    __builder5.AddComponentParameter(669, "IconCss", "fas fa-thumbs-down fa-sm");
                    __builder5.AddComponentParameter(670, "CssClass", "e-primary e-small icon-only-button");
                    __builder5.AddComponentParameter(671, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OBJEDNAVKA_LOGISTIK_ODMITNUTA_YES_NO_COMMENT(item)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                __builder4.AddMarkupContent(672, "\r\n\r\n");

                // Unlike the approve and reject buttons, this modify button starts the
                // modification handler directly with the row's item.
                __builder4.OpenComponent<SfTooltip>(673);
                __builder4.AddComponentParameter(674, "Target", "#" + btnMD);
                __builder4.AddComponentParameter(675, "Position", Position.BottomLeft);
                __builder4.AddComponentParameter(676, "OpenDelay", 750d);
                __builder4.AddComponentParameter(677, "CloseDelay", 250d);
                __builder4.AddAttribute(678, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(679, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Modifikovat objednávku</div>")));
                __builder4.AddAttribute(680, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(681);
                    __builder5.AddComponentParameter(682, "ID", btnMD);
                    __builder5.AddComponentParameter(683, "IconCss", "fas fa-edit fa-sm");
                    __builder5.AddComponentParameter(684, "CssClass", "e-primary e-small icon-only-button");
                    __builder5.AddComponentParameter(685, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OBJEDNAVKA_LOGISTIK_MODIFIKOVAT_START(item)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                // This closes the wrapping div opened above. Open and Close calls must pair
                // exactly, or the render tree nests the next row's content wrongly.
                __builder4.CloseElement();
            }
        };

        #endregion

        #region OZ potvrzení

        /// <summary>
        /// This is the OZ counterpart of the logistics template. Its structure is the same, but its
        /// sequence numbers run 693 to 737 so they do not overlap the other fragment.
        /// </summary>
        private RenderFragment<object> OzPotvrzeniTemplate => context => __builder4 =>
        {
            var item = context as ObjednavkaItem;

            // This is the same processing guard as the logistics template: only a spinner is
            // shown, and the return keeps the buttons out.
            if (item?.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.processing)
            {
                __builder4.OpenComponent<COMPONENT_Spinner>(693);
                __builder4.CloseComponent();
                return;
            }

            // Here the null check is written out before the state comparison, whereas the
            // logistics template relies on the null-conditional operator. The outcome for a
            // missing item is the same: nothing is rendered.
            if (item != null && item.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ)
            {
                // The oz prefix keeps these IDs distinct from the logistics buttons for the same
                // order. For example, order 42 gives "btn_oz_ok_42" next to "btn_log_ok_42".
                string btnOK = "btn_oz_ok_" + item.POHODA_OBJEDNAVKA_ID;
                string btnNO = "btn_oz_no_" + item.POHODA_OBJEDNAVKA_ID;
                string btnMD = "btn_oz_md_" + item.POHODA_OBJEDNAVKA_ID;

                __builder4.OpenElement(694, "div");
                __builder4.AddAttribute(695, "class", "center-items");
                __builder4.AddAttribute(696, "b-oon8ntiv82");

                __builder4.OpenComponent<SfTooltip>(697);
                __builder4.AddComponentParameter(698, "Target", "#" + btnOK);
                __builder4.AddComponentParameter(699, "Position", Position.BottomLeft);
                __builder4.AddComponentParameter(700, "OpenDelay", 750d);
                __builder4.AddComponentParameter(701, "CloseDelay", 250d);
                __builder4.AddAttribute(702, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(703, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Schválit objednávku</div>")));
                __builder4.AddAttribute(704, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(705);
                    __builder5.AddComponentParameter(706, "ID", btnOK);
                    __builder5.AddComponentParameter(707, "IconCss", "fas fa-thumbs-up fa-sm");
                    __builder5.AddComponentParameter(708, "CssClass", "e-primary e-small icon-only-button");
                    __builder5.AddComponentParameter(709, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OBJEDNAVKA_OZ_SCHVALENA_YES_NO_COMMENT(item)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                __builder4.AddMarkupContent(710, "\r\n\r\n");

                __builder4.OpenComponent<SfTooltip>(711);
                __builder4.AddComponentParameter(712, "Target", "#" + btnNO);
                __builder4.AddComponentParameter(713, "Position", Position.BottomLeft);
                __builder4.AddComponentParameter(714, "OpenDelay", 750d);
                __builder4.AddComponentParameter(715, "CloseDelay", 250d);
                __builder4.AddAttribute(716, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(717, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Odmítnout objednávku</div>")));
                __builder4.AddAttribute(718, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(719);
                    __builder5.AddComponentParameter(720, "ID", btnNO);
                    __builder5.AddComponentParameter(721, "IconCss", "fas fa-thumbs-down fa-sm");
                    __builder5.AddComponentParameter(722, "CssClass", "e-primary e-small icon-only-button");
                    __builder5.AddComponentParameter(723, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        async () => await OBJEDNAVKA_OZ_ODMITNUTA_YES_NO_COMMENT(item)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                __builder4.AddMarkupContent(724, "\r\n\r\n");

                __builder4.OpenComponent<SfTooltip>(725);
                __builder4.AddComponentParameter(726, "Target", "#" + btnMD);
                __builder4.AddComponentParameter(727, "Position", Position.BottomLeft);
                __builder4.AddComponentParameter(728, "OpenDelay", 750d);
                __builder4.AddComponentParameter(729, "CloseDelay", 250d);
                __builder4.AddAttribute(730, "ContentTemplate", (RenderFragment)(__builder5 =>
                    __builder5.AddMarkupContent(731, "<div class=\"sfgrid-header-no-break_space_size12\" b-oon8ntiv82>Modifikovat objednávku</div>")));
                __builder4.AddAttribute(732, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    __builder5.OpenComponent<SfButton>(733);
                    __builder5.AddComponentParameter(734, "ID", btnMD);
                    __builder5.AddComponentParameter(735, "IconCss", "fas fa-edit fa-sm");
                    __builder5.AddComponentParameter(736, "CssClass", "e-primary e-small icon-only-button");
                    // Modification from the OZ side is not started directly. It goes through
                    // OpenConfirmationDialog, which receives OBJEDNAVKA_OZ_MODIFIKOVAT_START, the
                    // row item and csOZ_MODIFIKACE_START. The handler is passed as a method group
                    // rather than awaited here.
                    __builder5.AddComponentParameter(737, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => OpenConfirmationDialog<ObjednavkaItem>(OBJEDNAVKA_OZ_MODIFIKOVAT_START, item, csOZ_MODIFIKACE_START)));
                    __builder5.CloseComponent();
                }));
                __builder4.CloseComponent();

                // This closes the OZ template's div. Every path either returns early, renders
                // nothing, or reaches this balanced close.
                __builder4.CloseElement();
            }
        };

        #endregion
    }
}
