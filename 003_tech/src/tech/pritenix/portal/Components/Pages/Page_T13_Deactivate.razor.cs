/*
 * A confirm-then-deactivate page: it shows a warning card, a danger button and a modal dialog, and
 * asks the server to deactivate this client once the user confirms. Rendering is built by hand
 * with sequence-numbered frames, and the card body comes from a separate fragment method that
 * reads the page's fields. A click opens the dialog by setting the visibility flag, the Yes
 * handler closes it and runs the deactivation, and the deactivation updates the shared global
 * ready state and the message fields that the next render displays.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Cards;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Spinner;
using System;
using System.Threading.Tasks;

namespace tech.pritenix.portal.Components.Pages;

/// <summary>
/// Reachable at this path with no route parameters.
/// </summary>
[Route("/deactivation")]
public class Page_T13_Deactivate : ComponentBase
{
    /// <summary>
    /// These services are supplied by dependency injection, and the null-forgiving defaults only
    /// silence nullable warnings until injection fills them.
    /// </summary>
    [Inject] PRITENIX.Service.ToastService _toastService { get; set; } = default!;
    [Inject] PRITENIX.HUB.SignalRService _signalRService { get; set; } = default!;
    [Inject] PRITENIX.DATA.GlobalData _globalData { get; set; } = default!;
    [Inject] PRITENIX.DATA.StoreDataService _storeDataService { get; set; } = default!;

    /// <summary>
    /// Filled by the reference capture on the dialog in BuildCardContent once the dialog is
    /// rendered.
    /// </summary>
    SfDialog? confirmationDialog = default!;
    /// <summary>
    /// Bound into the dialog's Visible parameter and written back by VisibleChanged, so the dialog
    /// and this flag stay in step in both directions.
    /// </summary>
    bool isDialogVisible = false;

    /// <summary>
    /// Result text under the button; an empty string hides the message box entirely.
    /// </summary>
    string message = string.Empty;
    bool isError = false;
    bool IsLoading = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals per frame so the diffing algorithm can match frames
        // across renders, and they must not be generated at runtime.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Deaktivace aplikace")));
        builder.CloseComponent();

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "page-container");
        builder.AddAttribute(5, "style", "max-width: 800px; margin: 0 auto; padding-top: 30px;");

        builder.OpenComponent<SfCard>(6);
        builder.AddComponentParameter(7, "CssClass", "e-card");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardHeader>(9);
            card.AddAttribute(10, "ChildContent", (RenderFragment)(header =>
                header.AddMarkupContent(11, "<div class=\"e-card-header-title\" style=\"font-size: 1.5em;\">Deaktivace aplikace</div>")));
            card.CloseComponent();

            card.OpenComponent<CardContent>(12);
            // Passing the method group as a RenderFragment gives the card body its own builder
            // scope, which is why its sequence numbers start again at 0.
            card.AddAttribute(13, "ChildContent", (RenderFragment)BuildCardContent);
            card.CloseComponent();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildCardContent(RenderTreeBuilder content)
    {
        content.AddMarkupContent(0, "<p>Chystáte se deaktivovat aplikaci. Tímto krokem dojde k odpojení a zneplatnění aktuální instalace.</p>");

        // The button state is decided at render time from the global hub flag. The two branches
        // use disjoint sequence ranges (1–7 and 8–14), so a connection change replaces the button
        // instead of patching it.
        if (!_globalData.IsConnectedToHub)
        {
            content.OpenElement(1, "div");
            content.AddAttribute(2, "style", "margin-top: 20px;");
            content.OpenComponent<SfButton>(3);
            content.AddComponentParameter(4, "Content", "Připojte se k internetu!");
            content.AddComponentParameter(5, "IsPrimary", true);
            content.AddComponentParameter(6, "Disabled", true);
            content.AddComponentParameter(7, "CssClass", "e-danger");
            content.CloseComponent();
            content.CloseElement();
        }
        else
        {
            content.OpenElement(8, "div");
            content.AddAttribute(9, "style", "margin-top: 20px;");
            content.OpenComponent<SfButton>(10);
            content.AddComponentParameter(11, "Content", "Deaktivovat aplikaci");
            content.AddComponentParameter(12, "IsPrimary", true);
            content.AddComponentParameter(13, "CssClass", "e-danger");
            content.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowConfirmationDialog));
            content.CloseComponent();
            content.CloseElement();
        }

        // The spinner is visible only between the start and the end of DeactivateApp.
        if (IsLoading)
        {
            content.OpenElement(15, "div");
            content.AddAttribute(16, "style", "margin-top: 30px; text-align: center;");
            content.OpenComponent<SfSpinner>(17);
            content.AddComponentParameter(18, "Visible", true);
            content.AddComponentParameter(19, "Type", SpinnerType.Bootstrap);
            content.CloseComponent();
            content.CloseElement();
        }

        // The box colours come from isError: the first pair is used for failures and the second
        // pair for success or information.
        if (!string.IsNullOrEmpty(message))
        {
            content.OpenElement(20, "div");
            content.AddAttribute(21, "class", "e-message");
            content.AddAttribute(22, "style",
                "margin-top: 20px; padding: 10px; border-radius: 5px; " +
                "background-color:" + (isError ? "#fdecea" : "#e7f3ec") + "; " +
                "color:" + (isError ? "#a94442" : "#2e7d32") + ";");
            content.AddContent(23, message);
            content.CloseElement();
        }

        content.OpenComponent<SfDialog>(24);
        content.AddComponentParameter(25, "Width", "400px");
        content.AddComponentParameter(26, "IsModal", true);
        content.AddComponentParameter(27, "ShowCloseIcon", true);
        content.AddComponentParameter(28, "Header", "Potvrzení deaktivace");
        content.AddComponentParameter(29, "AllowDragging", false);
        content.AddComponentParameter(30, "Visible", isDialogVisible);
        // Handles the dialog hiding itself, for example through its close icon. Without this,
        // isDialogVisible would stay true and the next render would reopen the dialog.
        content.AddComponentParameter(31, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { isDialogVisible = value; }));
        content.AddAttribute(32, "ChildContent", (RenderFragment)(dialog =>
        {
            dialog.OpenComponent<DialogTemplates>(33);
            dialog.AddAttribute(34, "Content", (RenderFragment)(body =>
                body.AddMarkupContent(35, "<p>Opravdu si přejete deaktivovat aplikaci? Tento krok je nevratný.</p>")));
            dialog.CloseComponent();

            dialog.OpenComponent<DialogButtons>(36);
            dialog.AddAttribute(37, "ChildContent", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<DialogButton>(38);
                buttons.AddComponentParameter(39, "Content", "Ano, deaktivovat");
                buttons.AddComponentParameter(40, "IsPrimary", true);
                buttons.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmYes));
                buttons.CloseComponent();

                buttons.OpenComponent<DialogButton>(42);
                buttons.AddComponentParameter(43, "Content", "Zrušit");
                buttons.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmNo));
                buttons.CloseComponent();
            }));
            dialog.CloseComponent();
        }));
        // Stores the dialog instance in confirmationDialog after render.
        content.AddComponentReferenceCapture(45, value => confirmationDialog = (SfDialog)value);
        content.CloseComponent();
    }

    /// <summary>
    /// The callback is created with this component as receiver, so Blazor re-renders after the
    /// handler returns and the dialog appears without an explicit StateHasChanged.
    /// </summary>
    private void ShowConfirmationDialog()
    {
        isDialogVisible = true;
    }

    /// <summary>
    /// The dialog is hidden and rendered before the server call, so the modal does not stay on
    /// screen during deactivation.
    /// </summary>
    private async Task OnDialogConfirmYes()
    {
        isDialogVisible = false;
        // The event handler already runs on the renderer's dispatcher, so InvokeAsync here only
        // queues the render in order.
        await InvokeAsync(StateHasChanged);

        await DeactivateApp();
    }
    private async Task OnDialogConfirmNo()
    {
        isDialogVisible = false;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The connection is checked again because it can drop between the render that enabled the
    /// button and the confirm click.
    /// </summary>
    async Task DeactivateApp()
    {
        if (!_globalData.IsConnectedToHub)
        {
            _toastService.ShowToast("CHYBA", "Pro deaktivaci je nutné aktivní připojení k internetu.");
            return;
        }
        
        // The spinner becomes visible at the first await that does not complete synchronously,
        // because an event callback re-renders when its task yields.
        IsLoading = true;
        message = string.Empty;
        isError = false;
        // A snapshot of both ready-state values lets the error and exception paths put the global
        // state back exactly as it was.
        var previousAppReadyType = _globalData.AppReadyType;
        var previousKeysDataReady = _globalData.FULL_APP_READY_Keys_data;
        try
        {
            // For public_user nothing is sent to the server and the global state stays untouched,
            // so only the informational message is set.
            if (_globalData.MOD_APLIKACE__AppUserMode != PRITENIX.HUB.AppUserMode.public_user)
            {
                // Ready state is reset before the server call and restored if the call throws or
                // the server answers with an error.
                _globalData.AppReadyType = PRITENIX.HUB.AppReadyType.DEAKTIVACE;
                _globalData.FULL_APP_READY_Keys_data = false;

                var result = await _signalRService.DeactivateClientAsync("activate/");
                if (result.Result == PRITENIX.ReturnValues.ResultEnum__OK_Error.OK)
                {
                    // On success the ready state stays at DEAKTIVACE and the keys flag stays
                    // false, and only the active order in the store is cleared.
                    _storeDataService.ACTIVE_ORDER_Clear();
                    message = "Aplikace byla úspěšně deaktivována.";
                    _toastService.ShowToast("Info", "Deaktivace úspěšná.");
                }
                else
                {
                    _globalData.AppReadyType = previousAppReadyType;
                    _globalData.FULL_APP_READY_Keys_data = previousKeysDataReady;
                    message = "Došlo k chybě při deaktivaci.";
                    isError = true;
                }
            }
            else
            {
                message = "Aplikace není aktivovaná – deaktivace není nutná.";
            }


        }
        catch (Exception ex)
        {
            // Same rollback as the error branch, because the exception may come from the server
            // call after the global state has already been changed.
            _globalData.AppReadyType = previousAppReadyType;
            _globalData.FULL_APP_READY_Keys_data = previousKeysDataReady;
            message = $"Chyba při deaktivaci: {ex.Message}";
            isError = true;
        }
        finally
        {
            // Runs on every path after the connection check, including the exception path, so the
            // spinner cannot remain visible.
            IsLoading = false;
            await InvokeAsync(StateHasChanged);
        }
    }

}
