/*
 * Renders three kinds of grid cells for company rows and refreshes cloud data before refiltering
 * the grid. Each template casts the cell context to CompanyItem and builds markup straight into
 * the render tree. The entity and address templates are static and emit a line only for each
 * non-blank value. The portal-access template is an instance method because it also depends on
 * IsSmall and bShowSpinnerInUserGrid. The refresh method chooses its SignalR call by user mode,
 * stamps the refresh time only on success, then always reapplies the filter, logging a breadcrumb
 * at each step.
 */
using System.Globalization;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;

namespace tech.pritenix.portal.Components.Pages { public partial class Page_T02_PowerUser : ProductFunctionsComponent, IDisposable {
        /**********************************************************************/
        private static RenderFragment CompanyEntityTemplate(object context) => __builder4 =>
        {
            // The cast throws if the context is some other type. A null context passes through as
            // null, both names become null, and the cell renders an empty col-entity div.
            var company = (CompanyItem)context;
            string? firma = company?.Firma?.Trim();
            string? jmeno = company?.Jmeno?.Trim();
            __builder4.OpenElement(1012, "div");
            __builder4.AddAttribute(1013, "class", "col-entity");
            // Whitespace-only names are treated as missing. A present name is shown trimmed.
            if (!string.IsNullOrWhiteSpace(firma))
            {
                __builder4.OpenElement(1014, "div");
                __builder4.AddAttribute(1015, "class", "entity-title");
                __builder4.AddContent(1016, firma);
                __builder4.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(jmeno))
            {
                __builder4.OpenElement(1017, "div");
                __builder4.AddAttribute(1018, "class", "entity-subtle");
                __builder4.AddMarkupContent(1019, "<i class=\"far fa-user\"></i>&nbsp;");
                __builder4.AddContent(1020, jmeno);
                __builder4.CloseElement();
            }
            __builder4.CloseElement();
        };

        private static RenderFragment CompanyAddressTemplate(object context) => __builder4 =>
        {
            var company = (CompanyItem)context;
            // IC and DIC are shown as stored, without trimming. If both are blank, only the empty
            // addr wrapper is rendered.
            string? ic = company?.IC;
            string? dic = company?.DIC;
            __builder4.OpenElement(1045, "div");
            __builder4.AddAttribute(1046, "class", "addr");
            if (!string.IsNullOrWhiteSpace(ic))
            {
                __builder4.OpenElement(1047, "div");
                __builder4.AddAttribute(1048, "class", "addr-line");
                __builder4.AddMarkupContent(1049, "IČ: ");
                __builder4.AddContent(1050, ic);
                __builder4.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(dic))
            {
                __builder4.OpenElement(1051, "div");
                __builder4.AddAttribute(1052, "class", "addr-line text-muted");
                __builder4.AddMarkupContent(1053, "DIČ: ");
                __builder4.AddContent(1054, dic);
                __builder4.CloseElement();
            }
            __builder4.CloseElement();
        };

        /// <summary>
        /// Instance method rather than static because it reads IsSmall and bShowSpinnerInUserGrid.
        /// A null company counts as access disabled.
        /// </summary>
        private RenderFragment PortalAccessTemplate(object context) => __builder4 =>
        {
            var company = (CompanyItem)context;
            bool isPortalAccessEnabled = company?.IsUserAceessEnabled ?? false;
            // The date uses Czech culture with no leading zeros, and a two-digit year when IsSmall
            // is set. Without an activity date, the fallback text depends on whether access is
            // enabled.
            string lastLoginText = company?.DatumPosledniAktivity?.ToString(IsSmall ? "d. M. yy" : "d. M. yyyy", CultureInfo.GetCultureInfo("cs-CZ")) ?? (isPortalAccessEnabled ? "Bez přihlášení" : "Bez záznamu");
            string portalAccessText = isPortalAccessEnabled
                ? (IsSmall ? "Ano" : "Aktivní")
                : (IsSmall ? "Ne" : "Bez přístupu");
            string portalAccessClass = isPortalAccessEnabled
                ? "portal-access portal-access--enabled"
                : "portal-access portal-access--disabled";
            string portalAccessIcon = isPortalAccessEnabled ? "fas fa-check" : "fas fa-lock";
            string portalAccessTitle = isPortalAccessEnabled
                ? $"Přístup do Portálu je aktivní. Poslední přístup: {lastLoginText}."
                : $"Firma nemá přístup do Portálu. Poslední přístup: {lastLoginText}.";

            // While the grid is busy, the spinner replaces the whole cell. The early return skips
            // the access markup even though its strings were already computed.
            if (bShowSpinnerInUserGrid)
            {
                __builder4.OpenComponent<COMPONENT_Spinner>(1106);
                __builder4.CloseComponent();
                return;
            }

            __builder4.OpenElement(1107, "div");
            __builder4.AddAttribute(1108, "class", portalAccessClass);
            // Title and aria-label get the same text, so the tooltip and screen readers report the
            // same state and last access.
            __builder4.AddAttribute(1109, "title", portalAccessTitle);
            __builder4.AddAttribute(1110, "aria-label", portalAccessTitle);
            __builder4.OpenElement(1111, "span");
            __builder4.AddAttribute(1112, "class", "portal-access__state");
            __builder4.OpenElement(1113, "span");
            __builder4.AddAttribute(1114, "class", "portal-access__indicator");
            __builder4.AddAttribute(1115, "aria-hidden", "true");
            __builder4.OpenElement(1116, "i");
            __builder4.AddAttribute(1117, "class", portalAccessIcon);
            __builder4.CloseElement();
            __builder4.CloseElement();
            // This whitespace text node keeps a visible gap between the indicator icon and the
            // bold label when they render inline.
            __builder4.AddMarkupContent(1118, "\n                                            ");
            __builder4.OpenElement(1119, "strong");
            __builder4.AddContent(1120, portalAccessText);
            __builder4.CloseElement();
            __builder4.CloseElement();
            __builder4.AddMarkupContent(1121, "\n                                        ");
            __builder4.OpenElement(1122, "span");
            __builder4.AddAttribute(1123, "class", "portal-access__last");
            __builder4.AddMarkupContent(1124, "<i class=\"far fa-clock\" aria-hidden=\"true\"></i>\n                                            ");
            __builder4.OpenElement(1125, "span");
            __builder4.AddContent(1126, lastLoginText);
            __builder4.CloseElement();
            __builder4.CloseElement();
            __builder4.CloseElement();
        };

        private async Task RefreshCloudDataInteractiveAsync() {
            PRITENIX.ReturnValues.ReturnValue__OK_Error? result = null;
            AddPowerUserBreadcrumb("Refresh.Start");
            var mode = _globalData.MOD_APLIKACE__AppUserMode;
            // A basic user refreshes with their own USER_KEY, while power and admin users pass
            // null for both identifiers. Any other mode makes no call, result stays null, and the
            // breadcrumb logs "none".
            if (mode == AppUserMode.basic_user) {
                AddPowerUserBreadcrumb("Refresh.SignalR.BasicUser.Start");
                result = await _signalRService.RefreshClientAsync(null, _globalData?.ACTIVE_UserItem?.USER_KEY, "poweruser/");
            } else if (mode is AppUserMode.power_user or AppUserMode.admin_user) {
                AddPowerUserBreadcrumb("Refresh.SignalR.PowerOrAdmin.Start");
                result = await _signalRService.RefreshClientAsync(null, null, "poweruser/");
            } else {
                AddPowerUserBreadcrumb("Refresh.SignalR.SkippedMode");
            }

            AddPowerUserBreadcrumb("Refresh.SignalR.Done result=" + (result?.Result.ToString() ?? "none"));
            // Only an OK result moves LastCloudRefreshUtc. A failed or skipped refresh leaves the
            // previous timestamp.
            if (result?.Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.OK) {
                _globalData.LastCloudRefreshUtc = DateTime.UtcNow;
                AddPowerUserBreadcrumb("Refresh.LastCloudRefreshUpdated");
            }

            AddPowerUserBreadcrumb("Refresh.ApplyFilter.Start");
            // The filter is reapplied whatever the refresh outcome, and without a cancellation
            // token, so the grid re-reads whatever data is current.
            await ApplyFilterAsync(CancellationToken.None);
            AddPowerUserBreadcrumb("Refresh.ApplyFilter.Done");
        }
    } }
