/*
 * Gives the layout an HTTP client and a JavaScript interop runtime, which Blazor's dependency
 * injection sets when it builds the component.
 */
using System;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Notifications;

namespace tech.pritenix.portal.Components.Layout;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
    #region Injections
    /// <summary>
    /// Nullable in type only; the injector assigns these before any lifecycle method runs.
    /// </summary>
    [Inject] public HttpClient? _httpClient { get; set; }
    [Inject] public IJSRuntime? _jsRuntime { get; set; }
    #endregion
}
