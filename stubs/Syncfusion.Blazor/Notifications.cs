// Stand-in for the Syncfusion Blazor component suite (Notifications, Spinner, Cards), written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Notifications
{
    public enum ToastEffect { None, FadeIn, FadeOut, FadeZoomIn, FadeZoomOut, SlideBottomIn, SlideBottomOut, ZoomIn, ZoomOut }
    public enum MessageSeverity { Normal, Success, Info, Warning, Error }
    public enum MessageVariant { Text, Outlined, Filled }

    public class ToastModel
    {
        public string? Title { get; set; }
        public string? Content { get; set; }
        public string? CssClass { get; set; }
        public int Timeout { get; set; }
        public string? Width { get; set; }
    }

    public class ToastPosition : ComponentBase
    {
        [CascadingParameter] private SfToast? Toast { get; set; }
        [Parameter] public string X { get; set; } = "Left";
        [Parameter] public string Y { get; set; } = "Top";

        protected override void OnParametersSet() { if (Toast != null) Toast.Place = (X, Y); }
    }

    public class ToastAnimationSettings : ComponentBase { [Parameter] public RenderFragment? ChildContent { get; set; } protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent); }
    /// <summary>
    /// Effect and Duration are accepted but never applied, so toasts appear and vanish at once. The
    /// real toast animates both showing and hiding. ToastAnimationSettings only renders its
    /// children, which pass nothing to the toast.
    /// </summary>
    public class ToastShowAnimationSettings : ComponentBase { [Parameter] public ToastEffect Effect { get; set; } [Parameter] public double Duration { get; set; } }
    public class ToastHideAnimationSettings : ComponentBase { [Parameter] public ToastEffect Effect { get; set; } [Parameter] public double Duration { get; set; } }

    /// <summary>Shows each model given to ShowAsync until its timeout runs out or it is closed.</summary>
    public class SfToast : ComponentBase, IDisposable
    {
        private readonly List<ToastModel> shown = new List<ToastModel>();
        private bool disposed;
        internal (string X, string Y) Place = ("Left", "Top");
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Title { get; set; }
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public int Timeout { get; set; } = 5000;
        [Parameter] public string Width { get; set; } = "300px";
        [Parameter] public bool ShowCloseButton { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        public async Task ShowAsync(ToastModel? model = null)
        {
            model ??= new ToastModel { Title = Title, Content = Content };
            shown.Add(model);
            await InvokeAsync(StateHasChanged);
            var ms = model.Timeout > 0 ? model.Timeout : Timeout;
            if (ms > 0) _ = HideLater(model, ms);
        }

        private async Task HideLater(ToastModel model, int ms)
        {
            await Task.Delay(ms);
            if (!disposed && shown.Remove(model)) await InvokeAsync(StateHasChanged);
        }

        public async Task HideAsync(string? all = null)
        {
            if (all == "All") shown.Clear(); else if (shown.Count > 0) shown.RemoveAt(0);
            await InvokeAsync(StateHasChanged);
        }

        public void Dispose() => disposed = true;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<SfToast>>(0);
            b.AddComponentParameter(1, "Value", this);
            b.AddComponentParameter(2, "IsFixed", true);
            b.AddComponentParameter(3, "ChildContent", ChildContent);
            b.CloseComponent();
            if (shown.Count == 0) return;
            var x = Place.X == "Center" ? "left:50%;transform:translateX(-50%)" : (Place.X == "Right" ? "right" : "left") + ":10px";
            b.OpenElement(4, "div");
            b.AddAttribute(5, "id", ID);
            b.AddAttribute(6, "class", "e-toast-container e-toast-" + Place.Y.ToLowerInvariant() + "-" + Place.X.ToLowerInvariant());
            b.AddAttribute(7, "style", "position:fixed;z-index:1200;display:flex;flex-direction:column;gap:8px;" + (Place.Y == "Bottom" ? "bottom" : "top") + ":10px;" + x);
            foreach (var m in shown.ToList())
            {
                b.OpenElement(8, "div");
                b.SetKey(m);
                b.AddAttribute(9, "class", Sf.Css("e-toast", CssClass, m.CssClass));
                b.AddAttribute(10, "role", "alert");
                b.AddAttribute(11, "style", "position:relative;padding:10px 28px 10px 12px;background:#fff;box-shadow:0 2px 8px rgba(0,0,0,.3);width:" + (m.Width ?? Width));
                b.OpenElement(12, "div");
                b.AddAttribute(13, "class", "e-toast-message");
                if (!string.IsNullOrEmpty(m.Title))
                {
                    b.OpenElement(14, "div");
                    b.AddAttribute(15, "class", "e-toast-title");
                    b.AddContent(16, m.Title);
                    b.CloseElement();
                }
                b.OpenElement(17, "div");
                b.AddAttribute(18, "class", "e-toast-content");
                b.AddContent(19, m.Content);
                b.CloseElement();
                b.CloseElement();
                if (ShowCloseButton)
                {
                    b.OpenElement(20, "span");
                    b.AddAttribute(21, "class", "e-toast-close-icon e-icons");
                    b.AddAttribute(22, "role", "button");
                    b.AddAttribute(23, "style", "position:absolute;top:4px;right:8px;cursor:pointer");
                    b.AddAttribute(24, "onclick", EventCallback.Factory.Create(this, () => shown.Remove(m)));
                    b.AddContent(25, "×");
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class SfMessage : ComponentBase
    {
        [Parameter] public MessageSeverity Severity { get; set; }
        [Parameter] public MessageVariant Variant { get; set; }
        [Parameter] public bool ShowIcon { get; set; } = true;
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Sf.Css("e-message", "e-" + Severity.ToString().ToLowerInvariant(), "e-" + Variant.ToString().ToLowerInvariant(), CssClass));
            b.AddAttribute(2, "role", "alert");
            if (ShowIcon)
            {
                b.OpenElement(3, "span");
                b.AddAttribute(4, "class", "e-msg-icon");
                b.CloseElement();
            }
            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "e-msg-content");
            b.AddContent(7, ChildContent);
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Spinner
{
    public enum SpinnerType { Material, Material3, Fabric, Bootstrap, Bootstrap4, Bootstrap5, HighContrast, Tailwind, Fluent }

    public class SfSpinner : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public SpinnerType Type { get; set; }
        [Parameter] public string? Size { get; set; }
        [Parameter] public string? CssClass { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            var size = Sf.Size(Size) ?? "30px";
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Sf.Css("e-spinner-pane e-spin-show", CssClass));
            b.AddAttribute(2, "style", "display:flex;align-items:center;justify-content:center");
            b.AddMarkupContent(3, "<style>@keyframes e-spin-rotate{to{transform:rotate(360deg)}}</style>");
            b.OpenElement(4, "div");
            b.AddAttribute(5, "class", "e-spinner-inner");
            b.AddAttribute(6, "role", "progressbar");
            b.AddAttribute(7, "style", "box-sizing:border-box;border:3px solid #ccc;border-top-color:#3c78d8;border-radius:50%;animation:e-spin-rotate 1s linear infinite;width:" + size + ";height:" + size);
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Cards
{
    public class SfCard : ComponentBase
    {
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddMultipleAttributes(1, Sf.Attrs(Attributes));
            b.AddAttribute(2, "class", Sf.Css("e-card", CssClass, Sf.Class(Attributes)));
            b.AddContent(3, ChildContent);
            b.CloseElement();
        }
    }

    public class CardHeader : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-card-header");
            b.AddContent(2, ChildContent);
            b.CloseElement();
        }
    }

    public class CardContent : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-card-content");
            b.AddContent(2, ChildContent);
            b.CloseElement();
        }
    }
}
