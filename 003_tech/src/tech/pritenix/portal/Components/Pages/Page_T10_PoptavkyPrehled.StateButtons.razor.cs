/*
 * Renders the action cell of the inquiry overview grid for one inquiry row. A row in the
 * processing state shows a spinner. A new inquiry awaiting a statement shows approve, reject and
 * edit buttons, but only in power-user mode. Each button sits inside a tooltip that finds it by
 * its element ID. Approve and reject pass their target state to StavPoptavkyButton_Clicked_async,
 * while edit opens a confirmation dialog first. Every other state leaves the cell empty.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Newtonsoft.Json;
using Syncfusion.Blazor.Buttons;
using PRITENIX.DATA;
using Syncfusion.Blazor.Notifications;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using PRITENIX.HUB;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T10_PoptavkyPrehled
    {
        /// <summary>
        /// Only OZ_schvalena_ceka_na_navrh leads to approval, and any other value falls through to
        /// rejection, so callers pass just the two states used by the buttons below.
        /// </summary>
        private Task StavPoptavkyButton_Clicked_async(PoptavkaItem poptavka, StavPoptavky_GLOBAL stav) =>
            stav == StavPoptavky_GLOBAL.OZ_schvalena_ceka_na_navrh ? POPTAVKA_OZ_SCHVALENA(poptavka) : POPTAVKA_OZ_ODMITNUTA(poptavka);

        /// <summary>
        /// The grid hands over the row as object. If it is null or not a PoptavkaItem, item becomes
        /// null, neither state check matches, and nothing is rendered.
        /// </summary>
        private RenderFragment InquiryActionsTemplate(object context) => __builder =>
        {
            var item = context as PoptavkaItem;
            // Processing takes priority, so while the state is processing the spinner replaces the
            // buttons whatever the user mode.
            if(item?.StavPoptavky_GLOBAL == StavPoptavky_GLOBAL.processing)
            {
                // Sequence numbers from 500 up are fixed per source position, and Blazor's diffing
                // relies on them staying constant and unique. New elements therefore need numbers
                // not already used here.
                __builder.OpenComponent<COMPONENT_Spinner>(500);
                __builder.CloseComponent();
            }
            else if(item?.StavPoptavky_GLOBAL == StavPoptavky_GLOBAL.OZ_nova_ceka_na_vyjadreni && _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user)
            {
                __builder.OpenElement(501, "div");
                __builder.AddAttribute(502, "class", "center-items");
                // This valueless attribute is the scoped-CSS marker, and without it the page's
                // isolated styles would not match this div.
                __builder.AddAttribute(503, "b-orlbkgznzc");

                // Each ID embeds POHODA_POPTAVKA_ID so every row gets distinct DOM IDs. For
                // example, ID 42 yields btn_oz_schvalit_42, which the tooltip targets as
                // #btn_oz_schvalit_42.
                var btnID_OZ_SCHVALIT = "btn_oz_schvalit_"+item.POHODA_POPTAVKA_ID;
                var btnID_OZ_ODMITNOUT = "btn_oz_odmitnout_"+item.POHODA_POPTAVKA_ID;
                var btnID_OZ_MODIFIKOVAT = "btn_oz_modifikovat_"+item.POHODA_POPTAVKA_ID;

                __builder.OpenComponent<SfTooltip>(504);
                __builder.AddComponentParameter(505, "Target", $"#{btnID_OZ_SCHVALIT}");
                __builder.AddComponentParameter(506, "Position", Position.TopCenter);
                // The tooltip waits 750 ms before showing and 250 ms before hiding, so it does not
                // flicker as the pointer crosses the grid.
                __builder.AddComponentParameter(507, "OpenDelay", 750d);
                __builder.AddComponentParameter(508, "CloseDelay", 250d);
                __builder.AddAttribute(509, "ContentTemplate", (RenderFragment)(__content =>
                {
                    __content.AddMarkupContent(510, "<div class=\"sfgrid-header-no-break_space_size12\" b-orlbkgznzc>Schválit poptávku</div>");
                }));
                __builder.AddAttribute(511, "ChildContent", (RenderFragment)(__child =>
                {
                    __child.OpenComponent<SfButton>(512);
                    __child.AddComponentParameter(513, "ID", btnID_OZ_SCHVALIT);
                    __child.AddComponentParameter(514, "IconCss", "fas fa-thumbs-up fa-sm");
                    __child.AddComponentParameter(515, "CssClass", "e-small e-primary ralign");
                    // The lambda captures this row's item, so the click acts on the inquiry the
                    // button was rendered for, passing the approval state.
                    __child.AddComponentParameter(516, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await StavPoptavkyButton_Clicked_async(item, StavPoptavky_GLOBAL.OZ_schvalena_ceka_na_navrh)));
                    __child.CloseComponent();
                }));
                __builder.CloseComponent();

                // This whitespace-only markup keeps spacing between the inline buttons, just as
                // the Razor source had it.
                __builder.AddMarkupContent(517, "\r\n\r\n                                                    ");

                __builder.OpenComponent<SfTooltip>(518);
                __builder.AddComponentParameter(519, "Target", $"#{btnID_OZ_ODMITNOUT}");
                __builder.AddComponentParameter(520, "Position", Position.TopCenter);
                __builder.AddComponentParameter(521, "OpenDelay", 750d);
                __builder.AddComponentParameter(522, "CloseDelay", 250d);
                __builder.AddAttribute(523, "ContentTemplate", (RenderFragment)(__content =>
                {
                    __content.AddMarkupContent(524, "<div class=\"sfgrid-header-no-break_space_size12\" b-orlbkgznzc>Odmítnout poptávku</div>");
                }));
                __builder.AddAttribute(525, "ChildContent", (RenderFragment)(__child =>
                {
                    __child.OpenComponent<SfButton>(526);
                    __child.AddComponentParameter(527, "ID", btnID_OZ_ODMITNOUT);
                    __child.AddComponentParameter(528, "IconCss", "fas fa-thumbs-down fa-sm");
                    __child.AddComponentParameter(529, "CssClass", "e-small e-primary ralign");
                    // The rejection click passes OZ_zamitnuta, and
                    // StavPoptavkyButton_Clicked_async routes it to POPTAVKA_OZ_ODMITNUTA.
                    __child.AddComponentParameter(530, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await StavPoptavkyButton_Clicked_async(item, StavPoptavky_GLOBAL.OZ_zamitnuta)));
                    __child.CloseComponent();
                }));
                __builder.CloseComponent();

                __builder.AddMarkupContent(531, "\r\n\r\n                                                    ");

                __builder.OpenComponent<SfTooltip>(532);
                __builder.AddComponentParameter(533, "Target", $"#{btnID_OZ_MODIFIKOVAT}");
                __builder.AddComponentParameter(534, "Position", Position.TopCenter);
                __builder.AddComponentParameter(535, "OpenDelay", 750d);
                __builder.AddComponentParameter(536, "CloseDelay", 250d);
                __builder.AddAttribute(537, "ContentTemplate", (RenderFragment)(__content =>
                {
                    __content.AddMarkupContent(538, "<div class=\"sfgrid-header-no-break_space_size12\" b-orlbkgznzc>Upravit poptávku</div>");
                }));
                __builder.AddAttribute(539, "ChildContent", (RenderFragment)(__child =>
                {
                    __child.OpenComponent<SfButton>(540);
                    __child.AddComponentParameter(541, "ID", btnID_OZ_MODIFIKOVAT);
                    __child.AddComponentParameter(542, "IconCss", "fas fa-edit fa-sm");
                    __child.AddComponentParameter(543, "CssClass", "e-small e-primary ralign");
                    // Editing asks first, then loads the inquiry into the cart.
                    __child.AddComponentParameter(544, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog<PoptavkaItem>(POPTAVKA_OZ_MODIFIKOVAT, item, csOZ_MODIFIKACE_POPTAVKA_START)));
                    __child.CloseComponent();
                }));
                __builder.CloseComponent();

                // This closes the center-items div that wraps all three tooltip and button pairs.
                __builder.CloseElement();
            }
        };
    }
}
