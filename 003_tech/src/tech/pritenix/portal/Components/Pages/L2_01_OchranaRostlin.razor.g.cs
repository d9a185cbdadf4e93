#pragma warning disable 1591

namespace tech.pritenix.portal.Components.Pages
{
    #line hidden
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
#nullable restore
#line 1 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using System.Net.Http;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Microsoft.AspNetCore.Components.Forms;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Microsoft.AspNetCore.Components.Routing;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Microsoft.AspNetCore.Components.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Microsoft.AspNetCore.Components.Web.Virtualization;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Microsoft.JSInterop;

#line default
#line hidden
#nullable disable
#nullable restore
#line 8 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using tech.pritenix.portal;

#line default
#line hidden
#nullable disable
#nullable restore
#line 9 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using tech.pritenix.portal.Components;

#line default
#line hidden
#nullable disable
#nullable restore
#line 10 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor;

#line default
#line hidden
#nullable disable
#nullable restore
#line 11 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Grids;

#line default
#line hidden
#nullable disable
#nullable restore
#line 12 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Buttons;

#line default
#line hidden
#nullable disable
#nullable restore
#line 13 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Inputs;

#line default
#line hidden
#nullable disable
#nullable restore
#line 14 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using System;

#line default
#line hidden
#nullable disable
#nullable restore
#line 16 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 17 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using System.ComponentModel.DataAnnotations;

#line default
#line hidden
#nullable disable
#nullable restore
#line 18 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.SplitButtons;

#line default
#line hidden
#nullable disable
#nullable restore
#line 19 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.InteractiveChat;

#line default
#line hidden
#nullable disable
#nullable restore
#line 20 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Notifications;

#line default
#line hidden
#nullable disable
#nullable restore
#line 21 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Popups;

#line default
#line hidden
#nullable disable
#nullable restore
#line 22 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 23 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Navigations;

#line default
#line hidden
#nullable disable
#nullable restore
#line 24 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"

#line default
#line hidden
#nullable disable
#nullable restore
#line 25 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Cards;

#line default
#line hidden
#nullable disable
#nullable restore
#line 26 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Calendars;

#line default
#line hidden
#nullable disable
#nullable restore
#line 27 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/_Imports.razor"
using Syncfusion.Blazor.Spinner;

#line default
#line hidden
#nullable disable
#nullable restore
#line 1 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/L2_01_OchranaRostlin.razor"
using PRITENIX.DATA;

#line default
#line hidden
#nullable disable
    [Microsoft.AspNetCore.Components.RouteAttribute("/ochranarostlin/01")]
    public partial class Page_L2_01_OchranaRostlin : ProductFunctionsComponent
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(1);
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(3, "Ochrana rostlin");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(4, "\r\n\r\n\r\n");
            __builder.OpenComponent<COMPONENT_ProductPageV9<PRITENIX.DATA.IPage_OchranaRostlin_State>>(5);
            __builder.AddComponentParameter(6, "_PageState", (System.Object)(
#nullable restore
#line 16 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/L2_01_OchranaRostlin.razor"
                                                                _globalData._Page_OchranaRostlin_State

#line default
#line hidden
#nullable disable
            ));
            __builder.AddComponentParameter(7, "_FiltracniBit", (System.Object)(
#nullable restore
#line 16 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/L2_01_OchranaRostlin.razor"
                                                                                                              (short)3

#line default
#line hidden
#nullable disable
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
