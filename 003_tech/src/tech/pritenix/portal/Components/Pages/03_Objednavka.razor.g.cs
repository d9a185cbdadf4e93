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
#line 1 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
using PRITENIX.DATA;

#line default
#line hidden
#nullable disable
    [Microsoft.AspNetCore.Components.RouteAttribute("/03")]
    public partial class Page_03_Objednavka : ProductFunctionsComponent
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Home");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n\r\n\r\n");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "id", "page-container");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "page-header");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "price-panel");
            __builder.OpenComponent<Syncfusion.Blazor.Cards.SfCard>(13);
            __builder.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Syncfusion.Blazor.Cards.CardContent>(15);
                __builder2.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenElement(17, "div");
                    __builder3.AddAttribute(18, "class", "price-row");
                    __builder3.AddMarkupContent(20, "<div class=\"label\">Cena bez DPH:</div>\r\n                        ");
                    __builder3.OpenElement(21, "div");
                    __builder3.AddAttribute(22, "class", "value");
#nullable restore
#line 30 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                         __builder3.AddContent(24, totalPrice.ToString("N2", new System.Globalization.CultureInfo("cs-CZ")));

#line default
#line hidden
#nullable disable
                    __builder3.AddMarkupContent(25, " Kč");
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(26, "\r\n            ");
                    __builder3.OpenElement(27, "div");
                    __builder3.AddAttribute(28, "class", "price-row smaller-font");
                    __builder3.AddMarkupContent(30, "<div class=\"label\">s DPH:</div>\r\n                        ");
                    __builder3.OpenElement(31, "div");
                    __builder3.AddAttribute(32, "class", "value");
#nullable restore
#line 34 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                         __builder3.AddContent(34, (totalPrice * 1.21m).ToString("N2", new System.Globalization.CultureInfo("cs-CZ")));

#line default
#line hidden
#nullable disable
                    __builder3.AddMarkupContent(35, " Kč");
                    __builder3.CloseElement();
                    __builder3.CloseElement();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(36, " \r\n\r\n    ");
            __builder.OpenElement(37, "div");
            __builder.AddAttribute(38, "class", "content");
            __builder.OpenElement(40, "div");
            __builder.AddAttribute(41, "class", "grid-container");
            __builder.OpenComponent<Syncfusion.Blazor.Grids.SfGrid<PRITENIX.DATA.ProductItem>>(43);
            __builder.AddAttribute(44, "DataSource", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                              FilteredGridData

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(45, "AllowGrouping", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                          true

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(46, "AllowPaging", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                      true

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(47, "RowHeight", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                       15d

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(48, "Height", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                       "calc(100vh - 260px)"

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(49, "Width", 
#nullable restore
#line 56 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                     "100%"

#line default
#line hidden
#nullable disable
            );
            __builder.AddAttribute(50, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Syncfusion.Blazor.Grids.GridSelectionSettings>(51);
                __builder2.AddComponentParameter(52, "EnableToggle", (System.Object)(
#nullable restore
#line 58 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                false

#line default
#line hidden
#nullable disable
                ));
                __builder2.AddComponentParameter(53, "Type", (System.Object)(
#nullable restore
#line 58 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                               Syncfusion.Blazor.Grids.SelectionType.Single

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(54, "\r\n            ");
                __builder2.OpenComponent<Syncfusion.Blazor.Grids.GridTemplates>(55);
                __builder2.AddAttribute(56, "EmptyRecordTemplate", new Microsoft.AspNetCore.Components.RenderFragment<Syncfusion.Blazor.Grids.EmptyRecordTemplateContext>((context) => (__builder3) => {
                    __builder3.AddMarkupContent(57, "<span>V objednávce nemáte žádnou položku!</span>");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(58, "\r\n            ");
                __builder2.OpenComponent<Syncfusion.Blazor.Grids.GridPageSettings>(59);
                __builder2.AddComponentParameter(60, "PageSize", (System.Object)(
#nullable restore
#line 63 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                 50

#line default
#line hidden
#nullable disable
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(61, "\r\n            ");
                __builder2.OpenComponent<Syncfusion.Blazor.Grids.GridColumns>(62);
                __builder2.AddAttribute(63, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(64);
                    __builder3.AddComponentParameter(65, "Field", (System.Object)(
#nullable restore
#line 67 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  nameof(ProductItem.Pripravek)

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(66, "HeaderText", (System.Object)(
#nullable restore
#line 67 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                       "Název"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(67, "Visible", (System.Object)(
#nullable restore
#line 67 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                         true

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(68, "IsPrimaryKey", (System.Object)(
#nullable restore
#line 67 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                   false

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(69, "Width", (System.Object)(
#nullable restore
#line 67 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                "190"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(70, "\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(71);
                    __builder3.AddComponentParameter(72, "Field", (System.Object)(
#nullable restore
#line 68 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  nameof(ProductItem.VyrobceItem) + ".Name"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(73, "HeaderText", (System.Object)(
#nullable restore
#line 68 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                        "Výrobce"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(74, "Visible", (System.Object)(
#nullable restore
#line 68 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                          true

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(75, "IsPrimaryKey", (System.Object)(
#nullable restore
#line 68 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                          false

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(76, "Width", (System.Object)(
#nullable restore
#line 68 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                                       "190"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(77, "\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(78);
                    __builder3.AddComponentParameter(79, "Field", (System.Object)(
#nullable restore
#line 69 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  nameof(ProductItem.DrzitelPovoleniItem) + ".Name"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(80, "HeaderText", (System.Object)(
#nullable restore
#line 69 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                    "Povoleni"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(81, "Visible", (System.Object)(
#nullable restore
#line 69 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                                  true

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(82, "IsPrimaryKey", (System.Object)(
#nullable restore
#line 69 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                                                 false

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(83, "Width", (System.Object)(
#nullable restore
#line 69 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                                              "190"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(84, "\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(85);
                    __builder3.AddComponentParameter(86, "HeaderText", (System.Object)(
#nullable restore
#line 70 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  "Bio funkce"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(87, "Visible", (System.Object)(
#nullable restore
#line 70 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                              true

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(88, "IsPrimaryKey", (System.Object)(
#nullable restore
#line 70 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                    false

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(89, "Width", (System.Object)(
#nullable restore
#line 70 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                             "120"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(90, "Template", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder4) => {
#nullable restore
#line 71 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                     
                                        var product = context as ProductItem;
                                        if (product?.BiologickaFunkceItems != null && product.BiologickaFunkceItems.Any())
                                        {
                                            

#line default
#line hidden
#nullable disable
                        __builder4.AddContent(91, 
#nullable restore
#line 75 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                 product.BioFunkceText

#line default
#line hidden
#nullable disable
                        );
#nullable restore
#line 76 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                   
                                        }
                                    

#line default
#line hidden
#nullable disable
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(92, "\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(93);
                    __builder3.AddComponentParameter(94, "Field", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  nameof(ProductItem.Cena)

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(95, "HeaderText", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                      "Cena jed."

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(96, "Visible", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                     true

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(97, "IsPrimaryKey", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                            false

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(98, "Width", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                         "130"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(99, "Format", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                    "N2"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(100, "TextAlign", (System.Object)(
#nullable restore
#line 80 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                                                                                                             Syncfusion.Blazor.Grids.TextAlign.Center

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(101, "\r\n\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(102);
                    __builder3.AddComponentParameter(103, "HeaderText", (System.Object)(
#nullable restore
#line 83 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  "Množství"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(104, "Width", (System.Object)(
#nullable restore
#line 83 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                              "200"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(105, "Template", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder4) => {
#nullable restore
#line 84 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                     
                                        var item = context as ProductItem;
                                    

#line default
#line hidden
#nullable disable
                        __builder4.OpenElement(106, "div");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(108);
                        __builder4.AddComponentParameter(109, "CssClass", (System.Object)(
#nullable restore
#line 88 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                        "e-small"

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(110, "IconCss", "e-icon e-top-10");
                        __builder4.AddComponentParameter(111, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 89 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                             () => POPTAVKA_Add_Async(item, 1)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(112, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(113, "Why?");
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(114, "\r\n                                ");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(115);
                        __builder4.AddComponentParameter(116, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 91 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                             () => POPTAVKA_Add_Async(item, 1)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(117, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(118, "+");
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(119, "\r\n                                ");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(120);
                        __builder4.AddComponentParameter(121, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 93 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                              () => POPTAVKA_Add_Async(item, 10)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(122, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(123, "++");
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(124, "\r\n                                ");
                        __builder4.OpenElement(125, "span");
                        __builder4.AddAttribute(126, "style", "display: inline-block; width: 50px; text-align: right;");
                        __builder4.AddContent(128, 
#nullable restore
#line 95 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                               item.OBJEDNAVKAPOPTAVKA_Objednat

#line default
#line hidden
#nullable disable
                        );
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(129, "\r\n                                ");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(130);
                        __builder4.AddComponentParameter(131, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 96 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                             () => POPTAVKA_Add_Async(item, -10)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(132, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(133, "--");
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(134, "\r\n                                ");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(135);
                        __builder4.AddComponentParameter(136, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 98 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                             () => POPTAVKA_Add_Async(item, -1)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(137, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.AddContent(138, "-");
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(139, "\r\n                                ");
                        __builder4.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(140);
                        __builder4.AddComponentParameter(141, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, 
#nullable restore
#line 100 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                              () => POPTAVKA_Add_Async(item, -999999999)

#line default
#line hidden
#nullable disable
                        ));
                        __builder4.AddComponentParameter(142, "IconCss", "e-icons e-trash");
                        __builder4.AddComponentParameter(143, "CssClass", "e-danger ralign e-round");
                        __builder4.CloseComponent();
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(144, "\r\n\r\n                ");
                    __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(145);
                    __builder3.AddComponentParameter(146, "HeaderText", (System.Object)(
#nullable restore
#line 103 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                  "Cena celkem"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(147, "Width", (System.Object)(
#nullable restore
#line 103 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                "150"

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(148, "TextAlign", (System.Object)(
#nullable restore
#line 103 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                                                                               Syncfusion.Blazor.Grids.TextAlign.Center

#line default
#line hidden
#nullable disable
                    ));
                    __builder3.AddComponentParameter(149, "Template", (Microsoft.AspNetCore.Components.RenderFragment<System.Object>)((context) => (__builder4) => {
#nullable restore
#line 104 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                                     
                                        var product = context as ProductItem;
                                        decimal totalPrice = (decimal)product.OBJEDNAVKAPOPTAVKA_Objednat * product.Cena;
                                    

#line default
#line hidden
#nullable disable
                        __builder4.OpenElement(150, "span");
#nullable restore
#line 109 "/Users/developer/src/Welrovel.Portal/Welrovel.Portal.Maui.Blazor/Components/Pages/03_Objednavka.razor"
                         __builder4.AddContent(152, totalPrice.ToString("N2"));

#line default
#line hidden
#nullable disable
                        __builder4.CloseElement();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
