/*
 * Code-behind for a Blazor orders overview page: it closes the sales-rep (OZ) and logistics
 * comment dialogs, debounces the search box, focuses that box after render and reloads orders over
 * SignalR. Reloading starts in RefreshCloudData, which picks a user-key or company-key refresh by
 * application user mode. Each refresh rebuilds _PageState.LIST_Items from the active company's
 * orders and then calls ApplyFilterAsync. Both dialogs share OBJEDNAVKA_id. Search and debounce
 * cancellation sources live in fields that Dispose cancels and releases.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using PRITENIX.DATA;


namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T09_ObjednavkyPrehled   : ProductFunctionsComponent_v2
         ,IDisposable 

    {
        // ==================================
        // STATE
        // ==================================
        private bool IsLoading { get; set; } = true;

        // ==================================
        // DEPENDENCY INJECTION
        // ==================================

        [Inject] private StoreDataService _storeDataService { get; set; } = default!;
        [Inject] private IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State { get; set; } = default!;
        [Inject] private ToastService _toastService { get; set; } = default!;

        [Inject] private SignalRService _signalRService { get; set; } = default!;
        [Inject] private GlobalData _globalData { get; set; } = default!;
        [Inject] private NavigationManager Navigation { get; set; } = default!;


        /// <summary>
        /// Writes the dialog texts back onto the loaded order whose POHODA_OBJEDNAVKA_ID equals
        /// OBJEDNAVKA_id, so the grid shows them without a reload. It then clears the id, approval
        /// flag, visibility and both texts. If no order matches, only the reset happens.
        /// </summary>
        void OBJEDNAVKA_OZ_VYJADRENI_Zavrit()
        {
            var s = _PageState?.LIST_Items?.FirstOrDefault(p => p.POHODA_OBJEDNAVKA_ID == OBJEDNAVKA_id);
            if (s != null)
            {
                s.OZ_VyjadreniText = OZComment;
                s.OZ_VyjadreniInterniText = OZCommentInterni;
            }
            OBJEDNAVKA_id = string.Empty;
            bOBJEDNAVKA_OZ_SCHVALENA = false;
            IsOZCommentDialogVisible = false;
            OZComment = string.Empty;
            OZCommentInterni = string.Empty;
        }
        /// <summary>
        /// Logistics counterpart of the OZ close method: it copies both logistics texts onto the
        /// matching order, then resets the shared id and the logistics dialog fields.
        /// </summary>
        void OBJEDNAVKA_LOGISTIK_VYJADRENI_Zavrit()
        {
            var s = _PageState?.LIST_Items?.FirstOrDefault(p => p.POHODA_OBJEDNAVKA_ID == OBJEDNAVKA_id);
            if (s != null)
            {
                s.LOGISTIK_VyjadreniText = LOGISTIKComment;
                s.LOGISTIK_VyjadreniInterniText = LOGISTIKCommentInterni;
            }
            OBJEDNAVKA_id = string.Empty;
            bOBJEDNAVKA_LOGISTIK_SCHVALENA = false;
            IsLOGISTIKCommentDialogVisible = false;
            LOGISTIKComment = string.Empty;
            LOGISTIKCommentInterni = string.Empty;
        }
        /// <summary>
        /// Id of the order whose comment dialog is open. Both close methods read it to find the
        /// order and then clear it.
        /// </summary>
        string OBJEDNAVKA_id = string.Empty;

        private string OZCommentDialogHeader = "Vyjádření OZ";
        private string OZCommentDialogPlaceholder = "Zadejte vyjádření obchodního zástupce";
        private string OZComment { get; set; } = string.Empty;
        private string OZCommentInterni { get; set; } = string.Empty;


        private string LOGISTIKCommentDialogHeader = "Vyjádření logistiky";
        private string LOGISTIKCommentDialogPlaceholder = "Zadejte vyjádření logistiky";
        private string LOGISTIKComment { get; set; } = string.Empty;
        private string LOGISTIKCommentInterni { get; set; } = string.Empty;

        /// <summary>
        /// Reports, for each caption, whether any item yields a non-blank value from its selector.
        /// All captions start false, and null items return that all-false map. Duplicate captions
        /// make ToDictionary throw. A null or whitespace-only value counts as blank. Example with
        /// fields A and B: item 1 gives A="x" and B=" ", so A becomes true and B stays false. Item
        /// 2 gives B="y", so B becomes true.
        /// </summary>
        IDictionary<string, bool> ComputeFieldInfosNON_UNIFORM(IEnumerable<ObjednavkaRadekItem> items,
                      params (string Caption, System.Func<ObjednavkaRadekItem, string> MethodToCompute)[] fields)
        {
            var result = fields.ToDictionary(f => f.Caption, f => false);
            if (items == null)
                return result;

            foreach (var item in items)
            {
                foreach (var field in fields)
                {
                    var caption = field.Caption;
                    var method = field.MethodToCompute;

                    // Once a caption is true its selector is not called again for later items.
                    if (!result[caption])
                    {
                        var value = method(item);
                        if (!string.IsNullOrEmpty(value?.Trim()))
                        {
                            result[caption] = true;
                        }
                    }
                }
                // Stops scanning items as soon as every caption is true; nothing can change after
                // that point.
                if (result.Values.All(v => v))
                    break;
            }
            return result;
        }


        /// <summary>
        /// Ignores clicks on columns with no bound Field. A click on a bound cell toggles the
        /// clicked order's detail row.
        /// </summary>
        private async Task OnMasterRecordClick(RecordClickEventArgs<ObjednavkaItem> args)
        {

            if (string.IsNullOrEmpty(args.Column?.Field))
                return;
            if (args.RowData != null && GRID_List != null)
            {
                await GRID_List.ExpandCollapseDetailRowAsync(args.RowData);
            }

        }

        // ==================================
        // LIFECYCLE
        // ==================================
        public void Dispose()
        {

            // Makes repeated Dispose calls harmless, so handlers are unsubscribed and token
            // sources disposed only once.
            if (_disposed)
                return;

            _disposed = true;

            _globalData.PropertyChanged -= OnGlobalDataChanged;
            if (_infoState != null)
                _infoState.PropertyChanged -= OnInfoStateChanged;
            // Cancelling before disposing ends any pending delay with a cancellation instead of
            // letting it continue.
            _infoUpdateDebounceCancellation?.Cancel();
            _infoUpdateDebounceCancellation?.Dispose();
            _filterCts?.Cancel();
            _filterCts?.Dispose();
        }



        // ==================================
        // FILTER
        // ==================================
        private async Task FilterGridSyncFusionAsync(Syncfusion.Blazor.Inputs.InputEventArgs args)
        {
            if (_PageState == null) return;

            // The search text is stored on every keystroke, even though filtering is debounced.
            _PageState.SearchText = args.Value?.ToString() ?? string.Empty;

            // Debounce: each keystroke cancels the previous wait and starts a new 300 ms one. When
            // "abc" is typed quickly, the waits for "a" and "ab" are cancelled, and only "abc"
            // reaches ApplyFilterAsync.
            _filterCts?.Cancel();
            _filterCts = new CancellationTokenSource();

            try
            {
                await Task.Delay(300, _filterCts.Token);
                await ApplyFilterAsync(_filterCts.Token);
            }
            catch (TaskCanceledException)
            {
                // Ignore - new search cancelled the previous one
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Focus is attempted only when requested, after loading has finished, and once the
            // search box reference exists.
            if (!_focusSearchRequested || IsLoading || searchBoxRef == null)
                return;

            try
            {
                await searchBoxRef.FocusAsync();
                // The flag is cleared only after a successful focus, so a failed attempt is
                // retried on the next render.
                _focusSearchRequested = false;
            }
            catch (InvalidOperationException)
            {
                // WebView / platform detail page may no longer allow key focus; keep flag for next render.
            }
        }

        private async Task RefreshCloudData()
        {
            if(_globalData?.ACTIVE_CompanyItem == null)
            {
                return;
            }

            // Re-renders before the possibly slow refresh starts.
            await InvokeAsync(StateHasChanged);

            var modApp = _globalData.MOD_APLIKACE__AppUserMode;
            try
            {
                // Modes other than basic_user and power_user trigger no refresh. Exceptions from
                // either path are only written to the console.
                if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.basic_user)
                {
                    await REFRESH_Company_USER_ONLINE__Async(_globalData?.ACTIVE_UserItem, "/objednavky/").ConfigureAwait(true);
                }
                else
                if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user)
                {
                    await SWITCH_Company_POWERUSER_ONLINE__Async(_globalData?.ACTIVE_CompanyItem, "/objednavky/")
                        .ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }



        public async Task SWITCH_Company_POWERUSER_ONLINE__Async(CompanyItem company, string OnSuccessNavigateTo)
        {
            if (company != null)
            {
                await InvokeAsync(StateHasChanged);

                try
                {
                    // Power-user refresh is keyed by company, with a null user key.
                    var cmd_RESULT = await _signalRService.RefreshClientAsync(company.COMPANY_KEY, null, OnSuccessNavigateTo);
                    var GetProductState = cmd_RESULT.Result;
                    // The list is rebuilt from _globalData.ACTIVE_CompanyItem, not from the
                    // company argument. With no active company it becomes empty, and the current
                    // filter is then reapplied.
                    _PageState.LIST_Items = new(_globalData.ACTIVE_CompanyItem?.Objednavky ?? Enumerable.Empty<ObjednavkaItem>());
                    await ApplyFilterAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        public async Task REFRESH_Company_USER_ONLINE__Async(UserItem user, string OnSuccessNavigateTo)
        {

            if (user != null)
            {
                await InvokeAsync(StateHasChanged);

                try
                {
                    // Basic-user refresh is keyed by user, with a null company key. It then
                    // rebuilds and filters the list the same way as the company path.
                    var cmd_RESULT = await _signalRService.RefreshClientAsync(null, user.USER_KEY, OnSuccessNavigateTo);
                    var GetProductState = cmd_RESULT.Result;
                    _PageState.LIST_Items = new(_globalData.ACTIVE_CompanyItem?.Objednavky ?? Enumerable.Empty<ObjednavkaItem>());
                    await ApplyFilterAsync();
                }
                catch (Exception ex)
                {

                    Console.WriteLine(ex.Message);
                }
            }
        }

        public async Task ResetGridOrder()
        {
            if (GRID_List == null)
                return;

            // Existing sorts are cleared first, so afterwards the grid is sorted only by Cislo
            // ascending.
            await GRID_List.ClearSortingAsync();

            var list = new List<SortColumn>
            {
                new SortColumn { Field = "Cislo", Direction = SortDirection.Ascending }
            };
            await GRID_List.SortColumnsAsync(list);
        }

    }


}
