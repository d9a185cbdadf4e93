// Stand-in for the Syncfusion Blazor component suite (SplitButtons, DropDowns, Calendars), written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.SplitButtons
{
    public class MenuEventArgs { public DropDownMenuItem Item { get; set; } = default!; }
    public class BeforeOpenCloseMenuEventArgs { public bool Cancel { get; set; } public List<DropDownMenuItem> Items { get; set; } = new List<DropDownMenuItem>(); }

    public class DropDownButtonEvents : ComponentBase
    {
        [CascadingParameter] private SfDropDownButton? Button { get; set; }
        [Parameter] public EventCallback<MenuEventArgs> ItemSelected { get; set; }
        [Parameter] public EventCallback<BeforeOpenCloseMenuEventArgs> OnOpen { get; set; }
        [Parameter] public EventCallback<BeforeOpenCloseMenuEventArgs> OnClose { get; set; }

        protected override void OnParametersSet() { if (Button != null) Button.Events = this; }
    }

    public class DropDownMenuItems : ComponentBase
    {
        [CascadingParameter] private SfDropDownButton? Button { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", "e-dropdown-popup e-ul");
            b.AddAttribute(2, "role", "menu");
            b.AddAttribute(3, "style", "position:absolute;right:0;top:100%;z-index:1100;list-style:none;margin:0;padding:4px 0;min-width:100%;background:#fff;box-shadow:0 2px 8px rgba(0,0,0,.3);"
                + (Button?.IsOpen == true ? "" : "display:none"));
            b.AddContent(4, ChildContent);
            b.CloseElement();
        }
    }

    public class DropDownMenuItem : ComponentBase, IDisposable
    {
        [CascadingParameter] private SfDropDownButton? Button { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Id { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public bool Separator { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }

        protected override void OnInitialized() => Button?.Items.Add(this);

        public void Dispose() => Button?.Items.Remove(this);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "li");
            b.AddMultipleAttributes(1, Sf.Attrs(HtmlAttributes, "class"));
            b.AddAttribute(2, "id", Id);
            b.AddAttribute(3, "class", Sf.Css(Separator ? "e-separator" : "e-item", Disabled ? "e-disabled" : null, Sf.Class(HtmlAttributes)));
            b.AddAttribute(4, "role", Separator ? "separator" : "menuitem");
            b.AddAttribute(5, "style", "padding:6px 12px;white-space:nowrap;cursor:pointer");
            if (!Separator && !Disabled && Button != null) b.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => Button.SelectAsync(this)));
            if (!string.IsNullOrEmpty(IconCss))
            {
                b.OpenElement(7, "span");
                b.AddAttribute(8, "class", Sf.Css("e-menu-icon", IconCss));
                b.CloseElement();
            }
            b.AddContent(9, Text);
            b.CloseElement();
        }
    }

    /// <summary>A button that opens its DropDownMenuItems and raises ItemSelected for the clicked one.</summary>
    public class SfDropDownButton : ComponentBase
    {
        internal readonly List<DropDownMenuItem> Items = new List<DropDownMenuItem>();
        internal DropDownButtonEvents? Events;
        internal bool IsOpen;
        [Parameter] public string? Content { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? IconCss { get; set; }
        [Parameter] public Dictionary<string, object>? HtmlAttributes { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        private async Task Toggle(bool open)
        {
            var args = new BeforeOpenCloseMenuEventArgs { Items = Items.ToList() };
            if (Events != null) await (open ? Events.OnOpen : Events.OnClose).InvokeAsync(args);
            if (!args.Cancel) IsOpen = open;
            StateHasChanged();
        }

        internal async Task SelectAsync(DropDownMenuItem item)
        {
            await Toggle(false);
            if (Events != null) await Events.ItemSelected.InvokeAsync(new MenuEventArgs { Item = item });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "e-dropdown-btn-wrapper");
            b.AddAttribute(2, "style", "display:inline-block;position:relative");
            if (IsOpen)
            {
                b.OpenElement(3, "div");
                b.AddAttribute(4, "style", "position:fixed;inset:0;z-index:1099");
                b.AddAttribute(5, "onclick", EventCallback.Factory.Create(this, () => Toggle(false)));
                b.CloseElement();
            }
            b.OpenRegion(6);
            Sf.Button(b, this, null, Sf.Css("e-dropdown-btn", CssClass), false, IconCss, Content, null, _ => Toggle(!IsOpen), Attributes, HtmlAttributes);
            b.CloseRegion();
            b.OpenComponent<CascadingValue<SfDropDownButton>>(7);
            b.AddComponentParameter(8, "Value", this);
            b.AddComponentParameter(9, "ChildContent", ChildContent);
            b.CloseComponent();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.DropDowns
{
    public class MentionValueSelectingEventArgs<T> { public bool Cancel { get; set; } public T? ItemData { get; set; } }
    public class MentionValueSelectedEventArgs<T> { public T? ItemData { get; set; } }

    internal interface IMentionHost { MentionFieldSettings? Fields { set; } }

    public class MentionFieldSettings : ComponentBase
    {
        [CascadingParameter] private IMentionHost? Host { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public string? GroupBy { get; set; }
        [Parameter] public string? Disabled { get; set; }
        [Parameter] public string? IconCss { get; set; }

        protected override void OnParametersSet() { if (Host != null) Host.Fields = this; }
    }

    /// <summary>A popup list of DataSource items opened by ShowPopupAsync; a click raises ValueSelecting/ValueSelected.</summary>
    public class SfMention<TItem> : ComponentBase, IMentionHost
    {
        private bool open;
        private MentionFieldSettings? fields;
        MentionFieldSettings? IMentionHost.Fields { set => fields = value; }
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Target { get; set; }
        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        [Parameter] public char MentionChar { get; set; } = '@';
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? PopupWidth { get; set; }
        [Parameter] public string? PopupHeight { get; set; } = "300px";
        [Parameter] public bool AllowSpaces { get; set; }
        [Parameter] public bool RequireLeadingSpace { get; set; } = true;
        [Parameter] public string? SuffixText { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public RenderFragment? NoRecordsTemplate { get; set; }
        [Parameter] public RenderFragment<TItem>? ItemTemplate { get; set; }
        [Parameter] public RenderFragment<TItem>? DisplayTemplate { get; set; }
        [Parameter] public EventCallback<MentionValueSelectingEventArgs<TItem>> ValueSelecting { get; set; }
        [Parameter] public EventCallback<MentionValueSelectedEventArgs<TItem>> ValueSelected { get; set; }

        public Task ShowPopupAsync() { open = true; return InvokeAsync(StateHasChanged); }

        public Task HidePopupAsync() { open = false; return InvokeAsync(StateHasChanged); }

        private static object? Field(TItem item, string? name) => name == null || item == null ? null : item.GetType().GetProperty(name)?.GetValue(item);

        private async Task Select(TItem item)
        {
            var selecting = new MentionValueSelectingEventArgs<TItem> { ItemData = item };
            await ValueSelecting.InvokeAsync(selecting);
            if (selecting.Cancel) return;
            await ValueSelected.InvokeAsync(new MentionValueSelectedEventArgs<TItem> { ItemData = item });
            open = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<IMentionHost>>(0);
            b.AddComponentParameter(1, "Value", this);
            b.AddComponentParameter(2, "IsFixed", true);
            b.AddComponentParameter(3, "ChildContent", ChildContent);
            b.CloseComponent();
            if (!open) return;
            var items = DataSource?.ToList() ?? new List<TItem>();
            b.OpenElement(4, "div");
            b.AddAttribute(5, "id", (ID ?? "mention") + "_popup");
            b.AddAttribute(6, "class", Sf.Css("e-mention e-popup e-popup-open", CssClass));
            b.AddAttribute(7, "style", "position:absolute;z-index:1100;overflow:auto;background:#fff;box-shadow:0 2px 8px rgba(0,0,0,.3);width:" + (PopupWidth ?? "auto") + ";max-height:" + PopupHeight);
            if (items.Count == 0) b.AddContent(8, NoRecordsTemplate);
            b.OpenElement(9, "ul");
            b.AddAttribute(10, "class", "e-list-parent e-ul");
            b.AddAttribute(11, "role", "listbox");
            b.AddAttribute(12, "style", "list-style:none;margin:0;padding:0");
            foreach (var item in items)
            {
                var disabled = Field(item, fields?.Disabled) is true;
                var icon = Field(item, fields?.IconCss) as string;
                b.OpenElement(13, "li");
                b.AddAttribute(14, "class", Sf.Css("e-list-item", disabled ? "e-disabled" : null));
                b.AddAttribute(15, "role", "option");
                b.AddAttribute(16, "style", "padding:6px 10px;cursor:pointer");
                if (!disabled) b.AddAttribute(17, "onclick", EventCallback.Factory.Create(this, () => Select(item)));
                if (!string.IsNullOrEmpty(icon))
                {
                    b.OpenElement(18, "span");
                    b.AddAttribute(19, "class", Sf.Css("e-list-icon", icon));
                    b.CloseElement();
                }
                if (ItemTemplate != null) b.AddContent(20, ItemTemplate(item));
                else b.AddContent(21, (Field(item, fields?.Text) ?? item)?.ToString());
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Blazor.Calendars
{
    public class SfDatePicker<TValue> : ComponentBase
    {
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        private async Task OnChange(ChangeEventArgs e)
        {
            if (DateTime.TryParseExact(e.Value?.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                Value = (TValue)(typeof(TValue) == typeof(DateTimeOffset) || typeof(TValue) == typeof(DateTimeOffset?) ? (object)new DateTimeOffset(d) : d);
            else if (default(TValue) == null) Value = default;
            else return;
            await ValueChanged.InvokeAsync(Value!);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var text = Value is DateTime d ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : Value is DateTimeOffset o ? o.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : null;
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", Sf.Css("e-control-wrapper e-date-wrapper e-input-group", CssClass));
            b.AddAttribute(2, "style", Width == null ? null : "display:inline-flex;width:" + Sf.Size(Width));
            b.OpenElement(3, "input");
            b.AddMultipleAttributes(4, Sf.Attrs(Attributes));
            b.AddAttribute(5, "type", "date");
            b.AddAttribute(6, "class", "e-control e-datepicker e-input");
            b.AddAttribute(7, "style", "width:100%");
            b.AddAttribute(8, "value", text);
            b.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            b.CloseElement();
            b.CloseElement();
        }
    }
}
