// Stand-in for the Syncfusion Blazor component suite (SfGrid), written from this repo's callers.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Grids
{
    internal static class SfUtil
    {
        private static readonly ConcurrentDictionary<(Type, string), PropertyInfo?> Props = new();

        /// <summary>Reads a property path such as "VyrobceItem.Name"; null when any step is missing.</summary>
        public static object? Val(object? o, string? path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (var name in path.Split('.'))
            {
                if (o == null) return null;
                if (o is IDictionary d) { o = d.Contains(name) ? d[name] : null; continue; }
                var p = Props.GetOrAdd((o.GetType(), name), k => k.Item1.GetProperties().FirstOrDefault(x => x.Name == k.Item2 && x.GetIndexParameters().Length == 0));
                o = p?.GetValue(o);
            }
            return o;
        }

        public static string Fmt(object? v, string? format) => v == null ? "" : string.IsNullOrEmpty(format) ? v.ToString() ?? ""
            : format.Contains('{') ? string.Format(CultureInfo.CurrentCulture, format, v)
            : v is IFormattable f ? f.ToString(format, CultureInfo.CurrentCulture) : v.ToString() ?? "";

        public static string Cls(params string?[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        public static string? Px(string? w) => string.IsNullOrWhiteSpace(w) ? null : double.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? w + "px" : w;

        public static int Compare(object? a, object? b) => a == null ? (b == null ? 0 : -1) : b == null ? 1
            : a is string sa && b is string sb ? string.Compare(sa, sb, StringComparison.CurrentCulture)
            : a is IComparable c && a.GetType() == b.GetType() ? c.CompareTo(b)
            : string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);

        /// <summary>Writes the unmatched attributes, then a class that merges theirs with the component's own.</summary>
        public static void Attrs(RenderTreeBuilder b, int seq, IReadOnlyDictionary<string, object>? attrs, string cls)
        {
            if (attrs != null) b.AddMultipleAttributes(seq, attrs.Where(a => a.Key != "class"));
            b.AddAttribute(seq + 1, "class", Cls(cls, attrs != null && attrs.TryGetValue("class", out var c) ? c?.ToString() : null));
        }
    }

    public class SfGrid<TValue> : ComponentBase, IGrid, IDisposable
    {
        [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public double RowHeight { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        [Parameter] public bool AllowSorting { get; set; }
        [Parameter] public bool AllowSelection { get; set; } = true;
        [Parameter] public bool AllowTextWrap { get; set; }
        /// <summary>
        /// AllowResizing, AllowFiltering, AllowGrouping, AllowExcelExport, AllowPdfExport,
        /// AllowReordering and ShowColumnMenu are accepted but ignored in this stub. Syncfusion's
        /// grid adds resize handles, a filter bar, grouping, exports, drag reordering and a column
        /// menu for them.
        /// </summary>
        [Parameter] public bool AllowResizing { get; set; }
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public bool AllowGrouping { get; set; }
        [Parameter] public bool AllowExcelExport { get; set; }
        [Parameter] public bool AllowPdfExport { get; set; }
        [Parameter] public bool AllowReordering { get; set; }
        [Parameter] public bool AllowMultiSelection { get; set; }
        [Parameter] public bool AllowMultiSorting { get; set; }
        [Parameter] public bool AllowScrolling { get; set; }
        [Parameter] public bool ShowColumnMenu { get; set; }
        [Parameter] public bool EnableHover { get; set; } = true;
        [Parameter] public bool EnableAltRow { get; set; }
        [Parameter] public bool EnableStickyHeader { get; set; }
        [Parameter] public bool EnableAdaptiveUI { get; set; }
        [Parameter] public bool EnableVirtualMaskRow { get; set; }
        [Parameter] public ClipMode ClipMode { get; set; }
        [Parameter] public RowDirection RowRenderingMode { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        private readonly List<GridColumn> _cols = new();
        private List<SortColumn> _sorts = new();
        private readonly List<TValue> _sel = new();
        private readonly HashSet<object> _details = new(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<object, (string, string[])> _bound = new(ReferenceEqualityComparer.Instance);
        private readonly string _autoId = "grid" + Guid.NewGuid().ToString("N")[..8];
        private GridEvents<TValue>? _events;
        private GridTemplates? _tpl;
        private GridSelectionSettings? _selSet;
        private GridPageSettings? _pageSet;
        private int _page = 1;
        private int? _pageSize;
        private bool _busy;
        private readonly HashSet<System.ComponentModel.INotifyPropertyChanged> _watched = new(ReferenceEqualityComparer.Instance);

        /// <summary>Rows that report their own changes (INotifyPropertyChanged) redraw the grid, e.g. a row whose state the page sets after a hub answer.</summary>
        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(DataSource, _boundSource)) { _boundSource = DataSource; _dataChanged = true; }
            foreach (var row in (DataSource ?? Enumerable.Empty<TValue>()).OfType<System.ComponentModel.INotifyPropertyChanged>())
                if (_watched.Add(row)) row.PropertyChanged += RowChanged;
        }

        private void RowChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            foreach (var row in _watched) row.PropertyChanged -= RowChanged;
        }

        private string Id => ID ?? _autoId;
        private object? _boundSource;
        private bool _dataChanged = true;

        /// <summary>DataBound follows the render that shows a new DataSource (and the first one).</summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!_dataChanged) return;
            _dataChanged = false;
            if (_events?.DataBound.HasDelegate == true) await _events.DataBound.InvokeAsync(DataSource);
        }

        void IGrid.Register(object child)
        {
            switch (child)
            {
                case GridColumns: _cols.Clear(); break;
                case GridColumn c: _cols.Add(c); break;
                case GridSortColumn s when !string.IsNullOrEmpty(s.Field):
                    _sorts.Add(new SortColumn { Field = s.Field!, Direction = s.Direction });
                    StateHasChanged();
                    break;
                case GridTemplates t: _tpl = t; break;
                case GridSelectionSettings s: _selSet = s; break;
                case GridPageSettings p: _pageSet = p; break;
                case GridEvents<TValue> e: _events = e; break;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "style", $"position:relative;display:flex;flex-direction:column;{(Width != null ? $"width:{Width};" : "")}{(Height != null ? $"height:{Height};" : "")}");
            SfUtil.Attrs(b, 3, Attributes, SfUtil.Cls("e-grid e-control", CssClass, EnableHover ? "e-gridhover" : null, AllowTextWrap ? "e-wrap" : null));
            b.AddAttribute(5, "aria-busy", _busy ? "true" : "false");
            b.OpenComponent<CascadingValue<IGrid>>(6);
            b.AddComponentParameter(7, "Value", this);
            b.AddComponentParameter(8, "IsFixed", true);
            b.AddComponentParameter(9, "ChildContent", (RenderFragment)(c =>
            {
                c.AddContent(0, ChildContent);
                // The table renders after the settings children, so it sees their current parameters.
                c.OpenComponent<FragmentHost>(1);
                c.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderTable);
                c.CloseComponent();
            }));
            b.CloseComponent();
            if (_busy) b.AddMarkupContent(10, "<div class=\"e-spinner-pane\" style=\"position:absolute;inset:0;background:rgba(255,255,255,.6)\"></div>");
            b.CloseElement();
        }

        private void RenderTable(RenderTreeBuilder b)
        {
            var cols = _cols.Where(c => c.Visible).ToList();
            IEnumerable<TValue> view = DataSource ?? Enumerable.Empty<TValue>();
            IOrderedEnumerable<TValue>? sorted = null;
            var byValue = Comparer<object?>.Create(SfUtil.Compare);
            foreach (var s in _sorts)
            {
                var rowCmp = _cols.FirstOrDefault(c => c.Field == s.Field)?.SortComparer as IComparer<object>;
                Func<TValue, object?> key = r => rowCmp != null ? r : SfUtil.Val(r, s.Field);
                var cmp = rowCmp != null ? Comparer<object?>.Create((x, y) => rowCmp.Compare(x!, y!)) : byValue;
                bool asc = s.Direction == SortDirection.Ascending;
                sorted = sorted == null ? (asc ? view.OrderBy(key, cmp) : view.OrderByDescending(key, cmp)) : (asc ? sorted.ThenBy(key, cmp) : sorted.ThenByDescending(key, cmp));
            }
            var all = (sorted ?? view).ToList();
            int size = Math.Max(1, _pageSize ?? _pageSet?.PageSize ?? 12), pages = AllowPaging ? Math.Max(1, (all.Count + size - 1) / size) : 1;
            _page = Math.Clamp(_page, 1, pages);
            var rows = AllowPaging ? all.Skip((_page - 1) * size).Take(size).ToList() : all;
            var detail = _tpl?.DetailTemplate;
            int span = cols.Count + (detail != null ? 1 : 0);

            var css = $":where(#{Id}) table{{width:100%;border-collapse:collapse}}:where(#{Id}) th,:where(#{Id}) td{{padding:4px 8px;border-bottom:1px solid #e0e0e0;text-align:left}}"
                + $":where(#{Id}) thead{{position:sticky;top:0;z-index:1;background:#fff}}:where(#{Id}) .e-altrow{{background:#fafafa}}:where(#{Id}.e-gridhover) .e-row:hover{{background:#f2f2f2}}"
                + $":where(#{Id}) .e-selectionbackground{{background:#dbeafe}}:where(#{Id}) .e-row{{cursor:pointer}}"
                + string.Concat(cols.Select((c, i) => string.IsNullOrWhiteSpace(c.HideAtMedia) ? "" : $"@media {c.HideAtMedia}{{#{Id} .e-c{i}{{display:none}}}}"));
            b.OpenElement(0, "style");
            b.AddContent(1, css);
            b.CloseElement();

            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "e-gridcontent");
            b.AddAttribute(4, "style", Height != null ? "flex:1 1 auto;min-height:0;overflow:auto" : "overflow:auto");
            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "e-content");
            b.OpenElement(7, "table");
            b.AddAttribute(8, "class", "e-table");
            b.AddAttribute(9, "role", "grid");
            b.OpenElement(10, "thead");
            b.AddAttribute(11, "class", "e-gridheader");
            b.OpenElement(12, "tr");
            b.AddAttribute(13, "class", "e-columnheader");
            if (detail != null) b.AddMarkupContent(14, "<th class=\"e-detailheadercell\" style=\"width:30px\"></th>");
            for (int i = 0; i < cols.Count; i++)
            {
                var col = cols[i];
                var sort = _sorts.FirstOrDefault(s => s.Field == col.Field);
                b.OpenElement(15, "th");
                b.AddAttribute(16, "class", SfUtil.Cls("e-headercell", $"e-c{i}", sort == null ? null : sort.Direction == SortDirection.Ascending ? "e-ascending" : "e-descending"));
                b.AddAttribute(17, "style", HeaderStyle(col));
                b.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HeaderClick(col)));
                if (col.HeaderTemplate != null) b.AddContent(19, col.HeaderTemplate(col));
                else
                {
                    b.OpenElement(20, "span");
                    b.AddAttribute(21, "class", "e-headertext");
                    b.AddContent(22, col.HeaderText ?? col.Field);
                    b.CloseElement();
                }
                if (sort != null) b.AddMarkupContent(23, sort.Direction == SortDirection.Ascending ? "<span class=\"e-sortfilterdiv\"> ▲</span>" : "<span class=\"e-sortfilterdiv\"> ▼</span>");
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();

            b.OpenElement(24, "tbody");
            if (rows.Count == 0)
            {
                b.OpenElement(25, "tr");
                b.AddAttribute(26, "class", "e-emptyrow");
                b.OpenElement(27, "td");
                b.AddAttribute(28, "colspan", Math.Max(1, span));
                if (_tpl?.EmptyRecordTemplate != null) b.AddContent(29, _tpl.EmptyRecordTemplate(new EmptyRecordTemplateContext()));
                else b.AddContent(30, "No records to display");
                b.CloseElement();
                b.CloseElement();
            }
            for (int r = 0; r < rows.Count; r++)
            {
                var row = rows[r];
                int index = r;
                var classes = Bind(row, cols);
                bool selected = _sel.Any(x => Equals(x, row)), open = row != null && _details.Contains(row);
                b.OpenRegion(31);
                b.OpenElement(0, "tr");
                b.AddAttribute(1, "class", SfUtil.Cls("e-row", EnableAltRow && r % 2 == 1 ? "e-altrow" : null, selected ? "e-selectionbackground e-active" : null, classes[0]));
                b.AddAttribute(2, "aria-selected", selected ? "true" : "false");
                if (RowHeight > 0) b.AddAttribute(3, "style", "height:" + RowHeight.ToString(CultureInfo.InvariantCulture) + "px");
                b.AddAttribute(4, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RowDoubleClick(row, index)));
                if (detail != null)
                {
                    b.OpenElement(5, "td");
                    b.AddAttribute(6, "class", open ? "e-detailrowexpand" : "e-detailrowcollapse");
                    b.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExpandCollapseDetailRowAsync(row)));
                    b.AddEventStopPropagationAttribute(8, "onclick", true);
                    b.AddContent(9, open ? "▾" : "▸");
                    b.CloseElement();
                }
                for (int i = 0; i < cols.Count; i++)
                {
                    var col = cols[i];
                    var clip = col.ClipMode ?? (AllowTextWrap ? ClipMode.Clip : ClipMode);
                    string? text = col.Template == null ? SfUtil.Fmt(SfUtil.Val(row, col.Field), col.Format) : null;
                    b.OpenElement(10, "td");
                    b.AddAttribute(11, "class", SfUtil.Cls("e-rowcell", $"e-c{i}", classes[i + 1]));
                    b.AddAttribute(12, "style", $"text-align:{col.TextAlign.ToString().ToLowerInvariant()}{(clip != ClipMode.Clip ? ";overflow:hidden;text-overflow:ellipsis;white-space:nowrap" : "")}");
                    if (clip == ClipMode.EllipsisWithTooltip && text != null) b.AddAttribute(13, "title", text);
                    b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CellClick(row, col, index)));
                    if (col.Template != null) b.AddContent(15, col.Template(row!));
                    else b.AddContent(16, text);
                    b.CloseElement();
                }
                b.CloseElement();
                if (detail != null && open)
                {
                    b.OpenElement(17, "tr");
                    b.AddAttribute(18, "class", "e-detailrow");
                    b.OpenElement(19, "td");
                    b.AddAttribute(20, "class", "e-detailcell");
                    b.AddAttribute(21, "colspan", span);
                    b.AddContent(22, detail(row!));
                    b.CloseElement();
                    b.CloseElement();
                }
                b.CloseRegion();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // This pager only jumps to the first, previous, next or last page. Syncfusion's pager
            // also shows numbered page links.
            if (AllowPaging)
            {
                b.OpenElement(32, "div");
                b.AddAttribute(33, "class", "e-gridpager");
                b.AddAttribute(34, "style", "display:flex;gap:4px;align-items:center;padding:4px");
                Pager(b, 35, "«", 1);
                Pager(b, 36, "‹", _page - 1);
                b.OpenElement(37, "span");
                b.AddContent(38, $"{_page} / {pages} ({all.Count})");
                b.CloseElement();
                Pager(b, 39, "›", _page + 1);
                Pager(b, 40, "»", pages);
                b.CloseElement();
            }
        }

        private void Pager(RenderTreeBuilder b, int seq, string label, int page)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "e-link");
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _page = page));
            b.AddContent(4, label);
            b.CloseElement();
            b.CloseRegion();
        }

        private static string HeaderStyle(GridColumn c)
        {
            string s = "text-align:" + (c.HeaderTextAlign ?? c.TextAlign).ToString().ToLowerInvariant();
            if (SfUtil.Px(c.Width) is { } w) s += ";width:" + w;
            if (SfUtil.Px(c.MinWidth) is { } min) s += ";min-width:" + min;
            if (SfUtil.Px(c.MaxWidth) is { } max) s += ";max-width:" + max;
            return s;
        }

        /// <summary>Row class then cell classes, from RowDataBound / QueryCellInfo; kept per row until Refresh.</summary>
        private string[] Bind(TValue row, List<GridColumn> cols)
        {
            if (row == null || _events == null || (!_events.RowDataBound.HasDelegate && !_events.QueryCellInfo.HasDelegate)) return new string[cols.Count + 1];
            var sig = string.Join("|", cols.Select(c => c.Field));
            if (_bound.TryGetValue(row, out var known) && known.Item1 == sig) return known.Item2;
            var result = new string[cols.Count + 1];
            var rowEl = new GridElement();
            if (_events.RowDataBound.HasDelegate) _ = _events.RowDataBound.InvokeAsync(new RowDataBoundEventArgs<TValue> { Data = row, Row = rowEl });
            result[0] = string.Join(" ", rowEl.Classes);
            for (int i = 0; i < cols.Count; i++)
            {
                var cell = new GridElement();
                if (_events.QueryCellInfo.HasDelegate) _ = _events.QueryCellInfo.InvokeAsync(new QueryCellInfoEventArgs<TValue> { Data = row, Column = cols[i], Cell = cell });
                result[i + 1] = string.Join(" ", cell.Classes);
            }
            _bound[row] = (sig, result);
            return result;
        }

        private void HeaderClick(GridColumn col)
        {
            // AllowMultiSorting is ignored in this stub: a click replaces every other sort column.
            // In Syncfusion, with multi-sorting on, a Ctrl+click adds the column to the existing
            // sort.
            if (!AllowSorting || !col.AllowSorting || string.IsNullOrEmpty(col.Field)) return;
            var cur = _sorts.FirstOrDefault(s => s.Field == col.Field);
            _sorts = cur == null ? new() { new SortColumn { Field = col.Field } }
                : cur.Direction == SortDirection.Ascending ? new() { new SortColumn { Field = col.Field, Direction = SortDirection.Descending } } : new();
        }

        private async Task CellClick(TValue row, GridColumn col, int index)
        {
            if (_events?.OnRecordClick.HasDelegate == true) await _events.OnRecordClick.InvokeAsync(new RecordClickEventArgs<TValue> { RowData = row, Column = col, RowIndex = index });
            if (!AllowSelection) return;
            if (_sel.Any(x => Equals(x, row)))
            {
                if (_selSet?.EnableToggle == false) return;
                await Deselect(row, index);
                _sel.RemoveAll(x => Equals(x, row));
                return;
            }
            if (_selSet?.Type != SelectionType.Multiple)
            {
                foreach (var old in _sel.ToList()) await Deselect(old, -1);
                _sel.Clear();
            }
            _sel.Add(row);
            if (_events?.RowSelected.HasDelegate == true) await _events.RowSelected.InvokeAsync(new RowSelectEventArgs<TValue> { Data = row, RowIndex = index });
        }

        private Task Deselect(TValue row, int index) => _events?.RowDeselected.HasDelegate == true
            ? _events.RowDeselected.InvokeAsync(new RowDeselectEventArgs<TValue> { Data = row, RowIndex = index }) : Task.CompletedTask;

        private Task RowDoubleClick(TValue row, int index) => _events?.OnRecordDoubleClick.HasDelegate == true
            ? _events.OnRecordDoubleClick.InvokeAsync(new RecordDoubleClickEventArgs<TValue> { RowData = row, RowIndex = index }) : Task.CompletedTask;

        private Task Redraw() => InvokeAsync(StateHasChanged);

        public Task Refresh(bool resetPersistData = false, bool flag = false) { _bound.Clear(); return Redraw(); }
        public Task RefreshColumnsAsync() { _bound.Clear(); return Redraw(); }
        public Task ClearSortingAsync() { _sorts = new(); return Redraw(); }
        public Task SortColumnsAsync(List<SortColumn> columns) { _sorts = columns.Select(c => new SortColumn { Field = c.Field, Direction = c.Direction }).ToList(); return Redraw(); }
        public Task<List<TValue>> GetSelectedRecordsAsync() => Task.FromResult(_sel.ToList());
        public Task CollapseAllDetailRowAsync() { _details.Clear(); return Redraw(); }
        public Task UpdatePageSizeAsync(int pageSize) { _pageSize = pageSize; _page = 1; return Redraw(); }
        public Task ShowSpinnerAsync() { _busy = true; return Redraw(); }
        public Task HideSpinnerAsync() { _busy = false; return Redraw(); }

        public async Task ExpandCollapseDetailRowAsync(TValue data)
        {
            if (data == null) return;
            if (_details.Remove(data))
            {
                if (_events?.DetailsCollapsed.HasDelegate == true) await _events.DetailsCollapsed.InvokeAsync(new DetailsCollapsedEventArgs<TValue> { Data = data });
            }
            else
            {
                _details.Add(data);
                if (_events?.DetailsExpanded.HasDelegate == true) await _events.DetailsExpanded.InvokeAsync(new DetailsExpandedEventArgs<TValue> { Data = data });
            }
            await Redraw();
        }
    }
}
