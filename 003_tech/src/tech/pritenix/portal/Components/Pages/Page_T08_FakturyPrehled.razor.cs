using System.Text.Json;
using Microsoft.Extensions.Configuration;
using System.Security;
using System.IO.Compression;
using System.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;
using System.Net.Mail;
using tech.pritenix.welrovel;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T08_FakturyPrehled
	{
    }
}
