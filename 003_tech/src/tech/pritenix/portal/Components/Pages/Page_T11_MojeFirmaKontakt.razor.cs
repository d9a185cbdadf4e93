using PRITENIX.HUB;
using System.Net.Mail;
using System.Text.Json;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T11_MojeFirmaKontakt
    {
    }
}
