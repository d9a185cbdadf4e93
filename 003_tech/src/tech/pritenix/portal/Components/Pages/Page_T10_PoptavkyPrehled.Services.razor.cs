/*
 * Code-behind for the inquiry overview page: it handles the sales-rep (OZ) confirm/cancel dialog
 * for one inquiry, the search-box focus, and refreshes of the inquiry list over SignalR. One of
 * the two Open methods fills the dialog fields and records which inquiry and which decision are
 * pending. ConfirmOZCommentDialog then sends that decision to the server and updates the local
 * item optimistically, rolling back on failure. The refresh methods ask the hub to refresh
 * clients, then copy the active company's inquiries into _PageState.LIST_Items, rebuild the search
 * index and reapply the filter.
 */
namespace tech.pritenix.portal.Components.Pages
{
    using Microsoft.AspNetCore.Components;
    using PRITENIX.DATA;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public partial class Page_T10_PoptavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
        #region PARAMETRY : Injection services

        [Inject] private Microsoft.JSInterop.IJSRuntime _JSRuntime { get; set; } = default!;
        [Inject] private StoreDataService _storeDataService { get; set; } = default!;
        [Inject] private PRITENIX.Service.ToastService _toastService { get; set; } = default!;
        [Inject] private PRITENIX.HUB.SignalRService _signalRService { get; set; } = default!;
        /// <summary>
        /// Shared page state; its OBJEDNAVKAPOPTAVKA_vyjadreniOZ pre-fills the public comment
        /// whenever the dialog opens.
        /// </summary>
        [Inject]
        private IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State { get; set; } = default!;

        /// <summary>
        /// Supplies the active company, user, power user and the application mode used by the
        /// refresh and confirm paths.
        /// </summary>
        [Inject]
        private GlobalData _globalData { get; set; } = default!;

        [Inject] private Microsoft.AspNetCore.Components.NavigationManager Navigation { get; set; } = default!;

        #endregion//PARAMETRY : Injection services




        #region PARAMETRY : Properties, Variables (LOCAL)

        /// <summary>
        /// Fixed 350 ms interval for search input.
        /// </summary>
        private readonly TimeSpan _searchDebounce = TimeSpan.FromMilliseconds(350);
        private Dictionary<string, string> _searchIndexByPohodaID = new();

        /// <summary>
        /// Bound dialog texts; on a successful confirm the public one is stored in OZ_VyjadreniText
        /// and the internal one in OZ_VyjadreniInterniText.
        /// </summary>
        private string OZCommentPublic { get; set; } = string.Empty;
        private string OZCommentInternal { get; set; } = string.Empty;
        /// <summary>
        /// Placeholders and the header are overwritten by both Open methods and are not reset by
        /// CloseOZCommentDialog, so they keep the last opened variant.
        /// </summary>
        private string OZCommentDialogPlaceholderPublic = "Vyjádření k nabídce (zákazník uvidí)";
        private string OZCommentDialogPlaceholderInternal = "Interní poznámka (zákazník neuvidí)";

        /// <summary>
        /// Starts true; while it stays true OnAfterRenderAsync does not try to focus the search
        /// box.
        /// </summary>
        private bool IsLoading { get; set; } = true;

        // ID
        private string POPTAVKA_id = String.Empty;

        // OZ Dialog
        private string OZCommentDialogHeader = "Poznámka";

        /// <summary>
        /// Opens the dialog as an approval: bPOPTAVKA_OZ_SCHVALENA = true means the confirm path
        /// later marks the inquiry evaluated/accepted, and an inquiry without a POHODA ID is stored
        /// as an empty id.
        /// </summary>
        private void OpenOZCommentConfirmDialog(PoptavkaItem poptavka)
        {
            OZCommentPublic = _Page_ObjednavkaPoptavkaNabidka_State?.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            OZCommentInternal = string.Empty;
            OZCommentDialogHeader = "Potvrzení POPTÁVKY " + poptavka.Cislo;
            OZCommentDialogPlaceholderPublic = "Vyjádření k POTVRZENÉ poptávce (zákazník uvidí)";
            OZCommentDialogPlaceholderInternal = "Důvody, kalkulace, interní informace (neviditelné pro zákazníka)";
            IsOZCommentDialogVisible = true;
            bPOPTAVKA_OZ_SCHVALENA = true;
            POPTAVKA_id = poptavka.POHODA_POPTAVKA_ID ?? String.Empty;
        }

        /// <summary>
        /// Same as the approval variant but with the flag false, so confirming marks the inquiry
        /// cancelled/refused.
        /// </summary>
        private void OpenOZCommentStornoDialog(PoptavkaItem poptavka)
        {
            OZCommentPublic = _Page_ObjednavkaPoptavkaNabidka_State?.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            OZCommentInternal = string.Empty;
            OZCommentDialogHeader = "Storno POPTÁVKY " + poptavka.Cislo;
            OZCommentDialogPlaceholderPublic = "Vyjádření k ODMÍTNUTÉ poptávce (zákazník uvidí)";
            OZCommentDialogPlaceholderInternal = "Důvody odmítnutí, interní domluvy (neviditelné pro zákazníka)";
            IsOZCommentDialogVisible = true;
            bPOPTAVKA_OZ_SCHVALENA = false;
            POPTAVKA_id = poptavka.POHODA_POPTAVKA_ID ?? String.Empty;
        }

        /// <summary>
        /// Snapshots all dialog fields into locals before the first await, so resetting or
        /// reopening the dialog during the server call cannot change what is sent or applied.
        /// </summary>
        private async Task ConfirmOZCommentDialog()
        {
            // LOCAL VALUES
            string OZCommentPublic_local = OZCommentPublic;
            string OZCommentInternal_local = OZCommentInternal;
            string POPTAVKA_id_local = POPTAVKA_id;
            bool bOBJEDNAVKA_OZ_SCHVALENA_local = bPOPTAVKA_OZ_SCHVALENA;
            // Empty string when no power user is active; it is passed to the server as is.
            string POWERUSER_KEY_ID = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID ?? "";

            // HIDE CONFIRM DIALOG
            IsOZCommentDialogVisible = false;

            // get original state = only for rollback...
            var nalezenaPoptavka = _PageState?.LIST_Items?.FirstOrDefault(p => p.POHODA_POPTAVKA_ID == POPTAVKA_id);
            // If no list item has the pending id, no server call is made and the dialog fields are
            // not reset.
            if (nalezenaPoptavka != null)
            {
                // Kept so the item can be restored if the server rejects the change.
                var PuvodniStav = nalezenaPoptavka.StavPoptavky_GLOBAL;

                // immediately set processing - when it fails rollback...
                nalezenaPoptavka.StavPoptavky_GLOBAL = PRITENIX.DATA.StavPoptavky_GLOBAL.processing;

                // CALL SERVER update request
                PRITENIX.ReturnValues.ReturnValue_Property__OK_Error<PRITENIX.HUB.RESULT_UNIVERSAL_STATE_JSON>
                        ResultServer = await this._signalRService.SEND_FROM_CLIENT__FOR_SERVER_INQUIRY_OZ_STATE(POPTAVKA_id_local, bOBJEDNAVKA_OZ_SCHVALENA_local, OZCommentPublic_local, POWERUSER_KEY_ID, OZCommentInternal_local);

                // conditional courses ON SERVER RESULT
                if (ResultServer.Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.OK)
                {
                    // ALL OK -- data was successfully updated on server - refresh this locally also -- REFRESH ONLY LOCAL DATA - server data is synchronized by others...
                    nalezenaPoptavka.OZ_VyjadreniText = OZCommentPublic_local;
                    nalezenaPoptavka.OZ_VyjadreniInterniText = OZCommentInternal_local;
                    // Local clock time; the server is not asked for its timestamp.
                    nalezenaPoptavka.OZ_DatumVyjadreni = DateTime.Now;
                    // One flag drives three fields: true gives evaluated, ACCEPTED_OZ and
                    // ACCEPTED_CUSTOMER; false gives cancelled, REFUSE_OZ and REFUSE_CUSTOMER.
                    nalezenaPoptavka.StavPoptavky_GLOBAL = bOBJEDNAVKA_OZ_SCHVALENA_local ? PRITENIX.DATA.StavPoptavky_GLOBAL.evaluated : PRITENIX.DATA.StavPoptavky_GLOBAL.cancelled;
                    nalezenaPoptavka.OZ_StavVyjadreni = bOBJEDNAVKA_OZ_SCHVALENA_local ? PRITENIX.DATA.OZ_Stav.ACCEPTED_OZ : PRITENIX.DATA.OZ_Stav.REFUSE_OZ;
                    nalezenaPoptavka.USER_StavVyjadreni = bOBJEDNAVKA_OZ_SCHVALENA_local ? PRITENIX.DATA.Customer_Stav.ACCEPTED_CUSTOMER : PRITENIX.DATA.Customer_Stav.REFUSE_CUSTOMER;
                }
                else
                {
                    // ROLLBACK TO ORIGINAL STATE ON CLIENT - no success on server
                    nalezenaPoptavka.StavPoptavky_GLOBAL = PuvodniStav;

                    // INFO ERROR
                    _toastService.ShowToast("NELZE POTVRDIT", ResultServer.Message);
                }

                // FINISH
                if (!IsOZCommentDialogVisible)
                    CloseOZCommentDialog();
            }
        }

        /// <summary>
        /// Clears the pending id, decision and both texts, leaving header and placeholders as last
        /// set.
        /// </summary>
        private void CloseOZCommentDialog()
        {
            POPTAVKA_id = string.Empty;
            bPOPTAVKA_OZ_SCHVALENA = false;
            IsOZCommentDialogVisible = false;
            OZCommentPublic = string.Empty;
            OZCommentInternal = string.Empty;
        }

        /// <summary>
        /// Reports for each key whether at least one row has a non-blank value; e.g. rows with A =
        /// " " and A = "x" give A = true, while whitespace-only values alone leave it false.
        /// </summary>
        private IDictionary<string, bool> ComputeFieldInfosNON_UNIFORM(
            IEnumerable<PoptavkaRadekItem>? items,
            params (string Key, Func<PoptavkaRadekItem, string?> Value)[] fields)
        {
            // Every key starts false; a key repeated in fields makes ToDictionary throw.
            var stateByKey = fields.ToDictionary(f => f.Key, f => false);

            // A null item list returns all keys as false.
            if (items == null)
            {
                return stateByKey;
            }

            foreach (var item in items)
            {
                foreach (var kv in fields)
                {
                    var (key, accessor) = kv;

                    // A key already found is not evaluated again for later rows.
                    if (stateByKey[key]) continue;

                    var val = accessor(item);
                    if (!string.IsNullOrEmpty(val?.Trim()))
                        stateByKey[key] = true;
                }

                // Stops scanning rows once every key is true; with no fields at all, All is true
                // and the loop ends after the first row, returning an empty map.
                if (stateByKey.Values.All(v => v))
                    break;
            }

            return stateByKey;
        }

        #endregion//PARAMETRY : Properties, Variables (LOCAL)







        #region PARAMETRY : Overrides, Updating


        /// <summary>
        /// Runs after every render, not only the first, so a pending focus request is retried until
        /// it succeeds.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!_focusSearchRequested || IsLoading || searchBoxRef is null)
                return;

            try
            {
                await searchBoxRef.FocusAsync();
                // Cleared only after FocusAsync succeeds; the InvalidOperationException path below
                // keeps the request pending for the next render.
                _focusSearchRequested = false;
            }
            catch (InvalidOperationException)
            {
                // DOM není připravený -proběhne další render a zkusí se to znovu
            }
        }


        #endregion//PARAMETRY : Overrides, Updating




        #region FUNKCE: Refresh Data with SignalR

        /// <summary>
        /// Refresh page data according to App Mode and Online Connection...
        /// </summary>
        private async Task RefreshCloudData()
        {
            // Without an active company nothing is refreshed or rendered.
            if (_globalData?.ACTIVE_CompanyItem is null)
                return;

            await InvokeAsync(StateHasChanged);

            // MODE DEPENDENT...
            try
            {
                // Modes other than basic_user and power_user fall through with no refresh.
                if (_globalData.MOD_APLIKACE__AppUserMode == PRITENIX.HUB.AppUserMode.basic_user)
                {
                    // BASIC USER: User is "pinged" and when answering, it will switch to this page...
                    await REFRESH_Company_USER_ONLINE__Async(
                        _globalData?.ACTIVE_UserItem, "/poptavky/");
                }
                else if (_globalData.MOD_APLIKACE__AppUserMode == PRITENIX.HUB.AppUserMode.power_user)
                {
                    // POWER-USER: Every client company user switches ("pings") to this page
                    // Na zaklade pristupovych prav uzivateli...
                    await SWITCH_Company_POWERUSER_ONLINE__Async(
                        _globalData?.ACTIVE_CompanyItem, "/poptavky/");
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console; the page stays as it was.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Add new virtual ekncha to list
        /// </summary>
        /// <returns></returns>
        public async Task AddVirtualPoptavka()
        {
            // Creates the item through _globalData and reapplies the filter so it shows in the
            // displayed list.
            if (_PageState is null)
                return;

            // create virtual item
            _globalData.CreateVirtualPoptavka();

            // apply filter
            await ApplyFilterAsync();
        }

        /// <summary>
        /// Refresh page data for Power-User with informieren all users - (switch to this page with data> 
        /// Switch all online users to this page. (User a client)
        /// </summary>
        /// <returns></returns>
        public async Task SWITCH_Company_POWERUSER_ONLINE__Async(
               PRITENIX.DATA.CompanyItem company,
               string OnSuccessNavigateTo)
        {
            // check input values
            if (company == null)
                return;

            // Renders once before the hub call, which may take time.
            await InvokeAsync(StateHasChanged);

            try
            {
                // CALL SERVER for Client User Data
                var resultHub = await _signalRService.RefreshClientAsync(
                    COMPANY_KEY: company.COMPANY_KEY,
                    USER_KEY: null,
                    RedirectPath: OnSuccessNavigateTo);

                // Rebuilt from the active company's inquiries, or an empty list if there is none;
                // the hub result is not inspected, and if the hub call throws the list is left
                // unchanged.
                _PageState.LIST_Items = new(_globalData.ACTIVE_CompanyItem?.Poptavky ?? Enumerable.Empty<PoptavkaItem>());
                // The search index is rebuilt from the new list before the filter is reapplied.
                BuildSearchIndex(_PageState.LIST_Items);
                await ApplyFilterAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Refresh page data for the user - switch the online user to this page.
        /// </summary>
        /// <returns></returns>
        public async Task REFRESH_Company_USER_ONLINE__Async(
               PRITENIX.DATA.UserItem user,
               string OnSuccessNavigateTo)
        {
            // check input values
            if (user == null)
                return;

            // Same flow as the power-user variant, but the hub is addressed by user key with no
            // company key.
            await InvokeAsync(StateHasChanged);

            try
            {
                // CALL SERVER for Client User Data
                var resultHub = await _signalRService.RefreshClientAsync(
                   COMPANY_KEY: null,
                   USER_KEY: user.USER_KEY,
                   RedirectPath: OnSuccessNavigateTo);

                // Like the power-user path, it reads the active company's inquiries, not data
                // taken from the user argument.
                _PageState.LIST_Items = new(_globalData.ACTIVE_CompanyItem?.Poptavky ?? Enumerable.Empty<PoptavkaItem>());
                BuildSearchIndex(_PageState.LIST_Items);
                await ApplyFilterAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        #endregion//FUNKCE: Refresh Data with SignalR


    }//CLASS
}
