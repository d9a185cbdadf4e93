using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.InteractiveChat;
using System;
using System.Data.Common;
using System.Net.Http;
using System.Text.Json;

namespace tech.pritenix.portal.Components.Pages
{
	public partial class Page_T10_PoptavkyPrehled : ProductFunctionsComponent_v2, IDisposable
	{
 
    }

}
