// Stand-in for the Syncfusion Blazor component suite (SfToolbar), written from this repo's callers.
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;

namespace Syncfusion.Blazor.Navigations
{
    public enum ItemType { Button, Separator, Input, Spacer }
    public enum ItemAlign { Left, Center, Right }
    public enum OverflowMode { Scrollable, Popup, MultiRow, Extended }

    public class ItemModel
    {
        public string? Id { get; set; }
        public string? Text { get; set; }
        public string? PrefixIcon { get; set; }
        public string? TooltipText { get; set; }
        public string? CssClass { get; set; }
        public ItemType Type { get; set; }
        public ItemAlign Align { get; set; }
        public bool Visible { get; set; } = true;
        public bool Disabled { get; set; }
        public int TabIndex { get; set; }
        public RenderFragment? Template { get; set; }
        public Dictionary<string, object>? HtmlAttributes { get; set; }
    }

    public class ClickEventArgs
    {
        public ItemModel Item { get; set; } = new();
        public MouseEventArgs OriginalEvent { get; set; } = new();
        public bool Cancel { get; set; }
    }

    public class SfToolbar : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Height { get; set; }
        /// <summary>
        /// Only MultiRow changes anything here, by wrapping, and every other mode just scrolls.
        /// Syncfusion's Popup and Extended modes move overflowing items into a popup.
        /// </summary>
        [Parameter] public OverflowMode OverflowMode { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> Clicked { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            if (ID != null) b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "role", "toolbar");
            b.AddAttribute(3, "style", $"display:flex;align-items:center;{(Width != null ? $"width:{Width};" : "")}{(Height != null ? $"height:{Height};" : "")}{(OverflowMode == OverflowMode.MultiRow ? "flex-wrap:wrap;" : "overflow-x:auto;")}");
            SfUtil.Attrs(b, 4, Attributes, SfUtil.Cls("e-toolbar e-control", CssClass));
            b.OpenComponent<CascadingValue<SfToolbar>>(6);
            b.AddComponentParameter(7, "Value", this);
            b.AddComponentParameter(8, "IsFixed", true);
            b.AddComponentParameter(9, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }

    public class ToolbarItems : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // Items order themselves by Align (CSS order); the two fillers push center and right items.
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-toolbar-items");
            b.AddAttribute(2, "style", "display:flex;align-items:center;flex:1 1 auto;min-width:0");
            b.AddContent(3, ChildContent);
            b.AddMarkupContent(4, "<div style=\"order:1;flex:1 1 0\"></div><div style=\"order:3;flex:1 1 0\"></div>");
            b.CloseElement();
        }
    }

    public class ToolbarItem : ComponentBase
    {
        [CascadingParameter] private SfToolbar? Toolbar { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? PrefixIcon { get; set; }
        [Parameter] public string? TooltipText { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public ItemType Type { get; set; }
        [Parameter] public ItemAlign Align { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public int TabIndex { get; set; }
        [Parameter] public RenderFragment? Template { get; set; }
        [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
        [Parameter] public EventCallback<ClickEventArgs> OnClick { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            if (Id != null) b.AddAttribute(1, "id", Id);
            if (TooltipText != null) b.AddAttribute(2, "title", TooltipText);
            b.AddAttribute(3, "style", $"order:{(int)Align * 2};display:flex;align-items:center{(Type == ItemType.Spacer ? ";flex:1 1 auto" : "")}");
            if (HtmlAttributes != null) b.AddMultipleAttributes(4, HtmlAttributes);
            SfUtil.Attrs(b, 5, Attributes, SfUtil.Cls(Type == ItemType.Separator ? "e-toolbar-item e-separator" : Type == ItemType.Spacer ? "e-toolbar-item e-spacer" : "e-toolbar-item",
                Disabled ? "e-overlay" : null, CssClass, HtmlAttributes != null && HtmlAttributes.TryGetValue("class", out var hc) ? hc?.ToString() : null));
            if (Type != ItemType.Separator && Type != ItemType.Spacer) b.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Click));
            if (Template != null) b.AddContent(8, Template);
            else if (Type == ItemType.Button)
            {
                b.OpenElement(8, "button");
                b.AddAttribute(9, "type", "button");
                b.AddAttribute(10, "class", "e-tbar-btn e-btn");
                b.AddAttribute(11, "tabindex", TabIndex);
                b.AddAttribute(12, "disabled", Disabled);
                if (TooltipText != null) b.AddAttribute(13, "aria-label", TooltipText);
                if (!string.IsNullOrEmpty(PrefixIcon)) b.AddMarkupContent(15, $"<span class=\"e-btn-icon {System.Net.WebUtility.HtmlEncode(PrefixIcon)}\"></span>");
                if (!string.IsNullOrEmpty(Text))
                {
                    b.OpenElement(16, "span");
                    b.AddAttribute(17, "class", "e-tbar-btn-text");
                    b.AddContent(18, Text);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        private async Task Click(MouseEventArgs e)
        {
            if (Disabled) return;
            var args = new ClickEventArgs
            {
                OriginalEvent = e,
                Item = new ItemModel { Id = Id, Text = Text, PrefixIcon = PrefixIcon, TooltipText = TooltipText, CssClass = CssClass, Type = Type, Align = Align, Visible = Visible, Disabled = Disabled, TabIndex = TabIndex, Template = Template, HtmlAttributes = HtmlAttributes }
            };
            await OnClick.InvokeAsync(args);
            if (!args.Cancel && Toolbar != null) await Toolbar.Clicked.InvokeAsync(args);
        }
    }
}
