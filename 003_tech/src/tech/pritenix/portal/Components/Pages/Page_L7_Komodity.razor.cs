using System.Text.Json;
using Microsoft.Extensions.Configuration;
using System.IO.Compression;
using System.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;
using Syncfusion.Blazor.Grids;
using System.Net.Mail;
using Syncfusion.Blazor.Notifications;

namespace tech.pritenix.portal.Components.Pages
{
    // https://blazor.syncfusion.com/documentation/grid/getting-started/razor-syntax
    // https://help.syncfusion.com/cr/blazor/Syncfusion.Blazor.Grids.SfGrid.html#events
    // https://www.c-sharpcorner.com/article/display-syncfusion-blazor-replicate-to-excel-grid-cartesian-chart-and-pdf-viewer-in-bla/
    public partial class Page_L7_Komodity
	{
    }
}
