// Stand-in for the Syncfusion Blazor component suite (SfTreeView), written from this repo's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.Navigations
{
    public enum ExpandAction { Auto, Click, DblClick, None }

    public class NodeData
    {
        public string? Id { get; set; }
        public string? ParentID { get; set; }
        public string? Text { get; set; }
        public bool HasChildren { get; set; }
        public bool Expanded { get; set; }
        public bool Selected { get; set; }
    }

    public class NodeSelectEventArgs
    {
        public NodeData NodeData { get; set; } = new();
        public bool IsInteracted { get; set; }
        public string Action { get; set; } = "select";
    }

    public class NodeExpandEventArgs
    {
        public NodeData NodeData { get; set; } = new();
        public bool IsInteracted { get; set; }
        public bool Cancel { get; set; }
    }

    public class TreeViewFieldsSettings<TValue> : ComponentBase
    {
        [CascadingParameter] private SfTreeView<TValue>? Tree { get; set; }
        [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter] public string? ParentID { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Child { get; set; }
        [Parameter] public string? HasChildren { get; set; }
        [Parameter] public string? Expanded { get; set; }
        [Parameter] public string? Selected { get; set; }
        [Parameter] public string? Selectable { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public string? NavigateUrl { get; set; }
        protected override void OnInitialized() { if (Tree != null) Tree.FieldsSettings = this; }
    }

    public class TreeViewEvents<TValue> : ComponentBase
    {
        [CascadingParameter] private SfTreeView<TValue>? Tree { get; set; }
        [Parameter] public EventCallback<NodeSelectEventArgs> NodeSelected { get; set; }
        [Parameter] public EventCallback<NodeExpandEventArgs> NodeExpanding { get; set; }
        [Parameter] public EventCallback<NodeExpandEventArgs> NodeExpanded { get; set; }
        [Parameter] public EventCallback<NodeExpandEventArgs> NodeCollapsing { get; set; }
        [Parameter] public EventCallback<NodeExpandEventArgs> NodeCollapsed { get; set; }
        protected override void OnInitialized() { if (Tree != null) Tree.Events = this; }
    }

    public class SfTreeView<TValue> : ComponentBase
    {
        private const string Css = ":where(.e-treeview) ul{list-style:none;margin:0;padding:0 0 0 14px}:where(.e-treeview)>ul{padding:0}:where(.e-treeview) li{position:relative}"
            + ":where(.e-treeview) .e-text-content{position:relative;display:flex;align-items:center;gap:4px;padding:4px;cursor:pointer}"
            + ":where(.e-treeview) .e-fullrow{position:absolute;left:0;right:0;top:0;height:2em;pointer-events:none}"
            + ":where(.e-treeview) .e-icon-expandable::before{content:'▸'}:where(.e-treeview) .e-icon-collapsible::before{content:'▾'}:where(.e-treeview) .e-active>.e-text-content{font-weight:600}";

        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool AllowMultiSelection { get; set; }
        [Parameter] public bool FullRowSelect { get; set; }
        [Parameter] public ExpandAction ExpandOn { get; set; }
        [Parameter] public string[]? SelectedNodes { get; set; }
        [Parameter] public string[]? ExpandedNodes { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        public TreeViewFieldsSettings<TValue>? FieldsSettings { get; internal set; }
        internal TreeViewEvents<TValue>? Events { get; set; }

        private sealed class Node
        {
            public string Id = "", Text = "";
            public string? Parent, Icon, Url;
            public bool HasKids, Selectable = true;
            public List<Node> Kids = new();
        }

        private HashSet<string> _sel = new(), _exp = new();
        private string[]? _selParam, _expParam;
        private object? _data;
        private Dictionary<string, Node> _nodes = new();

        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(SelectedNodes, _selParam)) { _selParam = SelectedNodes; _sel = new(SelectedNodes ?? Array.Empty<string>()); }
            if (!ReferenceEquals(ExpandedNodes, _expParam)) { _expParam = ExpandedNodes; _exp = new(ExpandedNodes ?? Array.Empty<string>()); }
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            if (ID != null) b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "role", "tree");
            SfUtil.Attrs(b, 3, Attributes, SfUtil.Cls("e-control e-treeview", FullRowSelect ? "e-fullrow-wrap" : null, CssClass));
            b.OpenComponent<CascadingValue<SfTreeView<TValue>>>(5);
            b.AddComponentParameter(6, "Value", this);
            b.AddComponentParameter(7, "IsFixed", true);
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)(c =>
            {
                c.AddContent(0, ChildContent);
                c.OpenComponent<FragmentHost>(1);
                c.AddComponentParameter(2, "ChildContent", (RenderFragment)RenderNodes);
                c.CloseComponent();
            }));
            b.CloseComponent();
            b.CloseElement();
        }

        private void RenderNodes(RenderTreeBuilder b)
        {
            var f = FieldsSettings;
            if (f?.DataSource == null) return;
            var nodes = new Dictionary<string, Node>();
            var top = Build(f.DataSource, null, f, nodes, !ReferenceEquals(_data, f.DataSource));
            _data = f.DataSource;
            _nodes = nodes;
            var roots = new List<Node>();
            foreach (var n in top)
            {
                if (!string.IsNullOrEmpty(n.Parent) && nodes.TryGetValue(n.Parent, out var p) && p != n) { p.Kids.Add(n); p.HasKids = true; }
                else roots.Add(n);
            }
            b.OpenElement(0, "style");
            b.AddContent(1, Css);
            b.CloseElement();
            RenderList(b, roots, 1);
        }

        private List<Node> Build(IEnumerable items, string? parent, TreeViewFieldsSettings<TValue> f, Dictionary<string, Node> all, bool fresh)
        {
            var list = new List<Node>();
            foreach (var item in items)
            {
                if (item == null) continue;
                var n = new Node
                {
                    Id = SfUtil.Val(item, f.Id)?.ToString() ?? "",
                    Parent = parent ?? SfUtil.Val(item, f.ParentID)?.ToString(),
                    Text = SfUtil.Val(item, f.Text)?.ToString() ?? "",
                    Icon = SfUtil.Val(item, f.IconCss)?.ToString(),
                    Url = SfUtil.Val(item, f.NavigateUrl)?.ToString(),
                    HasKids = SfUtil.Val(item, f.HasChildren) is true,
                    Selectable = SfUtil.Val(item, f.Selectable) is not false,
                };
                if (SfUtil.Val(item, f.Child) is IEnumerable kids and not string) { n.Kids = Build(kids, n.Id, f, all, fresh); n.HasKids |= n.Kids.Count > 0; }
                if (fresh && SfUtil.Val(item, f.Expanded) is true) _exp.Add(n.Id);
                if (fresh && SfUtil.Val(item, f.Selected) is true) _sel.Add(n.Id);
                all.TryAdd(n.Id, n);
                list.Add(n);
            }
            return list;
        }

        private void RenderList(RenderTreeBuilder b, List<Node> list, int level)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", "e-list-parent e-ul");
            foreach (var n in list)
            {
                bool open = n.HasKids && _exp.Contains(n.Id), active = _sel.Contains(n.Id);
                b.OpenRegion(2);
                b.OpenElement(0, "li");
                b.AddAttribute(1, "class", SfUtil.Cls("e-list-item", "e-level-" + level, active ? "e-active" : null, n.HasKids && !open ? "e-node-collapsed" : null));
                b.AddAttribute(2, "data-uid", n.Id);
                b.AddAttribute(3, "role", "treeitem");
                if (n.HasKids) b.AddAttribute(4, "aria-expanded", open ? "true" : "false");
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NodeClick(n)));
                b.AddEventStopPropagationAttribute(6, "onclick", true);
                // Auto is treated exactly like DblClick here, on every device. In the real tree
                // view, Auto expands on double-click on desktop and on a single tap on touch
                // devices.
                if (ExpandOn is ExpandAction.Auto or ExpandAction.DblClick && n.HasKids) b.AddAttribute(7, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(n)));
                b.AddEventStopPropagationAttribute(8, "ondblclick", true);
                if (FullRowSelect) b.AddMarkupContent(9, active ? "<div class=\"e-fullrow e-active\"></div>" : "<div class=\"e-fullrow\"></div>");
                b.OpenElement(10, "div");
                b.AddAttribute(11, "class", "e-text-content");
                if (n.HasKids)
                {
                    b.OpenElement(12, "div");
                    b.AddAttribute(13, "class", open ? "e-icons e-icon-collapsible" : "e-icons e-icon-expandable");
                    b.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(n)));
                    b.AddEventStopPropagationAttribute(15, "onclick", true);
                    b.CloseElement();
                }
                if (!string.IsNullOrEmpty(n.Icon)) b.AddMarkupContent(16, $"<span class=\"e-list-icon {System.Net.WebUtility.HtmlEncode(n.Icon)}\"></span>");
                b.OpenElement(17, string.IsNullOrEmpty(n.Url) ? "span" : "a");
                b.AddAttribute(18, "class", string.IsNullOrEmpty(n.Url) ? "e-list-text" : "e-list-text e-list-url");
                if (!string.IsNullOrEmpty(n.Url)) b.AddAttribute(19, "href", n.Url);
                b.AddContent(20, n.Text);
                b.CloseElement();
                b.CloseElement();
                if (open) RenderList(b, n.Kids, level + 1);
                b.CloseElement();
                b.CloseRegion();
            }
            b.CloseElement();
        }

        private NodeData Data(Node n) => new() { Id = n.Id, ParentID = n.Parent, Text = n.Text, HasChildren = n.HasKids, Expanded = _exp.Contains(n.Id), Selected = _sel.Contains(n.Id) };

        private async Task NodeClick(Node n)
        {
            if (ExpandOn == ExpandAction.Click && n.HasKids) await Toggle(n);
            // With AllowMultiSelection, every plain click adds the node to the selection and
            // nothing ever deselects. The real tree view replaces the selection on a plain click
            // and adds or removes a node only with Ctrl or Shift held.
            if (!n.Selectable || (_sel.Contains(n.Id) && !AllowMultiSelection)) return;
            if (!AllowMultiSelection) _sel.Clear();
            _sel.Add(n.Id);
            if (Events?.NodeSelected.HasDelegate == true) await Events.NodeSelected.InvokeAsync(new NodeSelectEventArgs { NodeData = Data(n), IsInteracted = true });
        }

        private async Task Toggle(Node n)
        {
            bool expand = !_exp.Contains(n.Id);
            var args = new NodeExpandEventArgs { NodeData = Data(n), IsInteracted = true };
            var before = expand ? Events?.NodeExpanding : Events?.NodeCollapsing;
            if (before?.HasDelegate == true) await before.Value.InvokeAsync(args);
            if (args.Cancel) return;
            if (expand) _exp.Add(n.Id); else _exp.Remove(n.Id);
            var after = expand ? Events?.NodeExpanded : Events?.NodeCollapsed;
            if (after?.HasDelegate == true) await after.Value.InvokeAsync(new NodeExpandEventArgs { NodeData = Data(n), IsInteracted = true });
        }

        /// <summary>Expands the given nodes and their ancestors; all parent nodes when none are given.</summary>
        public Task ExpandAllAsync(string[]? nodes = null)
        {
            foreach (var id in nodes ?? _nodes.Values.Where(n => n.HasKids).Select(n => n.Id).ToArray())
            {
                _exp.Add(id);
                var n = _nodes.GetValueOrDefault(id);
                for (int depth = 0; n != null && depth < 64; depth++) { _exp.Add(n.Id); n = n.Parent == null ? null : _nodes.GetValueOrDefault(n.Parent); }
            }
            return InvokeAsync(StateHasChanged);
        }

        public Task SelectAsync(string[] nodes)
        {
            _sel = new(nodes);
            return InvokeAsync(StateHasChanged);
        }
    }
}
