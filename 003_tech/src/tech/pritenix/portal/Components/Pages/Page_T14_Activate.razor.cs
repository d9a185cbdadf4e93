/*
 * Code-behind for a two-step activation page: the user enters an email, the hub sends a
 * verification code to it, then the user enters that 4-character code to be verified and taken to
 * company-info/. Both inputs are normalized on every keystroke and again before sending, and the
 * CanActivate and CanActivateByCode gates decide whether a request goes out. IsLoading is shared
 * by both requests and ReturnToEmailStep, so a second action is ignored while a hub call is
 * running. Results reach the page through message, isError and emailSent, and exceptions are
 * reported to Sentry.
 */
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Sentry;
using Syncfusion.Blazor.Inputs;
using Microsoft.AspNetCore.Components;
using PRITENIX.ReturnValues;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T14_Activate
    {
        [Inject] private SignalRService _signalRService { get; set; }
        [Inject] private GlobalData _globalData { get; set; }
        [Inject] private ToastService _toastService { get; set; }

        /// <summary>
        /// Holds the trimmed, lowercased address that OnEmailInput produces from each keystroke.
        /// </summary>
        private string userEmail = string.Empty;
        private bool IsLoading;
        private bool isError;
        private string message = string.Empty;
        /// <summary>
        /// Set only after the hub accepts the email, and cleared again by ReturnToEmailStep.
        /// </summary>
        private bool emailSent;
        private string activationCode = string.Empty;

        private bool CanActivate => IsEmailValid(userEmail) && !IsLoading;
        /// <summary>
        /// Requires exactly 4 characters after normalization, so " ab-12 " counts as "AB12" and
        /// passes.
        /// </summary>
        private bool CanActivateByCode => activationCode.Length == 4 && !IsLoading;

        private void OnEmailInput(InputEventArgs args)
        {
            userEmail = NormalizeEmail(args?.Value);
        }

        private void OnActivationCodeInput(InputEventArgs args)
        {
            activationCode = NormalizeActivationCode(args?.Value);
        }

        private async Task ActivateAppByEmail()
        {
            // Normalizes again so the check and the sent value do not depend on the input handler
            // having run.
            userEmail = NormalizeEmail(userEmail);
            if (!CanActivate)
            {
                return;
            }

            IsLoading = true;
            message = string.Empty;
            isError = false;

            try
            {
                var sSEndEmail = userEmail.ToLower().Trim();
                var result = await _signalRService.SEND_FROM_CLIENT__FOR_HUB_Activate_ByEmail(sSEndEmail);
                if (result.Result == ResultEnum__OK_Error.OK)
                {
                    message = "Na adresu&nbsp;<b>" + sSEndEmail + "</b>&nbsp;jsme odeslali ověřovací kód.";
                    isError = false;
                    emailSent = true;
                    // Clears any earlier code so the code step starts empty.
                    activationCode = string.Empty;
                }
                else
                {
                    message = "Ověřovací kód se nepodařilo odeslat. Zkuste to prosím později.";
                    isError = true;
                }
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
                message = "Při odesílání kódu nastala chyba. Zkuste to prosím znovu.";
                isError = true;
            }
            finally
            {
                // The finally block runs on success, failure and exception, so the page can never
                // stay stuck in the loading state.
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private async Task ActivateByCode()
        {
            activationCode = NormalizeActivationCode(activationCode);
            if (!CanActivateByCode)
            {
                // A toast is used here because the method returns before the message is reset.
                _toastService.ShowToast("Chyba", "Ověřovací kód musí obsahovat 4 znaky.");
                return;
            }

            IsLoading = true;
            message = string.Empty;
            isError = false;

            try
            {
                var result = await _signalRService.ActivateClientAsync_ByCode(activationCode);
                if (result.Result == ResultEnum__OK_Error.OK)
                {
                    isError = false;
                    message = "Ověření proběhlo úspěšně. Přihlašujeme vás…";
                    _toastService.ShowToast("OK", "Přihlášení bylo úspěšné.");
                    // The return below still passes through finally, so IsLoading is reset and the
                    // page re-renders.
                    await InvokeAsync(() => _globalData.NavigateToUrl("company-info/"));
                    return;
                }

                message = "Ověřovací kód není platný. Zkontrolujte jej a zkuste to znovu.";
                isError = true;
            }
            catch (System.Exception ex)
            {
                SentrySdk.CaptureException(ex);
                message = "Při ověřování kódu nastala chyba. Zkuste to prosím znovu.";
                isError = true;
            }
            finally
            {
                IsLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private void ReturnToEmailStep()
        {
            // Ignored while a request is running, so its result cannot land on a state that has
            // already been reset.
            if (IsLoading)
            {
                return;
            }

            emailSent = false;
            activationCode = string.Empty;
            message = string.Empty;
            isError = false;
        }

        private static string NormalizeEmail(string email)
        {
            return (email ?? string.Empty).Trim().ToLowerInvariant();
        }

        private static string NormalizeActivationCode(string code)
        {
            // Trims, uppercases, keeps only letters and digits, then takes the first four: "
            // ab-12cd " becomes "AB-12CD", then "AB12CD", then "AB12".
            return new string((code ?? string.Empty).Trim().ToUpperInvariant()
                .Where(char.IsLetterOrDigit)
                .Take(4)
                .ToArray());
        }

        private bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            try
            {
                // MailAddress throws on input it cannot parse, and the catch turns that into
                // false.
                var newMailAddress = new MailAddress(email);
                return newMailAddress.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
