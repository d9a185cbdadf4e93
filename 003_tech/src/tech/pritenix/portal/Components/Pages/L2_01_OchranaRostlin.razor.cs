/*
 * Code-behind for the /ochranarostlin/01 page; its markup passes the global
 * _Page_OchranaRostlin_State and filter bit 3 to COMPONENT_ProductPageV9.
 */
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using tech.pritenix.portal.Resources;
namespace tech.pritenix.portal.Components.Pages;




public partial class Page_L2_01_OchranaRostlin : ProductFunctionsComponent
{
    [Inject] private GlobalData _globalData { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; }
}
