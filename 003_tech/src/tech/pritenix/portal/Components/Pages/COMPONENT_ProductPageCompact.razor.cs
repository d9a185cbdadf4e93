/*
 * Shows a compact, paged Syncfusion grid of products for a parent page state of type TPageState.
 * On initialization it takes the products from the injected GlobalData and keeps those whose
 * BitFilterUnlimited entry at _FiltracniBit is set, storing them in _PageState.LIST_ProductItems.
 * It then narrows them by _PageState.SearchText into LIST_FilteredProductItems, which is the list
 * the grid binds to. IsLoading switches the render between a spinner and the grid. Selecting a row
 * writes its item to _PageState.SELECTED_ProductItem, and each row has a small button that passes
 * its ProductItem to AddToCart.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using System.Net.Http.Json;
using System.Collections.ObjectModel;
using Syncfusion.Blazor.Grids;

namespace tech.pritenix.portal.Components.Pages
{

    /// <summary>
    /// The constraint lets the component read and assign LIST_ProductItems,
    /// LIST_FilteredProductItems, SearchText and SELECTED_ProductItem on any page state type
    /// implementing IPage_default_product_base.
    /// </summary>
    public class COMPONENT_ProductPageCompact<TPageState> : ComponentBase
        where TPageState : IPage_default_product_base
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "tablet-container");
            __builder.AddAttribute(2, "b-nvfat13qtu");
            // IsLoading starts true, so a render before LoadDataAsync finishes shows the spinner.
            // Once it flips to false, the grid is built from the filtered list.
            if (IsLoading)
            {
                __builder.OpenComponent<Syncfusion.Blazor.Spinner.SfSpinner>(3);
                __builder.AddComponentParameter(4, "CssClass", (object)"e-spin-center");
                __builder.CloseComponent();
            }
            else
            {
                // The data source is read from _PageState on every render, so a new
                // LIST_FilteredProductItems assigned by ApplyFilterAsync reaches the grid on the
                // next render. A null _PageState gives the grid a null source.
                var __dataObj = _PageState?.LIST_FilteredProductItems;
                __builder.OpenComponent<SfGrid<ProductItem>>(5);
                __builder.AddComponentParameter(6, "DataSource", __dataObj);
                // Paging and column filtering are on and sorting is off. The height of the
                // viewport minus 80px, together with 20px rows, keeps the grid compact.
                __builder.AddComponentParameter(7, "AllowPaging", true);
                __builder.AddComponentParameter(8, "AllowSorting", false);
                __builder.AddComponentParameter(9, "AllowFiltering", true);
                __builder.AddComponentParameter(10, "AllowResizing", true);
                __builder.AddComponentParameter(11, "Height", "calc(100vh - 80px)");
                __builder.AddComponentParameter(12, "RowHeight", 20d);
                __builder.AddAttribute(13, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridEvents<ProductItem>>(14);
                        // RowSelected is wired through an EventCallback with this component as
                        // receiver, so Blazor re-renders this component after List_OnRowSelected
                        // completes.
                        __builder3.AddComponentParameter(15, "RowSelected", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Syncfusion.Blazor.Grids.RowSelectEventArgs<ProductItem>>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Syncfusion.Blazor.Grids.RowSelectEventArgs<ProductItem>>((object)this, new global::System.Func<Syncfusion.Blazor.Grids.RowSelectEventArgs<ProductItem>, global::System.Threading.Tasks.Task>(List_OnRowSelected))));
                        __builder3.CloseComponent();
                        __builder3.AddMarkupContent(16, "\r\n            ");
                        __builder3.OpenComponent<Syncfusion.Blazor.Grids.GridColumns>(17);
                        __builder3.AddAttribute(18, "ChildContent", (RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(19);
                            // Each column's Field is matched to a ProductItem property by name as
                            // a string, so renaming a property requires changing the matching
                            // string here. The header texts are the labels shown to the user.
                            __builder4.AddComponentParameter(20, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Pripravek"));
                            __builder4.AddComponentParameter(21, "HeaderText", (object)"Produkt");
                            __builder4.AddComponentParameter(22, "Width", (object)"150");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(23, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(24);
                            __builder4.AddComponentParameter(25, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Baleni"));
                            __builder4.AddComponentParameter(26, "HeaderText", (object)"Balení");
                            __builder4.AddComponentParameter(27, "Width", (object)"70");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(28, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(29);
                            __builder4.AddComponentParameter(30, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("BiologickaFunkcePlnyText"));
                            __builder4.AddComponentParameter(31, "HeaderText", (object)"Biologická funkce");
                            __builder4.AddComponentParameter(32, "Width", (object)"120");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(33, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(34);
                            __builder4.AddComponentParameter(35, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("FormaName"));
                            __builder4.AddComponentParameter(36, "HeaderText", (object)"Forma");
                            __builder4.AddComponentParameter(37, "Width", (object)"100");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(38, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(39);
                            __builder4.AddComponentParameter(40, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Name"));
                            __builder4.AddComponentParameter(41, "HeaderText", (object)"Držitel povolení");
                            __builder4.AddComponentParameter(42, "Width", (object)"120");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(43, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(44);
                            __builder4.AddComponentParameter(45, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("UcinnaLatkaPlnyText"));
                            __builder4.AddComponentParameter(46, "HeaderText", (object)"Účinná látka");
                            __builder4.AddComponentParameter(47, "Width", (object)"150");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(48, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(49);
                            __builder4.AddComponentParameter(50, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Katalog"));
                            __builder4.AddComponentParameter(51, "HeaderText", (object)"Katalog");
                            __builder4.AddComponentParameter(52, "Width", (object)"70");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(53, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(54);
                            __builder4.AddComponentParameter(55, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Dostupnost"));
                            __builder4.AddComponentParameter(56, "HeaderText", (object)"Skladem");
                            __builder4.AddComponentParameter(57, "Width", (object)"70");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(58, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(59);
                            __builder4.AddComponentParameter(60, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("Cena"));
                            __builder4.AddComponentParameter(61, "HeaderText", (object)"Cena");
                            // N2 formats the price with two decimals and group separators in the
                            // current culture; for example, 1234.5 shows as 1,234.50 under en-US.
                            // MojeCena uses the same format.
                            __builder4.AddComponentParameter(62, "Format", (object)"N2");
                            __builder4.AddComponentParameter(63, "TextAlign", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Grids.TextAlign>(Syncfusion.Blazor.Grids.TextAlign.Right));
                            __builder4.AddComponentParameter(64, "Width", (object)"70");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(65, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(66);
                            __builder4.AddComponentParameter(67, "Field", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("MojeCena"));
                            __builder4.AddComponentParameter(68, "HeaderText", (object)"Moje cena");
                            __builder4.AddComponentParameter(69, "Format", (object)"N2");
                            __builder4.AddComponentParameter(70, "TextAlign", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Syncfusion.Blazor.Grids.TextAlign>(Syncfusion.Blazor.Grids.TextAlign.Right));
                            __builder4.AddComponentParameter(71, "Width", (object)"70");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(72, "\r\n                ");
                            __builder4.OpenComponent<Syncfusion.Blazor.Grids.GridColumn>(73);
                            // This column has no Field. Its Template renders a small add-icon
                            // button in every row instead of a data value.
                            __builder4.AddComponentParameter(74, "Width", (object)"50");
                            __builder4.AddAttribute(75, "Template", (RenderFragment<object>)((context) => __builder5 => {
                                __builder5.OpenComponent<Syncfusion.Blazor.Buttons.SfButton>(76);
                                __builder5.AddComponentParameter(77, "IconCss", (object)"e-icons e-add");
                                __builder5.AddComponentParameter(78, "CssClass", (object)"e-small");
                                // The template context is the row's data object typed as object,
                                // so it is cast back to ProductItem before being passed to
                                // AddToCart. The callback uses this component as receiver, so the
                                // component re-renders after the click.
                                __builder5.AddComponentParameter(79, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(
                                    Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(
                                        this, new Action(() => { AddToCart((ProductItem)context); })))); __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(80, "\r\n\r\n\r\n");
            // The style block is emitted after the container on every render. It shrinks grid
            // fonts to 11px, tightens cell padding and makes the row button 18px square. It
            // centres the spinner by placing it absolutely at 50%/50% and shifting it back by half
            // its own size.
            __builder.AddMarkupContent(81, @"<style b-nvfat13qtu>
    .tablet-container {
        padding: 2px;
        font-size: 11px;
    }

    .e-grid {
        font-size: 11px;
    }

        .e-grid .e-rowcell {
            padding: 1px 2px;
        }

    .e-small {
        height: 18px;
        width: 18px;
        min-width: 18px;
        font-size: 10px;
    }

    .e-spin-center {
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%);
    }

    .e-grid .e-headercell {
        padding: 2px;
    }
</style>");
        }
        /// <summary>
        /// Supplies the Products collection that LoadDataAsync filters by _FiltracniBit.
        /// </summary>
        [Inject]
        GlobalData _globalData { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }



        // ==========================================
        // PARAMETRY
        // ==========================================

        /// <summary>
        /// Reference na stav stránky, který drží LIST_ProductItems
        /// </summary>
        [Parameter]
        public TPageState _PageState { get; set; }

        /// <summary>
        /// Filtrační bit pro BitFilterUnlimited
        /// </summary>
        [Parameter]
        public short _FiltracniBit { get; set; }


        // ==========================================
        // LOGIKA KOMPONENTY
        // ==========================================

        protected override async Task OnInitializedAsync()
        {
            // OnInitializedAsync runs once per component instance, so the product list is built
            // only at first initialization. A later change to _FiltracniBit or SearchText by the
            // parent does not rebuild it through this path.
            await LoadDataAsync();
        }

        /// <summary>
        /// Builds both lists in order: the bit filter fills LIST_ProductItems first, and only then
        /// can ApplyFilterAsync derive LIST_FilteredProductItems, since it reads LIST_ProductItems
        /// directly. For example, with products A, B and C where only A and C have the bit at
        /// _FiltracniBit set, LIST_ProductItems becomes A and C. An empty SearchText then copies
        /// both into the filtered list.
        /// </summary>
        private async Task LoadDataAsync()
        {
            // Setting the flag again here keeps the spinner showing if the load runs again after
            // the flag was turned off.
            IsLoading = true;

            // Používáme BitFilterUnlimited, bez produktů zůstane seznam prázdný
            _PageState.LIST_ProductItems = new ObservableCollection<ProductItem>(
                _globalData.Products
                    ?.Where(p => p.BitFilterUnlimited[_FiltracniBit])
                    ?? Enumerable.Empty<ProductItem>());

            // Promítnout položky na grid podle hledaného textu
            await ApplyFilterAsync();

            IsLoading = false;
            // StateHasChanged is called through InvokeAsync, so the re-render that swaps the
            // spinner for the grid runs on the renderer's dispatcher.
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Přidání do košíku. 
        /// Volá se z tlačítka v řádku gridu.
        /// </summary>
        private void AddToCart(ProductItem item)
        {
        }

        /// <summary>
        /// Stores the selected row's ProductItem on _PageState, where the selection can be read
        /// from the page state. It does not change the lists or the loading flag.
        /// </summary>
        private async Task List_OnRowSelected(RowSelectEventArgs<ProductItem> args)
        {
            _PageState.SELECTED_ProductItem = args.Data;
        }


        /// <summary>
        /// Filtruje data v gridu lokálně na základě searchText v _PageState (textového pole).
        /// </summary>
        private async Task ApplyFilterAsync()
        {
            // Lower-casing both sides with the invariant culture makes the match case-insensitive
            // regardless of the user's culture. A null _PageState or a null SearchText yields an
            // empty search.
            var searchText = _PageState?.SearchText?.ToLowerInvariant() ?? "";

            // Empty or whitespace-only search text keeps every item; otherwise an item stays when
            // its Pripravek contains the text. For example, the search "ABC" becomes "abc", which
            // keeps an item named "Abc Plus" and drops "Xyz". Only Pripravek is searched, and a
            // new collection replaces the old one instead of the old one being edited.
            _PageState.LIST_FilteredProductItems = new ObservableCollection<ProductItem>(
                _PageState.LIST_ProductItems.Where(p =>
                    string.IsNullOrWhiteSpace(searchText) ||
                    p.Pripravek.ToLowerInvariant().Contains(searchText)));
        }

        private bool IsLoading { get; set; } = true;
    }
}
