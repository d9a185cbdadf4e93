/*
 * Turns a user's mode and role flags, passed in as Blazor component parameters, into three private
 * computed strings: a wrapper scale class derived from the icon size class, a Font Awesome icon
 * class, and a Czech tooltip. IsAdmin overrides Mode for both the icon and the tooltip. The role
 * flags and CanViewAllCustomers affect only the tooltip, and only for power_user.
 */
using Microsoft.AspNetCore.Components;

namespace tech.pritenix.portal.Shared
{
    public partial class RoleIndicator : ComponentBase
    {
        [Parameter] public PRITENIX.HUB.AppUserMode Mode { get; set; }

        [Parameter] public bool IsAdmin { get; set; }
        [Parameter] public bool IsSalesRep { get; set; }
        [Parameter] public bool IsLogistics { get; set; }
        [Parameter] public bool IsSeedLogistics { get; set; }
        [Parameter] public bool IsCommodityLogistics { get; set; }
        [Parameter] public bool CanViewAllCustomers { get; set; }

        /// FA5 size class: "fa-1x" | "fa-lg" (~1.333x) | "fa-2x" | "fa-3x"
        [Parameter] public string SizeClass { get; set; } = "fa-2x";

        /// <summary>
        /// Picks the wrapper class by substring checks, largest size first. For example, "fa-2x"
        /// gives "rim--2x", while null, blank or "fa-1x" falls through to "rim--1x". A class string
        /// containing several sizes yields the largest one.
        /// </summary>
        private string WrapperScaleClass
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(SizeClass))
                {
                    if (SizeClass.Contains("fa-3x")) return "rim--3x";
                    if (SizeClass.Contains("fa-2x")) return "rim--2x";
                    if (SizeClass.Contains("fa-lg")) return "rim--lg";
                }
                return "rim--1x"; // default 1.0 (bez fa-* size třídy)
            }
        }

        private string BaseIcon
        {
            get
            {
                // Admin is checked before Mode, so an admin in any mode gets the shield icon.
                if (IsAdmin) return "fas fa-user-shield";
                switch (Mode)
                {
                    case PRITENIX.HUB.AppUserMode.public_user: return "fas fa-user-slash";
                    case PRITENIX.HUB.AppUserMode.basic_user: return "fas fa-user";
                    case PRITENIX.HUB.AppUserMode.power_user: return "fas fa-user-cog";
                    // Any mode not listed shares the basic_user icon.
                    default: return "fas fa-user";
                }
            }
        }

        private string Tooltip
        {
            get
            {
                if (IsAdmin) return "Administrátor (má přístup ke všemu)";
                var baseTip = Mode switch
                {
                    PRITENIX.HUB.AppUserMode.public_user => "Nepřihlášený uživatel",
                    PRITENIX.HUB.AppUserMode.basic_user => "Zákazník",
                    PRITENIX.HUB.AppUserMode.power_user => "Interní uživatel",
                    _ => "Uživatel"
                };

                // Role flags are ignored for every other mode. For example, power_user with
                // IsSalesRep and IsLogistics set and CanViewAllCustomers false gives "Interní
                // uživatel — OZ, Logistika • vidí pouze své zákazníky".
                if (Mode == PRITENIX.HUB.AppUserMode.power_user)
                {
                    var roles = new System.Collections.Generic.List<string>();
                    if (IsSalesRep) roles.Add("OZ");
                    if (IsLogistics) roles.Add("Logistika");
                    if (IsSeedLogistics) roles.Add("Osiva");
                    if (IsCommodityLogistics) roles.Add("Komodity");

                    // The dash segment is skipped when no role flag is set, but the
                    // customer-visibility segment is still appended.
                    if (roles.Count > 0)
                        baseTip += " — " + string.Join(", ", roles);

                    baseTip += CanViewAllCustomers
                        ? " • vidí všechny zákazníky"
                        : " • vidí pouze své zákazníky";
                }

                return baseTip;
            }
        }
    }
}
