using PRITENIX.ReturnValues;
using Newtonsoft.Json;
using Sentry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Web;

namespace PRITENIX.DATA
{
    /// <summary>
    /// Keeps the customer's in-progress order, inquiry or offer in app preferences and holds
    /// finished orders and inquiries in local queue files under the tasks directory until they are
    /// sent.
    /// </summary>
    public class StoreDataService
    {

        #region "Variables"

        private readonly Paths.IPathsService _pathsService;

        private readonly GlobalData _globalData;
        private readonly IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State;

        #endregion

        #region "Constructor"

        private string FILENAME_TASKS_Orders;
        private string FILENAME_TASKS_Inquiries;
        private const string QueueReferenceJsonProperty = "r";
        private const int LoggedReferenceLimit = 20;

        /// <summary>
        /// Clears the order and inquiry data and resets the page state; with no page state only
        /// nothing is done, and the result is always OK.
        /// </summary>
        public ReturnValues.ReturnValue__OK_Error ACTIVE_ORDER_Clear()
        {

            if (_Page_ObjednavkaPoptavkaNabidka_State != null)
            {
                _globalData.ClearOrderAndInquiry();
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_datumOZ = null;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = string.Empty;
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = string.Empty;
                // The requested due date is set back to fourteen days from now.
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = DateTime.Now.AddDays(14);
                _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_List.Clear();
                _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_List.Clear();
                OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData, _Page_ObjednavkaPoptavkaNabidka_State);
            }

            return new ReturnValues.ReturnValue__OK_Error() { Result = ReturnValues.ResultEnum__OK_Error.OK, };

        }

        /// <summary>
        /// Turns a local order into a send request for the logistics state; it fails as soon as a
        /// line has no catalog number.
        /// </summary>
        private ReturnValues.ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> Convert_ObjednavkaItem_To_LOGISTIKNEW_ObjednavkaSEND(ObjednavkaItem objednavka_LOCAL)
        {
            // Vytvoření instance OBJEDNAVKAPOPTAVKA_SEND_State
            var objednavkaSEND = new HUB.OBJEDNAVKAPOPTAVKA_SEND_State();

            // Pokud Radky není null a není prázdné, naplníme ProductDetails
            if (objednavka_LOCAL.Radky != null && objednavka_LOCAL.Radky.Any())
            {
                objednavkaSEND.ProductDetails = new Dictionary<string, HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails>();

                foreach (var radek in objednavka_LOCAL.Radky)
                {
                    HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails details;
                    // A positive unit price marks an ordered line; any other line, including one
                    // with zero or no price, is sent as an offered line.
                    if ((radek.OUTPUT_POHODA_KcJedn is decimal output && output > 0))
                    {
                        details = new HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
                        {
                            OBJEDNAVKAPOPTAVKA_popis = radek.Text,
                            OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA = radek.Product_POHODA_ID,
                            OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = radek.Product_POHODA_Katalog,
                            OBJEDNAVKAPOPTAVKA_poznamka = radek.Polozka_Poznamka_Zakaznik,
                            OBJEDNAVKAPOPTAVKA_Objednat = radek.Mnozstvi,
                            OBJEDNAVKAPOPTAVKA_moje_cena = radek.OUTPUT_POHODA_KcJedn,
                            OBJEDNAVKAPOPTAVKA_pozadovana_cena = radek.Polozka_Pozadovana_Cena,
                            OBJEDNAVKAPOPTAVKA_pozadovana_sleva = radek.Polozka_Pozadovana_Sleva_Procenta,
                            OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI = radek.Jednotka
                        };
                    }
                    else
                    {
                        details = new HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
                        {
                            OBJEDNAVKAPOPTAVKA_popis = radek.Text,
                            OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA = radek.Product_POHODA_ID,
                            OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = radek.Product_POHODA_Katalog,
                            OBJEDNAVKAPOPTAVKA_poznamka = radek.Polozka_Poznamka_Zakaznik,
                            OBJEDNAVKAPOPTAVKA_Nabidnout = radek.Mnozstvi,
                            OBJEDNAVKAPOPTAVKA_prodejni_moje_cena = radek.OUTPUT_POHODA_KcJedn == null ? null : -radek.OUTPUT_POHODA_KcJedn,
                            OBJEDNAVKAPOPTAVKA_nabizena_cena = radek.Polozka_Pozadovana_Cena == null ? null : -radek.Polozka_Pozadovana_Cena,
                            OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI = radek.Jednotka

                        };

                    }

                    // The catalog number is checked after the details are built because it is the
                    // dictionary key; one missing number fails the whole conversion and nothing is
                    // queued.
                    if (string.IsNullOrWhiteSpace(radek.Product_POHODA_Katalog))
                    {
                        return new ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>()
                        {
                            Result = ResultEnum__OK_Error.ERROR,
                            Message = "Chybí číslo katalogu!",
                        };
                    }
                    var key = radek.Product_POHODA_Katalog;
                    // Lines with the same catalog number overwrite each other, so only the last
                    // one is sent.
                    objednavkaSEND.ProductDetails[key] = details;
                }
            }


            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_PowerUser_POHODA = _globalData?.ACTIVE_PowerUserItem?.PowerUserKey;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_PowerUser_Name = _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Email_PowerUser_POHODA = _globalData?.ACTIVE_CompanyItem?.POWERUSER_EMAIL;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Email_Firmy_POHODA = _globalData?.ACTIVE_CompanyItem?.Email;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_Firmy_POHODA = _globalData?.ACTIVE_CompanyItem?.POHODA_CUSTOMER_ID.ToString();

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_vytvoreno = DateTime.Now;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_poznamka = objednavka_LOCAL.USER_Poznamka;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_pozadovaneDatum = objednavka_LOCAL.USER_PozadovaneDatumSplatnosti ?? DateTime.Now;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ = objednavka_LOCAL.OZ_VyjadreniText;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni = objednavka_LOCAL.OZ_VyjadreniInterniText;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Datum_OZ = objednavka_LOCAL.OZ_DatumVyjadreni;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Jmeno_OZ = objednavka_LOCAL.OZ_Jmeno;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK = objednavka_LOCAL.LOGISTIK_VyjadreniText;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni = objednavka_LOCAL.LOGISTIK_VyjadreniInterniText;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = objednavka_LOCAL.ORDER_PuvodniPoptavkaCislo;

            // Each conversion gets a new reference, so converting the same order twice queues two
            // separate entries.
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_reference = Guid.NewGuid();
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_pohodacislo = objednavka_LOCAL.Cislo; //!!! PRO LOGISTIKA
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_stav =HUB. OrderStatus.newOrderLogistik;

            return new ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>()
            {
                Result = ResultEnum__OK_Error.OK,
                OkObject = objednavkaSEND,
            };
        }

        /// <summary>
        /// Turns an inquiry into a send request; unlike the order conversion it clears the power
        /// user fields and the comments and keeps the inquiry number as the original inquiry.
        /// </summary>
        private ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> Convert_PoptavkaItem_To_ObjednavkaSEND(PoptavkaItem poptavka)
        {
            // Vytvoření instance OBJEDNAVKAPOPTAVKA_SEND_State
            var objednavkaSEND = new HUB.OBJEDNAVKAPOPTAVKA_SEND_State();

            // Pokud Radky není null a není prázdné, naplníme ProductDetails
            if (poptavka.Radky != null && poptavka.Radky.Any())
            {
                objednavkaSEND.ProductDetails = new Dictionary<string, HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails>();

                foreach (var radek in poptavka.Radky)
                {
                    HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails details;

                    // Same split as for orders: only a positive unit price makes an ordered line.
                    if ((radek.OUTPUT_POHODA_KcJedn is decimal output && output > 0))
                    {
                        details = new HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
                        {
                            OBJEDNAVKAPOPTAVKA_popis = radek.Text,
                            OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA = radek.Product_POHODA_ID,
                            OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = radek.Product_POHODA_Katalog,
                            OBJEDNAVKAPOPTAVKA_poznamka = radek.Polozka_Poznamka_Zakaznik,
                            OBJEDNAVKAPOPTAVKA_Objednat = radek.Mnozstvi,
                            OBJEDNAVKAPOPTAVKA_moje_cena = radek.OUTPUT_POHODA_KcJedn,
                            OBJEDNAVKAPOPTAVKA_pozadovana_cena = radek.Polozka_Pozadovana_Cena,
                            OBJEDNAVKAPOPTAVKA_pozadovana_sleva = radek.Polozka_Pozadovana_Sleva_Procenta,
                            OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI = radek.Jednotka
                        };
                    }
                    else
                    {
                        details = new HUB.OBJEDNAVKAPOPTAVKA_SEND_ProductDetails
                        {
                            OBJEDNAVKAPOPTAVKA_popis = radek.Text,
                            OBJEDNAVKAPOPTAVKA_ID_Produktu_POHODA = radek.Product_POHODA_ID,
                            OBJEDNAVKAPOPTAVKA_KOD_Produktu_POHODA = radek.Product_POHODA_Katalog,
                            OBJEDNAVKAPOPTAVKA_poznamka = radek.Polozka_Poznamka_Zakaznik,
                            OBJEDNAVKAPOPTAVKA_Nabidnout = radek.Mnozstvi,
                            OBJEDNAVKAPOPTAVKA_prodejni_moje_cena = radek.OUTPUT_POHODA_KcJedn == null ? null : -radek.OUTPUT_POHODA_KcJedn,
                            OBJEDNAVKAPOPTAVKA_nabizena_cena = radek.Polozka_Pozadovana_Cena == null ? null : -radek.Polozka_Pozadovana_Cena,
                            OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZAKLADNI = radek.Jednotka
                        };
                    }

                    // One line without a catalog number fails the whole inquiry.
                    if (string.IsNullOrWhiteSpace(radek.Product_POHODA_Katalog))
                    {
                        return new ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>()
                        {
                            Result = ResultEnum__OK_Error.ERROR,
                            Message = "Chybí číslo katalogu!",
                        };
                    }
                    var key = radek.Product_POHODA_Katalog;
                    objednavkaSEND.ProductDetails[key] = details;
                }
            }


            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_PowerUser_Name = null;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_PowerUser_POHODA = null;

            // Unlike the other company fields this one is read without a null check, so it throws
            // when no active company is set.
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Email_PowerUser_POHODA = _globalData.ACTIVE_CompanyItem.POWERUSER_EMAIL;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Email_Firmy_POHODA = _globalData.ACTIVE_CompanyItem?.Email;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_ID_Firmy_POHODA = _globalData.ACTIVE_CompanyItem?.POHODA_CUSTOMER_ID.ToString();

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_vytvoreno = DateTime.Now;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_poznamka = poptavka.USER_Poznamka;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_pozadovaneDatum = poptavka.USER_PozadovaneDatumSplatnosti ?? DateTime.Now;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ = String.Empty;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni = String.Empty;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK = String.Empty;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni = String.Empty;
            objednavkaSEND.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = poptavka.Cislo;

            objednavkaSEND.OBJEDNAVKAPOPTAVKA_reference = Guid.NewGuid();

            return new ReturnValue_Property__OK_Error<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>()
            {
                Result = ResultEnum__OK_Error.OK,
                OkObject = objednavkaSEND,
            };
        }

        #endregion

        #region "Constructor"

        public StoreDataService(Paths.IPathsService pathsService, GlobalData globalData, IPage_ObjednavkaPoptavkaNabidka_State page_ObjednavkaPoptavkaNabidka_State)
        {
            this._pathsService = pathsService;
            this._globalData = globalData;
            this._Page_ObjednavkaPoptavkaNabidka_State = page_ObjednavkaPoptavkaNabidka_State;

            FILENAME_TASKS_Orders = System.IO.Path.Combine(this._pathsService.getTASKSDirectory(), "orders.json");
            FILENAME_TASKS_Inquiries = System.IO.Path.Combine(this._pathsService.getTASKSDirectory(), "inquiry.json");
        }

        /// <summary>
        /// Builds the state saved in preferences from products that are ordered or offered and have
        /// a catalog number.
        /// </summary>
        public static ReturnValues.ReturnValue_Property__OK_Error<StoreDataService.OBJEDNAVKAPOPTAVKA_State> GetActualOrderJSON(GlobalData _globalData, IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State)
        {
            try
            {
                // Neobjednaný a nenabízený produkt se v rozepracované objednávce neukládá  
                var productDetails = _globalData.Products
                    .Where(p => (p.OBJEDNAVKAPOPTAVKA_Objednat > 0 || p.OBJEDNAVKAPOPTAVKA_Nabidnout > 0)
                    && !string.IsNullOrEmpty(p.Katalog))
                    .ToDictionary(
                    p => p.Katalog,
                    p => new StoreDataService.OBJEDNAVKAPOPTAVKA_ProductDetails()
                    {
                        OBJEDNAVKAPOPTAVKA_Objednat = p.OBJEDNAVKAPOPTAVKA_Objednat,

                        OBJEDNAVKAPOPTAVKA_pozadovana_cena = p.OBJEDNAVKAPOPTAVKA_pozadovana_cena == p.MojeCena ? null : p.OBJEDNAVKAPOPTAVKA_pozadovana_cena,
                        OBJEDNAVKAPOPTAVKA_pozadovana_sleva = p.OBJEDNAVKAPOPTAVKA_pozadovana_sleva == decimal.Zero ? null : p.OBJEDNAVKAPOPTAVKA_pozadovana_sleva,

                        OBJEDNAVKAPOPTAVKA_Nabidnout = p.OBJEDNAVKAPOPTAVKA_Nabidnout,
                        OBJEDNAVKAPOPTAVKA_nabizena_cena = p.OBJEDNAVKAPOPTAVKA_nabizena_cena == decimal.Zero ? null : p.OBJEDNAVKAPOPTAVKA_nabizena_cena,

                        OBJEDNAVKAPOPTAVKA_poznamka = p.OBJEDNAVKAPOPTAVKA_Poznamka,
                        OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA = p.SELECTED_Jednotka
                    });

                var value = new StoreDataService.OBJEDNAVKAPOPTAVKA_State()
                {
                    OBJEDNAVKAPOPTAVKA_poznamka = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka,
                    OBJEDNAVKAPOPTAVKA_pozadovaneDatum = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti,

                    OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ,
                    OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni,
                    OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK,
                    OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni,
                    OBJEDNAVKAPOPTAVKA_puvodniPoptavka = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo,
                    OBJEDNAVKAPOPTAVKA_puvodniObjednavka = _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo,

                    ProductDetails = productDetails
                };

                return new ReturnValue_Property__OK_Error<StoreDataService.OBJEDNAVKAPOPTAVKA_State>()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.OK,
                    OkObject = value,
                };
            }
            catch (Exception e)
            {
                SentrySdk.CaptureException(e);

                return new ReturnValues.ReturnValue_Property__OK_Error<StoreDataService.OBJEDNAVKAPOPTAVKA_State>()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.ERROR,
                    Message = e.Message,
                };
            }
        }

        #endregion

        #region "REMOTE ADD"


        /// <summary>
        /// Converts the order, then adds it to the orders queue; a conversion error is returned
        /// before any file work.
        /// </summary>
        public async Task<ReturnValues.ReturnValue__OK_Error> SaveObjednavka_As_SEND_OrderAsync(ObjednavkaItem item)
        {
            var convertResult = Convert_ObjednavkaItem_To_LOGISTIKNEW_ObjednavkaSEND(item);
            if (convertResult.Result == ResultEnum__OK_Error.ERROR)
            {
                return new ReturnValue__OK_Error() { Result = convertResult.Result, Message = convertResult.Message, };
            }
            HUB.OBJEDNAVKAPOPTAVKA_SEND_State objednavka = convertResult.OkObject;

            try
            {
                await AppendPendingQueueItemAsync(FILENAME_TASKS_Orders, objednavka);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);

                await Log.L.MAsync("Error during OrderSave: " + e.Message);

                return new ReturnValues.ReturnValue__OK_Error()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.ERROR,
                    Message = "Error during OrderSave: " + e.Message,
                };
            }
            return new ReturnValues.ReturnValue__OK_Error()
            {
                Result = ReturnValues.ResultEnum__OK_Error.OK,
            };
        }
        /// <summary>
        /// Inquiries are converted into send requests and go to the orders queue, not the inquiries
        /// queue.
        /// </summary>
        public async Task<ReturnValues.ReturnValue__OK_Error> SavePoptavka_As_SEND_OrderAsync(PoptavkaItem item)
        {
            var convertResult = Convert_PoptavkaItem_To_ObjednavkaSEND(item);
            if (convertResult.Result == ResultEnum__OK_Error.ERROR)
            {
                return new ReturnValue__OK_Error() { Result = convertResult.Result, Message = convertResult.Message, };
            }
            HUB.OBJEDNAVKAPOPTAVKA_SEND_State objednavka = convertResult.OkObject;

            try
            {
                await AppendPendingQueueItemAsync(FILENAME_TASKS_Orders, objednavka);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);

                await Log.L.MAsync("Error during OrderSave: " + e.Message);

                return new ReturnValues.ReturnValue__OK_Error()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.ERROR,
                    Message = "Error during OrderSave: " + e.Message,
                };
            }
            return new ReturnValues.ReturnValue__OK_Error()
            {
                Result = ReturnValues.ResultEnum__OK_Error.OK,
            };
        }
        public async Task<ReturnValues.ReturnValue__OK_Error> SaveOrderAsync(HUB.OBJEDNAVKAPOPTAVKA_SEND_State order)
        {
            try
            {
                await AppendPendingQueueItemAsync(FILENAME_TASKS_Orders, order);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);

                await Log.L.MAsync("Error during OrderSave: " + e.Message);

                return new ReturnValues.ReturnValue__OK_Error()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.ERROR,
                    Message = "Error during OrderSave: " + e.Message,
                };
            }
            return new ReturnValues.ReturnValue__OK_Error()
            {
                Result = ReturnValues.ResultEnum__OK_Error.OK,
            };
        }

        /// <summary>
        /// Adds an inquiry to the inquiries queue; validation or storage errors come back as an
        /// error result.
        /// </summary>
        public async Task<ReturnValues.ReturnValue__OK_Error> SaveInquiryAsync(HUB.OBJEDNAVKAPOPTAVKA_SEND_State inquiry)
        {
            try
            {
                await AppendPendingQueueItemAsync(FILENAME_TASKS_Inquiries, inquiry);
            }
            catch (Exception e)
            {
                Sentry.SentrySdk.CaptureException(e);

                await Log.L.MAsync("Error during InquirySave: " + e.Message);

                return new ReturnValues.ReturnValue__OK_Error()
                {
                    Result = ReturnValues.ResultEnum__OK_Error.ERROR,
                    Message = "Error during InquirySave: " + e.Message,
                };
            }
            return new ReturnValues.ReturnValue__OK_Error()
            {
                Result = ReturnValues.ResultEnum__OK_Error.OK,
            };
        }


        #endregion

        #region "PRIVATE METHOD"

        private async Task<List<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>> LoadAsync(string sFile)
        {
            return await LoadPendingQueueFileAsync(sFile);
        }

        private static void SendToSentry(string message, Dictionary<string, string> additionalData = null)
        {
            try
            {
                var sentryEvent = new SentryEvent()
                {
                    Message = message,
                };

                if (additionalData != null)
                {
                    foreach (var kvp in additionalData)
                    {
                        sentryEvent.SetExtra(kvp.Key, kvp.Value);
                    }
                }

                SentrySdk.CaptureEvent(sentryEvent);
            }
            catch (Exception sentryEx)
            {
                Console.WriteLine("Chyba při odesílání do Sentry: " + sentryEx.Message);
            }
        }


        private async Task SaveOrdersAsync(List<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> orders)
        {
            await SaveAllAsync(orders, FILENAME_TASKS_Orders);
        }
        private async Task SaveInquiriesAsync(List<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> orders)
        {
            await SaveAllAsync(orders, FILENAME_TASKS_Inquiries);
        }

        private async Task SaveAllAsync(List<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> orders, string sFile)
        {
            // The file name decides the data type by exact ordinal comparison, so any path other
            // than the orders file is treated as inquiries.
            var datatype = string.Equals(sFile, FILENAME_TASKS_Orders, StringComparison.Ordinal)
                ? STOREDATA_DATATYPE.Orders
                : STOREDATA_DATATYPE.Inquiries;

            await MergePendingQueueItemsAsync(datatype, orders);
        }

        public async Task CleanupInquiriesAsync(List<Guid> validReferences)
        {
            var filePath = FILENAME_TASKS_Inquiries;

            var result = await PendingQueueFileStore.UpdateAsync<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>(
                filePath,
                DateTimeOffset.UtcNow,
                item => item.OBJEDNAVKAPOPTAVKA_vytvoreno,
                item => item.OBJEDNAVKAPOPTAVKA_reference.ToString("D"),
                QueueReferenceJsonProperty,
                items => items.RemoveAll(
                    order => order.OBJEDNAVKAPOPTAVKA_stav == HUB.OrderStatus.pohodaready
                        && !validReferences.Contains(order.OBJEDNAVKAPOPTAVKA_reference)) > 0);
            await ReportPendingQueueMaintenanceAsync(filePath, result.Maintenance);
        }

        public async Task SaveAsync<T>(STOREDATA_DATATYPE datatype, List<T> items)
        {
            // Send requests go through the merging queue store with its age and reference rules,
            // while any other type replaces the whole file as indented JSON.
            if (typeof(T) == typeof(HUB.OBJEDNAVKAPOPTAVKA_SEND_State))
            {
                var pendingItems = items.Cast<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>().ToList();
                await MergePendingQueueItemsAsync(datatype, pendingItems);
                return;
            }

            await ReplacePendingQueueFileAsync(datatype, items, Newtonsoft.Json.Formatting.Indented);
        }

        public async Task<List<T>> LoadAsync<T>(STOREDATA_DATATYPE datatype)
        {
            // Finished (HOTOVO) entries are filtered out on load, so callers never see them even
            // if they are still in the file.
            if (typeof(T) == typeof(HUB.OBJEDNAVKAPOPTAVKA_SEND_State))
            {
                var pendingItems = await LoadPendingQueueFileAsync(GetPendingQueueFile(datatype));
                return pendingItems
                    .Where(item => item.OBJEDNAVKAPOPTAVKA_stav != HUB.OrderStatus.HOTOVO)
                    .Cast<T>()
                    .ToList();
            }

            // Other types are read as a plain JSON list with no repair or expiry; a missing file
            // or a JSON null gives an empty list.
            var filePath = GetPendingQueueFile(datatype);
            if (!File.Exists(filePath))
            {
                return new List<T>();
            }

            var legacyJson = await File.ReadAllTextAsync(filePath);
            return JsonConvert.DeserializeObject<List<T>>(legacyJson) ?? new List<T>();
        }

        private string GetPendingQueueFile(STOREDATA_DATATYPE datatype)
        {
            return datatype switch
            {
                STOREDATA_DATATYPE.Orders => FILENAME_TASKS_Orders,
                STOREDATA_DATATYPE.Inquiries => FILENAME_TASKS_Inquiries,
                _ => throw new ArgumentOutOfRangeException(nameof(datatype), datatype, null)
            };
        }

        private async Task<List<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>> LoadPendingQueueFileAsync(string filePath)
        {
            var result = await PendingQueueFileStore.LoadAsync<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>(
                filePath,
                DateTimeOffset.UtcNow,
                item => item.OBJEDNAVKAPOPTAVKA_vytvoreno,
                item => item.OBJEDNAVKAPOPTAVKA_reference.ToString("D"),
                QueueReferenceJsonProperty);

            await ReportPendingQueueMaintenanceAsync(filePath, result.Maintenance);
            return result.Items;
        }

        private async Task AppendPendingQueueItemAsync(string filePath, HUB.OBJEDNAVKAPOPTAVKA_SEND_State item)
        {
            var nowUtc = DateTimeOffset.UtcNow;
            ValidateNewPendingItem(item, nowUtc);

            var result = await PendingQueueFileStore.UpdateAsync<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>(
                filePath,
                nowUtc,
                existing => existing.OBJEDNAVKAPOPTAVKA_vytvoreno,
                existing => existing.OBJEDNAVKAPOPTAVKA_reference.ToString("D"),
                QueueReferenceJsonProperty,
                items =>
                {
                    items.Add(item);
                    // Adding always counts as a change, so the file is written back.
                    return true;
                });
            await ReportPendingQueueMaintenanceAsync(filePath, result.Maintenance);
        }

        public async Task ApplyPendingSendResultAsync(
            STOREDATA_DATATYPE datatype,
            Guid reference,
            HUB.RESULT_UNIVERSAL_GUID_JSON result)
        {
            ArgumentNullException.ThrowIfNull(result);

            var filePath = GetPendingQueueFile(datatype);
            var queueResult = await PendingQueueFileStore.UpdateAsync<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>(
                filePath,
                DateTimeOffset.UtcNow,
                item => item.OBJEDNAVKAPOPTAVKA_vytvoreno,
                item => item.OBJEDNAVKAPOPTAVKA_reference.ToString("D"),
                QueueReferenceJsonProperty,
                items =>
                {
                    // Only the first entry with this reference is updated; if none is found
                    // nothing is changed and false is returned.
                    var pendingItem = items.FirstOrDefault(candidate => candidate.OBJEDNAVKAPOPTAVKA_reference == reference);
                    if (pendingItem == null)
                    {
                        // Returning false tells the store that nothing changed for this reference.
                        return false;
                    }

                    pendingItem.OBJEDNAVKAPOPTAVKA_pohodacislo = result.DocumentNumber;
                    pendingItem.OBJEDNAVKAPOPTAVKA_stav = result.Status;

                    // A finished item leaves the queue right after its document number and status
                    // are stored.
                    if (result.Status == HUB.OrderStatus.HOTOVO)
                    {
                        items.Remove(pendingItem);
                    }

                    return true;
                });
            await ReportPendingQueueMaintenanceAsync(filePath, queueResult.Maintenance);
        }

        private async Task ReplacePendingQueueFileAsync<T>(
            STOREDATA_DATATYPE datatype,
            IReadOnlyCollection<T> items,
            Newtonsoft.Json.Formatting formatting = Newtonsoft.Json.Formatting.None)
        {
            await PendingQueueFileStore.SaveAsync(GetPendingQueueFile(datatype), items, formatting);
        }

        private async Task MergePendingQueueItemsAsync(
            STOREDATA_DATATYPE datatype,
            IReadOnlyCollection<HUB.OBJEDNAVKAPOPTAVKA_SEND_State> incomingItems)
        {
            var nowUtc = DateTimeOffset.UtcNow;
            // Incoming items without a creation date or older than thirty days are dropped before
            // merging, so they never reach the file.
            var cutoffUtc = nowUtc.UtcDateTime.AddDays(-30);
            // Duplicate references in the incoming list collapse to the last one; for example
            // three items with the same reference leave only the third.
            var incomingByReference = incomingItems
                .Where(item => item.OBJEDNAVKAPOPTAVKA_vytvoreno != default)
                .Where(item => NormalizeCreatedAtUtc(item.OBJEDNAVKAPOPTAVKA_vytvoreno) >= cutoffUtc)
                .GroupBy(item => item.OBJEDNAVKAPOPTAVKA_reference)
                .ToDictionary(group => group.Key, group => group.Last());

            var filePath = GetPendingQueueFile(datatype);
            var result = await PendingQueueFileStore.UpdateAsync<HUB.OBJEDNAVKAPOPTAVKA_SEND_State>(
                filePath,
                nowUtc,
                item => item.OBJEDNAVKAPOPTAVKA_vytvoreno,
                item => item.OBJEDNAVKAPOPTAVKA_reference.ToString("D"),
                QueueReferenceJsonProperty,
                currentItems =>
                {
                    foreach (var pair in incomingByReference)
                    {
                        var currentIndex = currentItems.FindIndex(item => item.OBJEDNAVKAPOPTAVKA_reference == pair.Key);
                        // A finished (HOTOVO) item removes its queued copy and is never added, so
                        // a finished reference does not come back into the queue.
                        if (pair.Value.OBJEDNAVKAPOPTAVKA_stav == HUB.OrderStatus.HOTOVO)
                        {
                            if (currentIndex >= 0)
                            {
                                currentItems.RemoveAt(currentIndex);
                            }
                        }
                        else if (currentIndex >= 0)
                        {
                            // An existing entry is replaced in place, which keeps its position in
                            // the file order.
                            currentItems[currentIndex] = pair.Value;
                        }
                        else
                        {
                            currentItems.Add(pair.Value);
                        }
                    }

                    // Always reports a change, so the file is rewritten even when nothing in it
                    // differed.
                    return true;
                });

            await ReportPendingQueueMaintenanceAsync(filePath, result.Maintenance);
        }

        private static void ValidateNewPendingItem(
            HUB.OBJEDNAVKAPOPTAVKA_SEND_State item,
            DateTimeOffset nowUtc)
        {
            if (item.OBJEDNAVKAPOPTAVKA_vytvoreno == default)
            {
                throw new InvalidDataException("Objednávku nebo poptávku bez data vytvoření nelze uložit do lokální fronty.");
            }

            // The same thirty-day cutoff is applied when merging items, so both paths agree on
            // which entries are too old.
            if (NormalizeCreatedAtUtc(item.OBJEDNAVKAPOPTAVKA_vytvoreno) < nowUtc.UtcDateTime.AddDays(-30))
            {
                throw new InvalidDataException("Objednávku nebo poptávku starší než 30 dní nelze uložit do lokální fronty.");
            }
        }
        private async Task ReportPendingQueueMaintenanceAsync(string filePath, PendingQueueMaintenance maintenance)
        {
            if (!maintenance.HasEvents)
            {
                return;
            }

            var queueName = Path.GetFileName(filePath);
            // The log line lists at most twenty non-empty references, so a large cleanup does not
            // produce an unbounded message.
            var referencesSample = string.Join(",", maintenance.RemovedItems
                .Select(item => item.Reference)
                .Where(reference => !string.IsNullOrWhiteSpace(reference))
                .Take(LoggedReferenceLimit));
            var expired = maintenance.RemovedItems.Count(item => item.Reason == PendingQueueRemovalReason.Expired);
            var missingDate = maintenance.RemovedItems.Count(item => item.Reason == PendingQueueRemovalReason.MissingCreatedAt);
            var invalid = maintenance.RemovedItems.Count(item => item.Reason == PendingQueueRemovalReason.InvalidItem);
            var summary = $"Údržba lokální fronty {queueName}: odstraněno {maintenance.RemovedItems.Count} " +
                $"(staré {expired}, bez data {missingDate}, neplatné {invalid}), " +
                $"reference [{referencesSample}], " +
                $"karanténa {maintenance.Corruption?.QuarantineFileName ?? "-"}, " +
                $"smazané staré karantény {maintenance.DeletedOldQuarantineFiles}.";

            try
            {
                await Log.L.MAsync(summary);
            }
            catch
            {
                // Automatické opravy se nesmí nečekaně zastavit kvůli diagnostickému logu.
            }

            var additionalData = new Dictionary<string, string>
            {
                ["QueueFile"] = queueName,
                ["RemovedCount"] = maintenance.RemovedItems.Count.ToString(),
                ["ExpiredCount"] = expired.ToString(),
                ["MissingCreatedAtCount"] = missingDate.ToString(),
                ["InvalidItemCount"] = invalid.ToString(),
                ["DeletedOldQuarantineFiles"] = maintenance.DeletedOldQuarantineFiles.ToString()
            };

            // Details of the damaged source are attached only when the file was quarantined.
            if (maintenance.Corruption is { } corruption)
            {
                additionalData["QuarantineFile"] = corruption.QuarantineFileName;
                additionalData["SourceBytes"] = corruption.SourceBytes.ToString();
                additionalData["SourceSha256"] = corruption.SourceSha256;
                additionalData["ErrorType"] = corruption.ErrorType;
            }

            SendToSentry($"Lokální fronta {queueName} byla automaticky opravena.", additionalData);
        }

        private static DateTime NormalizeCreatedAtUtc(DateTime value)
        {
            return value.Kind switch
            {
                DateTimeKind.Utc => value,
                DateTimeKind.Local => value.ToUniversalTime(),
                _ => DateTime.SpecifyKind(value, DateTimeKind.Local).ToUniversalTime()
            };
        }

        /// <summary>
        /// Returns the path of the transport V2 operation ledger file.
        /// </summary>
        internal string GetTransportV2OperationLedgerPath()
        {
            return System.IO.Path.Combine(_pathsService.getTASKSDirectory(), "transport-v2-operations.json");
        }

        #endregion

        #region "SAVE DURATION STATE DATA IN preferences"


        /// <summary>
        /// Short JSON names keep the saved preference text small; changing them makes already saved
        /// states load without those values.
        /// </summary>
        public class OBJEDNAVKAPOPTAVKA_State
        {
            [JsonProperty("n", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_poznamka { get; set; }

            [JsonProperty("d", DefaultValueHandling = DefaultValueHandling.Include)]
            public DateTime OBJEDNAVKAPOPTAVKA_pozadovaneDatum { get; set; }

            [JsonProperty("p")]
            public Dictionary<string, OBJEDNAVKAPOPTAVKA_ProductDetails> ProductDetails { get; set; }

            [JsonProperty("y", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ { get; set; }

            [JsonProperty("w", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK { get; set; }


            [JsonProperty("a", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni { get; set; }

            [JsonProperty("b", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni { get; set; }

            [JsonProperty("z", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_puvodniPoptavka { get; set; }

            [JsonProperty("x", DefaultValueHandling = DefaultValueHandling.Include)]
            public string OBJEDNAVKAPOPTAVKA_puvodniObjednavka { get; set; }

        }

        /// <summary>
        /// The names here are separate from the outer state, so "p" and "n" are reused without a
        /// clash.
        /// </summary>
        public class OBJEDNAVKAPOPTAVKA_ProductDetails
        {
            [JsonProperty("o", DefaultValueHandling = DefaultValueHandling.Include)]
            public int OBJEDNAVKAPOPTAVKA_Objednat { get; set; }

            [JsonProperty("c")]
            public decimal? OBJEDNAVKAPOPTAVKA_pozadovana_cena { get; set; }

            [JsonProperty("s")]
            public decimal? OBJEDNAVKAPOPTAVKA_pozadovana_sleva { get; set; }


            // Důležité: Nabízené hodnoty
            [JsonProperty("i", DefaultValueHandling = DefaultValueHandling.Include)]
            public int OBJEDNAVKAPOPTAVKA_Nabidnout { get; set; }

            [JsonProperty("p")]
            public decimal? OBJEDNAVKAPOPTAVKA_nabizena_cena { get; set; }


            [JsonProperty("n")]
            public string? OBJEDNAVKAPOPTAVKA_poznamka { get; set; }

            [JsonProperty("b")]
            public string? OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA { get; set; }


        }



        /// <summary>
        /// Saving happens only while saving is enabled, so loading a state does not trigger a save
        /// of a half-restored state.
        /// </summary>
        public static void OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(GlobalData _globalData, IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State)
        {

            if (_globalData.IsOrderInquiryOfferSaveEnabled)
            {
                var result = StoreDataService.GetActualOrderJSON(_globalData, _Page_ObjednavkaPoptavkaNabidka_State);
                // The null check comes after Result is read, so a null result would throw before
                // it is reached.
                if (result.Result == ResultEnum__OK_Error.ERROR || result == null)
                {
                    return;
                }

                var state = JsonConvert.SerializeObject(result.OkObject);
                Microsoft.Maui.Storage.Preferences.Set("demand_state", state);
            }
            else
            {
                PRITENIX.Log.L.xM("neuloženo: Vypnuté ukládání objednávky");
            }
        }

        /// <summary>
        /// Restores the saved state into the page and the products; a state that cannot be parsed
        /// is ignored.
        /// </summary>
        public static void OBJEDNAVKAPOPTAVKA_LoadState(GlobalData _globalData, IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State)
        {

            if (Microsoft.Maui.Storage.Preferences.ContainsKey("demand_state"))
            {
                string state = Microsoft.Maui.Storage.Preferences.Get("demand_state", string.Empty);

                StoreDataService.OBJEDNAVKAPOPTAVKA_State value = null;
                try
                {
                    value = JsonConvert.DeserializeObject<StoreDataService.OBJEDNAVKAPOPTAVKA_State>(state);
                }
                catch
                {

                }


                if (value != null)
                {
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_poznamka = value.OBJEDNAVKAPOPTAVKA_poznamka;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = value.OBJEDNAVKAPOPTAVKA_pozadovaneDatum;

                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZ = value.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ ?? string.Empty;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = value.OBJEDNAVKAPOPTAVKA_Vyjadreni_OZ_Interni ?? string.Empty;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = value.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK ?? string.Empty;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = value.OBJEDNAVKAPOPTAVKA_Vyjadreni_LOGISTIK_Interni ?? string.Empty;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo = value.OBJEDNAVKAPOPTAVKA_puvodniPoptavka ?? string.Empty;
                    _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo = value.OBJEDNAVKAPOPTAVKA_puvodniObjednavka ?? string.Empty;

                    // Saving is off while products are changed, so each change does not write back
                    // a half-filled state.
                    _globalData.IsOrderInquiryOfferSaveEnabled = false;

                    try
                    {
                        foreach (var product in _globalData.Products)
                        {
                            // A product whose catalog number is not in the saved state keeps its
                            // current values.
                            if (product.Katalog != null && value.ProductDetails.ContainsKey(product.Katalog))
                            {
                                var details = value.ProductDetails[product.Katalog];

                                // The saved unit is used only if the product still offers it.
                                if (product.AlternativniJednotky.Contains(details.OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA))
                                {
                                    product.SELECTED_Jednotka = details.OBJEDNAVKAPOPTAVKA_JEDNOTKA_ZVOLENA;
                                }

                                product.OBJEDNAVKAPOPTAVKA_Objednat = details.OBJEDNAVKAPOPTAVKA_Objednat;

                                // Requested price and discount are restored only for ordered
                                // quantities.
                                if (product.OBJEDNAVKAPOPTAVKA_Objednat > 0)
                                {
                                    if (details.OBJEDNAVKAPOPTAVKA_pozadovana_cena.HasValue)
                                    {
                                        // Ověř, zda je hodnota jiná než aktuální
                                        if (product.OBJEDNAVKAPOPTAVKA_pozadovana_cena != details.OBJEDNAVKAPOPTAVKA_pozadovana_cena.Value)
                                        {
                                            product.OBJEDNAVKAPOPTAVKA_pozadovana_cena = details.OBJEDNAVKAPOPTAVKA_pozadovana_cena.Value;
                                            // A requested price that differs from the current one
                                            // turns on the inquiry for the product.
                                            product.OBJEDNAVKAPOPTAVKA_povolit_poptavku = true;
                                        }
                                    }


                                    product.OBJEDNAVKAPOPTAVKA_pozadovana_sleva = details.OBJEDNAVKAPOPTAVKA_pozadovana_sleva ?? 0.0M;
                                }



                                // Naplnění nabídkových hodnot
                                product.OBJEDNAVKAPOPTAVKA_Nabidnout = details.OBJEDNAVKAPOPTAVKA_Nabidnout;

                                if (details.OBJEDNAVKAPOPTAVKA_nabizena_cena.HasValue)
                                {
                                    // Ověř, zda je hodnota jiná než aktuální
                                    if (product.OBJEDNAVKAPOPTAVKA_nabizena_cena != details.OBJEDNAVKAPOPTAVKA_nabizena_cena)
                                    {
                                        product.OBJEDNAVKAPOPTAVKA_nabizena_cena = details.OBJEDNAVKAPOPTAVKA_nabizena_cena.Value;
                                        product.OBJEDNAVKAPOPTAVKA_povolit_poptavku = true;
                                    }
                                }

                                product.OBJEDNAVKAPOPTAVKA_Poznamka = details.OBJEDNAVKAPOPTAVKA_poznamka ?? string.Empty;

                                // Bits 29 and 28 follow whether the product is ordered and
                                // offered.
                                product.BitFilterUnlimited.Set(29, product.OBJEDNAVKAPOPTAVKA_Objednat > 0);
                                product.BitFilterUnlimited.Set(28, product.OBJEDNAVKAPOPTAVKA_Nabidnout > 0);




                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Saving is turned back on even when restoring a product throws.
                        _globalData.IsOrderInquiryOfferSaveEnabled = true;
                    }

                    U.LOCAL_OBJEDNAVKAPOPTAVKA_Count__UPDATE(_globalData, _Page_ObjednavkaPoptavkaNabidka_State);

                }
            }

            // Saving ends up enabled on every path, including when there is no saved state.
            _globalData.IsOrderInquiryOfferSaveEnabled = true;

        }







        #endregion


    }
}
