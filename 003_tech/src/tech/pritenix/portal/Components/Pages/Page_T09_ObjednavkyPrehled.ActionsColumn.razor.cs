/*
 * Renders the actions cell of each order row in the grid. A row whose order is processing shows
 * only a spinner. Any other order row shows a copy button with a hover tooltip and an edit button.
 * Each button opens a confirmation dialog for that row's item, with its own constant pair of
 * arguments. Button ids end in the order's POHODA id, so each tooltip attaches to its own row's
 * button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Primitives;
using Microsoft.JSInterop;
using PRITENIX.DATA;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using System.Collections.Concurrent;
using System.Timers;

namespace tech.pritenix.portal.Components.Pages;
public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2
{
    /// <summary>
    /// Combined with the order id to form a per-row element id; the tooltip's Target selector
    /// relies on this same string.
    /// </summary>
    const string btnCP = "btn_copy_";

    private void RenderActionsColumn(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder cell, object context)
    {
        cell.AddContent(0, KopieObjednavkyTemplate(context));
        // The edit button is skipped for processing orders and for any context that is not an
        // ObjednavkaItem, so those cells get only what the copy template renders.
        if (context is ObjednavkaItem { StavObjednavky_GLOBAL: not StavObjednavky_GLOBAL.processing } item)
            cell.AddContent(1, EditButton("btn_edit_" + item.POHODA_OBJEDNAVKA_ID, () => OpenConfirmationDialog<ObjednavkaItem>(OBJEDNAVKA_OZ_MODIFIKOVAT_START, item, csOZ_MODIFIKACE_START)));
    }

    private RenderFragment EditButton(string btnMD, Action onEdit) => builder =>
    {
        builder.OpenComponent<SfButton>(0);
        builder.AddComponentParameter(1, "ID", btnMD);
        builder.AddComponentParameter(2, "IconCss", "fas fa-edit fa-sm");
        builder.AddComponentParameter(3, "CssClass", "e-primary e-small icon-only-button");
        // Passing this as receiver makes Blazor re-render this page after the click handler runs.
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onEdit));
        builder.CloseComponent();
    };

    private RenderFragment<object> KopieObjednavkyTemplate => context => builder =>
    {
        var item = context as ObjednavkaItem;
        // A null item compares unequal to processing, so it falls through to the null check below
        // and renders nothing.
        if (item?.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.processing)
        {
            builder.OpenComponent<COMPONENT_Spinner>(0);
            builder.CloseComponent();
            return;
        }
        if (item != null)
        {
            var buttonId = btnCP + item.POHODA_OBJEDNAVKA_ID;
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "center-items");
            builder.OpenComponent<SfTooltip>(3);
            // Order id 42 gives the selector "#btn_copy_42", matching the button id set further
            // down.
            builder.AddComponentParameter(4, "Target", "#" + buttonId);
            builder.AddComponentParameter(5, "Position", Syncfusion.Blazor.Popups.Position.BottomLeft);
            // Delays are doubles because component parameters set this way must match the
            // parameter's declared type.
            builder.AddComponentParameter(6, "OpenDelay", 750d);
            builder.AddComponentParameter(7, "CloseDelay", 250d);
            builder.AddComponentParameter(8, "ContentTemplate", (RenderFragment)(content =>
            {
                content.AddMarkupContent(9, "<div class=\"sfgrid-header-no-break_space_size12\">Kopie objednávky</div>");
            }));
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(child =>
            {
                child.OpenComponent<SfButton>(11);
                child.AddComponentParameter(12, "ID", buttonId);
                child.AddComponentParameter(13, "IconCss", "fas fa-copy fa-sm");
                child.AddComponentParameter(14, "CssClass", "e-primary e-small icon-only-button");
                child.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    OpenConfirmationDialog<ObjednavkaItem>(OBJEDNAVKA_DUPLIKOVAT, item, csKopieObjednavky);
                }));
                child.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    };
}
