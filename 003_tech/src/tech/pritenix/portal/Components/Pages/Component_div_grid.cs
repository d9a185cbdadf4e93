/*
 * Builds the usage grid's markup in code: a div with id myDiv wrapping a Syncfusion card whose
 * content is a grid of PouzitiItem rows taken from the page state's selected item. The grid height
 * comes from the injected GlobalData, which OnResize in the code-behind recalculates. The grid
 * instance is captured into GRID_Items so OnResize can refresh it. Eight columns are defined;
 * long-text columns and narrow headers use small helper templates that wrap their content in a div
 * with a shared CSS class.
 */
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Grids;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_div_grid
{
    /// <summary>
    /// Both helper templates use this class, so templated cell text and templated header text share
    /// one style.
    /// </summary>
    private const string CellCssClass = "sfgrid-header-no-break_space_size12";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "myDiv");
        builder.AddAttribute(2, "style", "width: calc(100% - 12px); height: 100%; margin-top: 8px; margin-left: 6px;");

        builder.OpenComponent<SfCard>(3);
        builder.AddComponentParameter(4, "CssClass", "maximize");
        // The card content is built in a lambda that runs under SfCard's own builder, so its
        // sequence numbers start again at 0.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<CardContent>(0);
            cardBuilder.AddAttribute(1, "ChildContent", (RenderFragment)RenderGrid);
            cardBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SfGrid<PouzitiItem>>(0);
        // When no item is selected, or the item has no usage list, a new empty collection is
        // bound, and the grid shows its EmptyRecordTemplate.
        builder.AddComponentParameter(1, "DataSource", _PageState.SELECTED_KomponentaItem?.PouzitiItems ?? new ObservableCollection<PouzitiItem>());
        builder.AddComponentParameter(2, "AllowFiltering", true);
        builder.AddComponentParameter(3, "AllowSorting", true);
        builder.AddComponentParameter(4, "RowHeight", 22d);
        // The height is read from GlobalData on each render; a stored 500 gives "500px". It
        // changes only after OnResize updates it and a re-render follows.
        builder.AddComponentParameter(5, "Height", $"{_globalData.currentHeight}px");
        builder.AddComponentParameter(6, "Width", "100%");
        builder.AddComponentParameter(7, "AllowResizing", true);
        builder.AddComponentParameter(8, "EnableVirtualMaskRow", false);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGridContent);
        // The capture keeps GRID_Items pointing at the live grid so OnResize can call Refresh. It
        // stays null until the grid first renders, which OnResize checks for.
        builder.AddComponentReferenceCapture(10, grid => GRID_Items = (SfGrid<PouzitiItem>)grid);
        builder.CloseComponent();
    }

    private void RenderGridContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridTemplates>(0);
        // The template receives the selected item, so COMPONENT_EmptyGrid_balicek_plodiny can tell
        // "nothing selected" apart from "selected but no usage rows".
        builder.AddAttribute(1, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => emptyBuilder =>
        {
            emptyBuilder.OpenComponent<COMPONENT_EmptyGrid_balicek_plodiny>(0);
            emptyBuilder.AddComponentParameter(1, "SelectedItem", _PageState?.SELECTED_KomponentaItem);
            emptyBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridPageSettings>(2);
        builder.AddComponentParameter(3, "PageSize", 50);
        builder.CloseComponent();

        builder.OpenComponent<GridTextWrapSettings>(4);
        builder.AddComponentParameter(5, "WrapMode", WrapMode.Both);
        builder.CloseComponent();

        builder.OpenComponent<GridColumns>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderColumns);
        builder.CloseComponent();
    }

    /// <summary>
    /// Columns appear in the order they are declared. Each Field uses nameof, so renaming a
    /// PouzitiItem property breaks the build instead of leaving a column bound to nothing.
    /// </summary>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", nameof(PouzitiItem.MDB_Pouziti_Plodina));
        builder.AddComponentParameter(2, "HeaderText", "Plodina");
        builder.AddComponentParameter(3, "Width", "100px");
        builder.AddComponentParameter(4, "MinWidth", "80px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(5);
        builder.AddComponentParameter(6, "Field", nameof(PouzitiItem.MDB_Pouziti_SkodCin));
        builder.AddComponentParameter(7, "HeaderText", "Indikace");
        builder.AddComponentParameter(8, "Width", "240px");
        builder.AddComponentParameter(9, "MinWidth", "120px");
        // Only the indication column and the note column use CellTemplate, which puts their long
        // text inside the shared styled div.
        builder.AddAttribute(10, "Template", CellTemplate(record => record?.MDB_Pouziti_SkodCin));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(11);
        builder.AddComponentParameter(12, "Field", nameof(PouzitiItem.MDB_Pouziti_Davkovani));
        builder.AddComponentParameter(13, "HeaderText", "Dávkování");
        builder.AddComponentParameter(14, "Width", "160");
        builder.AddComponentParameter(15, "MinWidth", "90px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(16);
        builder.AddComponentParameter(17, "Field", nameof(PouzitiItem.MDB_Pouziti_OchrLh));
        builder.AddComponentParameter(18, "Width", "80px");
        builder.AddComponentParameter(19, "MinWidth", "80px");
        // A HeaderTemplate replaces plain HeaderText here and in the last two columns, so those
        // headings render inside the styled div.
        builder.AddAttribute(20, "HeaderTemplate", HeaderTemplate("Ochranná lhůta"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(21);
        builder.AddComponentParameter(22, "Field", nameof(PouzitiItem.MDB_Pouziti_PocetAplikaci));
        builder.AddComponentParameter(23, "HeaderText", "Počet aplikací");
        builder.AddComponentParameter(24, "Width", "80px");
        builder.AddComponentParameter(25, "MinWidth", "60px");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(26);
        builder.AddComponentParameter(27, "Field", nameof(PouzitiItem.MDB_Pouziti_Poznamka));
        builder.AddComponentParameter(28, "HeaderText", "Poznámka");
        builder.AddComponentParameter(29, "Width", "250px");
        builder.AddComponentParameter(30, "MinWidth", "120px");
        builder.AddAttribute(31, "Template", CellTemplate(record => record?.MDB_Pouziti_Poznamka));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(32);
        builder.AddComponentParameter(33, "Field", nameof(PouzitiItem.MDB_Pouziti_LetApl));
        builder.AddComponentParameter(34, "Width", "110px");
        builder.AddComponentParameter(35, "MinWidth", "60px");
        // MaxWidth caps resizing at 110 px here. In the last column, Width, MinWidth and MaxWidth
        // are all 60 px, which fixes its width.
        builder.AddComponentParameter(36, "MaxWidth", "110px");
        builder.AddAttribute(37, "HeaderTemplate", HeaderTemplate("Letecká aplikace"));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(38);
        builder.AddComponentParameter(39, "Field", nameof(PouzitiItem.MDB_Pouziti_Moreni));
        builder.AddComponentParameter(40, "Width", "60px");
        builder.AddComponentParameter(41, "MinWidth", "60px");
        builder.AddComponentParameter(42, "MaxWidth", "60px");
        builder.AddAttribute(43, "HeaderTemplate", HeaderTemplate("Moření"));
        builder.CloseComponent();
    }

    /// <summary>
    /// Casts the grid's row context to PouzitiItem. A context of any other type becomes null, which
    /// the selector lambdas pass through with ?., so the cell renders empty.
    /// </summary>
    private static RenderFragment<object> CellTemplate(Func<PouzitiItem?, object?> value)
        => context => cellBuilder =>
        {
            PouzitiItem? record = context as PouzitiItem;
            cellBuilder.OpenElement(0, "div");
            cellBuilder.AddAttribute(1, "class", CellCssClass);
            cellBuilder.AddContent(2, value(record));
            cellBuilder.CloseElement();
        };

    /// <summary>
    /// The header context is ignored and only the fixed text is rendered, so one template shape
    /// serves any column.
    /// </summary>
    private static RenderFragment<object> HeaderTemplate(string text)
        => context => headerBuilder =>
        {
            headerBuilder.OpenElement(0, "div");
            headerBuilder.AddAttribute(1, "class", CellCssClass);
            headerBuilder.AddContent(2, text);
            headerBuilder.CloseElement();
        };
}
