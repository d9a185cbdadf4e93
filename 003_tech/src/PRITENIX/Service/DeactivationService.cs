/*
 * Deactivates the app through the SignalR service after two precondition checks, and reports every
 * outcome both as a toast and as a ReturnValue__OK_Error. Before the server call it puts the
 * shared GlobalData into the deactivation state and clears the keys-ready flag. It restores the
 * earlier values only when the call fails or throws, so after a successful run they stay switched.
 */
#nullable enable

using PRITENIX.DATA;
using PRITENIX.ReturnValues;
using PRITENIX.HUB;
using Microsoft.AspNetCore.Components;
using PRITENIX.Log;

#pragma warning disable IDE1006

namespace PRITENIX.Service;

public class DeactivationService : IDeactivationService
{
    private readonly SignalRService _signalRService;
    private readonly ToastService _toastService;
    private readonly GlobalData _globalData;
    private readonly NavigationManager _navigation;

    public DeactivationService(
        SignalRService signalRService,
        ToastService toastService,
        GlobalData globalData,
        NavigationManager navigation)
    {
        _signalRService = signalRService;
        _toastService = toastService;
        _globalData = globalData;
        _navigation = navigation;
    }

    /// <summary>
    /// Returns OK only when the server reports OK; every other path returns ERROR with a Message
    /// that matches the toast text.
    /// </summary>
    public async Task<ReturnValue__OK_Error> DeactivateAppAsync()
    {
        // With no connection, nothing in GlobalData changes and no server call is made.
        if (!_globalData.IsConnectedToHub)
        {
            var message = "Pro deaktivaci je nutné aktivní připojení k internetu.";
            _toastService.ShowToast("CHYBA", message);
            return new ReturnValue__OK_Error
            {
                Result = ResultEnum__OK_Error.ERROR,
                Message = message
            };
        }

        // The public_user case shows an info toast yet still returns ERROR, so callers must read
        // Message to tell it apart from a failure.
        if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.public_user)
        {
            var message = "Aplikace není aktivovaná – deaktivace není nutná.";
            _toastService.ShowToast("Info", message);
            return new ReturnValue__OK_Error
            {
                Result = ResultEnum__OK_Error.ERROR,
                Message = message
            };
        }

        // These flags are set before the server call and are restored on error or exception.
        var previousAppReadyType = _globalData.AppReadyType;
        var previousKeysDataReady = _globalData.FULL_APP_READY_Keys_data;
        // Set before the await, so anything that reads GlobalData during the call already sees
        // deactivation in progress.
        _globalData.AppReadyType = AppReadyType.DEAKTIVACE;
        _globalData.FULL_APP_READY_Keys_data = false;

        try
        {
            var result = await _signalRService.DeactivateClientAsync("activate/");
            if (result.Result == ResultEnum__OK_Error.OK)
            {
                _toastService.ShowToast("Info", "Deaktivace úspěšná.");
                return new ReturnValue__OK_Error
                {
                    Result = ResultEnum__OK_Error.OK
                };
            }

            _globalData.AppReadyType = previousAppReadyType;
            _globalData.FULL_APP_READY_Keys_data = previousKeysDataReady;
            var message = "Došlo k chybě při deaktivaci.";
            _toastService.ShowToast("CHYBA", message);
            return new ReturnValue__OK_Error
            {
                Result = ResultEnum__OK_Error.ERROR,
                Message = message
            };
        }
        catch (Exception ex)
        {
            // Exceptions are not rethrown; the flags are restored and the exception text becomes
            // the result message.
            _globalData.AppReadyType = previousAppReadyType;
            _globalData.FULL_APP_READY_Keys_data = previousKeysDataReady;
            var message = $"Výjimka: {ex.Message}";
            _toastService.ShowToast("CHYBA", message);
            return new ReturnValue__OK_Error
            {
                Result = ResultEnum__OK_Error.ERROR,
                Message = message
            };
        }
    }
}
#pragma warning restore IDE1006
