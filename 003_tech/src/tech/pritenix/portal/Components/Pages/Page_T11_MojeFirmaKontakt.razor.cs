using PRITENIX.HUB;
using System.Net.Mail;
using System.Text.Json;
using tech.pritenix.welrovel.portal.Data;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T11_MojeFirmaKontakt
    {
    }
}
