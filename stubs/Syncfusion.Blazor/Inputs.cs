// Stand-in for the Syncfusion Blazor component suite (Inputs: text boxes, numeric box), written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Inputs
{
    public enum FloatLabelType { Never, Always, Auto }

    public class InputEventArgs { public string? Value { get; set; } }

    public class TextAreaInputEventArgs { public string? Value { get; set; } }

    public class ChangedEventArgs { public string? Value { get; set; } public string? PreviousValue { get; set; } }

    /// <summary>Shared text editing of SfTextBox and SfTextArea.</summary>
    public abstract class SfTextEditorBase : ComponentBase
    {
        private string? lastParam;
        protected string? Text;
        protected ElementReference Element;
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public EventCallback<ChangedEventArgs> ValueChange { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public int? MaxLength { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        protected override void OnParametersSet()
        {
            if (Value != lastParam) Text = lastParam = Value;
        }

        public async Task FocusAsync() => await Element.FocusAsync();

        protected abstract Task RaiseInput(string? value);

        private async Task OnInput(ChangeEventArgs e)
        {
            Text = e.Value?.ToString();
            await RaiseInput(Text);
        }

        protected async Task OnChange(string? value)
        {
            var previous = lastParam;
            Text = lastParam = value;
            await ValueChanged.InvokeAsync(value);
            await ValueChange.InvokeAsync(new ChangedEventArgs { Value = value, PreviousValue = previous });
        }

        protected void Render(RenderTreeBuilder b, string tag, string css, int? rows, bool clearButton)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", Sf.Css("e-control-wrapper e-input-group", CssClass));
            b.AddAttribute(2, "style", Width == null ? null : "width:" + Sf.Size(Width));
            b.OpenElement(3, tag);
            b.AddMultipleAttributes(4, Sf.Attrs(Attributes));
            if (ID != null) b.AddAttribute(5, "id", ID);
            b.AddAttribute(6, "class", Sf.Css("e-control e-input", css, Sf.Class(Attributes)));
            b.AddAttribute(7, "value", Text);
            b.AddAttribute(8, "placeholder", Placeholder);
            b.AddAttribute(9, "maxlength", MaxLength);
            b.AddAttribute(10, "rows", rows);
            b.AddAttribute(11, "style", "width:100%");
            b.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnChange(e.Value?.ToString())));
            b.AddElementReferenceCapture(14, r => Element = r);
            b.CloseElement();
            if (clearButton && !string.IsNullOrEmpty(Text))
            {
                b.OpenElement(15, "span");
                b.AddAttribute(16, "class", "e-clear-icon");
                b.AddAttribute(17, "role", "button");
                b.AddAttribute(18, "aria-label", "close");
                b.AddAttribute(19, "style", "cursor:pointer;padding:0 6px");
                b.AddAttribute(20, "onclick", EventCallback.Factory.Create(this, async () => { await RaiseInput(""); await OnChange(""); }));
                b.AddContent(21, "×");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class SfTextBox : SfTextEditorBase
    {
        [Parameter] public EventCallback<InputEventArgs> Input { get; set; }
        [Parameter] public bool ShowClearButton { get; set; }

        protected override Task RaiseInput(string? value)
        {
            Text = value;
            return Input.InvokeAsync(new InputEventArgs { Value = value });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Render(b, "input", "e-textbox", null, ShowClearButton);
    }

    public class SfTextArea : SfTextEditorBase
    {
        [Parameter] public EventCallback<TextAreaInputEventArgs> Input { get; set; }
        [Parameter] public int? RowCount { get; set; }

        protected override Task RaiseInput(string? value)
        {
            Text = value;
            return Input.InvokeAsync(new TextAreaInputEventArgs { Value = value });
        }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Render(b, "textarea", "e-textarea", RowCount, false);
    }

    public class SfNumericTextBox<TValue> : ComponentBase
    {
        private bool hasMin, hasMax, hasStep, first = true;
        private TValue? lastParam;
        private TValue? current;
        private string? shown;
        [Parameter] public string? ID { get; set; }
        [Parameter] public TValue? Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public TValue? Min { get; set; }
        [Parameter] public TValue? Max { get; set; }
        [Parameter] public TValue? Step { get; set; }
        [Parameter] public int? Decimals { get; set; }
        [Parameter] public string? Format { get; set; }
        /// <summary>
        /// ValidateDecimalOnType is ignored here. Syncfusion uses it to stop typing more decimal
        /// places than Decimals allows, while this stub only rounds when the value is committed.
        /// </summary>
        [Parameter] public bool ValidateDecimalOnType { get; set; }
        [Parameter] public bool ShowSpinButton { get; set; } = true;
        /// <summary>
        /// FloatLabelType is accepted but ignored, so the placeholder stays a plain placeholder.
        /// Syncfusion floats it as a label above the input for Auto and Always.
        /// </summary>
        [Parameter] public FloatLabelType FloatLabelType { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public string? Field { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            hasMin = parameters.TryGetValue<TValue>(nameof(Min), out _);
            hasMax = parameters.TryGetValue<TValue>(nameof(Max), out _);
            hasStep = parameters.TryGetValue<TValue>(nameof(Step), out _);
            return base.SetParametersAsync(parameters);
        }

        protected override void OnParametersSet()
        {
            if (first || !EqualityComparer<TValue>.Default.Equals(Value, lastParam)) current = lastParam = Value;
            first = false;
        }

        private static decimal? ToDec(TValue? v) => v == null ? null : Convert.ToDecimal(v, CultureInfo.InvariantCulture);

        private static TValue FromDec(decimal v) => (TValue)Convert.ChangeType(v, Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue), CultureInfo.InvariantCulture);

        private string? Formatted => ToDec(current)?.ToString(Format ?? "N" + (Decimals ?? 2), CultureInfo.CurrentCulture);

        private static decimal? Parse(string? s)
        {
            s = s?.Replace(" ", "").Replace("\u00A0", "").Replace("\u202F", "");
            if (string.IsNullOrEmpty(s)) return null;
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.CurrentCulture, out var d)) return d;
            return decimal.TryParse(s.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : null;
        }

        private async Task Commit(decimal? d)
        {
            TValue? value;
            if (d is decimal v)
            {
                if (Decimals is int n) v = Math.Round(v, n, MidpointRounding.AwayFromZero);
                if (hasMin && ToDec(Min) is decimal min && v < min) v = min;
                if (hasMax && ToDec(Max) is decimal max && v > max) v = max;
                value = FromDec(v);
            }
            else if (default(TValue) == null) value = default;
            else return;
            current = lastParam = value;
            await ValueChanged.InvokeAsync(value!);
        }

        private async Task OnChange(ChangeEventArgs e)
        {
            shown = e.Value?.ToString();
            StateHasChanged();
            await Task.Yield();
            shown = null;
            await Commit(Parse(e.Value?.ToString()));
        }

        private Task Spin(int sign) => Commit((ToDec(current) ?? 0) + sign * (hasStep ? ToDec(Step) ?? 1 : 1));

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", Sf.Css("e-control-wrapper e-numeric e-input-group", CssClass));
            b.AddAttribute(2, "style", Width == null ? null : "display:inline-flex;width:" + Sf.Size(Width));
            b.OpenElement(3, "input");
            b.AddAttribute(4, "type", "text");
            b.AddAttribute(5, "inputmode", "decimal");
            b.AddMultipleAttributes(6, Sf.Attrs(Attributes));
            if (ID != null) b.AddAttribute(7, "id", ID);
            b.AddAttribute(8, "class", Sf.Css("e-control e-numerictextbox e-input", Sf.Class(Attributes)));
            b.AddAttribute(9, "value", shown ?? Formatted);
            b.AddAttribute(10, "placeholder", Placeholder);
            b.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            b.CloseElement();
            if (ShowSpinButton)
            {
                b.OpenElement(12, "span");
                b.AddAttribute(13, "class", "e-input-group-icon e-spin-down");
                b.AddAttribute(14, "onclick", EventCallback.Factory.Create(this, () => Spin(-1)));
                b.AddContent(15, "−");
                b.CloseElement();
                b.OpenElement(16, "span");
                b.AddAttribute(17, "class", "e-input-group-icon e-spin-up");
                b.AddAttribute(18, "onclick", EventCallback.Factory.Create(this, () => Spin(1)));
                b.AddContent(19, "+");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
