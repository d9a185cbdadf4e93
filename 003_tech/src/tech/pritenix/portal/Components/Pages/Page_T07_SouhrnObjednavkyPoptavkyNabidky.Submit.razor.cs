/*
 * Renders the total-price cell of the order/inquiry summary grid and submits the active order or
 * inquiry. Both submit paths follow the same sequence: build the send state from _globalData, stop
 * if that fails or has no items, save it through _storeDataService, ask the SignalR service to
 * check pending records, then clear the active document, create a fresh virtual one and navigate
 * to its list. Failures show a toast and are reported to Sentry. Every path returns a
 * ReturnValue__OK_Error, with a message on ERROR.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;
using Newtonsoft.Json;
using System.Globalization;
using tech.pritenix.portal.Components.Pages;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T07_SouhrnObjednavkyPoptavkyNabidky : ProductFunctionsComponentWithUnitChange, IDisposable
    {
        // Buňka s celkovou cenou položky (množství × cena)
        private RenderFragment<object> TotalPriceTemplate => context => __builder =>
        {
            // If the context is not a ProductItem, item is null, so unit is empty, quantity and
            // price are 0 and the cell shows a zero total.
            PRITENIX.DATA.ProductItem? item = context as PRITENIX.DATA.ProductItem;
            string baseUnit = item?.ZAKLADNI_Jednotka ?? string.Empty;
            // An unparsable or missing quantity counts as 0 rather than failing the render.
            decimal qty = PRITENIX.DATA.QtyHelpers.TryGetDecimal(item?.OBJEDNAVKAPOPTAVKA_Objednat, out decimal parsedQty) ? parsedQty : 0m;
            // MojeCena wins when set; otherwise Cena is used, and 0 if both are null.
            decimal unitPrice = (item?.MojeCena ?? item?.Cena).GetValueOrDefault();
            // Example: quantity 3 at 12.50 gives 37.50.
            decimal total = qty * unitPrice;
            string selectedUnit = GetSelectedUnit(item);
            ProductFunctionsComponentWithUnitChange.QtyInSelectedEx(qty, baseUnit, selectedUnit, item?.PackToBase);
            ProductFunctionsComponentWithUnitChange.PricePerSelectedEx(unitPrice, baseUnit, selectedUnit, item?.PackToBase);

            NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;
            // N2 adds group separators and exactly two decimals in the current culture, e.g.
            // 1234.5 in cs-CZ becomes "1 234,50".
            string totalText = total.ToString("N2", CultureInfo.CurrentCulture);
            // The last decimal separator is used so the split lands before the fraction. "1
            // 234,50" splits into "1 234" and ",50", with the separator kept in the decimal part
            // so it can be styled separately.
            int separatorIndex = totalText.LastIndexOf(numberFormat.NumberDecimalSeparator, StringComparison.Ordinal);
            // If no separator is found, the whole text goes into the integer part and the decimal
            // span stays empty.
            string intPart = separatorIndex >= 0 ? totalText.Substring(0, separatorIndex) : totalText;
            string decPart = separatorIndex >= 0 ? totalText.Substring(separatorIndex) : string.Empty;

            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "price-cell");
            // This attribute is the Blazor CSS-isolation scope marker, and each element carries it
            // so the component's scoped styles match.
            __builder.AddAttribute(2, "b-sda5906v3q");
            __builder.OpenElement(3, "span");
            __builder.AddAttribute(4, "class", "price-main");
            __builder.AddAttribute(5, "b-sda5906v3q");
            __builder.OpenElement(6, "span");
            __builder.AddAttribute(7, "class", "price-int");
            __builder.AddAttribute(8, "b-sda5906v3q");
            __builder.AddContent(9, intPart);
            __builder.CloseElement();
            __builder.OpenElement(10, "span");
            __builder.AddAttribute(11, "class", "price-dec");
            __builder.AddAttribute(12, "b-sda5906v3q");
            __builder.AddContent(13, decPart);
            __builder.CloseElement();
            __builder.CloseElement();
            // The currency label is static markup rendered as a second row beneath the amount.
            __builder.AddMarkupContent(14, "<div class=\"cell-two-rows__secondary\" b-sda5906v3q>Kč</div>");
            __builder.CloseElement();
        };

        private Task<ReturnValue__OK_Error> SendOrder(OrderStatus state) => FinishOrderAsync(state);
        private Task<ReturnValue__OK_Error> SendInquiry(UserContactModel usercontact = null) => FinishInquiryAsync(usercontact);

        // Stávající funkce pro objednávky
        private async Task<ReturnValue__OK_Error> FinishOrderAsync(OrderStatus state)
        {
            // The order variant passes the requested status into the send state, unlike the
            // inquiry variant.
            ReturnValue_Property__OK_Error<OBJEDNAVKAPOPTAVKA_SEND_State> ACTIVEORDER = _globalData.GetActualOrderJSON_TOSEND(state);
            // A non-OK result or a null payload aborts here, so OkObject is non-null for the rest
            // of the method.
            if (ACTIVEORDER.Result != ResultEnum__OK_Error.OK | ACTIVEORDER.OkObject == null)
            {
                _toastService.ShowToast("CHYBA", "Nelze serializovat objednávku při pokusu o odeslání");
                Sentry.SentrySdk.CaptureMessage("Nelze serializovat objednávku při pokusu o odeslání", Sentry.SentryLevel.Fatal);
                return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Nelze serializovat objednávku při pokusu o odeslání" };
            }

            // Ověření, že v objednávce je minimálně JEDNA položka
            if (ACTIVEORDER.OkObject.ProductDetails.Count > 0)
            {
                // Uložení objednávky
                var saveResult = await _storeDataService.SaveOrderAsync(ACTIVEORDER.OkObject);
                // The local order is cleared only after a successful save, so a failed save leaves
                // the user's items in place.
                if (saveResult.Result == ResultEnum__OK_Error.OK)
                {
                    // Kontrola nových objednávek na serveru
                    await _signalRService.CheckForPendingOrdersAsync();

                    // Clearing comes before creating the new virtual order, so the fresh order
                    // replaces the submitted one rather than being wiped.
                    await ACTIVEORDER_Clear();
                    _globalData.CreateVirtualObjednavka();
                    _globalData.NavigateToUrl("/objednavky/");
                    return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.OK };
                }
                else
                {
                    // Chyba při ukládání
                    _toastService.ShowToast("CHYBA", "Nelze uložit objednávku!");
                    // A failed save is logged at Error level, while a failure to build the send
                    // state is logged as Fatal.
                    Sentry.SentrySdk.CaptureMessage("Nelze odeslat objednávku - NEPOVEDLO SE ULOŽIT", Sentry.SentryLevel.Error);
                    return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Nelze uložit objednávku!" };
                }
            }
            else
            {
                // An empty order returns an error without showing a toast or logging to Sentry, so
                // the caller must present the message.
                return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Neexistují položky objednávky!" };
            }
        }

        // Upravená funkce pro poptávky - automatické ukládání kontaktních údajů
        private async Task<ReturnValue__OK_Error> FinishInquiryAsync(UserContactModel usercontact)
        {
            // Called without a status, unlike the order path.
            ReturnValue_Property__OK_Error<OBJEDNAVKAPOPTAVKA_SEND_State> ACTIVEORDER = _globalData.GetActualOrderJSON_TOSEND();
            if (ACTIVEORDER.Result != ResultEnum__OK_Error.OK | ACTIVEORDER.OkObject == null)
            {
                _toastService.ShowToast("CHYBA", "Nelze serializovat poptávku při pokusu o odeslání");
                Sentry.SentrySdk.CaptureMessage("Nelze serializovat poptávku při pokusu o odeslání", Sentry.SentryLevel.Fatal);
                return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Nelze serializovat poptávku při pokusu o odeslání" };
            }

            // Ověření, že v poptávce je minimálně JEDNA položka
            if (ACTIVEORDER.OkObject.ProductDetails.Count > 0)
            {
                // Přidání kontaktních údajů z UserContactModel
                if (usercontact != null)
                {
                    // Contact details overwrite the company email and phone only when a contact is
                    // supplied; with null, the values already in the send state are kept.
                    ACTIVEORDER.OkObject.OBJEDNAVKAPOPTAVKA_Email_Firmy_POHODA = usercontact.Email;
                    ACTIVEORDER.OkObject.OBJEDNAVKAPOPTAVKA_Telefon_Firmy_POHODA = usercontact.Phone;
                }

                // Uložení poptávky
                var saveResult = await _storeDataService.SaveInquiryAsync(ACTIVEORDER.OkObject);
                if (saveResult.Result == ResultEnum__OK_Error.OK)
                {
                    // Kontrola nových poptávek na serveru
                    await _signalRService.CheckForPendingInquiriesAsync();

                    // Same order as for orders: clear the active inquiry, start a new virtual one,
                    // then leave for the inquiry list.
                    await ACTIVEORDER_Clear();
                    _globalData.CreateVirtualPoptavka();
                    _globalData.NavigateToUrl("/poptavky/");
                    return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.OK };
                }
                else
                {
                    // Chyba při ukládání
                    _toastService.ShowToast("CHYBA", "Nelze uložit poptávku!");
                    // The save failure is reported at Error level, and the user sees only the
                    // shorter toast text.
                    Sentry.SentrySdk.CaptureMessage("Nelze odeslat poptávku - NEPOVEDLO SE ULOŽIT", Sentry.SentryLevel.Error);
                    return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Nelze uložit poptávku!" };
                }
            }
            else
            {
                // An inquiry with no items is rejected silently apart from the returned message.
                return new ReturnValue__OK_Error { Result = ResultEnum__OK_Error.ERROR, Message = "Neexistují položky poptávky!" };
            }
        }
    }
}
