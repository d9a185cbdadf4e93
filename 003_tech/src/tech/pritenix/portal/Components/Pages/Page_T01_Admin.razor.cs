/*
 * Admin page that lists power users from the shared global data in a Syncfusion grid, filters them
 * by search text and sends invites through the SignalR hub service. The search text and the
 * filtered list live in a page-state object taken from the injected global data, not in the
 * component. On initialisation the list is filtered once, then the page subscribes to global data
 * changes so it re-renders when the hub connection flag changes. Typing in the search box stores
 * the text and reruns the same filter. Dispose removes the subscription.
 */
using PRITENIX.DATA;

using Microsoft.AspNetCore.Components;
using Sentry;
using Syncfusion.Blazor.InteractiveChat;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace tech.pritenix.portal.Components.Pages
{
    // ##### 03
    // ##### ADM
    [Route("/admin")]
    public partial class Page_T01_Admin : ProductFunctionsComponent, IDisposable
    {
        private SfGrid<PowerUserItem> GRID_List;

        [Inject]
        private GlobalData _globalData { get; set; } = default!;
        [Inject]
        private PRITENIX.HUB.SignalRService _signalRService { get; set; } = default!;
        [Inject]
        private PRITENIX.Service.ToastService _toastService { get; set; } = default!;

        private IPage_Admin_State _PageState;


        private SfTextBox searchBoxRef;

        private bool IsLoading { get; set; } = true;

        // ------------------------------------------------------------------------
        // #######################################
        protected override async Task OnInitializedAsync()
        {

            // Because the state object belongs to global data, anything else holding it sees the
            // same search text and filtered list.
            _PageState = this._globalData._Page_Admin_State;

            IsLoading = true;

            await Task.Run(async () =>
            {
                await ApplyFilterAsync();
            });

            IsLoading = false;
            await InvokeAsync(StateHasChanged);
            // The flag check matters because Dispose can run during the awaits above; subscribing
            // after it would leave a handler that is never removed.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged;




        }
        // #######################################
        private void OnGlobalDataChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Zkontrolujeme, zda se nezměnila vlastnost propojení
            if (e.PropertyName == nameof(_globalData.IsConnectedToHub))
            {
                // Invoke zajistí, že se UI překreslí na hlavním vlákně Blazoru
                InvokeAsync(StateHasChanged);
            }
        }

        // #######################################
        // Tato metoda se zavolá při zadávání textu do textbox filtru
        private async Task FilterGridSyncFusionAsync(InputEventArgs args)
        {
            // A null input value becomes an empty string, which ApplyFilterAsync treats as no
            // filter, so the full list is shown.
            _PageState.SearchText = args.Value?.ToString() ?? string.Empty;
            await ApplyFilterAsync();
        }
        // #######################################
        public async Task ResetGridOrder()
        {

            // Clearing first means the result is exactly one sort column, Name ascending, whatever
            // columns were sorted before.
            await GRID_List.ClearSortingAsync();

            var x_List_ColumnsToSort = new List<Syncfusion.Blazor.Grids.SortColumn>
            {
                new Syncfusion.Blazor.Grids.SortColumn {
                        Field = "Name",
                        Direction = Syncfusion.Blazor.Grids.SortDirection.Ascending
                }
            };
            await GRID_List.SortColumnsAsync(x_List_ColumnsToSort);
        }
        // #######################################
        private bool IsSendInviteVisible { get; set; } = false;

        /// <summary>
        /// Only makes the invite dialog visible; the invite itself is sent by SEND_Invite_Async.
        /// </summary>
        private async void OpenDialog()
        {
            IsSendInviteVisible = true;
            await InvokeAsync(StateHasChanged);
        }

        private void OnConfirm()
        {
            Console.WriteLine("Akce potvrzena.");
            // Confirming only logs and closes the dialog; it sends nothing.
            IsSendInviteVisible = false;
        }

        private void OnCancel()
        {
            Console.WriteLine("Akce zrušena.");
            IsSendInviteVisible = false;
        }

        // #######################################
        public async Task SEND_Invite_Async(PowerUserItem powerUser)
        {
            // Passes the user's key with the invite-e-mail action. Any result other than OK shows
            // an error toast with the returned message.
            var result = await _signalRService.SEND_FROM_CLIENT__FOR_HUB_Action(PRITENIX.HUB.HUB_ActionType.EMAIL_InviteUser, powerUser.PowerUserKey);
            if (result.Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.OK)
                _toastService.ShowToast("OK", $"Pozvánka pro {powerUser.Name} ({powerUser.Email}) byla odeslána.");
            else
                _toastService.ShowToast("Chyba", "Pozvánku se nepodařilo odeslat: " + result.Message);
        }

        // #######################################
        private bool _disposed;

        public void Dispose()
        {
            // The flag is set before unsubscribing, so OnInitializedAsync will not subscribe if it
            // finishes after disposal.
            _disposed = true;
            _globalData.PropertyChanged -= OnGlobalDataChanged;
        }

        // #######################################
        private async Task ApplyFiltersUniversalAsync(FilterResult filterResult)
        {
            // The filter result argument is ignored; only the stored search text is applied.
            await ApplyFilterAsync();
        }

        // #######################################
        private async Task ApplyFilterAsync()
        {
            // With no user list, the previously filtered collection is left unchanged.
            if (_globalData.PowerUsers == null)
                return;

            var filteredData = await Task.Run(() =>
            {
                var filtered = _globalData.PowerUsers.AsEnumerable();

                // Text that is empty or only whitespace keeps every user. For "ab", users match if
                // their name, e-mail or key contains "ab" in any letter case, so "Abel" matches.
                if (!string.IsNullOrWhiteSpace(_PageState.SearchText))
                {
                    filtered = filtered.Where(p =>
                        p.Name.Contains(_PageState.SearchText, System.StringComparison.OrdinalIgnoreCase) ||
                        p.Email.Contains(_PageState.SearchText, System.StringComparison.OrdinalIgnoreCase) ||
                        p.PowerUserKey.Contains(_PageState.SearchText, System.StringComparison.OrdinalIgnoreCase));
                }

                // The Where query is lazy, so the actual matching runs when the collection below
                // enumerates it, not inside Task.Run.
                return filtered;
            });

            // A new collection replaces the old one, so the grid gets a fresh snapshot instead of
            // incremental changes.
            _PageState.LIST_FilteredPowerUsersItems = new ObservableCollection<PowerUserItem>(filteredData);
            await InvokeAsync(StateHasChanged);
        }

    }
}
