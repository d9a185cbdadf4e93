/*
 * Code-behind for the cart on the order, inquiry and offer summary page: it keeps a filtered list
 * of recommended products and the list of products the user is ordering, and sends the result as
 * an order or an inquiry. Filter changes, search text and quantity changes all go through
 * ApplyFilterAsync. It rebuilds the recommendation list in _globalData._Page_Doporucujeme_State
 * and appends newly ordered products to _PageState.OBJEDNAVKAPOPTAVKA_List. The send handlers work
 * on the comment fields in _PageState before calling SendOrder or SendInquiry. The power-user
 * modification path then marks the original record as rejected over SignalR: it sets the record to
 * processing first and restores the old state if the server call fails. JavaScript interop binds
 * the footer height on the first render and releases it in Dispose.
 */
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using PRITENIX.Service;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T07_SouhrnObjednavkyPoptavkyNabidky : ProductFunctionsComponentWithUnitChange, IDisposable
    {
        string POWERUSER_DialogHeader = "Poznámka";
        string POWERUSER_DialogText = "Poznámka";
        string POWERUSER_DialogPlaceholder = "Zadejte poznámku";
        private string POWERUSER_DialogComment { get; set; } = string.Empty;
        private string POWERUSER_DialogCommentInternal { get; set; } = string.Empty; 
        private string confirmationMessage = string.Empty;
        private bool IsLoading { get; set; } = true;
        string NoteDialogHeader = "Poznámka";
        string NoteDialogPlaceholder = "Zadejte poznámku";
        private string EditingNote { get; set; } = string.Empty; 
        [Inject] IJSRuntime _JSRuntime { get; set; }
        [Inject] private StoreDataService _storeDataService { get; set; }
        [Inject] private ToastService _toastService { get; set; }
        [Inject] private SignalRService _signalRService { get; set; }
        [Inject] private GlobalData _globalData { get; set; }
        /// <summary>
        /// Holds the cart list and the logistics and sales comment, date and original-number fields
        /// that the send handlers clear or reuse.
        /// </summary>
        [Inject] private IPage_ObjednavkaPoptavkaNabidka_State _PageState { get; set; }
        /// <summary>
        /// OpenContactDialog replaces this with a fresh instance each time, so the contact form
        /// starts empty; OnContactSubmit passes it to SendInquiry.
        /// </summary>
        UserContactModel contactModel = new UserContactModel();
        [Inject] private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Only sets the flag on the product; it neither refilters nor re-renders, and it completes
        /// synchronously.
        /// </summary>
        public Task OpenNabidka(ProductItem product)
        {
            product.OBJEDNAVKAPOPTAVKA_povolit_nabidku = true;
            return Task.CompletedTask;
        }
        /// <summary>
        /// The event args are ignored: this re-runs ApplyFilterAsync with the SearchText already in
        /// state, unlike FilterGridAsync, which stores the new text first.
        /// </summary>
        private async Task FilterGridSyncFusionAsync(InputEventArgs args)
        {
             await ApplyFilterAsync();
        }
        /// <summary>
        /// Nothing happens while the grid reference is still null, that is, before the grid has
        /// rendered.
        /// </summary>
        public async Task ResetGridOrder()
        {
            if (GRID_POPTAVKA_LIST == null)
                return;


            // Sorting is cleared first so the two-column sort below replaces any user sort instead
            // of adding to it; rows end up ordered by Poradi, with ties broken by Pripravek.
            await GRID_POPTAVKA_LIST.ClearSortingAsync();
            var sortList = new List<SortColumn>
            {
                new SortColumn { Field = nameof(ProductItem.Poradi), Direction = SortDirection.Ascending },
                new SortColumn { Field = nameof(ProductItem.Pripravek), Direction = SortDirection.Ascending }
            };
            await GRID_POPTAVKA_LIST.SortColumnsAsync(sortList);
        }
        /// <summary>
        /// Only IsConnectedToHub changes trigger a re-render. InvokeAsync moves StateHasChanged
        /// onto the component's dispatcher, because the event can be raised from outside it.
        /// Dispose detaches this handler.
        /// </summary>
        private async void OnGlobalDataChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GlobalData.IsConnectedToHub))
            {
                await InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Changes the ordered amount through ProductITEM_Change_Objednat, then refilters. Once
        /// OBJEDNAVKAPOPTAVKA_Objednat is above zero, the product drops out of the recommendations
        /// and is appended to the cart list.
        /// </summary>
        public async Task POPTAVKA_Add_Async(ProductItem product, int amount)
        {
            ProductITEM_Change_Objednat(product, amount);
            await ApplyFilterAsync();
        }
        /// <summary>
        /// Only the first selected record is kept in the shared recommendation state. With no
        /// selection the shared value is set to null, and the component is re-rendered only in the
        /// selected case.
        /// </summary>
        public async Task DoporucujemeList_OnRowSelected(RowSelectEventArgs<ProductItem> args)
        {
            if (GRID_POPTAVKA_LIST == null)
                return;

            var selectedRecords = await GRID_POPTAVKA_LIST.GetSelectedRecordsAsync();

            if (selectedRecords.Count > 0)
            {
                var selectedProductItem = selectedRecords[0];
                _globalData._Page_Doporucujeme_State.SELECTED_ProductItem = selectedProductItem;
                StateHasChanged();
            }
            else
            {
                 _globalData._Page_Doporucujeme_State.SELECTED_ProductItem = null;
            }
        }
        /// <summary>
        /// The _disposed flag makes a second call a no-op.
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;

            // The returned task is discarded, so the catch handles only exceptions thrown while
            // starting the call, not a failure reported later by the task.
            try
            {
                // JS může být už „nedostupný“ v určitých situacích – proto try/catch
                _ = _JSRuntime.InvokeVoidAsync("mmOrderFooter.disposeFooterHeight",
                    "orderFooter");
            }
            catch { /* ignore */ }

            // After this, later property changes on _globalData no longer call into this
            // component.
            _globalData.PropertyChanged -= OnGlobalDataChanged;

            // _infoState may be null, so the handler is detached only when it exists.
            if (_infoState != null)
            {
                _infoState.PropertyChanged -= OnInfoStateChanged;
            }

        }
        /// <summary>
        /// Re-renders after each navigation; InvokeAsync moves the call onto the component's
        /// dispatcher.
        /// </summary>
        private async void OnLocationChanged(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Merges incoming filters into the shared state key by key. A key with a non-empty list or
        /// a value overwrites the stored one; an empty list or null removes the key; keys absent
        /// from filterResult stay untouched. Example: stored Or {A:[1]} plus incoming {A:[], B:[2]}
        /// gives {B:[2]}.
        /// </summary>
        private async Task ApplyFiltersUniversalAsync(FilterResult filterResult)
        {
            
            // 1) OR filtry – musíme sloučit do existujících
            foreach (var kv in filterResult.OrFilters)
            {
                // pokud je seznam nějak dlouhý, uložíme ho
                // pokud je seznam prázdný, smažeme daný klíč
                if (kv.Value.Count > 0)
                    _globalData._Page_Doporucujeme_State.FilterResult.OrFilters[kv.Key] = kv.Value;
                else
                    _globalData._Page_Doporucujeme_State.FilterResult.OrFilters.Remove(kv.Key);
            }

            // 2) AND filtry
            foreach (var kv in filterResult.AndFilters)
            {
                // AND filter values are nullable booleans; null means the filter is no longer set.
                if (kv.Value.HasValue)
                    _globalData._Page_Doporucujeme_State.FilterResult.AndFilters[kv.Key] = kv.Value;
                else
                    // pokud je undefined, smažeme
                    _globalData._Page_Doporucujeme_State.FilterResult.AndFilters.Remove(kv.Key);
            }

            // Rebuilds the lists so the merged filters take effect at once.
            await ApplyFilterAsync();
        }
        /// <summary>
        /// Recommendations: recommended products (not commodities, which are offered) not yet
        /// ordered, narrowed by the recommendations' filters and search text. A product ordered from
        /// them joins the cart lines.
        /// </summary>
        private async Task ApplyFilterAsync()
        {
            // Later filters read from and write to this shared instance, so the result survives
            // beyond this component.
            var state = _globalData._Page_Doporucujeme_State;
            // A snapshot list is taken, so a null Products collection yields an empty
            // recommendation list rather than an exception.
            var products = _globalData.Products?.ToList() ?? new List<ProductItem>();
            var text = (state.SearchText ?? string.Empty).Trim();
            // A product is kept when five tests pass. Its recommended bit must be set and its
            // commodity bit clear. Its ordered amount must be zero. Each AND filter with a value
            // must match the product's bit exactly. Each non-empty OR group must have at least one
            // bit set. Its name must contain the trimmed search text, ignoring case. Example: AND
            // {5:true}, OR {g:[3,4]} keeps a product with bits 5 and 4 set. A new collection
            // replaces the old one on every call.
            state.LIST_FilteredProductItems = new System.Collections.ObjectModel.ObservableCollection<ProductItem>(products.Where(p =>
                p.BitFilterUnlimited[PRITENIX.HUB.C.ciStaticBit_DOPORUCUREJME_vip_1_2] && !p.BitFilterUnlimited[PRITENIX.HUB.C.ciStaticBit_Menu_07_Komodity]
                && p.OBJEDNAVKAPOPTAVKA_Objednat == 0
                && state.FilterResult.AndFilters.All(f => f.Value == null || p.BitFilterUnlimited[f.Key] == f.Value)
                && state.FilterResult.OrFilters.All(g => g.Value.Count == 0 || g.Value.Any(b => p.BitFilterUnlimited[b]))
                && (text.Length == 0 || (p.Pripravek ?? string.Empty).Contains(text, StringComparison.CurrentCultureIgnoreCase))));
            // The cart only grows here. Products with a positive amount that are not yet in the
            // list are appended; a product whose amount falls back to zero is not removed by this
            // loop.
            foreach (var p in products.Where(p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0 && !_PageState.OBJEDNAVKAPOPTAVKA_List.Contains(p)))
                _PageState.OBJEDNAVKAPOPTAVKA_List.Add(p);
            await InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Returns true when the two arrays share at least one set bit, for example 1010 and 0110
        /// give 0010. The clone keeps bitArray1 unchanged, because BitArray.And works in place; And
        /// throws when the lengths differ.
        /// </summary>
        private bool BitwiseAndResultIsNonZero(BitArray bitArray1, BitArray bitArray2)
        {
            var que = bitArray1.Clone() as BitArray;
            que?.And(bitArray2);

            if (que is not null)
                return que.OfType<bool>().Any(b => b);
            return false;
        }
        /// <summary>
        /// Returns true when the arrays share no set bit, for example 1000 and 0110 give 0000. It
        /// also uses a clone so that bitArray1 is not changed.
        /// </summary>
        private bool BitwiseAndResultIsZero(BitArray bitArray1, BitArray bitArray2)
        {
            var que = bitArray1.Clone() as BitArray;
            que?.And(bitArray2);

            if (que is not null) 
                return que.OfType<bool>().All(b => !b);

            return true;
        }
        private async Task FilterGridAsync(ChangeEventArgs e)
        {
            // The raw text is stored untrimmed; ApplyFilterAsync trims it before matching, and a
            // null value clears the search.
            _globalData._Page_Doporucujeme_State.SearchText = e.Value?.ToString() ?? string.Empty;
            await ApplyFilterAsync();
        }
        public Task ToggleTopPanel()
        {
            // Nothing is toggled when the injected state is null.
            if (_PageState != null)
            {
                _PageState.IsTopPanelVisible = !_PageState.IsTopPanelVisible;
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Follows the same merge rule as the AND loop in ApplyFiltersUniversalAsync, but with
        /// string keys. Example: global {a:true, b:false} plus new {a:null, c:true} gives {b:false,
        /// c:true}.
        /// </summary>
        void UpdateFilter(Dictionary<string, bool?> newFilterStatuses, Dictionary<string, bool?> globalFilterStatuses)
        {
            foreach (var kvp in newFilterStatuses)
            {
                if (!kvp.Value.HasValue)
                {
                    if (globalFilterStatuses.ContainsKey(kvp.Key))
                    {
                        globalFilterStatuses.Remove(kvp.Key); 
                    }
                }
                else
                {
                    // Aktualizace nebo přidání odpovídajícího stavu filtru
                    globalFilterStatuses[kvp.Key] = kvp.Value;
                }
            }
        }
        /// <summary>
        /// A plain user order clears every logistics and sales comment, the sales date and name,
        /// and both original numbers in _PageState. SendOrder therefore sees none of them and sends
        /// with status newOrder.
        /// </summary>
        private Task On_SEND_USER_OBJEDNAT()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            return SendOrder();
        }
        /// <summary>
        /// Same clearing as the user order, then sends an inquiry with no contact details.
        /// </summary>
        private Task On_SEND_USER_POPTAT()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            return SendInquiry(null);
        }
        /// <summary>
        /// Unlike the user handlers, this keeps whatever comments and original numbers _PageState
        /// currently holds. Being async void, it gives the caller no task to await.
        /// </summary>
        private async void On_SEND_POWERUSER_REALIZOVAT()
        {
            await SendOrder();
        }
        private async void On_SEND_POWERUSER_NABIDNOUT()
        {
            await SendInquiry(null);
        }
        /// <summary>
        /// The original inquiry number is read before SendInquiry runs, so the number used
        /// afterwards is the one present at click time. Only a successful send marks that original
        /// inquiry as rejected.
        /// </summary>
        private async void On_SEND_POWERUSER_OZ_MODIFIKOVAT_POPTAVKU()
        {
            var spuvodniCiso = _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo;

            if ( (await SendInquiry(null)).Result == ResultEnum__OK_Error.OK)
            {
                await NASTAV_OZ_POPTAVKA_ODMITNUTA(spuvodniCiso);
            }
            else
            {
                _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
            }
        }
        /// <summary>
        /// Marks the original inquiry as rejected by the sales representative. If no inquiry in the
        /// Poptavky list has this number, or that state or list is null, nothing is sent and no
        /// message is shown.
        /// </summary>
        private async Task NASTAV_OZ_POPTAVKA_ODMITNUTA(string sPuvodniCisloPoptavky)
        {
            var sLOCAL_OZVyjadreni = "odeslána modifikovaná nabídka";
            var sLOCAL_OZVyjadreniInterni = string.Empty;
            bool bLOCAL_ORDER_CreateNewOldStatus = false;

            // 2) Najdi v tabulce poptávku podle starého čísla
            var nalezenaPoptavka = _globalData._Page_Poptavky_State?.LIST_Items
                ?.FirstOrDefault(p => p.Cislo == sPuvodniCisloPoptavky);

            if (nalezenaPoptavka is not null)
            {
                // Uložíme si původní stav, abychom ho mohli případně vrátit při chybě
                var PuvodniStav = nalezenaPoptavka.StavPoptavky_GLOBAL;
                // A missing POHODA id is sent as an empty string.
                var jmeno = nalezenaPoptavka.POHODA_POPTAVKA_ID ?? string.Empty;

                // 3) Lokálně nastavit stav na "processing"
                nalezenaPoptavka.StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.processing;

                // Without an active power user the id is sent as an empty string.
                var powerUserId = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

                // 4) Zavolat metodu pro serverovou synchronizaci
                var result = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_INQUIRY_OZ_STATE(jmeno, bLOCAL_ORDER_CreateNewOldStatus, sLOCAL_OZVyjadreni, powerUserId, sLOCAL_OZVyjadreniInterni);

                // Only on success are the comment, the current time, the OZ_Odmitnuta state and
                // the Zamitnuta verdict written to the local record.
                if (result.Result == ResultEnum__OK_Error.OK)
                {
                    // 5) Pokud vše v pořádku, nastavíme výsledný stav
                    nalezenaPoptavka.OZ_VyjadreniText = sLOCAL_OZVyjadreni;
                    nalezenaPoptavka.OZ_VyjadreniInterniText = sLOCAL_OZVyjadreniInterni;
                    nalezenaPoptavka.OZ_DatumVyjadreni = DateTime.Now;
                    nalezenaPoptavka.StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.OZ_Odmitnuta;
                    nalezenaPoptavka.OZ_StavVyjadreni = OZ_Stav.Zamitnuta;
                }
                else
                {
                    // On failure only the global state is restored; the comment fields keep their
                    // previous values, and the server message is shown.
                    nalezenaPoptavka.StavPoptavky_GLOBAL = PuvodniStav;
                    _toastService.ShowToast("NELZE POTVRDIT", result.Message);
                }
            }
        }
        /// <summary>
        /// The same processing, send and restore pattern as the inquiry variant, applied to an
        /// order found by number in the Objednavky list, using the order state call.
        /// </summary>
        private async Task NASTAV_OZ_OBJEDNAVKA_ODMITNUTA(string sPuvodniCisloObjednavky)
        {
            var sLOCAL_OZVyjadreni = "vytvořena modifikovaná objednávka";
            var sLOCAL_OZVyjadreni_interni = string.Empty;
            bool bLOCAL_ORDER_CreateNewOldStatus = false;

            // 2) Najdi v tabulce objednávku podle starého čísla
            var nalezenaObjednavka = _globalData._Page_Objednavky_State.LIST_Items
                ?.FirstOrDefault(p => p.Cislo == sPuvodniCisloObjednavky);

            if (nalezenaObjednavka is not null)
            {
                // Uložíme si původní stav, abychom ho mohli případně vrátit při chybě
                var PuvodniStav = nalezenaObjednavka.StavObjednavky_GLOBAL;
                var jmenoObjednavky = nalezenaObjednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;

                // 3) Lokálně nastavit stav na "processing"
                nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.processing;

                var powerUserId = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

                // 4) Zavolat metodu pro serverovou synchronizaci
                var result = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_ORDER_OZ_STATE(jmenoObjednavky, bLOCAL_ORDER_CreateNewOldStatus, sLOCAL_OZVyjadreni, powerUserId, sLOCAL_OZVyjadreni_interni);
                
                if (result.Result == ResultEnum__OK_Error.OK)
                {
                    // 5) Pokud vše v pořádku, nastavíme výsledný stav
                    nalezenaObjednavka.OZ_VyjadreniText = sLOCAL_OZVyjadreni;
                    nalezenaObjednavka.OZ_VyjadreniInterniText = sLOCAL_OZVyjadreni_interni;
                    nalezenaObjednavka.OZ_DatumVyjadreni = DateTime.Now;
                    nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.OZ_Odmitnuta;
                    nalezenaObjednavka.OZ_StavVyjadreni = OZ_Stav.Zamitnuta;
                }
                else
                {
                    // V případě chyby obnovíme starý stav
                    nalezenaObjednavka.StavObjednavky_GLOBAL = PuvodniStav;

                    // Zobrazit chybovou hlášku
                    _toastService.ShowToast("NELZE POTVRDIT", result.Message);
                }
            }
        }
        /// <summary>
        /// The logistics variant of the order rejection: the same lookup, processing and restore
        /// steps, but it calls the logistics state method. On success it writes the logistics
        /// comment fields and sets both the sales and the logistics verdict to Zamitnuta.
        /// </summary>
        private async Task NASTAV_LOGISTIK_OBJEDNAVKA_ODMITNUTA(string sPuvodniCisloObjednavky)
        {
            var sLOCAL_LOGISTIK_Vyjadreni = "vytvořena modifikovaná objednávka";
            var sLOCAL_LOGISTIK_Vyjadreni_interni = string.Empty;
            bool bLOCAL_ORDER_CreateNewOldStatus = false;

            // 2) Najdi v tabulce objednávku podle starého čísla
            var nalezenaObjednavka = _globalData._Page_Objednavky_State.LIST_Items
                ?.FirstOrDefault(p => p.Cislo == sPuvodniCisloObjednavky);

            if (nalezenaObjednavka is not null)
            {
                // Uložíme si původní stav, abychom ho mohli případně vrátit při chybě
                var PuvodniStav = nalezenaObjednavka.StavObjednavky_GLOBAL;
                var jmenoObjednavky = nalezenaObjednavka.POHODA_OBJEDNAVKA_ID ?? string.Empty;

                // 3) Lokálně nastavit stav na "processing"
                nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.processing;

                var powerUserId = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

                // 4) Zavolat metodu pro serverovou synchronizaci
                var result = await _signalRService.SEND_FROM_CLIENT__FOR_SERVER_ORDER_LOGISTIK_STATE(jmenoObjednavky, bLOCAL_ORDER_CreateNewOldStatus, sLOCAL_LOGISTIK_Vyjadreni, powerUserId, sLOCAL_LOGISTIK_Vyjadreni_interni);

                if (result.Result == ResultEnum__OK_Error.OK)
                {
                    // 5) Pokud vše v pořádku, nastavíme výsledný stav
                    nalezenaObjednavka.LOGISTIK_VyjadreniText = sLOCAL_LOGISTIK_Vyjadreni;
                    nalezenaObjednavka.LOGISTIK_VyjadreniInterniText = sLOCAL_LOGISTIK_Vyjadreni_interni;
                    nalezenaObjednavka.OZ_DatumVyjadreni = DateTime.Now;
                    nalezenaObjednavka.StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.LOGISTIK_Odmitnuta;
                    nalezenaObjednavka.OZ_StavVyjadreni = OZ_Stav.Zamitnuta;
                    nalezenaObjednavka.LOGISTIK_StavVyjadreni = LOGISTIK_Stav.Zamitnuta;
                }
                else
                {
                    // V případě chyby obnovíme starý stav
                    nalezenaObjednavka.StavObjednavky_GLOBAL = PuvodniStav;

                    // Zobrazit chybovou hlášku
                    _toastService.ShowToast("NELZE POTVRDIT", result.Message);
                }
            }
        }
        /// <summary>
        /// This overload always sends with OrderStatus.newOrder.
        /// </summary>
        private async Task<ReturnValue__OK_Error> SendOrder()
        {
            return await SendOrder(OrderStatus.newOrder);
        }
        /// <summary>
        /// Wraps the synchronous clear in a completed task so it can serve where a Task-returning
        /// handler is expected.
        /// </summary>
        private Task ACTIVEORDER_Clear()
        {
            _storeDataService.ACTIVE_ORDER_Clear();
            return Task.CompletedTask;
        }
        private void OpenContactDialog()
        {
            contactModel = new UserContactModel();
            IsContactDialogVisible = true;
        }
        /// <summary>
        /// Returns an empty string, so RowDataBound currently adds no class to any row.
        /// </summary>
        string GetCssClassForRow(ProductItem item)
        {
            return "";
        }
        public void RowDataBound(RowDataBoundEventArgs<ProductItem> args)
        {
            string cssClass = GetCssClassForRow(args.Data);
            // Empty or whitespace classes are skipped, so returning a non-empty name from
            // GetCssClassForRow is enough to style a row.
            if (!string.IsNullOrWhiteSpace(cssClass))
            {
                args.Row.AddClass(new string[] { cssClass });
            }
        }
        private bool IsContactDialogVisible { get; set; }
        private void CloseContactDialog()
        {
            IsContactDialogVisible = false;
        }
        /// <summary>
        /// The dialog closes after SendInquiry finishes, whatever the result; if SendInquiry
        /// throws, the dialog stays open.
        /// </summary>
        private async Task OnContactSubmit()
        {
            await SendInquiry(contactModel);
            CloseContactDialog();
        }
        /// <summary>
        /// Only the "bal" code gets a descriptive label; any other code is returned unchanged.
        /// </summary>
        private string UnitText(ProductItem p, string code)
        {
            // hlavní labely pro base jednotku
            if (string.Equals(code, "bal", StringComparison.OrdinalIgnoreCase))
            {
                // The per-pack count falls back from PackToBase to
                // ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI, then to 1, which also covers a null
                // product.
                decimal perBal = p?.PackToBase ?? p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1m;
                string baseUnit = p?.ZAKLADNI_Jednotka ?? "ks";
                // A count of 1 gives plain "bal". Otherwise G29 drops trailing zeros: 12.50 with
                // base unit "ks" gives "bal (12.5 ks)", and the non-breaking space keeps the
                // number and unit on one line.
                return perBal == 1m ? "bal" : $"bal ({perBal:G29}\u00A0{baseUnit})";
            }

            return code;
        }
        /// <summary>
        /// Code is the unit value handed back on selection; Text is the label shown for it.
        /// </summary>
        sealed class UnitOption { public string Code { get; init; } = ""; public string Text { get; init; } = ""; }

        /// <summary>
        /// Options are built in the order base unit, default unit, alternatives, and duplicates are
        /// dropped ignoring case, so the first occurrence wins. Example: base "ks", default "KS",
        /// alternatives ["bal", " ", "ks"] give [ks, bal]; the default gets no "(výchozí)" label
        /// because it matches the base. An empty base unit is skipped.
        /// </summary>
        private IEnumerable<UnitOption> GetUnitOptions(ProductItem p)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list = new List<UnitOption>();

            // 1) základní (vždy)
            var bu = p?.ZAKLADNI_Jednotka?.Trim() ?? "";
            if (!string.IsNullOrEmpty(bu) && seen.Add(bu))
                list.Add(new UnitOption { Code = bu, Text = UnitText(p, bu) });

            // 2) výchozí (pokud existuje)
            var du = p?.VYCHOZI_Jednotka?.Trim();
            if (!string.IsNullOrEmpty(du) && seen.Add(du))
                list.Add(new UnitOption { Code = du, Text = $"{du} (výchozí)" });

            // 3) alternativy
            foreach (var u in p?.AlternativniJednotky ?? Enumerable.Empty<string>())
            {
                var code = (u ?? "").Trim();
                if (code.Length == 0) continue;
                if (!seen.Add(code)) continue;
                // Alternatives use their bare code as the label, without the pack description that
                // UnitText adds.
                list.Add(new UnitOption { Code = code, Text = code });
            }

            return list;
        }
        /// <summary>
        /// Only null values fall through the chain; an empty SELECTED_Jednotka is returned as it
        /// is. A null product yields "ks".
        /// </summary>
        private static string GetSelectedUnit(ProductItem p) =>
            p?.SELECTED_Jednotka ?? p?.VYCHOZI_Jednotka ?? p?.ZAKLADNI_Jednotka ?? "ks";
        /// <summary>
        /// Rounds half away from zero, so 2.5 becomes 3 and -2.5 becomes -3. A value that cannot be
        /// read gives 0, and a value outside the int range throws OverflowException in the cast.
        /// </summary>
        private int GetQtyBase_Objednat(ProductItem p)
        {
            if (QtyHelpers.TryGetDecimal(p?.OBJEDNAVKAPOPTAVKA_Objednat, out var d))
                return (int)Math.Round(d, 0, MidpointRounding.AwayFromZero);
            return 0;
        }
        /// <summary>
        /// Writes the integer directly, with no unit conversion and no refilter.
        /// </summary>
        private void SetQtyBase_Objednat(ProductItem p, int v) => p.OBJEDNAVKAPOPTAVKA_Objednat = v;
        /// <summary>
        /// Whole values print with no decimals, values with at most two decimals use up to two, and
        /// the rest are rounded to three. Example: 1.23456 gives "1.235". The decimal separator
        /// comes from CurrentCulture.
        /// </summary>
        private static string Fmt3(decimal value) =>
       value == decimal.Truncate(value)
         ? value.ToString("0", CultureInfo.CurrentCulture)                           // 1000 -> "1000"
         : value == decimal.Truncate(value * 100m) / 100m
            ? value.ToString("0.##", CultureInfo.CurrentCulture)                     // 2.50 -> "2.5"
            : value.ToString("0.###", CultureInfo.CurrentCulture);

        /// <summary>
        /// Each grid is refreshed only if it has rendered, the inquiry grid before the order grid,
        /// and the page re-renders last.
        /// </summary>
        async Task OnUnitPickerChanged(ProductItem a)
        {
            // refresh gridu (nebo celé stránky, pokud přepočítáš i sumáře mimo grid)
            if (GRID_POPTAVKA_LIST != null)
            {
                await GRID_POPTAVKA_LIST.Refresh(flag: false);
                await GRID_POPTAVKA_LIST.RefreshColumnsAsync();
            }
            if (GRID_OBJEDNAVKA_LIST != null)
            {
                await GRID_OBJEDNAVKA_LIST.Refresh(flag: false);
                await GRID_OBJEDNAVKA_LIST.RefreshColumnsAsync();
            }

            await InvokeAsync(StateHasChanged);
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The base class runs first on every render; the JavaScript binding below runs only on
            // the first.
            await base.OnAfterRenderAsync(firstRender);

            if (!firstRender) return;

            try
            {
                // The footer element exists only after the first render. Dispose calls the
                // matching disposeFooterHeight with the same element id.
                await _JSRuntime.InvokeVoidAsync(
                    "mmOrderFooter.bindFooterHeight",
                    "orderFooter",
                    "--order-footer-h"
                );
            }
            catch (Exception e)
            {
                // A binding failure is logged rather than rethrown, so the page keeps working
                // without the footer height binding.
                Console.WriteLine("bindFooterHeight FAILED: " + e.Message);
            }
        }
    }
}
