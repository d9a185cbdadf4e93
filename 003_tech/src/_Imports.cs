// Global using directives

global using System.Net.Http;
global using System.Net.Http.Json;
global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using static Microsoft.AspNetCore.Components.Web.RenderMode;
global using Microsoft.AspNetCore.Components.Web.Virtualization;
global using Microsoft.Maui.ApplicationModel;
global using Microsoft.JSInterop;
global using System.IO;
global using tech.pritenix.portal;
global using tech.pritenix.portal.Components;
global using tech.pritenix.portal.Components.Layout;
global using Syncfusion.Blazor;
global using Syncfusion.Blazor.Calendars;
global using Syncfusion.Blazor.DropDowns;
global using Syncfusion.Blazor.Grids;
global using Syncfusion.Blazor.Navigations;
global using Syncfusion.Blazor.Notifications;
global using Syncfusion.Blazor.Inputs;
global using Syncfusion.Blazor.Buttons;
global using Syncfusion.Blazor.SplitButtons;
global using Syncfusion.Blazor.Popups;
global using tech.pritenix.portal.Pages;
global using tech.pritenix.welrovel.contracts;
global using tech.pritenix.welrovel.portal;
global using tech.pritenix.welrovel.portal.Shared.Filters;
