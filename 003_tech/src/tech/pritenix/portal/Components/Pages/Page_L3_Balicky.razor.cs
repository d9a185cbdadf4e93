/*
 * Code-behind for a page that shows, from the global product collection, only the products whose
 * static menu bit is set. It records the chosen product and a chosen component in a page-state
 * object taken from the injected GlobalData, not in its own fields. OnInitialized fetches that
 * state, loads the list and subscribes to GlobalData changes, so the list is rebuilt whenever
 * Products changes; Dispose removes the subscription.
 */
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using System.IO.Compression;
using System.Web;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.Http.Connections.Client;
using Syncfusion.Blazor.Grids;
using System.Net.Mail;
using tech.pritenix.welrovel;
using Syncfusion.Blazor.Navigations;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
    // https://blazor.syncfusion.com/documentation/grid/getting-started/razor-syntax
    // https://help.syncfusion.com/cr/blazor/Syncfusion.Blazor.Grids.SfGrid.html#events
    // https://www.c-sharpcorner.com/article/display-syncfusion-blazor-replicate-to-excel-grid-cartesian-chart-and-pdf-viewer-in-bla/
    public partial class Page_L3_Balicky : IDisposable
	{
        [Inject] private GlobalData _globalData { get; set; } = default!;

        private IPage_Balicky_State _PageState = default!;

        protected override void OnInitialized()
        {
            // Must be assigned before ReloadProductsFromGlobalData runs, because that method
            // writes into this object.
            _PageState = _globalData._Page_Balicky_State;
            ReloadProductsFromGlobalData();
            // Subscribing only after the first load means the initial list is built once; without
            // the matching unsubscribe in Dispose, GlobalData would keep calling into a disposed
            // page.
            _globalData.PropertyChanged += OnGlobalDataChanged;
        }

        /// <summary>Balíčky jsou produkty s bitem menu 03; výběr balíčku i komponenty se při načtení ruší.</summary>
        private void ReloadProductsFromGlobalData()
        {
            _PageState.LIST_ProductItems = new ObservableCollection<ProductItem>(
                _globalData.Products.Where(p => p.BitFilterUnlimited[PRITENIX.HUB.C.ciStaticBit_Menu_03_BalickyProduktu]));
            _PageState.SELECTED_ProductItem = null;
            _PageState.SELECTED_KomponentaItem = null;
        }

        private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only a change to Products triggers a reload. InvokeAsync runs the rebuild and
            // re-render on the component's dispatcher, and the returned task is discarded.
            if (e.PropertyName == nameof(GlobalData.Products))
                _ = InvokeAsync(() => { ReloadProductsFromGlobalData(); StateHasChanged(); });
        }

        private void OnBalicekSelected(RowSelectEventArgs<ProductItem> args)
        {
            // Choosing a new product also clears the component, so no component stays selected
            // from an earlier choice.
            _PageState.SELECTED_ProductItem = args.Data;
            _PageState.SELECTED_KomponentaItem = null;
        }

        private void OnBalicekDeselected(RowDeselectEventArgs<ProductItem> args)
        {
            // Deselecting the product clears both selections, matching the state set after a
            // reload.
            _PageState.SELECTED_ProductItem = null;
            _PageState.SELECTED_KomponentaItem = null;
        }

        /// <summary>
        /// Component selection changes only its own field and leaves the selected product as it is.
        /// </summary>
        private void OnKomponentaSelected(RowSelectEventArgs<ProductItem> args) => _PageState.SELECTED_KomponentaItem = args.Data;

        private void OnKomponentaDeselected(RowDeselectEventArgs<ProductItem> args) => _PageState.SELECTED_KomponentaItem = null;

        public void Dispose() => _globalData.PropertyChanged -= OnGlobalDataChanged;
    }
}
