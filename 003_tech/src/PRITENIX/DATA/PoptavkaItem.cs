/*
 * Converts a PoptavkaItemJSON into a request model that UI bindings can observe. The constructor
 * copies text fields with null turned into "", reads dates through U.GetDateTimeOrNull, and parses
 * the two numeric status strings into the OZ_Stav and Customer_Stav enums. From those two statuses
 * it derives the overall StavPoptavky_GLOBAL, except when Cislo is "Nová". Each JSON row becomes a
 * PoptavkaRadekItem built with the shared globaldata. The setters of StavPoptavky_GLOBAL, OZ_Jmeno
 * and the two OZ texts raise PropertyChanged only when the value actually changes.
 */
using PRITENIX.DATA;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRITENIX.DATA
{
    public class PoptavkaItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor overwrites both defaults with the parsed statuses. A blank or unknown
        /// code falls back to these same values.
        /// </summary>
        public Customer_Stav USER_StavVyjadreni { get; set; } = Customer_Stav.ZAK_bez_vyjadreni;
        public OZ_Stav OZ_StavVyjadreni { get; set; } = OZ_Stav.K_Vyjadreni;

        private string _OZ_VyjadreniText;
        private string _OZ_VyjadreniInterniText;

        public List<PoptavkaRadekItem> Radky { get; set; } = new List<PoptavkaRadekItem>();

        public PoptavkaItem(PoptavkaItemJSON poptavkaItemJSON, GlobalData globaldata)
        {


            Cislo = poptavkaItemJSON.OUTPUT_POHODA_Cislo ?? string.Empty;
            POHODA_POPTAVKA_ID = poptavkaItemJSON.OUTPUT_POHODA_POPTAVKA_ID;

            DatumVytvoreni = U.GetDateTimeOrNull(poptavkaItemJSON.OUTPUT_POHODA_Datum);
            USER_Poznamka = poptavkaItemJSON.OUTPUT_POHODA_VPrPLPopPPozn ?? string.Empty;
            USER_PozadovaneDatumSplatnosti = U.GetDateTimeOrNull(poptavkaItemJSON.OUTPUT_POHODA_VPrPLPOPPozadSpl);
            USER_StavVyjadreni = GetCustomerStavFromString(poptavkaItemJSON.OUTPUT_POHODA_RefVPrPLPOPZaSch);
            USER_DatumRozhodnutí = U.GetDateTimeOrNull(poptavkaItemJSON.OUTPUT_POHODA_VPrPLPOPZaDatVyj);

            OZ_VyjadreniText = poptavkaItemJSON.OUTPUT_POHODA_VPrPLPOPOZTexVyj ?? string.Empty;
            OZ_StavVyjadreni = GetOZStavFromString(poptavkaItemJSON.OUTPUT_POHODA_RefVPrPLPOPOZsch);
            OZ_DatumVyjadreni = U.GetDateTimeOrNull(poptavkaItemJSON.OUTPUT_POHODA_VPrPLPOPOZDatVyj);
            // This writes the backing field directly and skips the setter's change event. No
            // handler can be attached while the constructor runs, so nothing observes the
            // difference.
            _OZ_VyjadreniInterniText = poptavkaItemJSON.OUTPUT_POHODA_OZ_Komentar_Neverejny ?? string.Empty;

            OZ_Jmeno = poptavkaItemJSON.OUTPUT_POHODA_VPrPLObjPotvrOZj ?? string.Empty;

            // A request numbered "Nová" gets the processing state; every other number gets the
            // state derived from the two statuses.
            if (Cislo != "Nová")
            {
                this.StavPoptavky_GLOBAL = GetStav_GLOBAL(OZ_StavVyjadreni, USER_StavVyjadreni);
            }
            else
            {
                this.StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.processing;
            }
            // The TotalTax value is copied as is, with no null handling.
            HodnotaSDPH = poptavkaItemJSON.OUTPUT_POHODA_TotalTax;


            // A null row list leaves Radky as the empty list created by its initializer.
            if (poptavkaItemJSON.OUTPUT_POHODA_Radky != null)
            {
                foreach (var radek in poptavkaItemJSON.OUTPUT_POHODA_Radky)
                {
                    PoptavkaRadekItem radekItem = new PoptavkaRadekItem(radek, globaldata);
                    Radky.Add(radekItem);
                }
            }
        }

        public string Cislo { get; set; }
        public decimal HodnotaSDPH { get; set; }
        public DateTime? DatumVytvoreni { get; set; }
        public string POHODA_POPTAVKA_ID { get; set; }
        public DateTime? USER_PozadovaneDatumSplatnosti { get; set; }
        public string USER_Poznamka { get; set; }
        public DateTime? USER_DatumRozhodnutí { get; set; }

        public DateTime? OZ_DatumVyjadreni { get; set; }

        /// <summary>
        /// This default is replaced during construction by one of the two branches above.
        /// </summary>
        private StavPoptavky_GLOBAL _StavPoptavky_GLOBAL = StavPoptavky_GLOBAL.OZ_nova_ceka_na_vyjadreni;
        public StavPoptavky_GLOBAL StavPoptavky_GLOBAL
        {
            get => _StavPoptavky_GLOBAL;
            set
            {
                if (_StavPoptavky_GLOBAL != value)
                {
                    _StavPoptavky_GLOBAL = value;
                    // CallerMemberName fills in "StavPoptavky_GLOBAL" as the property name, so
                    // bindings on this property refresh.
                    OnPropertyChanged();
                }
            }
        }

        private string _OZ_Jmeno = string.Empty;
        public string OZ_Jmeno
        {
            get => _OZ_Jmeno;
            set
            {
                if (_OZ_Jmeno != value)
                {
                    _OZ_Jmeno = value;
                    OnPropertyChanged();
                }
            }
        }


        /// <summary>
        /// The constructor sets neither search string, so both stay null until other code assigns
        /// them.
        /// </summary>
        public string NormalizedSearchDefault { get; set; }
        public string NormalizedSearchCustom { get; set; }


        public string OZ_VyjadreniText
        {
            get => _OZ_VyjadreniText;
            set
            {
                if (_OZ_VyjadreniText != value)
                {
                    _OZ_VyjadreniText = value;
                    OnPropertyChanged();
                }
            }
        }

        public string OZ_VyjadreniInterniText
        {
            get => _OZ_VyjadreniInterniText;
            set
            {
                if (_OZ_VyjadreniInterniText != value)
                {
                    _OZ_VyjadreniInterniText = value;
                    OnPropertyChanged();
                }
            }
        }



        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The OZ status decides first; the customer status matters only once OZ has approved.
        /// Example: (Schvaleno, Zamitnuta) -&gt; ZAK_Odmitnuto, and (K_Vyjadreni, anything) -&gt;
        /// OZ_nova_ceka_na_vyjadreni.
        /// </summary>
        public static StavPoptavky_GLOBAL GetStav_GLOBAL(OZ_Stav _OZ_Stav, Customer_Stav _Customer_Stav)
        {
            switch (_OZ_Stav)
            {
                case OZ_Stav.K_Vyjadreni: return StavPoptavky_GLOBAL.OZ_nova_ceka_na_vyjadreni;

                case OZ_Stav.Schvaleno:
                    {
                        switch (_Customer_Stav)
                        {
                            case Customer_Stav.ZAK_bez_vyjadreni: return StavPoptavky_GLOBAL.ZAK_ceka_na_rozhodnuti;
                            case Customer_Stav.Schvaleno: return StavPoptavky_GLOBAL.ZAK_Objednano;
                            case Customer_Stav.Zamitnuta: return StavPoptavky_GLOBAL.ZAK_Odmitnuto;
                        }
                        // A customer status with no case above leaves the inner switch here and
                        // reaches the final return.
                        break;
                    }

                case OZ_Stav.Zamitnuta: return StavPoptavky_GLOBAL.OZ_Odmitnuta;

                default: return StavPoptavky_GLOBAL.nepodporovany;
            }
            return StavPoptavky_GLOBAL.nepodporovany;
        }



        /// <summary>
        /// The input must parse as an int that is a defined OZ_Stav value. Example: a defined code
        /// such as "2" maps to that member, while "abc", an undefined number or blank input gives
        /// K_Vyjadreni.
        /// </summary>
        public static OZ_Stav GetOZStavFromString(string vstup)
        {
            if (string.IsNullOrWhiteSpace(vstup)) return OZ_Stav.K_Vyjadreni;
            return int.TryParse(vstup, out int i) && Enum.IsDefined(typeof(OZ_Stav), i)
                ? (OZ_Stav)i
                : OZ_Stav.K_Vyjadreni;
        }

        /// <summary>
        /// This follows the same parsing rule as GetOZStavFromString, with ZAK_bez_vyjadreni as the
        /// fallback for blank, non-numeric or undefined input.
        /// </summary>
        public static Customer_Stav GetCustomerStavFromString(string vstup)
        {
            if (string.IsNullOrWhiteSpace(vstup)) return Customer_Stav.ZAK_bez_vyjadreni;
            return int.TryParse(vstup, out int i) && Enum.IsDefined(typeof(Customer_Stav), i)
                ? (Customer_Stav)i
                : Customer_Stav.ZAK_bez_vyjadreni;
        }
    }
}
