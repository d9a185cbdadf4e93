/*
 * Runs the power-user send flows and page helpers of a Blazor page that shows two product lists,
 * NABIDKA_List and OBJEDNAVKAPOPTAVKA_List. An OTEVRITDIALOG method fills the shared
 * POWERUSER_Dialog fields from _PageState and raises one confirm flag. The matching EXECUTE_SEND
 * method clears the other role's page-state fields, copies the dialog comments in, calls
 * SendInquiry or SendOrder, for modified documents passes the stored Puvodni number to a NASTAV
 * method, and finally closes the dialog. A generic confirmation dialog holds one pending action,
 * and the info panel stays hidden while the hash of its text matches a stored dismissal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.Service;
using PRITENIX.ReturnValues;
using PRITENIX.HUB;
using Newtonsoft.Json;
using Sentry;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T07_SouhrnObjednavkyPoptavkyNabidky : ProductFunctionsComponentWithUnitChange, IDisposable
    {



        #region POWERUSER

        #region DIALOGS

        #region OZ - NOVA POPTAVKA

        /// <summary>
        /// Fills the shared dialog fields for a new OZ inquiry. The two comment fields start from
        /// the OZ public and internal remarks already in _PageState, with null turned into an empty
        /// string. All six openers overwrite the same POWERUSER_Dialog fields, and only the
        /// visibility flag decides which confirm dialog shows and therefore which send method runs.
        /// </summary>
        private Task OTEVRITDIALOG_OZ_POPTAVKA_NOVA()
        {
            POWERUSER_DialogHeader = "Odeslání nové poptávky";
            POWERUSER_DialogText = "Chystáte se odeslat novou poptávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k nové poptávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni ?? string.Empty;
            CONFIRMDIALOG_OZ_POPTAVKA_NOVA_VISIBLE = true;
            return Task.CompletedTask;
        }

        #endregion


        #region OZ - MODIFIKOVANA POPTAVKA

        /// <summary>
        /// Same prefill as the new-inquiry opener, but it raises the modified-inquiry flag, whose
        /// send path keeps PuvodniPoptavkaCislo and passes it on after a successful send.
        /// </summary>
        private Task OTEVRITDIALOG_OZ_POPTAVKA_MODIFIKOVANA()
        {
            POWERUSER_DialogHeader = "Odeslání modifikované poptávky";
            POWERUSER_DialogText = "Chystáte se odeslat modifikovanou poptávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k modifikované poptávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni ?? string.Empty;
            CONFIRMDIALOG_OZ_POPTAVKA_MODIFIKOVANA_VISIBLE = true;
            return Task.CompletedTask;
        }
        #endregion

        #region OZ - NOVA OBJEDNAVKA

        /// <summary>
        /// Prefills from the OZ remarks for a new order. Its send path calls SendOrder without a
        /// status argument.
        /// </summary>
        private Task OTEVRITDIALOG_OZ_OBJEDNAVKA_NOVA()
        {
            POWERUSER_DialogHeader = "Odeslání nové objednávky";
            POWERUSER_DialogText = "Chystáte se odeslat novou objednávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k nové objednávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni ?? string.Empty;
            CONFIRMDIALOG_OZ_OBJEDNAVKA_NOVA_VISIBLE = true;
            return Task.CompletedTask;
        }
        #endregion

        #region OZ - MODIFIKOVANA OBJEDNAVKA

        /// <summary>
        /// Prefills from the OZ remarks for a modified order, whose send path keeps
        /// PuvodniObjednavkaCislo for use after the send.
        /// </summary>
        private Task OTEVRITDIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA()
        {
            POWERUSER_DialogHeader = "Odeslání modifikované objednávky";
            POWERUSER_DialogText = "Chystáte se odeslat modifikovanou objednávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k modifikované objednávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni ?? string.Empty;
            CONFIRMDIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = true;
            return Task.CompletedTask;
        }
        #endregion

        #region LOGISTIK - NOVA OBJEDNAVKA

        /// <summary>
        /// LOGISTIK variant: the comment fields come from the LOGISTIK remarks, so the OZ text is
        /// not offered for editing here.
        /// </summary>
        private Task OTEVRITDIALOG_LOGISTIK_OBJEDNAVKA_NOVA()
        {
            POWERUSER_DialogHeader = "Odeslání nové objednávky";
            POWERUSER_DialogText = "Chystáte se odeslat novou objednávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k nové objednávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni ?? string.Empty;
            CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_NOVA_VISIBLE = true;
            return Task.CompletedTask;
        }
        #endregion

        #region LOGISTIK - MODIFIKOVANA OBJEDNAVKA

        /// <summary>
        /// Same LOGISTIK prefill for a modified order. The later send passes the stored
        /// PuvodniObjednavkaCislo on after success.
        /// </summary>
        private Task OTEVRITDIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA()
        {
            POWERUSER_DialogHeader = "Odeslání modifikované objednávky";
            POWERUSER_DialogText = "Chystáte se odeslat modifikovanou objednávku. Přidejte případně poznámku:";
            POWERUSER_DialogPlaceholder = "Veřejná poznámka k modifikované objednávce";
            POWERUSER_DialogComment = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK ?? string.Empty;
            POWERUSER_DialogCommentInternal = _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni ?? string.Empty;
            CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = true;
            return Task.CompletedTask;
        }
        #endregion

        #endregion

        #region SEND

        #region OZ - NOVA POPTAVKA
        /// <summary>
        /// Before sending, this clears the LOGISTIK remarks, the OZ date and name, and both Puvodni
        /// numbers, so the inquiry goes out with only the OZ comments and no earlier document
        /// number in page state.
        /// </summary>
        private async Task EXECUTE_SEND_OZ_POPTAVKA_NOVA()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            try
            {
                // Copied into _PageState before SendInquiry is awaited, so the remarks are already
                // in page state when the send runs.
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";

                var myresult = await SendInquiry();

                // A non-OK result is reported both to Sentry and as a toast. An exception reaches
                // Sentry only, with no toast.
                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                }
                else
                {
                    SentrySdk.CaptureMessage("Nepovedlo se uložit objednávku EXECUTE_SEND_OZ_POPTAVKA_NOVA");
                    _toastService.ShowToast("CHYBA", "Nepovedlo se uložit objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                // Runs on success, failure and exception alike. Closing writes the dialog comments
                // back into the OZ fields, so the typed remarks remain in _PageState after the
                // send.
                ZAVRIT_DIALOG_OZ_POPTAVKA_NOVA();
            }
        }
        #endregion

        #region OZ - MODIFIKOVANA POPTAVKA
        /// <summary>
        /// Unlike the new-inquiry path, PuvodniPoptavkaCislo is not cleared here, because it is
        /// read below and used after the send. Only PuvodniObjednavkaCislo is emptied.
        /// </summary>
        private async Task EXECUTE_SEND_OZ_POPTAVKA_MODIFIKOVANA()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            try
            {
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";


                // Captured before the send is awaited, so the call after success uses the number
                // as it stood when the dialog was confirmed, whatever the send leaves in page
                // state.
                var spuvodniCislo = _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo;

                var myresult = await SendInquiry();
                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    // Runs only after an OK result. On failure or exception the stored inquiry
                    // number is never passed to NASTAV_OZ_POPTAVKA_ODMITNUTA.
                    await NASTAV_OZ_POPTAVKA_ODMITNUTA(spuvodniCislo);
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                }
                else
                {
                    _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                ZAVRIT_DIALOG_OZ_POPTAVKA_MODIFIKOVANA();
            }
        }
        #endregion

        #region OZ - NOVA OBJEDNAVKA
        /// <summary>
        /// New OZ order: it clears the same fields as the new inquiry, including both Puvodni
        /// numbers, and then sends through SendOrder with no status argument.
        /// </summary>
        private async Task EXECUTE_SEND_OZ_OBJEDNAVKA_NOVA()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            try
            {
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";

                var myresult = await SendOrder();

                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                }
                else
                {
                    _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                ZAVRIT_DIALOG_OZ_OBJEDNAVKA_NOVA();
            }
        }
        #endregion

        #region OZ - MODIFIKOVANA OBJEDNAVKA
        /// <summary>
        /// Neither Puvodni number is cleared here. PuvodniObjednavkaCislo is read below and passed
        /// to NASTAV_OZ_OBJEDNAVKA_ODMITNUTA once SendOrder returns OK.
        /// </summary>
        private async Task EXECUTE_SEND_OZ_OBJEDNAVKA_MODIFIKOVANA()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;

            try
            {
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";


                // Taken before SendOrder so the value used after success is the one present at
                // confirmation time.
                var spuvodniCislo = _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo;

                var myresult = await SendOrder();

                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    await NASTAV_OZ_OBJEDNAVKA_ODMITNUTA(spuvodniCislo);
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                }
                else
                {
                    _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                ZAVRIT_DIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA();
            }
        }
        #endregion

        #region LOGISTIK - NOVA OBJEDNAVKA
        /// <summary>
        /// LOGISTIK new order: this clears the OZ remarks, the OZ date and name, and both Puvodni
        /// numbers. It then calls SendOrder with OrderStatus.newOrderLogistik rather than the
        /// default used by the OZ order paths.
        /// </summary>
        private async Task EXECUTE_SEND_LOGISTIK_OBJEDNAVKA_NOVA()
        {
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_datumOZ = null;
            _PageState.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;

            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
            _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;

            try
            {
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = POWERUSER_DialogCommentInternal ?? "";

                var myresult = await SendOrder(OrderStatus.newOrderLogistik);

                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                    // Cleared only on success. Because the finally block then copies these fields
                    // into _PageState, a note such as "X" sent OK leaves vyjadreniLOGISTIK empty,
                    // while after a failure it stays "X".
                    POWERUSER_DialogComment = string.Empty;
                    POWERUSER_DialogCommentInternal = string.Empty;
                }
                else
                {
                    _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                ZAVRIT_DIALOG_LOGISTIK_OBJEDNAVKA_NOVA();
            }
        }
        #endregion

        #region LOGISTIK - MODIFIKOVANA OBJEDNAVKA
        /// <summary>
        /// Unlike every other sender, this one clears no page-state fields before sending, so the
        /// OZ remarks, OZ date and name, and both Puvodni numbers are sent as they stand.
        /// </summary>
        private async Task EXECUTE_SEND_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA()
        {
            try
            {
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = POWERUSER_DialogComment ?? "";
                _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = POWERUSER_DialogCommentInternal ?? "";


                var spuvodniObjednavkaCislo = _PageState.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo;

                var myresult = await SendOrder(OrderStatus.newOrderLogistik);

                if (myresult.Result == ResultEnum__OK_Error.OK)
                {
                    // Runs only on an OK result, with the number captured before the send. The
                    // dialog comments are emptied afterwards, so closing leaves the LOGISTIK
                    // remarks empty.
                    await NASTAV_LOGISTIK_OBJEDNAVKA_ODMITNUTA(spuvodniObjednavkaCislo);
                    _toastService.ShowToast("INFO", "Připraveno k odeslání");
                    POWERUSER_DialogComment = string.Empty;
                    POWERUSER_DialogCommentInternal = string.Empty;
                }
                else
                {
                    _toastService.ShowToast("CHYBA", "Nepovedlo se odeslat objednávku");
                }
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            finally
            {
                ZAVRIT_DIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA();
            }
        }
        #endregion

        #endregion

        #region DIALOG CLOSE
        #region OZ
        #region NOVA POPTAVKA
        /// <summary>
        /// Hides the dialog and drops any row selected for a note, then stores the dialog comments
        /// in the OZ fields. Because each EXECUTE_SEND method calls this from finally, the last
        /// typed text is what _PageState keeps.
        /// </summary>
        private void ZAVRIT_DIALOG_OZ_POPTAVKA_NOVA()
        {
            CONFIRMDIALOG_OZ_POPTAVKA_NOVA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion

        #region MODIFIKOVANA POPTAVKA
        /// <summary>
        /// Same closing steps for the modified-inquiry dialog, writing into the OZ remark fields.
        /// </summary>
        private void ZAVRIT_DIALOG_OZ_POPTAVKA_MODIFIKOVANA()
        {
            CONFIRMDIALOG_OZ_POPTAVKA_MODIFIKOVANA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion

        #region NOVA OBJEDNAVKA
        /// <summary>
        /// Same closing steps for the new-order dialog, writing into the OZ remark fields.
        /// </summary>
        private void ZAVRIT_DIALOG_OZ_OBJEDNAVKA_NOVA()
        {
            CONFIRMDIALOG_OZ_OBJEDNAVKA_NOVA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion

        #region MODIFIKOVANA OBJEDNAVKA
        /// <summary>
        /// Same closing steps for the modified-order dialog, writing into the OZ remark fields.
        /// </summary>
        private void ZAVRIT_DIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA()
        {
            CONFIRMDIALOG_OZ_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion
        #endregion

        #region LOGISTIK

        #region NOVA OBJEDNAVKA
        /// <summary>
        /// The LOGISTIK closers write into the LOGISTIK remark fields instead. After a successful
        /// LOGISTIK send, the dialog fields are already empty at this point.
        /// </summary>
        private void ZAVRIT_DIALOG_LOGISTIK_OBJEDNAVKA_NOVA()
        {
            CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_NOVA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion

        #region MODIFIKOVANA OBJEDNAVKA
        /// <summary>
        /// Same as the LOGISTIK new-order closer. On failure the typed comments are kept in the
        /// LOGISTIK fields.
        /// </summary>
        private void ZAVRIT_DIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA()
        {
            CONFIRMDIALOG_LOGISTIK_OBJEDNAVKA_MODIFIKOVANA_VISIBLE = false;
            SelectedProductItemForNote = null;
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = POWERUSER_DialogComment ?? "";
            _PageState.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = POWERUSER_DialogCommentInternal ?? "";
        }
        #endregion
        #endregion
        #endregion

        #endregion

        // ================================
        // CONFIRMATION DIALOG
        // ================================
        bool IsDeleteConfirmation =>
            string.Equals(confirmationMessage, csDELETE, StringComparison.Ordinal);

        /// <summary>
        /// Each flag is an ordinal, case-sensitive comparison of confirmationMessage with one
        /// constant. A message matching none of them falls through to the generic title, icon and
        /// button text below.
        /// </summary>
        bool IsOrderConfirmation =>
            string.Equals(confirmationMessage, csUSER_OBJEDNAT, StringComparison.Ordinal);

        bool IsInquiryConfirmation =>
            string.Equals(confirmationMessage, csUSER_POPTAT, StringComparison.Ordinal);

        /// <summary>
        /// The two base classes always apply. The danger modifier is appended only for the delete
        /// message.
        /// </summary>
        string ConfirmationDialogCssClass =>
            "order-flow-dialog order-flow-dialog--confirm" + (IsDeleteConfirmation ? " order-flow-dialog--danger" : string.Empty);

        /// <summary>
        /// The first match wins: a message equal to csDELETE gets the delete title even though the
        /// other checks are never reached.
        /// </summary>
        string ConfirmationDialogTitle =>
            IsDeleteConfirmation
                ? "Smazat rozpracovaný přehled"
                : IsOrderConfirmation
                    ? "Odeslat objednávku"
                    : IsInquiryConfirmation
                        ? "Odeslat poptávku"
                        : "Potvrdit akci";

        string ConfirmationDialogIconCss =>
            IsDeleteConfirmation
                ? "fas fa-trash-alt"
                : IsOrderConfirmation
                    ? "fas fa-shopping-cart"
                    : IsInquiryConfirmation
                        ? "fas fa-hand-holding"
                        : "fas fa-check";

        string ConfirmationDialogHintIconCss =>
            IsDeleteConfirmation
                ? "fas fa-exclamation-triangle"
                : "fas fa-info-circle";

        /// <summary>
        /// The hint has only two forms: delete, or the check-before-sending text used for orders,
        /// inquiries and any other message.
        /// </summary>
        string ConfirmationDialogHint =>
            IsDeleteConfirmation
                ? "Položky z rozpracovaného přehledu budou odstraněny."
                : "Před odesláním zkontrolujte položky, množství a případnou poznámku.";

        string ConfirmationDialogConfirmText =>
            IsDeleteConfirmation
                ? "Smazat"
                : IsOrderConfirmation
                    ? "Odeslat objednávku"
                    : IsInquiryConfirmation
                        ? "Odeslat poptávku"
                        : "Potvrdit";

        string ConfirmationDialogConfirmIconCss =>
            IsDeleteConfirmation
                ? "fas fa-trash-alt"
                : "fas fa-paper-plane";

        /// <summary>
        /// Stores the message that drives all the dialog display properties, shows the dialog and
        /// keeps the action to run on confirmation. Calling it again before confirmation replaces
        /// the pending action.
        /// </summary>
        private void OpenConfirmationDialog(Func<Task> action, string message)
        {
            confirmationMessage = message;
            isConfirmationDialogVisible = true;

            _pendingActionAsync = action;
        }

        /// <summary>
        /// The parameter is captured in the closure now, so the action later runs with the value
        /// given at opening, not a later one.
        /// </summary>
        private void OpenConfirmationDialog<T>(Func<T, Task> action, T param, string message)
        {
            confirmationMessage = message;
            isConfirmationDialogVisible = true;

            _pendingActionAsync = () => action(param);
        }

        /// <summary>
        /// Hides the dialog and takes the action out of the field before awaiting it, so a second
        /// confirm during the await finds null and does not run it twice.
        /// </summary>
        private async Task OnConfirmYes()
        {
            isConfirmationDialogVisible = false;

            var action = _pendingActionAsync;
            _pendingActionAsync = null;

            if (action != null)
            {
                try
                {
                    await action();
                }
                catch (Exception ex)
                {
                    // Failures are sent to Sentry and shown as an error toast with the exception
                    // message; they do not propagate to the caller.
                    SentrySdk.CaptureException(ex);
                    _toastService.ShowToast("CHYBA", ex.Message);
                }
            }
        }

        /// <summary>
        /// Cancelling discards the pending action, so nothing runs.
        /// </summary>
        private void CloseConfirmationDialog()
        {
            isConfirmationDialogVisible = false;
            _pendingActionAsync = null;
        }


        /// <summary>
        /// The counts fall back to zero when page state or either list is null, so the Has flags
        /// stay false until initialization fills the lists.
        /// </summary>
        int SaleItemCount => _PageState?.NABIDKA_List?.Count ?? 0;
        int PurchaseItemCount => _PageState?.OBJEDNAVKAPOPTAVKA_List?.Count ?? 0;
        bool HasSaleItems => SaleItemCount > 0;
        bool HasPurchaseItems => PurchaseItemCount > 0;
        bool HasInfoPanelContent =>
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow1) ||
            !string.IsNullOrWhiteSpace(_PageState?.InfoRow2);

        /// <summary>
        /// True only when at least one info row has non-blank text and IsTopPanelVisible is set.
        /// Null page state gives false.
        /// </summary>
        bool ShouldShowInfoPanel =>
            HasInfoPanelContent && (_PageState?.IsTopPanelVisible ?? false);


        //  INIT
        protected override async Task OnInitializedAsync()
        {
            // Without page state nothing loads, and IsLoading is never set to true.
            if (_PageState == null) return;

            IsLoading = true;

            // Loaded before UpdateInfoPanelVisibility so a panel dismissed earlier and stored in
            // preferences stays hidden on this visit.
            _dismissedInfoSignature = LoadDismissedInfoSignature();

            // Pokud máš jiný typ stavu, za pomoci "as" se nespadne.
            if (_PageState is DATA_Page_default_info_State infoState)
            {
                // Row-change events are subscribed only when the page state is a
                // DATA_Page_default_info_State; other state types skip this.
                _infoState = infoState;
                _infoState.PropertyChanged += OnInfoStateChanged;
            }

            UpdateInfoPanelVisibility();

            // Priprav data asynchronne, ale drz UI busy stav do dokonceni obou seznamu.
            await Task.Run(async () =>
            {
                // Each list takes the global products whose filter bit for that list is set, in
                // the order of _globalData.Products. A null Products collection yields an empty
                // list instead of throwing.
                _PageState.NABIDKA_List = new ObservableCollection<ProductItem>(
                    _globalData.Products?.Where(product => product.BitFilterUnlimited[(int)EnumFlagList_ProductFilterRule.Rule_ProductV__NABIDKA])
                    ?? Enumerable.Empty<ProductItem>());

                _PageState.OBJEDNAVKAPOPTAVKA_List = new ObservableCollection<ProductItem>(
                    _globalData.Products?.Where(product => product.BitFilterUnlimited[(int)EnumFlagList_ProductFilterRule.Rule_ProductV__OBJEDNAVKAPOPTAVKA])
                    ?? Enumerable.Empty<ProductItem>());

                // Awaited inside the same background task after both lists exist, so IsLoading
                // stays true until the filter has also run.
                await ApplyFilterAsync();
            });
            IsLoading = false;

            await InvokeAsync(StateHasChanged);

            // Skipped if _disposed is already set when loading ends, so a page disposed during the
            // awaits attaches no handler to the global data.
            if (!_disposed)
                _globalData.PropertyChanged += OnGlobalDataChanged;
        }

        /// <summary>
        /// Ignores every property except the two info rows. The update is posted through
        /// InvokeAsync so it runs on the renderer's context, and the returned task is not awaited.
        /// </summary>
        private void OnInfoStateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DATA_Page_default_info_State.InfoRow1)
                && e.PropertyName != nameof(DATA_Page_default_info_State.InfoRow2))
                return;

            _ = InvokeAsync(() =>
            {
                UpdateInfoPanelVisibility();
                StateHasChanged();
            });
        }

        /// <summary>
        /// Example: a stored signature matches rows "A","B". While the rows stay "A","B", the panel
        /// is hidden. If they change to "A","C", it shows and the stored signature is removed, so a
        /// later return to "A","B" shows the panel again.
        /// </summary>
        private void UpdateInfoPanelVisibility()
        {
            // With both rows blank, the panel is hidden and any stored dismissal is kept
            // untouched.
            if (!HasInfoPanelContent)
            {
                _PageState.IsTopPanelVisible = false;
                return;
            }

            var currentSignature = GetCurrentInfoSignature();
            var wasDismissed = string.Equals(currentSignature, _dismissedInfoSignature, StringComparison.Ordinal);

            _PageState.IsTopPanelVisible = !wasDismissed;

            if (!wasDismissed && !string.IsNullOrWhiteSpace(_dismissedInfoSignature))
            {
                _dismissedInfoSignature = null;
                RemoveDismissedInfoSignature();
            }
        }

        /// <summary>
        /// Rows are trimmed, so whitespace-only edits keep the same signature. The unit-separator
        /// character between them keeps "ab"+"c" distinct from "a"+"bc". The SHA-256 hash is
        /// returned as 64 uppercase hex characters.
        /// </summary>
        private string GetCurrentInfoSignature()
        {
            var row1 = _PageState?.InfoRow1?.Trim() ?? string.Empty;
            var row2 = _PageState?.InfoRow2?.Trim() ?? string.Empty;
            var rawSignature = row1 + "\u001F" + row2;

            var signatureBytes = SHA256.HashData(Encoding.UTF8.GetBytes(rawSignature));
            return Convert.ToHexString(signatureBytes);
        }

        /// <summary>
        /// A missing, empty or blank preference, or any storage failure, returns null. That means
        /// nothing counts as dismissed, and the panel may show.
        /// </summary>
        private static string LoadDismissedInfoSignature()
        {
            try
            {
                var value = Microsoft.Maui.Storage.Preferences.Default.Get(
                    DismissedInfoPreferenceKey,
                    string.Empty);
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return null;
            }
        }

        /// <summary>
        /// Storage failures are sent to Sentry and swallowed. The in-memory signature still hides
        /// the panel for the current page even if saving fails.
        /// </summary>
        private static void SaveDismissedInfoSignature(string signature)
        {
            try
            {
                DismissedInfoPreferences.Set(DismissedInfoPreferenceKey, signature);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Removal failures are also only reported, so a stale stored value can remain and be
        /// loaded on the next initialization.
        /// </summary>
        private static void RemoveDismissedInfoSignature()
        {
            try
            {
                DismissedInfoPreferences.Remove(DismissedInfoPreferenceKey);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// With both rows blank, nothing is stored or hidden. The page re-renders in every case.
        /// </summary>
        private Task DismissInfoPanel()
        {
            if (HasInfoPanelContent)
            {
                var signature = GetCurrentInfoSignature();
                _dismissedInfoSignature = signature;
                SaveDismissedInfoSignature(signature);
                _PageState.IsTopPanelVisible = false;
            }

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Rows are matched by Katalog value, not by reference, so every row sharing the selected
        /// item's Katalog is highlighted. With no selection, each row gets its normal class, and a
        /// null row gets none.
        /// </summary>
        string GetCssClassForRowSelected(ProductItem item, ProductItem SelectedItem)
        {
            if (SelectedItem == null) return GetCssClassForRow(item);
            if (item == null) return "";

            // Zvýrazni jen řádek se stejným produktem, ostatní nech podle jejich stavu.
            if (SelectedItem.Katalog == item.Katalog)
                return "highlighted-style";

            return GetCssClassForRow(item);
        }

        // Poznámka – otevření dialogu z objednávkového panelu
        void OpenOrderNoteDialog()
        {
            // IsOrderNote makes SaveNote write into the page-level note rather than into a row.
            IsOrderNote = true;
            EditingNote = _PageState.OBJEDNAVKAPOPTAVKA_USER_poznamka ?? string.Empty;
            NoteDialogHeader = "Poznámka k objednávce";
            NoteDialogPlaceholder = "Zadejte poznámku k objednávce";
            IsNoteDialogVisible = true;
        }

        // Poznámka – otevření dialogu z řádku produktu
        void OpenRowNoteDialog(ProductItem item)
        {
            // The row is remembered in SelectedProductItemForNote so SaveNote knows its target.
            // Edits go to EditingNote until saved, so cancelling leaves the item unchanged.
            IsOrderNote = false;
            SelectedProductItemForNote = item;
            EditingNote = item.OBJEDNAVKAPOPTAVKA_Poznamka ?? string.Empty;
            NoteDialogHeader = "Poznámka k položce";
            NoteDialogPlaceholder = "Zadejte poznámku k položce";
            IsNoteDialogVisible = true;
        }

        // Uložení textu z dialogu a zavření
        void SaveNote()
        {
            // A row note with no selected row is dropped. In both cases the dialog is then closed
            // and its fields reset.
            if (IsOrderNote)
                _PageState.OBJEDNAVKAPOPTAVKA_USER_poznamka = EditingNote;
            else if (SelectedProductItemForNote != null)
                SelectedProductItemForNote.OBJEDNAVKAPOPTAVKA_Poznamka = EditingNote;

            CloseNoteDialog();
        }

        // Zavření dialogu bez uložení
        void CloseNoteDialog()
        {
            IsNoteDialogVisible = false;
            EditingNote = string.Empty;
            SelectedProductItemForNote = null;
        }

        //  Set NABIDKA of the product to 0
        public async Task NABIDKA_SetZero_Async(ProductItem product)
        {
            // Null products are ignored. After the NABIDKA quantity is set to zero, the product
            // leaves OBJEDNAVKAPOPTAVKA_List only if its Objednat quantity is also zero, and
            // leaves NABIDKA_List only if its Nabidnout quantity is now zero.
            if (product != null)
            {
                await POPTAVKA_SetLine_Nabidnout(product, 0);

                if (product.OBJEDNAVKAPOPTAVKA_Objednat == 0)
                {
                    _PageState.OBJEDNAVKAPOPTAVKA_List.Remove(product);
                }
                if (product.OBJEDNAVKAPOPTAVKA_Nabidnout == 0)
                {
                    _PageState?.NABIDKA_List.Remove(product);
                }
            }
        }

        //  Set OBJEDNAVKA of the product to 0
        public async Task OBJEDNAVKA_SetZero_Async(ProductItem product)
        {
            if (product != null)
            {
                // Mirror of the NABIDKA reset. For example, Objednat 5 and Nabidnout 2 become 0
                // and 2, so the product leaves OBJEDNAVKAPOPTAVKA_List but stays in NABIDKA_List.
                await OBJEDNAVKA_SetLine_Objednat(product, 0);

                if (product.OBJEDNAVKAPOPTAVKA_Objednat == 0)
                {
                    _PageState.OBJEDNAVKAPOPTAVKA_List.Remove(product);
                }

                if (product.OBJEDNAVKAPOPTAVKA_Nabidnout == 0)
                {
                    _PageState?.NABIDKA_List.Remove(product);
                }
            }
        }

        // Povolení poptávky u položky
        public Task OpenPoptavka(ProductItem product)
        {
            // Only sets the item's inquiry flag; nothing is sent, and the returned task is already
            // complete.
            product.OBJEDNAVKAPOPTAVKA_povolit_poptavku = true;
            return Task.CompletedTask;
        }

    }
}
