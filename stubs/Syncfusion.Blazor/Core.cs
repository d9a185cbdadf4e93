// Stand-in for the Syncfusion Blazor component suite (core, Internal, Licensing, Telemetry, Markdown), written from this repo's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor
{
    public class GlobalOptions { public bool EnableRtl { get; set; } }

    public class SyncfusionBlazorService { public GlobalOptions options = new GlobalOptions(); }

    public static class SyncfusionBlazor
    {
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services)
        {
            services.TryAddSingleton<SyncfusionBlazorService>();
            return services;
        }
    }

    public interface ISyncfusionStringLocalizer
    {
        string? GetText(string key);
        ResourceManager ResourceManager { get; }
    }

    public abstract class SfOwningComponentBase : OwningComponentBase { }

    public abstract class SfBaseComponent : ComponentBase, IDisposable
    {
        private SyncfusionBlazorService? service;
        [Inject] protected IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] private IServiceProvider Services { get; set; } = default!;
        protected SyncfusionBlazorService SyncfusionService => service ??= Services.GetService<SyncfusionBlazorService>() ?? new SyncfusionBlazorService();
        protected bool IsRendered { get; private set; }
        protected bool IsDisposed { get; private set; }
        protected Dictionary<string, object?> PropertyChanges { get; } = new Dictionary<string, object?>();
        protected SfScriptModules ScriptModules { get; set; }
        private DotNetObjectReference<SfBaseComponent>? dotnetRef;
        protected DotNetObjectReference<SfBaseComponent> DotnetObjectReference => dotnetRef ??= DotNetObjectReference.Create(this);

        protected override Task OnParametersSetAsync()
        {
            PropertyChanges.Clear();
            return base.OnParametersSetAsync();
        }

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            IsRendered = true;
            return base.OnAfterRenderAsync(firstRender);
        }

        protected T NotifyPropertyChanges<T>(string propertyName, T publicValue, T privateValue)
        {
            if (!EqualityComparer<T>.Default.Equals(publicValue, privateValue)) PropertyChanges[propertyName] = publicValue;
            return publicValue;
        }

        protected async Task InvokeMethod(string methodName, params object?[]? args) => await JSRuntime.InvokeVoidAsync(methodName, args);

        protected async Task<T> InvokeMethod<T>(string methodName, bool isObjectReturnType, params object?[]? args) => await JSRuntime.InvokeAsync<T>(methodName, args);

        protected async Task InvokeMethodWithoutReturn(string methodName, params object?[]? args) => await JSRuntime.InvokeVoidAsync(methodName, args);

        internal virtual void ComponentDispose() { }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing || IsDisposed) return;
            ComponentDispose();
            IsDisposed = true;
            dotnetRef?.Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class BreakpointChangedEventArgs { public string ActiveBreakpoint { get; set; } = ""; }

    public class SfMediaQuery : ComponentBase, IAsyncDisposable
    {
        private DotNetObjectReference<SfMediaQuery>? self;
        private IJSObjectReference? watch;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Parameter] public string ActiveBreakpoint { get; set; } = "Large";
        [Parameter] public EventCallback<string> ActiveBreakpointChanged { get; set; }
        [Parameter] public EventCallback<BreakpointChangedEventArgs> OnBreakpointChanged { get; set; }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!firstRender) return;
            self = DotNetObjectReference.Create(this);
            watch = await SfScript.Call<IJSObjectReference>(JS, "watchMedia", self);
        }

        [JSInvokable]
        public async Task SetBreakpoint(string breakpoint)
        {
            if (breakpoint == ActiveBreakpoint) return;
            ActiveBreakpoint = breakpoint;
            await ActiveBreakpointChanged.InvokeAsync(breakpoint);
            await OnBreakpointChanged.InvokeAsync(new BreakpointChangedEventArgs { ActiveBreakpoint = breakpoint });
        }

        // a reloaded page no longer holds the watch (JSException), a closed one answers nothing
        public async ValueTask DisposeAsync()
        {
            if (watch != null) { try { await watch.InvokeVoidAsync("dispose"); await watch.DisposeAsync(); } catch (JSDisconnectedException) { } catch (JSException) { } }
            self?.Dispose();
        }
    }
}

namespace Syncfusion.Blazor.Internal
{
    [Flags]
    public enum SfScriptModules { None = 0, AssistView = 1, InlineAIAssist = 2, Splitbuttons = 4, Tooltip = 8 }

    public static class SfBaseUtils
    {
        public static string GenerateID(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 12);
    }

    public static class SanitizeHtmlHelper
    {
        private static readonly Regex Blocked = new Regex(@"<(script|iframe|object|embed|style)\b[^>]*>.*?</\1\s*>|<(script|iframe|object|embed|link|meta)\b[^>]*/?>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Handlers = new Regex(@"\s+on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);
        private static readonly Regex Scheme = new Regex(@"(href|src)\s*=\s*([""']?)\s*javascript:[^""'>\s]*\2", RegexOptions.IgnoreCase);

        public static string Sanitize(string value) => string.IsNullOrEmpty(value) ? value : Scheme.Replace(Handlers.Replace(Blocked.Replace(value, ""), ""), "$1=$2#$2");
    }

    /// <summary>Copies data-sf-style attributes into style (see wwwroot/sf-stub.js).</summary>
    public class CspStyleSourceProvider : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; } = default!;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender) await SfScript.Call<object>(JS, "applyStyles");
        }
    }

    internal static class SfScript
    {
        public static async Task<T?> Call<T>(IJSRuntime js, string name, params object?[] args)
        {
            try
            {
                await using var module = await js.InvokeAsync<IJSObjectReference>("import", "./_content/Syncfusion.Blazor/sf-stub.js");
                return await module.InvokeAsync<T>(name, args);
            }
            catch (Exception) { return default; }
        }
    }

    internal static class Sf
    {
        public static string Css(params string?[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        public static string? Size(string? v) => string.IsNullOrEmpty(v) || !v.All(c => char.IsDigit(c) || c == '.') ? v : v + "px";

        public static IEnumerable<KeyValuePair<string, object>> Attrs(IDictionary<string, object>? a, params string[] skip)
            => a == null ? Enumerable.Empty<KeyValuePair<string, object>>() : a.Where(kv => !skip.Contains(kv.Key));

        public static string? Class(IDictionary<string, object>? a) => a != null && a.TryGetValue("class", out var c) ? c?.ToString() : null;

        public static void Button(RenderTreeBuilder b, object receiver, string? id, string css, bool disabled, string? iconCss, string? content, RenderFragment? child,
            Func<Microsoft.AspNetCore.Components.Web.MouseEventArgs, Task> click, IDictionary<string, object>? attrs, IDictionary<string, object>? html = null, string? style = null)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddMultipleAttributes(2, Attrs(html, "class"));
            b.AddMultipleAttributes(3, Attrs(attrs, "class"));
            if (id != null) b.AddAttribute(4, "id", id);
            b.AddAttribute(5, "class", Css("e-control e-btn e-lib", css, Class(html), Class(attrs)));
            if (style != null) b.AddAttribute(6, "style", style);
            b.AddAttribute(7, "disabled", disabled);
            b.AddAttribute(8, "onclick", EventCallback.Factory.Create(receiver, click));
            if (!string.IsNullOrEmpty(iconCss))
            {
                b.OpenElement(9, "span");
                b.AddAttribute(10, "class", Css("e-btn-icon", iconCss));
                b.CloseElement();
            }
            b.AddContent(11, content);
            b.AddContent(12, child);
            b.CloseElement();
        }
    }
}

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        internal static string? LicenseKey { get; private set; }

        public static void RegisterLicense(string licenseKey) => LicenseKey = licenseKey;
    }
}

namespace Syncfusion.Telemetry
{
    public static class Telemetry
    {
        public static void Disable() { }
    }
}

namespace Syncfusion.Office.Markdown
{
    public class MarkdownToHtmlConverter
    {
        internal static readonly Markdig.MarkdownPipeline Pipeline = Markdig.MarkdownExtensions.UseAdvancedExtensions(new Markdig.MarkdownPipelineBuilder()).Build();

        public string ToHtml(string markdown) => Markdig.Markdown.ToHtml(markdown ?? string.Empty, Pipeline);
    }
}

namespace Syncfusion.Markdown
{
    public static class MarkdownConverter
    {
        public static string ToHtml(string markdown) => global::Markdig.Markdown.ToHtml(markdown ?? string.Empty, Syncfusion.Office.Markdown.MarkdownToHtmlConverter.Pipeline);
    }
}
