/*
 * Builds an order object from ObjednavkaItemJSON. It copies fields, parses two numeric status
 * strings into OZ_Stav and LOGISTIK_Stav, derives StavObjednavky_GLOBAL from the send date, a
 * completed flag and those two statuses, and wraps each row into ObjednavkaRadekItem with the
 * shared GlobalData. The comment-text, name and global-state properties raise PropertyChanged only
 * when the value changes; the rest are auto-properties. The global state is computed once in the
 * constructor, so later changes to the two statuses do not update it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace PRITENIX.DATA;

public class ObjednavkaItem : INotifyPropertyChanged
{
    /// <summary>
    /// The backing fields start as null, and the constructor gives each a non-null value through
    /// its setter.
    /// </summary>
    private string _OZ_VyjadreniText;
    private string _OZ_VyjadreniInterniText;
    private string _LOGISTIK_VyjadreniText;
    private string _LOGISTIK_VyjadreniInterniText;

    public ObjednavkaItem(ObjednavkaItemJSON objednavkaItemJSON, GlobalData globaldata)
    {
        Cislo = objednavkaItemJSON.OUTPUT_POHODA_Cislo ?? string.Empty;
        POHODA_OBJEDNAVKA_ID = objednavkaItemJSON.OUTPUT_POHODA_OBJEDNAVKA_ID ;

        HodnotaSDPH = (decimal)objednavkaItemJSON.OUTPUT_POHODA_TotalTax;
        OUTPUT_POHODA_KcJedn = objednavkaItemJSON.OUTPUT_POHODA_KcJedn;
        DatumVytvoreni = U.GetDateTimeOrNull(objednavkaItemJSON.OUTPUT_POHODA_Datum);

        OZ_DatumVyjadreni = U.GetDateTimeOrNull(objednavkaItemJSON.OUTPUT_POHODA_VPrPLOBJDatVyjOZ);

        // Assigned through the notifying setter; no handler can be attached yet during
        // construction, so no event is delivered.
        OZ_VyjadreniText = objednavkaItemJSON.OUTPUT_POHODA_VPrPLOBJTexVyOZ ?? string.Empty;
        OZ_Jmeno = objednavkaItemJSON.OUTPUT_POHODA_VPrPLObjPotvrOZj ?? string.Empty;

        // Both statuses, DatumOdeslani and the completed flag must be set before the global state
        // is derived at the end of this block, because that derivation reads them.
        OZ_StavVyjadreni = GetOZStavFromString(objednavkaItemJSON.OUTPUT_POHODA_RefVPrPLOBJPoOZs);
        LOGISTIK_StavVyjadreni = GetLOGISTIKStavFromString(objednavkaItemJSON.OUTPUT_POHODA_LOGISTIK_STAV);  

        LOGISTIK_VyjadreniText = objednavkaItemJSON.OUTPUT_POHODA_LOGISTIK_VYJADRENI ?? string.Empty;
        OZ_VyjadreniInterniText  = objednavkaItemJSON.OUTPUT_POHODA_OZ_Komentar_Neverejny ?? string.Empty;
        LOGISTIK_VyjadreniInterniText  =  objednavkaItemJSON.OUTPUT_POHODA_LO_Komentar_Neverejny ?? string.Empty;
        LOGISTIK_DatumVyjadreni = U.GetDateTimeOrNull(objednavkaItemJSON.OUTPUT_POHODA_LOGISTIK_DATUM);

        USER_Poznamka = objednavkaItemJSON.OUTPUT_POHODA_VPrPLObjPPozn ?? string.Empty;
        ORDER_PuvodniPoptavkaCislo  = objednavkaItemJSON.OUTPUT_POHODA_VPrPLObjPzPopt ?? string.Empty;
        DatumOdeslani = U.GetDateTimeOrNull(objednavkaItemJSON.OUTPUT_POHODA_VPrPLObjTermOd);
        // Completed only for the exact string "1"; any other value, including null, counts as not
        // completed.
        bool bPOHODA_Vyrizeno = objednavkaItemJSON.OUTPUT_POHODA_VPrPLObjPVyriz == "1";
        USER_PozadovaneDatumSplatnosti = U.GetDateTimeOrNull(objednavkaItemJSON.OUTPUT_POHODA_VPrPLOBJPozadSpl);

        // Set state based on values

        StavObjednavky_GLOBAL = GetStavObjednavky_GLOBAL(DatumOdeslani, bPOHODA_Vyrizeno, OZ_StavVyjadreni,  LOGISTIK_StavVyjadreni);


        // Populate Radky
        if (objednavkaItemJSON.OUTPUT_POHODA_Radky != null)
        {
            // Rows are added only when the JSON list is present; otherwise Radky stays the empty
            // list from its initializer.
            foreach (var orderRadekItemJSON in objednavkaItemJSON.OUTPUT_POHODA_Radky)
            {
                var orderRadek = new ObjednavkaRadekItem(orderRadekItemJSON, globaldata);
                Radky.Add(orderRadek);
            }
        }
    }
    

    public string Cislo { get; set; }

    public decimal HodnotaSDPH { get; set; }   // Celkem s DPH/ TotalTax
    public decimal OUTPUT_POHODA_KcJedn { get; set; }
    public DateTime? DatumVytvoreni { get; set; }

    public string POHODA_OBJEDNAVKA_ID { get; set; }

    public DateTime? USER_PozadovaneDatumSplatnosti { get; set; }
    public string USER_Poznamka { get; set; }      
    public string ORDER_PuvodniPoptavkaCislo { get; set; }

    /// <summary>
    /// KDYZ JE TO PRAZDNE, TAK OBJEDNAVKA NENI ODESLANA
    /// </summary>
    public DateTime? DatumOdeslani { get; set; }
    /// <summary>
    /// The constructor does not set this, so it stays null.
    /// </summary>
    public DateTime? DatumPripraveno { get; set; }
    /// <summary>
    /// This initial value is overwritten by the constructor's call to GetStavObjednavky_GLOBAL.
    /// </summary>
    private StavObjednavky_GLOBAL _StavObjednavky_GLOBAL = StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ;

    public StavObjednavky_GLOBAL StavObjednavky_GLOBAL
    {
        get => _StavObjednavky_GLOBAL;
        set
        {
            // The event fires only on a real change, so setting the same value again notifies
            // nobody.
            if (_StavObjednavky_GLOBAL != value)
            {
                _StavObjednavky_GLOBAL = value;
                OnPropertyChanged(nameof(StavObjednavky_GLOBAL));
            }
        }
    }
    
    /// <summary>
    /// Defaults to K_Vyjadreni; the constructor replaces it with the parsed value.
    /// </summary>
    public OZ_Stav OZ_StavVyjadreni { get; set; } = OZ_Stav.K_Vyjadreni;
    public DateTime? OZ_DatumVyjadreni { get; set; }
    public string OZ_VyjadreniText
    {
        get => _OZ_VyjadreniText;
        set
        {
            if (_OZ_VyjadreniText != value)
            {
                _OZ_VyjadreniText = value;
                OnPropertyChanged(nameof(OZ_VyjadreniText));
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
                OnPropertyChanged(nameof(OZ_VyjadreniInterniText));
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
                OnPropertyChanged(nameof(OZ_Jmeno));
            }
        }
    }
    
    public LOGISTIK_Stav LOGISTIK_StavVyjadreni { get; set; } = LOGISTIK_Stav.K_Vyjadreni;
    public DateTime? LOGISTIK_DatumVyjadreni { get; set; } 
    public string LOGISTIK_VyjadreniText
    {
        get => _LOGISTIK_VyjadreniText;
        set
        {
            if (_LOGISTIK_VyjadreniText != value)
            {
                _LOGISTIK_VyjadreniText = value;
                OnPropertyChanged(nameof(LOGISTIK_VyjadreniText));
            }
        }
    }
    public string LOGISTIK_VyjadreniInterniText
    {
        get => _LOGISTIK_VyjadreniInterniText;
        set
        {
            if (_LOGISTIK_VyjadreniInterniText != value)
            {
                _LOGISTIK_VyjadreniInterniText = value;
                OnPropertyChanged(nameof(LOGISTIK_VyjadreniInterniText));
            }
        }
    }

    /// <summary>
    /// Filled once by the constructor; as a plain List, later adds or removes raise no change
    /// notifications.
    /// </summary>
    public List<ObjednavkaRadekItem> Radky { get; set; } = new List<ObjednavkaRadekItem>();

    // Generic Property Changed notifier.
    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    /// <summary>
    /// Null or whitespace, non-numeric text, or a number that is not a defined member all give
    /// K_Vyjadreni. int.TryParse allows surrounding spaces and a sign, so " 2 " parses as 2. The
    /// Enum.IsDefined check stops a numeric cast from producing an undeclared value.
    /// </summary>
    public static LOGISTIK_Stav GetLOGISTIKStavFromString(string vstup)
    {
        // Handle null or empty input
        if (string.IsNullOrWhiteSpace(vstup))
        {
            return LOGISTIK_Stav.K_Vyjadreni; // Default value
        }

        // Try parsing the string into an int
        if (int.TryParse(vstup, out int intValue))
        {
            // Check if the integer is a valid enum value
            if (Enum.IsDefined(typeof(LOGISTIK_Stav), intValue))
            {
                return (LOGISTIK_Stav)intValue;
            }
        }
        return LOGISTIK_Stav.K_Vyjadreni; // Default value
    }
    /// <summary>
    /// Same parsing rules as for the logistics status, applied to OZ_Stav with K_Vyjadreni as the
    /// fallback.
    /// </summary>
    public static OZ_Stav GetOZStavFromString(string vstup)
    {
        // Handle null or empty input
        if (string.IsNullOrWhiteSpace(vstup))
        {
            return OZ_Stav.K_Vyjadreni; // Default value
        }

        // Try parsing the string into an int
        if (int.TryParse(vstup, out int intValue))
        {
            // Check if the integer is a valid enum value
            if (Enum.IsDefined(typeof(OZ_Stav), intValue))
            {
                return (OZ_Stav)intValue;
            }
        }
        return OZ_Stav.K_Vyjadreni; // Default value
    }
    // Állapot-meghatározó szabály
    private static StavObjednavky_GLOBAL GetStavObjednavky_GLOBAL
        (DateTime? datumOdeslani, bool bPOHODA_Vyrizeno, OZ_Stav _OZ_stav, LOGISTIK_Stav _LOGISTIK_Stav)
    {
        // Precedence is send date, then the completed flag, then the logistics decision, then the
        // OZ decision. Example: OZ Zamitnuta with logistics Schvaleno gives LOGISTIK_Potrzena, and
        // any send date gives POHODA_Odeslano even after a logistics rejection.
        if (datumOdeslani is not null)
            return StavObjednavky_GLOBAL.POHODA_Odeslano;


        if (bPOHODA_Vyrizeno)
            return StavObjednavky_GLOBAL.POHODA_Pripraveno;

        // LOGISTIK_Stav szerint ágaz
        switch (_LOGISTIK_Stav)
        {
            case LOGISTIK_Stav.Schvaleno:
                return StavObjednavky_GLOBAL.LOGISTIK_Potrzena;   // logisztika OK

            case LOGISTIK_Stav.Zamitnuta:
                return StavObjednavky_GLOBAL.LOGISTIK_Odmitnuta;             // logisztika veto

            // Only when logistics has neither approved nor rejected does the OZ status decide the
            // result.
            default:                                          // LOGISTIK_Stav.K_Vyjadreni vagy bármi más
                switch (_OZ_stav)
                {
                    case OZ_Stav.K_Vyjadreni:
                        return StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ;                      // OZ nem nyilatkozott

                    case OZ_Stav.Schvaleno:
                        return StavObjednavky_GLOBAL.OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA;           // OZ igent mondott, vár logisztikára

                    case OZ_Stav.Zamitnuta:
                        return StavObjednavky_GLOBAL.OZ_Odmitnuta;           // OZ nemet mondott
                    // Any OZ_Stav value other than the three handled above maps to nepodporovany.
                    default:
                        return StavObjednavky_GLOBAL.nepodporovany;
                }
        }
    }
}
