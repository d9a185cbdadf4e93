/*
 * Turns one CompanyItemJSON record into a company object for display and sorting. Scalar fields
 * are copied with null text replaced by an empty string and null counters by zero. Each order,
 * inquiry and invoice entry is wrapped into ObjednavkaItem, PoptavkaItem or FakturaItem objects
 * held in observable collections. Orders and inquiries are built with the caller's GlobalData, and
 * after each list loads, a virtual-exists flag on that GlobalData is cleared when the loaded count
 * differs from the count it stored earlier. The price list is kept only when the caller passes
 * StorePrices.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Dynamic;
using System.Net.Http.Json;

namespace PRITENIX.DATA;

public class CompanyItem : INotifyPropertyChanged
{
    // Collections for faktura, objednavky, and poptavky
    public ObservableCollection<FakturaItem> Faktury { get; set; } = new ObservableCollection<FakturaItem>();
    public ObservableCollection<ObjednavkaItem> Objednavky { get; set; } = new ObservableCollection<ObjednavkaItem>();
    public ObservableCollection<PoptavkaItem> Poptavky { get; set; } = new ObservableCollection<PoptavkaItem>();

    // Constructor, Properties, and PropertyChanged implementation
    
        public CompanyItem(CompanyItemJSON item, bool StorePrices, GlobalData globaldata)
        {
            // Each text field falls back to an empty string when the JSON value is null, so every
            // string property assigned in this constructor is non-null after construction.
            IC = item.OUTPUT_POHODA_ICO ?? "";
            Email = item.OUTPUT_POHODA_Email ?? "";
            Firma = item.OUTPUT_POHODA_Firma ?? "";
            Jmeno = item.OUTPUT_POHODA_Jmeno ?? "";
            Ulice = item.OUTPUT_POHODA_Ulice ?? "";
            Obec = item.OUTPUT_POHODA_Obec ?? "";
            PSC = item.OUTPUT_POHODA_PSC ?? "";
            DIC = item.OUTPUT_POHODA_DIC ?? "";
            Telefon = item.OUTPUT_POHODA_Tel ?? "";
            Telefon_2 = item.OUTPUT_POHODA_Tel2 ?? "";
            Telefon_GSM = item.OUTPUT_POHODA_GSM ?? "";
            KomiseText = item.OUTPUT_POHODA_VPrPLKomText ?? "";
            VydejkyText = item.OUTPUT_POHODA_VPrPLVydText ?? "";
            PokusyText = item.OUTPUT_POHODA_VPrPLPokusyText ?? "";
            IndiPodm = item.OUTPUT_POHODA_VPrPLIndiPodm ?? "";
            POWERUSER_EXTID= item.OUTPUT_POHODA_POWERUSER_EXTID ?? "";
            POWERUSER_NAME = item.OUTPUT_POHODA_POWERUSER_NAME ?? "";
            POWERUSER_EMAIL = item.OUTPUT_POHODA_POWERUSER_EMAIL ?? "";
            POWERUSER_PHONE = item.OUTPUT_POHODA_POWERUSER_PHONE ?? "";
            // Copied without a fallback, so a missing last-activity date stays null.
            DatumPosledniAktivity = item.OUTPUT_POHODA_DatumPosledniAktivity ;
            POWERUSER_KEY = item.OUTPUT_POHODA_POWERUSER_KEY ?? "";
            USER_KEY = item.OUTPUT_POHODA_USER_KEY ?? "";
            COMPANY_KEY = item.OUTPUT_POHODA_COMPANY_KEY ?? "";
            // Access is enabled only for the exact string "1"; null, empty, " 1" or any other
            // value gives false.
            IsUserAceessEnabled = (item.OUTPUT_POHODA_IsForUser ?? "") =="1";

            // Missing pending counters become 0, so code reading them needs no null checks.
            OBJ_OZ_TODO = item.OUTPUT_POHODA_OBJ_OZ_TODO ?? 0;
            OUTPUT_POHODA_OBJ_LOGA_TODO = item.OUTPUT_POHODA_OBJ_LOGA_TODO ?? 0;
            OUTPUT_POHODA_OBJ_LOGB_TODO = item.OUTPUT_POHODA_OBJ_LOGB_TODO ?? 0;
            OUTPUT_POHODA_OBJ_LOGC_TODO = item.OUTPUT_POHODA_OBJ_LOGC_TODO ?? 0;

            // These earliest-pending dates stay nullable, and a null here means that kind has no
            // pending date; SortKey_TodoEarliestDate skips nulls.
            OUTPUT_POHODA_OBJ_OZ_FIRST = item.OUTPUT_POHODA_OZJ_OZ_MINDATE;
            OUTPUT_POHODA_OBJ_LA_FIRST = item.OUTPUT_POHODA_OZJ_LOGA_MINDATE;
            OUTPUT_POHODA_OBJ_LB_FIRST = item.OUTPUT_POHODA_OZJ_LOGB_MINDATE;
            OUTPUT_POHODA_OBJ_LC_FIRST = item.OUTPUT_POHODA_OZJ_LOGC_MINDATE;

            OUTPUT_POHODA_POP_ZAKAZNIK_TODO = item.OUTPUT_POHODA_POP_ZAKAZNIK_TODO ?? 0;
            OUTPUT_POHODA_POP_OZ_TODO = item.OUTPUT_POHODA_POP_OZ_TODO ?? 0;

            OUTPUT_POHODA_POP_OZ_FIRST = item.OUTPUT_POHODA_POP_OZ_MINDATE;
            OUTPUT_POHODA_POP_ZAK_FIRST = item.OUTPUT_POHODA_POP_ZAKAZNIK_MINDATE;

            POHODA_CUSTOMER_ID = item.OUTPUT_POHODA_CUSTOMER_ID;
            key_zastupce = item.key_zastupce ?? "";

            // A missing priority becomes 0.
            Priority = item.Priority ?? 0;
            // Initialize Orders
            if (item.OUTPUT_POHODA_Orders != null)
            {
                // Every order gets the same GlobalData instance that is also checked just below.
                foreach (var orderJson in item.OUTPUT_POHODA_Orders)
                {
                    var order = new ObjednavkaItem(orderJson, globaldata);

                    Objednavky.Add(order);
                }
                // The check runs only while the flag is set and only when the order list is
                // present, so a null list leaves the flag untouched. Example:
                // PreviousObjednavkaCount is 5 and 6 orders are loaded, so the flag becomes false;
                // with exactly 5 it stays true.
                if (globaldata.ObjednavkaVirtualExists)
                {
                    if (globaldata.PreviousObjednavkaCount != Objednavky.Count())
                    {
                        globaldata.ObjednavkaVirtualExists = false;
                    }
                }

            }

            // Initialize Poptavky
            if (item.OUTPUT_POHODA_Inquiries != null)
            {
                foreach (var poptavkaJson in item.OUTPUT_POHODA_Inquiries)
                {
                    var poptavka = new PoptavkaItem(poptavkaJson, globaldata);

                    Poptavky.Add(poptavka);
                }
                // Same rule as for orders: with PreviousPoptavkaCount 3 and 2 inquiries loaded,
                // PoptavkaVirtualExists is cleared; a null inquiry list skips the check.
                if (globaldata.PoptavkaVirtualExists)
                {
                    if (globaldata.PreviousPoptavkaCount != Poptavky.Count())
                    {
                        globaldata.PoptavkaVirtualExists = false;
                    }
                }
            }

            // Initialize Fakturas
            if (item.OUTPUT_POHODA_Invoices != null)
            {
                foreach (var fakturaJson in item.OUTPUT_POHODA_Invoices)
                {
                    // Invoices are built from their JSON alone and do not receive GlobalData.
                    var faktura = new FakturaItem(fakturaJson);
                    Faktury.Add(faktura);
                }
            }
            // When StorePrices is false, OUTPUT_POHODA_Prices keeps its default of null.
            if (StorePrices)
            {
                this.OUTPUT_POHODA_Prices = item.OUTPUT_POHODA_Prices;
            }
        }

        public int POHODA_CUSTOMER_ID{ get; set; }
        public string IC { get; set; }
        public string Telefon { get; set; }
        public string Telefon_2 { get; set; }
        public string Telefon_GSM { get; set; }
        public string Email { get; set; }
        public string Firma { get; set; }
        public string Jmeno { get; set; }
        public string Ulice { get; set; }
        public string Obec { get; set; }
        public string PSC { get; set; }
        public string DIC { get; set; }
        public string KomiseText { get; set; }
        public string VydejkyText { get; set; }
        public string PokusyText { get; set; }
        public string IndiPodm { get; set; }
        public string key_zastupce { get; set; }
        public int Priority { get; set; }
        public string POWERUSER_EXTID { get; set; }
        public string POWERUSER_NAME { get; set; }
        public string POWERUSER_EMAIL { get; set; }
        public string POWERUSER_PHONE { get; set; }
        public string POWERUSER_KEY { get; set; }
        public string USER_KEY { get; set; }
        public string COMPANY_KEY { get; set; }

        public int OBJ_OZ_TODO { get; set; }
        public int OUTPUT_POHODA_OBJ_LOGA_TODO { get; set; }
        public int OUTPUT_POHODA_OBJ_LOGB_TODO { get; set; }
        public int OUTPUT_POHODA_OBJ_LOGC_TODO { get; set; }
        public int OUTPUT_POHODA_POP_ZAKAZNIK_TODO { get; set; }
        public int OUTPUT_POHODA_POP_OZ_TODO { get; set; }
        public DateTime? OUTPUT_POHODA_OBJ_OZ_FIRST { get; set; }
        public DateTime? OUTPUT_POHODA_OBJ_LA_FIRST { get; set; }
        public DateTime? OUTPUT_POHODA_OBJ_LB_FIRST { get; set; }
        public DateTime? OUTPUT_POHODA_OBJ_LC_FIRST { get; set; }
        public DateTime? OUTPUT_POHODA_POP_OZ_FIRST { get; set; }
        public DateTime? OUTPUT_POHODA_POP_ZAK_FIRST { get; set; }

        [Browsable(false)]                 // keep it out of any auto-generated columns
        public DateTime SortKey_TodoEarliestDate
        {
            get
            {
                // Null dates are dropped and the rest cut to midnight with .Date, so two dates on
                // the same day tie. If all six are null, DefaultIfEmpty yields
                // DateTime.MaxValue.Date, which puts companies with nothing pending last in an
                // ascending sort.
                return new[] { OUTPUT_POHODA_OBJ_OZ_FIRST, OUTPUT_POHODA_OBJ_LA_FIRST, OUTPUT_POHODA_OBJ_LB_FIRST, OUTPUT_POHODA_OBJ_LC_FIRST, OUTPUT_POHODA_POP_OZ_FIRST, OUTPUT_POHODA_POP_ZAK_FIRST }
                     .Where(d => d.HasValue).Select(d => d.Value.Date).DefaultIfEmpty(DateTime.MaxValue.Date).Min();
            }
        }
        public DateTime? DatumPosledniAktivity { get; set; }

        public bool IsUserAceessEnabled { get; set; }

        /// <summary>
        /// Null unless the constructor was called with StorePrices set.
        /// </summary>
        public List<CenyItemJSON>? OUTPUT_POHODA_Prices { get; set; }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; when no handler is attached the
        /// null-conditional call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
}
