/*
 * Renders a product's crops in a sortable Syncfusion grid, where each crop row expands into a
 * second grid of that crop's usages. BuildRenderTree chooses between the crop grid and a compact
 * empty-state panel. The crop grid's detail template calls BuildUsageDetail for the expanded row,
 * which makes the same choice between the usage grid and its own empty panel. The helper methods
 * take a base sequence number and add fixed offsets to it, so each call site reserves a block of
 * numbers and the next call site starts past it.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using PRITENIX.DATA;
using Syncfusion.Blazor.Grids;

namespace tech.pritenix.portal.Components.Pages
{
    public class COMPONENT_BalickyDetail : ProductFunctionsComponent
    {
        /// <summary>
        /// The crop texts appear in two cases: when the product has no crops at all, and through
        /// the grid's empty-record template when the crop grid itself has no rows to show.
        /// </summary>
        private const string CropsEyebrow = "Použití a bezpečnost";
        private const string CropsTitle = "Nejsou evidovány žádné plodiny";
        private const string CropsDescription = "K tomuto přípravku nejsou v aktuálních datech přiřazené žádné plodiny ani navazující použití.";
        private const string CropsIcon = "fas fa-seedling";

        private const string UsageEyebrow = "Detail použití";
        private const string UsageTitle = "Pro tuto plodinu nejsou evidována použití";
        private const string UsageDescription = "Vybraná plodina nemá v aktuálních datech žádné odpovídající dávkování ani aplikace.";
        private const string UsageIcon = "fas fa-clipboard-list";

        /// <summary>
        /// CSS class of the div that wraps the text in templated usage cells.
        /// </summary>
        private const string CellCssClass = "sfgrid-header-no-break_space_size12";

        [Parameter]
        public ProductItem? Product { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var product = Product;
            // The grid is built only when the product exists and has at least one crop. A null
            // product, a null crop list and an empty list all end in the empty panel instead.
            if (product?.OznaceniItems?.Any() == true)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "detail-grid-wrapper");
                builder.OpenComponent<SfGrid<OznaceniItem>>(2);
                builder.AddComponentParameter(3, "ID", "OznaceniItem");
                builder.AddComponentParameter(4, "DataSource", product.OznaceniItems);
                builder.AddComponentParameter(5, "AllowPaging", false);
                builder.AddComponentParameter(6, "AllowResizing", false);
                builder.AddComponentParameter(7, "AllowSorting", true);
                builder.AddComponentParameter(8, "AllowTextWrap", true);
                builder.AddComponentParameter(9, "RowHeight", 22d);
                builder.AddComponentParameter(10, "CssClass", "compact-grid");
                builder.AddComponentParameter(11, "Width", "100%");
                builder.AddAttribute(12, "ChildContent", (RenderFragment)BuildCropGridContent);
                builder.CloseComponent();
                builder.CloseElement();
                // Returning here keeps the empty panel out of the tree once the grid has been
                // rendered.
                return;
            }

            // The panel takes its own sequence block from 131 to 136, apart from the 0 to 12 used
            // by the grid branch of this method.
            BuildEmptyGrid(builder, 131, CropsEyebrow, CropsTitle, CropsDescription, CropsIcon);
        }

        /// <summary>
        /// Child content of the crop grid: the empty and detail templates, wrap and sort settings,
        /// and a single crop column. The sort settings at 116 use numbers up to 122, so the columns
        /// start at 124.
        /// </summary>
        private static void BuildCropGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridTemplates>(13);
            builder.AddAttribute(14, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => empty =>
                BuildEmptyGrid(empty, 15, CropsEyebrow, CropsTitle, CropsDescription, CropsIcon)));
            // The grid passes each expanded row as an object. A row that is not an OznaceniItem
            // becomes null here and therefore shows the usage empty panel.
            builder.AddAttribute(21, "DetailTemplate", (RenderFragment<object>)(cropContext => detail =>
                BuildUsageDetail(detail, cropContext as OznaceniItem)));
            builder.CloseComponent();

            builder.OpenComponent<GridTextWrapSettings>(113);
            builder.AddComponentParameter(114, "WrapMode", WrapMode.Both);
            builder.CloseComponent();

            // Crops are sorted ascending by MDB_OZNACENI_PLODINA when the grid is built.
            BuildSortSettings(builder, 116, "MDB_OZNACENI_PLODINA");

            builder.OpenComponent<GridColumns>(124);
            builder.AddAttribute(125, "ChildContent", (RenderFragment)(columns =>
                BuildColumn(columns, 126, "MDB_OZNACENI_PLODINA", "Plodina", "120px", "100px")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the expanded-row content for one crop: a usage grid when the crop has at least
        /// one usage, otherwise the usage empty panel. Unlike the crop grid, this grid allows
        /// column resizing and has AllowTextWrap set to false.
        /// </summary>
        private static void BuildUsageDetail(RenderTreeBuilder builder, OznaceniItem? crop)
        {
            if (crop?.PouzitiItems?.Any() == true)
            {
                builder.OpenComponent<SfGrid<PouzitiItem>>(22);
                builder.AddComponentParameter(23, "ID", "PouzitiItem");
                builder.AddComponentParameter(24, "DataSource", crop.PouzitiItems);
                builder.AddComponentParameter(25, "AllowPaging", false);
                builder.AddComponentParameter(26, "AllowResizing", true);
                builder.AddComponentParameter(27, "AllowSorting", true);
                builder.AddComponentParameter(28, "AllowTextWrap", false);
                builder.AddComponentParameter(29, "RowHeight", 22d);
                builder.AddComponentParameter(30, "CssClass", "compact-grid");
                builder.AddComponentParameter(31, "Width", "100%");
                builder.AddAttribute(32, "ChildContent", (RenderFragment)BuildUsageGridContent);
                builder.CloseComponent();
                return;
            }

            BuildEmptyGrid(builder, 106, UsageEyebrow, UsageTitle, UsageDescription, UsageIcon);
        }

        /// <summary>
        /// Child content of the usage grid. The empty-record panel inside the template uses 35 to
        /// 40, and the sort settings at 45 use 45 to 51, so the columns start at 53.
        /// </summary>
        private static void BuildUsageGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridTemplates>(33);
            builder.AddAttribute(34, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => empty =>
                BuildEmptyGrid(empty, 35, UsageEyebrow, UsageTitle, UsageDescription, UsageIcon)));
            builder.CloseComponent();

            builder.OpenComponent<GridTextWrapSettings>(42);
            builder.AddComponentParameter(43, "WrapMode", WrapMode.Both);
            builder.CloseComponent();

            BuildSortSettings(builder, 45, "MDB_Pouziti_SkodCin");

            builder.OpenComponent<GridColumns>(53);
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(columns =>
            {
                // Only the indication and note columns get a template that puts their text in a
                // div with CellCssClass; the other columns show the raw field value. Bases are
                // spaced by the offsets each call takes: a templated column uses base to base+8
                // (55 to 63, next 65), a plain one base to base+4, and one with maxWidth base to
                // base+5.
                BuildColumn(columns, 55, "MDB_Pouziti_SkodCin", "Indikace", "240px", "140px", cellText: item => item.MDB_Pouziti_SkodCin);
                BuildColumn(columns, 65, "MDB_Pouziti_Davkovani", "Dávkování", "160px", "100px");
                BuildColumn(columns, 71, "MDB_Pouziti_OchrLh", "Ochranná lhůta", "100px", "90px");
                BuildColumn(columns, 77, "MDB_Pouziti_PocetAplikaci", "Počet aplikací", "120px", "90px");
                BuildColumn(columns, 83, "MDB_Pouziti_Poznamka", "Poznámka", "260px", "140px", cellText: item => item.MDB_Pouziti_Poznamka);
                BuildColumn(columns, 93, "MDB_Pouziti_LetApl", "Letecká aplikace", "140px", "110px", maxWidth: "160px");
                BuildColumn(columns, 100, "MDB_Pouziti_Moreni", "Moření", "100px", "80px", maxWidth: "110px");
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one ascending sort on the given field by nesting GridSortSettings, GridSortColumns
        /// and GridSortColumn, using sequence to sequence+6.
        /// </summary>
        private static void BuildSortSettings(RenderTreeBuilder builder, int sequence, string field)
        {
            builder.OpenComponent<GridSortSettings>(sequence);
            builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(sortSettings =>
            {
                sortSettings.OpenComponent<GridSortColumns>(sequence + 2);
                sortSettings.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(sortColumns =>
                {
                    sortColumns.OpenComponent<GridSortColumn>(sequence + 4);
                    sortColumns.AddComponentParameter(sequence + 5, "Field", field);
                    sortColumns.AddComponentParameter(sequence + 6, "Direction", SortDirection.Ascending);
                    sortColumns.CloseComponent();
                }));
                sortSettings.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds one grid column. MaxWidth is set only when maxWidth is given, and the cell template
        /// only when cellText is given; with a template, the cell content is cellText applied to
        /// the row.
        /// </summary>
        private static void BuildColumn(RenderTreeBuilder builder, int sequence, string field, string headerText, string width, string minWidth, string? maxWidth = null, Func<PouzitiItem, object?>? cellText = null)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Field", field);
            builder.AddComponentParameter(sequence + 2, "HeaderText", headerText);
            builder.AddComponentParameter(sequence + 3, "Width", width);
            builder.AddComponentParameter(sequence + 4, "MinWidth", minWidth);
            if (maxWidth != null)
            {
                builder.AddComponentParameter(sequence + 5, "MaxWidth", maxWidth);
            }
            if (cellText != null)
            {
                builder.AddAttribute(sequence + 5, "Template", (RenderFragment<object>)(ctx => cell =>
                {
                    cell.OpenElement(sequence + 6, "div");
                    cell.AddAttribute(sequence + 7, "class", CellCssClass);
                    // A row that is not a PouzitiItem gets null content, which leaves an empty
                    // div.
                    cell.AddContent(sequence + 8, ctx is PouzitiItem item ? cellText(item) : null);
                    cell.CloseElement();
                }));
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds the compact empty-state component with the given texts and icon class, using
        /// sequence to sequence+5.
        /// </summary>
        private static void BuildEmptyGrid(RenderTreeBuilder builder, int sequence, string eyebrow, string title, string description, string iconCssClass)
        {
            builder.OpenComponent<COMPONENT_EmptyGrid>(sequence);
            builder.AddComponentParameter(sequence + 1, "Compact", true);
            builder.AddComponentParameter(sequence + 2, "Eyebrow", eyebrow);
            builder.AddComponentParameter(sequence + 3, "Title", title);
            builder.AddComponentParameter(sequence + 4, "Description", description);
            builder.AddComponentParameter(sequence + 5, "IconCssClass", iconCssClass);
            builder.CloseComponent();
        }
    }
}
