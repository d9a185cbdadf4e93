// Stand-in for the Syncfusion Blazor component suite (sidebar, app bar, context menu), written from this repo's callers.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.Navigations
{
    public enum SidebarType { Auto, Over, Push, Slide, None }
    public enum SidebarPosition { Left, Right }
    public enum AppBarColor { Light, Dark, Primary, Inherit }

    public class SfSidebar : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        /// <summary>
        /// Target is ignored here. Syncfusion places the sidebar inside the element it names
        /// instead of fixing it to the viewport.
        /// </summary>
        [Parameter] public string? Target { get; set; }
        [Parameter] public bool Animate { get; set; } = true;
        [Parameter] public bool CloseOnDocumentClick { get; set; }
        /// <summary>
        /// Type only adds a class here. Syncfusion uses it to overlay, push or slide the main
        /// content.
        /// </summary>
        [Parameter] public SidebarType Type { get; set; }
        [Parameter] public SidebarPosition Position { get; set; }
        [Parameter] public bool IsOpen { get; set; }
        [Parameter] public EventCallback<bool> IsOpenChanged { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (IsOpen && CloseOnDocumentClick)
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "e-sidebar-overlay");
                b.AddAttribute(2, "style", "position:fixed;inset:0;z-index:4999");
                b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetOpen(false)));
                b.CloseElement();
            }
            string side = Position == SidebarPosition.Right ? "right" : "left";
            b.OpenElement(4, "aside");
            if (ID != null) b.AddAttribute(5, "id", ID);
            b.AddAttribute(6, "style", $"position:fixed;top:0;{side}:0;height:100%;width:{Width ?? "auto"};overflow:auto;background:#fff;z-index:5000;{(IsOpen ? "" : "display:none;")}{(Animate ? "transition:transform .2s" : "")}");
            SfUtil.Attrs(b, 7, Attributes, SfUtil.Cls("e-sidebar e-control", CssClass, "e-" + side, "e-" + Type.ToString().ToLowerInvariant(), IsOpen ? "e-open" : "e-close"));
            b.AddContent(9, ChildContent);
            b.CloseElement();
        }

        private Task SetOpen(bool open) { IsOpen = open; return IsOpenChanged.InvokeAsync(open); }
        public Task ShowAsync() => SetOpen(true);
        public Task HideAsync() => SetOpen(false);
    }

    public class SfAppBar : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public AppBarColor ColorMode { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "header");
            b.AddAttribute(1, "style", "display:flex;align-items:center");
            SfUtil.Attrs(b, 2, Attributes, SfUtil.Cls("e-appbar e-control", "e-" + ColorMode.ToString().ToLowerInvariant(), CssClass));
            b.AddContent(4, ChildContent);
            b.CloseElement();
        }
    }

    public class MenuItemModel
    {
        public string? Id { get; set; }
        public string? Text { get; set; }
        public string? IconCss { get; set; }
        public bool Separator { get; set; }
        public List<MenuItemModel>? Items { get; set; }
    }

    /// <summary>Keeps its items; it has no open trigger here (its only caller is left out of the build).</summary>
    public class SfContextMenu : ComponentBase
    {
        [Parameter] public List<MenuItemModel>? Items { get; set; }
        [Parameter] public string? Target { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }
        public Task RefreshItemsAsync() => InvokeAsync(StateHasChanged);
        protected override void BuildRenderTree(RenderTreeBuilder b) { }
    }
}
