// Stand-in for the Syncfusion Blazor component suite (Popups: dialog, tooltip), written from this repo's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Popups
{
    public enum DialogEffect { None, Fade, FadeZoom, Zoom, FlipLeftDown, FlipXDown, SlideBottom, SlideTop }
    public enum IndicatorType { Spinner, Shimmer }
    public enum Position { TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom }

    public class OpenEventArgs { public bool Cancel { get; set; } }
    public class CloseEventArgs { public bool Cancel { get; set; } public bool IsInteracted { get; set; } }

    /// <summary>Shows its header, content and buttons while Visible; the parts of DialogTemplates/DialogButtons are placed by CSS order.</summary>
    public class SfDialog : ComponentBase
    {
        internal DialogEvents? Events;
        private bool shown;
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public string? Header { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        [Parameter] public double ZIndex { get; set; } = 1000;
        [Parameter] public bool IsModal { get; set; }
        [Parameter] public bool ShowCloseIcon { get; set; }
        [Parameter] public bool CloseOnEscape { get; set; } = true;
        /// <summary>
        /// AllowDragging and Target are accepted but have no effect. The dialog cannot be moved and
        /// is always centred on the viewport. The real dialog can be dragged by its header when
        /// AllowDragging is set, and places itself within the Target element.
        /// </summary>
        [Parameter] public bool AllowDragging { get; set; }
        [Parameter] public string? Target { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        public async Task ShowAsync()
        {
            if (Visible) return;
            Visible = shown = opening = true;
            await VisibleChanged.InvokeAsync(true);
            StateHasChanged();
        }

        public async Task HideAsync()
        {
            if (!Visible) return;
            Visible = false;
            await VisibleChanged.InvokeAsync(false);
            await OnParametersSetAsync();
            StateHasChanged();
        }

        private bool opening;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!opening || !Visible) return;
            opening = false;
            if (Events != null) await Events.Opened.InvokeAsync(new OpenEventArgs());
        }

        protected override async Task OnParametersSetAsync()
        {
            opening |= !shown && Visible;
            var closed = shown && !Visible;
            shown = Visible;
            if (closed && Events != null) await Events.Closed.InvokeAsync(new CloseEventArgs());
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-dlg-container");
            b.AddAttribute(2, "style", "position:fixed;inset:0;display:flex;align-items:center;justify-content:center;z-index:" + ZIndex.ToString(CultureInfo.InvariantCulture) + (IsModal ? "" : ";pointer-events:none"));
            if (IsModal)
            {
                b.OpenElement(3, "div");
                b.AddAttribute(4, "class", "e-dlg-overlay");
                b.AddAttribute(5, "style", "position:absolute;inset:0;background:rgba(0,0,0,.4)");
                b.CloseElement();
            }
            b.OpenElement(6, "div");
            b.AddAttribute(7, "id", ID);
            b.AddAttribute(8, "class", Sf.Css("e-control e-dialog e-popup e-popup-open", IsModal ? "e-dlg-modal" : null, CssClass));
            b.AddAttribute(9, "role", "dialog");
            b.AddAttribute(10, "tabindex", "-1");
            b.AddAttribute(11, "style", "position:relative;pointer-events:auto;display:flex;flex-direction:column;background:#fff;max-width:95vw;max-height:95vh;box-shadow:0 4px 16px rgba(0,0,0,.3);width:"
                + (Sf.Size(Width) ?? "auto") + (Height == null ? "" : ";height:" + Sf.Size(Height)));
            b.AddAttribute(12, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => CloseOnEscape && e.Key == "Escape" ? HideAsync() : Task.CompletedTask));
            if (!string.IsNullOrEmpty(Header))
            {
                b.OpenElement(13, "div");
                b.AddAttribute(14, "class", "e-dlg-header-content");
                b.AddAttribute(15, "style", "order:-2");
                b.OpenElement(16, "div");
                b.AddAttribute(17, "class", "e-dlg-header");
                b.AddContent(18, Header);
                b.CloseElement();
                b.CloseElement();
            }
            if (ShowCloseIcon)
            {
                b.OpenElement(19, "button");
                b.AddAttribute(20, "type", "button");
                b.AddAttribute(21, "class", "e-dlg-closeicon-btn e-btn e-flat");
                b.AddAttribute(22, "aria-label", "Close");
                b.AddAttribute(23, "style", "position:absolute;top:6px;right:6px;z-index:1");
                b.AddAttribute(24, "onclick", EventCallback.Factory.Create(this, HideAsync));
                b.AddContent(25, "×");
                b.CloseElement();
            }
            b.OpenComponent<CascadingValue<SfDialog>>(26);
            b.AddComponentParameter(27, "Value", this);
            b.AddComponentParameter(28, "IsFixed", true);
            b.AddComponentParameter(29, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
            b.CloseElement();
        }

        internal static void Part(RenderTreeBuilder b, string css, int order, RenderFragment? content)
        {
            if (content == null) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", css);
            b.AddAttribute(2, "style", "order:" + order + (order == 1 ? ";flex:1 1 auto;overflow:auto" : ""));
            b.AddContent(3, content);
            b.CloseElement();
        }
    }

    public class DialogTemplates : ComponentBase
    {
        [Parameter] public RenderFragment? Header { get; set; }
        [Parameter] public RenderFragment? Content { get; set; }
        [Parameter] public RenderFragment? FooterTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenRegion(0);
            SfDialog.Part(b, "e-dlg-header-content", -1, Header);
            b.CloseRegion();
            b.OpenRegion(1);
            SfDialog.Part(b, "e-dlg-content", 1, Content);
            b.CloseRegion();
            b.OpenRegion(2);
            SfDialog.Part(b, "e-footer-content", 3, FooterTemplate);
            b.CloseRegion();
        }
    }

    public class DialogButtons : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => SfDialog.Part(b, "e-footer-content", 4, ChildContent);
    }

    public class DialogButton : ComponentBase
    {
        [Parameter] public string? Content { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) =>
            Sf.Button(b, this, null, Sf.Css("e-flat", IsPrimary ? "e-primary" : null), Disabled, IconCss, Content, null, e => OnClick.InvokeAsync(e), null);
    }

    public class DialogEvents : ComponentBase
    {
        [CascadingParameter] private SfDialog? Dialog { get; set; }
        [Parameter] public EventCallback<CloseEventArgs> Closed { get; set; }
        [Parameter] public EventCallback<OpenEventArgs> Opened { get; set; }

        protected override void OnParametersSet() { if (Dialog != null) Dialog.Events = this; }
    }

    /// <summary>
    /// Effect is never applied, so the dialog shows and hides without animation, unlike the real
    /// dialog, which animates.
    /// </summary>
    public class DialogAnimationSettings : ComponentBase
    {
        [Parameter] public DialogEffect Effect { get; set; }
    }

    /// <summary>Renders its target content and shows the tooltip content while the pointer is over it.</summary>
    public class SfTooltip : ComponentBase
    {
        private bool open;
        [Parameter] public string? ID { get; set; }
        /// <summary>
        /// Target is ignored, so the tip opens for the pointer anywhere over the wrapper. The real
        /// tooltip opens only over descendants matching this selector.
        /// </summary>
        [Parameter] public string? Target { get; set; }
        [Parameter] public string? Content { get; set; }
        [Parameter] public RenderFragment? ContentTemplate { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public Position Position { get; set; } = Position.TopCenter;
        /// <summary>
        /// OpenDelay and CloseDelay are ignored, so the tip opens and closes at once. The real
        /// tooltip waits these many milliseconds first.
        /// </summary>
        [Parameter] public double OpenDelay { get; set; }
        [Parameter] public double CloseDelay { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var p = Position.ToString();
            var place = p.StartsWith("Top") ? "bottom:100%;left:0" : p.StartsWith("Bottom") ? "top:100%;left:0" : p.StartsWith("Left") ? "right:100%;top:0" : "left:100%;top:0";
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "class", "e-control e-tooltip e-lib");
            b.AddAttribute(3, "style", "display:inline-block;position:relative");
            b.AddAttribute(4, "onmouseenter", EventCallback.Factory.Create(this, () => open = true));
            b.AddAttribute(5, "onmouseleave", EventCallback.Factory.Create(this, () => open = false));
            b.AddContent(6, ChildContent);
            if (open && (ContentTemplate != null || !string.IsNullOrEmpty(Content)))
            {
                b.OpenElement(7, "div");
                b.AddAttribute(8, "class", "e-tooltip-wrap e-popup e-popup-open");
                b.AddAttribute(9, "role", "tooltip");
                b.AddAttribute(10, "style", "position:absolute;z-index:1100;white-space:nowrap;padding:4px 8px;background:#333;color:#fff;border-radius:3px;font-size:12px;" + place);
                b.AddContent(11, Content);
                b.AddContent(12, ContentTemplate);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
