// Stand-in for the Syncfusion Blazor component suite (grid child settings), written from this repo's callers.
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Grids
{
    internal interface IGrid { void Register(object child); }

    /// <summary>Settings child of SfGrid: renders nothing, hands itself to the grid.</summary>
    public abstract class GridChild : ComponentBase
    {
        [CascadingParameter] internal IGrid? Grid { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }
        protected override void OnInitialized() => Grid?.Register(this);
        protected override void BuildRenderTree(RenderTreeBuilder builder) { }
    }

    public class GridColumns : GridChild
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        private int _version;
        protected override void OnInitialized() { }
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // The columns are created anew on each render (new key), so they register fresh and in markup order.
            Grid?.Register(this);
            b.OpenElement(0, "div");
            b.SetKey(++_version);
            b.AddAttribute(1, "style", "display:contents");
            b.AddContent(2, ChildContent);
            b.CloseElement();
        }
    }

    public class GridColumn : GridChild
    {
        [Parameter] public string? Field { get; set; }
        [Parameter] public string? HeaderText { get; set; }
        [Parameter] public string? Format { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? MinWidth { get; set; }
        [Parameter] public string? MaxWidth { get; set; }
        [Parameter] public string? HideAtMedia { get; set; }
        [Parameter] public TextAlign TextAlign { get; set; }
        [Parameter] public TextAlign? HeaderTextAlign { get; set; }
        [Parameter] public ClipMode? ClipMode { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool AllowSorting { get; set; } = true;
        [Parameter] public bool AllowResizing { get; set; } = true;
        [Parameter] public bool IsPrimaryKey { get; set; }
        /// <summary>An IComparer&lt;object&gt; that sorts this column by comparing whole rows.</summary>
        [Parameter] public object? SortComparer { get; set; }
        [Parameter] public RenderFragment<object>? Template { get; set; }
        [Parameter] public RenderFragment<object>? HeaderTemplate { get; set; }
    }

    public class GridEvents<TValue> : GridChild
    {
        [Parameter] public EventCallback<RowSelectEventArgs<TValue>> RowSelected { get; set; }
        [Parameter] public EventCallback<RowDeselectEventArgs<TValue>> RowDeselected { get; set; }
        [Parameter] public EventCallback<RowDataBoundEventArgs<TValue>> RowDataBound { get; set; }
        [Parameter] public EventCallback<QueryCellInfoEventArgs<TValue>> QueryCellInfo { get; set; }
        [Parameter] public EventCallback<RecordClickEventArgs<TValue>> OnRecordClick { get; set; }
        [Parameter] public EventCallback<RecordDoubleClickEventArgs<TValue>> OnRecordDoubleClick { get; set; }
        [Parameter] public EventCallback<DetailsExpandedEventArgs<TValue>> DetailsExpanded { get; set; }
        [Parameter] public EventCallback<DetailsCollapsedEventArgs<TValue>> DetailsCollapsed { get; set; }
        [Parameter] public EventCallback<object> DataBound { get; set; }
    }

    public class GridTemplates : GridChild
    {
        [Parameter] public RenderFragment<object>? DetailTemplate { get; set; }
        [Parameter] public RenderFragment<EmptyRecordTemplateContext>? EmptyRecordTemplate { get; set; }
    }

    /// <summary>
    /// WrapMode is ignored in this stub, and the grid never registers this setting; Syncfusion uses
    /// it to wrap only header or only content cells.
    /// </summary>
    public class GridTextWrapSettings : GridChild { [Parameter] public WrapMode WrapMode { get; set; } }
    public class GridPageSettings : GridChild { [Parameter] public int PageSize { get; set; } = 12; }

    public class GridSelectionSettings : GridChild
    {
        /// <summary>
        /// Mode is ignored in this stub, so a click always selects the whole row; in Syncfusion,
        /// Cell or Both mode selects cells.
        /// </summary>
        [Parameter] public SelectionMode Mode { get; set; }
        [Parameter] public SelectionType Type { get; set; }
        [Parameter] public bool EnableToggle { get; set; } = true;
    }

    public class GridSortSettings : GridChild
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    public class GridSortColumns : GridSortSettings { }

    public class GridSortColumn : GridChild
    {
        [Parameter] public string? Field { get; set; }
        [Parameter] public SortDirection Direction { get; set; }
    }

    internal sealed class FragmentHost : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }
}
