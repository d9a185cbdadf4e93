// Stand-in for the Syncfusion Blazor component suite (Buttons), written from this repo's callers.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Buttons
{
    public enum FabPosition { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public class SfButton : ComponentBase
    {
        [Parameter] public string? Content { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) =>
            Sf.Button(b, this, ID, Sf.Css(IsPrimary ? "e-primary" : null, CssClass), Disabled, IconCss, ChildContent == null ? Content : null, ChildContent, e => OnClick.InvokeAsync(e), Attributes, HtmlAttributes);
    }

    public class SfFab : ComponentBase
    {
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool IsPrimary { get; set; } = true;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string? Target { get; set; }
        [Parameter] public FabPosition Position { get; set; } = FabPosition.BottomRight;
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var p = Position.ToString();
            var v = p.StartsWith("Top") ? "top:16px;" : p.StartsWith("Middle") ? "top:50%;" : "bottom:16px;";
            var h = p.EndsWith("Left") ? "left:16px;" : p.EndsWith("Center") ? "left:50%;" : "right:16px;";
            Sf.Button(b, this, null, Sf.Css("e-fab", IsPrimary ? "e-primary" : null, CssClass), false, IconCss, Content, null, e => OnClick.InvokeAsync(e), Attributes,
                style: "position:absolute;" + v + h + (Visible ? "" : "display:none;"));
        }
    }
}
