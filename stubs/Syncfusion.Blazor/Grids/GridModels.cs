// Stand-in for the Syncfusion Blazor component suite (Grids models), written from this repo's callers.
using System.Collections.Generic;

namespace Syncfusion.Blazor.Grids
{
    public enum TextAlign { Left, Right, Center, Justify }
    public enum WrapMode { Both, Header, Content }
    public enum SortDirection { Ascending, Descending }
    public enum SelectionMode { Row, Cell, Both }
    public enum SelectionType { Single, Multiple }
    public enum ClipMode { Clip, Ellipsis, EllipsisWithTooltip }
    public enum RowDirection { Vertical, Horizontal }

    public class SortColumn
    {
        public string Field { get; set; } = "";
        public SortDirection Direction { get; set; }
    }

    public class EmptyRecordTemplateContext { }

    /// <summary>A row or cell of the rendered table; classes added here are written on its element.</summary>
    public class GridElement
    {
        internal List<string> Classes { get; } = new();
        public void AddClass(params string[] classNames) => Classes.AddRange(classNames);
    }

    public class RowSelectEventArgs<T> { public T Data { get; set; } = default!; public int RowIndex { get; set; } }
    public class RowDeselectEventArgs<T> { public T Data { get; set; } = default!; public int RowIndex { get; set; } }
    public class RowDataBoundEventArgs<T> { public T Data { get; set; } = default!; public GridElement Row { get; set; } = new(); }
    public class QueryCellInfoEventArgs<T> { public T Data { get; set; } = default!; public GridColumn Column { get; set; } = default!; public GridElement Cell { get; set; } = new(); }
    public class RecordClickEventArgs<T> { public T RowData { get; set; } = default!; public GridColumn? Column { get; set; } public int RowIndex { get; set; } }
    public class RecordDoubleClickEventArgs<T> { public T RowData { get; set; } = default!; public GridColumn? Column { get; set; } public int RowIndex { get; set; } }
    public class DetailsExpandedEventArgs<T> { public T Data { get; set; } = default!; }
    public class DetailsCollapsedEventArgs<T> { public T Data { get; set; } = default!; }
}
