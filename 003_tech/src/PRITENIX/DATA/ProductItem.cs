/*
 * Turns one loaded catalogue record into a product object that views can bind to, and then keeps
 * that product's order, demand and offer state. The constructor picks a unit price, converting it
 * by 1000 when the two sources give the price in different units. It derives the base, default and
 * alternative units and the pack data, resolves lookup items through GlobalData, and marks
 * category and lookup memberships in a 2048-bit filter mask. Every item holds the same GlobalData
 * and page-state objects. An edit to one item's quantity or price therefore rescans all
 * GlobalData.Products, writes the page-wide totals into the shared state and saves it through
 * StoreDataService. NaplnKomponenty must be called afterwards with the full product list, because
 * components are matched against other products.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Sentry;
using PRITENIX;
using PRITENIX.HUB;



namespace PRITENIX.DATA;

/// <summary>
/// Change notifications are switched off for the whole constructor, so none of the values set there
/// raise PropertyChanged; later setter calls do raise it.
/// </summary>
public class ProductItem : INotifyPropertyChanged //PRODUKT
{

    private const bool DPHDisabled = true;

    /// <summary>
    /// Returned as the second filter text for every item whose package bit (13) is set.
    /// </summary>
    public const string BalicekLabel = "balíček";
    
    
    #region public modifiable vlastnosti
    // === Základní neměnné
    public string POHODA_ProductID  { get; set; } = "";            // ID v Pohoda systému
    /// <summary>
    /// Stays "0s" unless the constructor finds Poradi equal to 0 and picks a random delay.
    /// </summary>
    public string SparkleDelay { get; set; } = "0s";
    
    
    #endregion
    #region LOGISTIK

    /// <summary>
    /// The constructor overwrites this with the group derived from Katalog.
    /// </summary>
    public WELROVEL_ProductGroup LOGISTIK_Type { get; set; } = WELROVEL_ProductGroup.LOG_A;
    
    #endregion

    #region UNIT
    
    
    public List<string> AlternativniJednotky { get; set; } = new List<string>();
    public bool EnforcePackMultiples { get; set; } = true;

    /// <summary>
    /// The constructor sets this to true and its finally block sets it back, so
    /// NotifyPropertyChanged stays silent while the constructor fills the properties.
    /// </summary>
    private bool _suppressNotify; // true = potlač PropertyChanged

    #endregion

    #region PUBLIC PROPERTIES

    public string ObrazekUrl { get; set; } = string.Empty;

    public string FormulacniUprava { get; set; } = string.Empty;

    public string Davkovani { get; set; } = string.Empty;

    public string OchrannaLhuta { get; set; } = string.Empty;

    // Sbírky stran pro postranní panel
    public ObservableCollection<ProductItem> KomponentaItems { get; set; } = new ObservableCollection<ProductItem>();
    public ObservableCollection<PouzitiItem> PouzitiItems { get; set; } = new ObservableCollection<PouzitiItem>();
    public ObservableCollection<OznaceniItem> OznaceniItems { get; set; } = new ObservableCollection<OznaceniItem>();
    /// <summary>
    /// Treated as a percentage, and used as the grouping key when offer totals with VAT are
    /// computed; items that keep the default of 21 fall into one group.
    /// </summary>
    public decimal DPH { get; set; } = 21.00m;

    #endregion

    #region basic INITIZALIZATION PublicModificable
    /// <summary>
    /// Order matters here: the price is resolved before MojeCena and the requested price copy it,
    /// and the units are set before the pack and alternative-unit calculations read them. The
    /// lookups and the bit mask need globalData, which is stored first.
    /// </summary>
    public ProductItem(int bitCount, short bitPosition, GlobalData globalData, ProductItemJSON item, IPage_ObjednavkaPoptavkaNabidka_State Page_ObjednavkaPoptavkaNabidka_State)
    {
        // The finally block turns notifications back on whether or not a step below throws.
        try
        {
            // běžný provoz: potlačit – potom jen zavoláme 1× NotifyAll()
            _suppressNotify = true;
            _globalData = globalData;
            _Page_ObjednavkaPoptavkaNabidka_State = Page_ObjednavkaPoptavkaNabidka_State;

            POHODA_ProductID = item.OUTPUT_POHODA_ProductID ?? ""; // ID v Pohoda systému

            
            
            pripravek = item.OUTPUT_MERGE_PRIPRAVEK;
            cisloBalicku = item.OUTPUT_MDB_Sortiment_CisBal;
            // When the merged price string is null, this whole block is skipped and Cena keeps its
            // default of 0.
            if (item.OUTPUT_MERGE_Sortiment_ProdejniCena is not null)
            {
                if (U.TryParseProdejniCena(
                        item.OUTPUT_MERGE_Sortiment_ProdejniCena,
                        out var souboryCena,
                        out var sjednEmne))
                {
                    // The parsed price is the starting value; the branch below only adjusts it
                    // when a unit came back and the price differs from the MDB price.
                    Cena = souboryCena;

                    if (sjednEmne is not null && souboryCena != item.MDB_Sortiment_ProdejniCena)
                    {
                        // When the parsed unit matches the item unit, no conversion is needed.
                        if (sjednEmne == item.OUTPUT_MERGE_JEDNOTKA)
                            Cena = souboryCena;
                        else
                        if ((sjednEmne == "l" &&
                            item.OUTPUT_MERGE_JEDNOTKA == "ml")
                            || (sjednEmne == "kg" && item.OUTPUT_MERGE_JEDNOTKA == "g")
                            || (sjednEmne == "t" && item.OUTPUT_MERGE_JEDNOTKA == "kg"))
                        {
                            // The price is per larger unit while the item is sold in the smaller
                            // one. For example, 500 per l with the item in ml gives 500 / 1000 =
                            // 0.5 per ml.
                            Cena = souboryCena /
                                1000;
                        }
                        else
                        {
                            // Any other unit pair is logged at Info level, and the MDB price
                            // replaces the parsed one.
                            SentrySdk.CaptureMessage(
                                $"nesouhlasí jednotky ID:{item.OUTPUT_POHODA_ProductID} KATALOG:{item.OUTPUT_POHODA_EXTID}: MDB:'{item.OUTPUT_MERGE_JEDNOTKA}' a POHODA:'{sjednEmne}'",
                                SentryLevel.Info);

                            // jednotky nesouhlasí, ponecháváme cenu z MDB
                            Cena = item.MDB_Sortiment_ProdejniCena;
                        }
                    }
                }
                else
                {
                    // On a parse failure only a log entry is written; Cena is not assigned here
                    // and stays 0.
                    SentrySdk.CaptureMessage(
                        $"Neplatný formát ceny pro produkt ID:{item.OUTPUT_POHODA_ProductID} KATALOG:{item.OUTPUT_POHODA_EXTID}: '{item.OUTPUT_MERGE_Sortiment_ProdejniCena}'",
                        SentryLevel.Info);
                }
            }

            // Writing the backing field instead of the OBJEDNAVKAPOPTAVKA_pozadovana_cena setter
            // skips the setter's zero handling, its total recalculation over all products and its
            // state save, none of which should run while the item is being built.
            MojeCena = Cena;
            _POPTAVKA_pozadovana_cena = MojeCena;


            Pohoda_IDS_Produktu = item.OUTPUT_POHODA_EXTID;

            // The merged unit wins; the Pohoda unit is the fallback and "ks" is used when both are
            // empty.
            ZAKLADNI_Jednotka = SetZAKLADNI_JEDNOTKA(item.OUTPUT_MERGE_JEDNOTKA, item.OUTPUT_POHODA_MJ);
            // A missing or zero units-per-pack value falls back to free text only when the Baleni
            // text is non-blank; otherwise ShowPack keeps its default value.
            if (item.OUTPUT_MERGE_JEDNOTEK_V_BALENI is null or 0.0M)
            {
                if (!string.IsNullOrWhiteSpace(item.OUTPUT_MDB_Sortiment_Baleni))
                {
                    ShowPack = ShowPackEnum.Text; // zobrazit libovolný text z BALENI, nastaveno v UI
                }
            }
            else
            {
                ShowPack = ShowPackEnum.CountPerUnit; // zobrazit počty jednotek v balení, nastaveno v UI
            }


            // Only null becomes 1 here and in the property setter; a stored 0 stays 0.
            ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI = item.OUTPUT_MERGE_JEDNOTEK_V_BALENI ?? 1.0M;
            
            // Non-"ks" items take their default unit from the MDB default, falling back to the
            // base unit; the selected unit starts equal to the default.
            if (ZAKLADNI_Jednotka != "ks")
            {
                VYCHOZI_Jednotka = SetZAKLADNI_JEDNOTKA(item.MDB_JednotkaVychozi, ZAKLADNI_Jednotka);
                SELECTED_Jednotka = VYCHOZI_Jednotka;
            }
            else
            {
                VYCHOZI_Jednotka = ZAKLADNI_Jednotka; // pro ks je vychozi jednotka = základní jednotka
                SELECTED_Jednotka = VYCHOZI_Jednotka;
                // This writes to the caller's record object, so the alternative units read two
                // statements later are empty for "ks" items.
                item.MDB_JednotkaAlternativni = null; // pro ks nejsou alternativní jednotky
            }

            // PackToBase is assigned only when the call reports success; otherwise it stays null.
            if (C.TryComputePackToBaseGroup(
                    baseUnit: ZAKLADNI_Jednotka,
                    packQty: ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI,
                    packUnit: ZAKLADNI_Jednotka,
                    out var val))
                PackToBase = val;


            AlternativniJednotky = C.GetAlternativniJednotky(
                jednotkaBase: ZAKLADNI_Jednotka,
                vychoziJednotka: VYCHOZI_Jednotka,
                mdbAlternativni: item.MDB_JednotkaAlternativni,
                pocetVBaleniJeVBase: ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI
            );

            // The offered price field is set directly for the same reason as the requested price
            // above: no totals, save or notification during construction.
            CenaNakup = item.OUTPUT_MERGE_NakupC;
            _OBJEDNAVKAPOPTAVKA_nabizena_cena = CenaNakup;

            baleni = item.OUTPUT_MDB_Sortiment_Baleni;


            EXTID_MDB = item.OUTPUT_MDB_Sortiment_Pol;
            // stringID falls back to "" when the catalogue number is missing, while Katalog keeps
            // the null.
            stringID = item.OUTPUT_MERGE_KATALOG ?? "";
            Katalog = item.OUTPUT_MERGE_KATALOG;

            Poznamka1 = item.OUTPUT_MERGE_poznamka1 ?? "";
            Poznamka2 = item.OUTPUT_MERGE_poznamka2 ?? "";

            string01 = item.OUTPUT_MDB_string_01;

            // === Pokud je potřeba strukturovaný typ ze stringID:
            LOGISTIK_Type = GetProductGroupFromKatalog(Katalog);

            stringJednotka = item.OUTPUT_POHODA_MJ;
            Poradi = item.OUTPUT_MERGE_VIP;
            // Random.Next excludes the upper bound, so the delay is "8s" to "27s"; the Random
            // instance is static and shared by all items.
            if (Poradi == 0) SparkleDelay = _rnd.Next(8, 28) + "s";
            CenaKomponenty = item.OUTPUT_MDB_Sortiment_CenaKomponenty ?? 0.0M;

            dostupnost = item.OUTPUT_MERGE_DOSTUPNOST;


            id_komponenty = item.OUTPUT_id_komponenta;
            BiologickaFunkcePlnyText = item.OUTPUT_MDB_Pripravky_BioFunP;
            UcinnaLatkaPlnyText = item.OUTPUT_MDB_Pripravky_NazUcLatP;
            Pripravek_KEY = item.OUTPUT_MDB_key_pripravek;
            // Both lists need _globalData, which was assigned at the top of the constructor.
            NaplnOznaceniItems_NO_LINQ(mdbSortimentKeyPripravek: item.OUTPUT_MDB_key_pripravek);
            NaplnPouzitiItems_NO_LINQ(mdbSortimentKeyPripravek: item.OUTPUT_MDB_key_pripravek);
            // Bits 0–31 are fixed positions set from the record's flags; lookup items set further
            // bits at their own BitPosition. Bits 28 and 29 are maintained later by the quantity
            // methods.
            var capacity = 2048;
            BitFilterUnlimited = new BitArray(capacity);
            // Bit 0 is set for every product.
            BitFilterUnlimited.Set(0, true);
            // Bits 1–26 mirror the record's menu flags one to one; a flag counts only when it
            // equals exactly 1.
            if (item.menu01_welrovel == 1) BitFilterUnlimited.Set(1, true);

            if (item.menu02_ochrana == 1) BitFilterUnlimited.Set(2, true);
            if (item.menu02_01 == 1) BitFilterUnlimited.Set(3, true);
            if (item.menu02_02 == 1) BitFilterUnlimited.Set(4, true);
            if (item.menu02_03 == 1) BitFilterUnlimited.Set(5, true);
            if (item.menu02_04 == 1) BitFilterUnlimited.Set(6, true);
            if (item.menu02_05 == 1) BitFilterUnlimited.Set(7, true);
            if (item.menu02_06 == 1) BitFilterUnlimited.Set(8, true);
            if (item.menu02_07 == 1) BitFilterUnlimited.Set(9, true);
            if (item.menu02_08 == 1) BitFilterUnlimited.Set(10, true);
            if (item.menu02_09 == 1) BitFilterUnlimited.Set(11, true);
            if (item.menu02_10 == 1) BitFilterUnlimited.Set(12, true);

            if (item.menu03_balicky == 1) BitFilterUnlimited.Set(13, true);

            if (item.menu04_hnojiva == 1) BitFilterUnlimited.Set(14, true);
            if (item.menu04_01 == 1) BitFilterUnlimited.Set(15, true);
            if (item.menu04_02 == 1) BitFilterUnlimited.Set(16, true);

            if (item.menu05_biostimulanty == 1) BitFilterUnlimited.Set(17, true);
            if (item.menu05_01 == 1) BitFilterUnlimited.Set(18, true);
            if (item.menu05_02 == 1) BitFilterUnlimited.Set(19, true);
            if (item.menu05_03 == 1) BitFilterUnlimited.Set(20, true);

            if (item.menu06_osiva == 1) BitFilterUnlimited.Set(21, true); //21
            if (item.menu06_01 == 1) BitFilterUnlimited.Set(22, true);
            if (item.menu06_02 == 1) BitFilterUnlimited.Set(23, true);
            if (item.menu06_03 == 1) BitFilterUnlimited.Set(24, true);
            if (item.menu06_04 == 1) BitFilterUnlimited.Set(25, true);

            if (item.menu07_komodity == 1) BitFilterUnlimited.Set(26, true);

            // Bit 31 follows the stock-visibility flag.
            if (item.OUTPUT_MERGE_VIDITELNOSTZASOBY == 1) BitFilterUnlimited.Set(31, true);

            // Bit 30 is set when OUTPUT_MERGE_VIP is below 2.
            if (item.OUTPUT_MERGE_VIP<2) BitFilterUnlimited.Set(30, true);




            var id_vyrobce = item.OUTPUT_id_vyrobce;
            VyrobceItem = globalData.GetVyrobceById(id_vyrobce);
            // Setting a BitPosition of 2048 or more throws ArgumentOutOfRangeException from
            // BitArray.
            BitFilterUnlimited.Set(VyrobceItem.BitPosition, true);

            var id_forma = item.OUTPUT_id_forma;
            FormaItem = globalData.GetFormaById(id_forma);
            BitFilterUnlimited.Set(FormaItem.BitPosition, true);

            var id_drzitelpovoleni = item.OUTPUT_id_drzitelpovoleni;
            DrzitelPovoleniItem = globalData.GetDrzitelPovoleniById(id_drzitelpovoleni);
            BitFilterUnlimited.Set(DrzitelPovoleniItem.BitPosition, true);

            var id_stavrozhodnuti = item.OUTPUT_id_stavrozhodnuti;
            RozhodnutiItem = globalData.GetRozhodnutiId(id_stavrozhodnuti);
            BitFilterUnlimited.Set(RozhodnutiItem.BitPosition, true);

            // The two lists are always created, even when the record has no ids, so BioFunkceText
            // can join them without a null check.
            BiologickaFunkceItems = new List<BiologickaFunkceItem>();
            if (item.OUTPUT_id_biologickafunkce is not null)
                foreach (var te in item.OUTPUT_id_biologickafunkce)
                {
                    var b = globalData.GetBiologickaFunkceById(te);
                    BiologickaFunkceItems.Add(b);
                    BitFilterUnlimited.Set(b.BitPosition, true);
                }

            UcinnaLatkaItems = new List<UcinnaLatkaItem>();
            if (item.OUTPUT_id_ucinnalatka is not null)
                foreach (var te in item.OUTPUT_id_ucinnalatka)
                {
                    var b = globalData.GetUcinnaLatkaById(te);
                    UcinnaLatkaItems.Add(b);
                    BitFilterUnlimited.Set(b.BitPosition, true);
                }
            // Each file key is sorted into the pdf or images list by ProcessFileName; its return
            // value is not used here.
            if (item.OUTPUT_HDD_FileKeys is not null)
            {
                foreach (var te in item.OUTPUT_HDD_FileKeys)
                {
                    ProcessFileName(te.OUTPUT_HDD_FileKey);
                }
            }
        }
        finally
        {
            _suppressNotify = false; // vrať zpět
        }
    }

    /// <summary>
    /// Returns the first non-empty argument, else "ks". Example: ("", "kg") gives "kg", and (null,
    /// null) gives "ks".
    /// </summary>
    private string SetZAKLADNI_JEDNOTKA(string Pohoda, string? MDB)
    {
        if (!string.IsNullOrEmpty(Pohoda))
            return Pohoda;
        if (!string.IsNullOrEmpty(MDB))
            return MDB;
            
        return "ks"; // fallback
    }

    /// <summary>
    /// Maps a catalogue number to a logistics group by its prefix. For example, "8012" gives LOG_B,
    /// "4001" gives LOG_C and "1234" gives LOG_A. A blank input is logged and also gives LOG_A.
    /// </summary>
    public WELROVEL_ProductGroup GetProductGroupFromKatalog(string inputString)
    {
        if (string.IsNullOrWhiteSpace(inputString))
        {
            SentrySdk.CaptureMessage(
                $"GetProductGroupFromKatalog: prázný vstupní řetezec - očekáváse KATALOG číslo. používám default LOG_A",
                SentryLevel.Info);
            return WELROVEL_ProductGroup.LOG_A;
        }

        if (inputString.StartsWith("80")) return WELROVEL_ProductGroup.LOG_B;

        if (inputString.StartsWith("40")) return WELROVEL_ProductGroup.LOG_C;

        return WELROVEL_ProductGroup.LOG_A; // default
    }

    /// <summary>
    /// A blank name returns null and changes nothing. File types other than "ETIKE" and "GALER" are
    /// returned but not stored in either list.
    /// </summary>
    public FileItem? ProcessFileName(string inputFileName)
    {
        if (string.IsNullOrWhiteSpace(inputFileName))
            return null; // prázdný vstupní řetězec

        var FOI = U.ProcessFileName(inputFileName);

        switch (FOI.FileType)
        {
            
            case "ETIKE":
                // The list is created on the first matching file, so pdf and images are null for
                // products without such files.
                pdf ??= new List<FileItem>();
                pdf.Add(FOI);
                break;
            case "GALER":
                images ??= new List<FileItem>();
                images.Add(FOI);
                break;
        }

        return FOI;
    }

    /// <summary>
    /// Null until ProcessFileName adds the first file of the matching type.
    /// </summary>
    public List<FileItem> pdf { get; set; }
    public List<FileItem> images { get; set; }
    public string BiologickaFunkcePlnyText { get; set; }
    public string UcinnaLatkaPlnyText { get; set; }
    public string Pripravek_KEY { get; set; }

    /// <summary>
    /// EXTID_MDB values of other products, matched by NaplnKomponenty.
    /// </summary>
    public List<int> id_komponenty { get; set; }

    public ShowPackEnum ShowPack { get; set; }

    public FilterOptions Filters { get; set; }

    /// <summary>
    /// This property and the similar ones below raise PropertyChanged only when the value actually
    /// changes and notifications are not suppressed.
    /// </summary>
    public string Dostupnost
    {
        get => dostupnost;
        set
        {
            if (dostupnost != value)
            {
                dostupnost = value;
                NotifyPropertyChanged(nameof(Dostupnost));
            }
        }
    }
    #endregion
    #region unit PublicModificable
    
    public string ZAKLADNI_Jednotka
    {
        get => _jednotka;
        set
        {
            if (_jednotka != value)
            {
                // The inequality test uses the incoming value, and null is then stored as "ks".
                _jednotka = value ?? "ks";
                NotifyPropertyChanged(nameof(ZAKLADNI_Jednotka));
            }
        }
    }

    public string VYCHOZI_Jednotka
    {
        get => _VychoziJednotka;
        set
        {
            if (_VychoziJednotka != value)
            {
                _VychoziJednotka = value ?? "ks";
                NotifyPropertyChanged(nameof(VYCHOZI_Jednotka));
            }
        }
    }


    public string SELECTED_Jednotka
    {
        get => _selectedJednotka;
        set
        {
            if (_selectedJednotka != value)
            {
                // Unlike the base and default units, null is stored as is.
                _selectedJednotka = value; // může být null – pak použijeme efektivní
                NotifyPropertyChanged(nameof(SELECTED_Jednotka));
            }
        }
    }

    public decimal? PackToBase { get; set; }

    public decimal? ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI
    {
        get => _pocetJednotekVBaleni;
        set
        {
            // Null is turned into 1 before the comparison, so setting null while the value is 1
            // raises no notification.
            var wantedbalenni = value ?? 1;
            if (_pocetJednotekVBaleni != wantedbalenni)
            {
                _pocetJednotekVBaleni = wantedbalenni;
                NotifyPropertyChanged(nameof(ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI));
            }
        }
    }

    public int? QtyScale { get; set; }

    #endregion
    
    public string Katalog
    {
        get => katalog;
        set
        {
            if (katalog != value)
            {
                katalog = value;
                NotifyPropertyChanged(nameof(Katalog));
            }
        }
    }
 
    public string Baleni
    {
        get => baleni;
        set
        {
            if (baleni != value)
            {
                baleni = value;
                NotifyPropertyChanged(nameof(Baleni));
            }
        }
    }
    public string CisloBalicku
    {
        get => cisloBalicku;
        set
        {
            if (cisloBalicku != value)
            {
                cisloBalicku = value;
                NotifyPropertyChanged(nameof(CisloBalicku));
            }
        }
    }
    public string Pripravek
    {
        get => pripravek;
        set
        {
            if (pripravek != value)
            {
                pripravek = value;
                NotifyPropertyChanged(nameof(Pripravek));
            }
        }
    }

  

    // === Pokročilé filtrace pomocí bitových operací
    public ulong BitFilter00 { get; set; }

    public string stringID { get; set; }

    public string Pohoda_IDS_Produktu { get; set; }
    public int EXTID_MDB { get; set; }
    public int Poradi { get; set; }

    public string Poznamka1 { get; set; }

    public string Poznamka2 { get; set; }

    public string stringJednotka { get; set; }

    public string string01 { get; set; }

    public DrzitelPovoleniItem DrzitelPovoleniItem { get; set; }
    /// <summary>
    /// Null-safe: an unresolved lookup yields an empty name instead of throwing.
    /// </summary>
    public string DrzitelPovoleniName => DrzitelPovoleniItem?.Name ?? string.Empty;
    public VyrobceItem VyrobceItem { get; set; }
    public FormaItem FormaItem { get; set; }
    public string FormaName => FormaItem?.Name ?? string.Empty;
    public RozhodnutiItem RozhodnutiItem { get; set; }
    public List<BiologickaFunkceItem> BiologickaFunkceItems { get; set; }
    /// <summary>
    /// The code is taken from each item; the constructor always creates the list, so the property
    /// works even when no function ids came in.
    /// </summary>
    public string BioFunkceText => string.Join(", ", BiologickaFunkceItems.Select(b => b.Code));

    public string GetKomponentaItemsText()
    {
        if (KomponentaItems == null || !KomponentaItems.Any()) return string.Empty;
        // String concatenation treats a null Pripravek or Baleni as empty, so a component can
        // contribute a trailing or leading space.
        return string.Join(", ", KomponentaItems.Select(item => item.Pripravek + " " + item.Baleni));
    }
    public List<UcinnaLatkaItem> UcinnaLatkaItems { get; set; }
    public List<PlodinaItem> PlodinaItems { get; set; }
    public List<SkodlivyCinitelItem> SkodliviCiniteleItems { get; set; }

    public int Skladem { get; set; }
    public decimal Cena { get; set; }
    public decimal MojeCena { get; set; }
    public decimal CenaNakup { get; set; }

    /// <summary>
    /// With components, each one is shown as "Pripravek Baleni" joined by commas; without them,
    /// this item's own Pripravek and Baleni are used.
    /// </summary>
    public string KomponentaDisplayText
    {
        get
        {
            // Pokud existují komponenty, slož je: "Komponenta1 (Baleni1), Komponenta2 (Baleni2), ..."
            if (KomponentaItems != null && KomponentaItems.Any())
            {
                return string.Join(", ",
                    KomponentaItems.Select(item => item.Pripravek + " " + item.Baleni));
            }

            // Není žádná komponenta – použijeme pole Pripravek a Baleni
            return Pripravek + " " + Baleni;
        }
    }

    /// <summary>
    /// Same as KomponentaDisplayText, except that an item without components shows only Pripravek,
    /// because the pack is shown separately by OBJEDNAVKA_DisplayBaleni.
    /// </summary>
    public string OBJEDNAVKA_DisplayText
    {
        get
        {
            // Pokud existují komponenty, slož je: "Komponenta1 (Baleni1), Komponenta2 (Baleni2), ..."
            if (KomponentaItems != null && KomponentaItems.Any())
            {
                return string.Join(", ",
                    KomponentaItems.Select(item => item.Pripravek + " " + item.Baleni));
            }

            // Není žádná komponenta – použijeme pole Pripravek
            return Pripravek ?? "";
        }
    }
    
    /// <summary>
    /// Empty whenever components exist, since each component's pack is already part of
    /// OBJEDNAVKA_DisplayText.
    /// </summary>
    public string OBJEDNAVKA_DisplayBaleni
    {
        get
        {
            // Pokud existují komponenty, balení se nezobrazuje
            if (KomponentaItems != null && KomponentaItems.Any())
            {
                return "";
            }

            // Není žádná komponenta – použijeme pole Baleni
            return Baleni ?? "";
        }
    }

    public decimal CenaKomponenty { get; set; } //decimal


    public int KusuvBaleni { get; set; } // kusů v 'Baleni'

    #region Poptávka, nákupí nabídka 2024/11

    #region objednávka/poptávka


    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Does nothing while the constructor runs; after that, listeners get the property name.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName)
    {
        if (_suppressNotify) return;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private decimal _POPTAVKA_pozadovana_sleva;
    private decimal _OBJEDNAVKAPOPTAVKA_nabizena_cena;
    private bool _OBJEDNAVKAPOPTAVKA_povolit_poptavku;
    private bool _OBJEDNAVKAPOPTAVKA_povolit_nabidku;
    private decimal _POPTAVKA_pozadovana_cena;
    private int _POPTAVKA_Objednat;
    private int _POPTAVKA_Nabidnout;
    /// <summary>
    /// Holds the shared product list that every total below is summed over.
    /// </summary>
    private readonly GlobalData _globalData;
    /// <summary>
    /// Receives the page-wide totals and flags, and is passed to StoreDataService on every save.
    /// </summary>
    private readonly IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State;
    private string dostupnost;
    private string _jednotka;
    private string _VychoziJednotka;
    private string _selectedJednotka;
    private decimal? _pocetJednotekVBaleni;
    private string katalog;
    private string baleni;
    private string cisloBalicku;
    private string pripravek;

    /// <summary>
    /// One instance is shared by all items, so every new product draws from the same sequence.
    /// </summary>
    private static readonly Random _rnd = new();

    public BitArray? BitFilterUnlimited { get; set; }
    
   #endregion

    #region public label properties
    /// <summary>
    /// A percentage discount that sets the requested price from Cena, not from MojeCena. For
    /// example, with Cena 200 and a discount of 10, the price becomes 200 × 0.9 = 180. A value of 0
    /// disables the demand and restores MojeCena even when the discount was already 0.
    /// </summary>
    public decimal OBJEDNAVKAPOPTAVKA_pozadovana_sleva
    {
        get => _POPTAVKA_pozadovana_sleva;
        set
        {
            if (value == 0)
            {
                OBJEDNAVKAPOPTAVKA_povolit_poptavku = false;
                _POPTAVKA_pozadovana_cena = MojeCena;
            }

            if (_POPTAVKA_pozadovana_sleva != value)
            {
                _POPTAVKA_pozadovana_sleva = value;
                // sleva v procentech přepočítá požadovanou cenu
                _POPTAVKA_pozadovana_cena = value == 0 ? MojeCena : Cena * (1 - _POPTAVKA_pozadovana_sleva / 100);
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_pozadovana_sleva));
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_pozadovana_cena));
                OBJEDNAVKAPOPTAVKA_TotalPrice_demand__UPDATE();
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }

    /// <summary>
    /// Entering 0 disables the offer and puts the purchase price back. For example, 0 with
    /// CenaNakup 50 stores 50. Any change recomputes the offer totals over all products and saves
    /// the page state.
    /// </summary>
    public decimal OBJEDNAVKAPOPTAVKA_nabizena_cena
    {
        get => _OBJEDNAVKAPOPTAVKA_nabizena_cena;
        set
        {
            if (value == 0)
            {
                OBJEDNAVKAPOPTAVKA_povolit_nabidku = false;
                value = CenaNakup;
            }

            if (_OBJEDNAVKAPOPTAVKA_nabizena_cena != value)
            {
                _OBJEDNAVKAPOPTAVKA_nabizena_cena = value;
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_nabizena_cena));
                OBJEDNAVKAPOPTAVKA_TotalPrice_offer__UPDATE();
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }

    public bool OBJEDNAVKAPOPTAVKA_povolit_poptavku
    {
        get => _OBJEDNAVKAPOPTAVKA_povolit_poptavku;
        set
        {
            if (_OBJEDNAVKAPOPTAVKA_povolit_poptavku != value)
            {
                _OBJEDNAVKAPOPTAVKA_povolit_poptavku = value;
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_povolit_poptavku));
            }
        }
    }

    public bool OBJEDNAVKAPOPTAVKA_povolit_nabidku
    {
        get => _OBJEDNAVKAPOPTAVKA_povolit_nabidku;
        set
        {
            if (_OBJEDNAVKAPOPTAVKA_povolit_nabidku != value)
            {
                _OBJEDNAVKAPOPTAVKA_povolit_nabidku = value;
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_povolit_nabidku));
            }
        }
    }

    /// <summary>
    /// Setting a price directly clears the percentage discount to 0. A value of 0 turns the demand
    /// off and falls back to MojeCena, so the stored price is never 0 unless MojeCena is 0.
    /// </summary>
    public decimal OBJEDNAVKAPOPTAVKA_pozadovana_cena
    {
        get => _POPTAVKA_pozadovana_cena;
        set
        {
            if (value == 0)
            {
                OBJEDNAVKAPOPTAVKA_povolit_poptavku = false;
                value = MojeCena;
            }

            if (_POPTAVKA_pozadovana_cena != value)
            {
                _POPTAVKA_pozadovana_cena = value;
                _POPTAVKA_pozadovana_sleva = 0; // sleva je nyní 0, protože cena byla nastavena ručně
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_pozadovana_cena));
                NotifyPropertyChanged(
                    nameof(OBJEDNAVKAPOPTAVKA_pozadovana_sleva)); // also slevu v procentech zpětne aktualizuje
                OBJEDNAVKAPOPTAVKA_TotalPrice_demand__UPDATE();
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }

    private string _POPTAVKA_Poznamka = string.Empty;

    public string OBJEDNAVKAPOPTAVKA_Poznamka
    {
        get => _POPTAVKA_Poznamka;
        set
        {
            // Null is stored as an empty string, so the note is never null.
            if (value == null) value = string.Empty;
            if (_POPTAVKA_Poznamka != value)
            {
                _POPTAVKA_Poznamka = value;
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_Poznamka));
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }

    /// <summary>
    /// The quantity is stored before OBJEDNAVKAPOPTAVKA_UpdatePrice_all runs, because the totals
    /// read this item's new value through _globalData.Products.
    /// </summary>
    public int OBJEDNAVKAPOPTAVKA_Objednat
    {
        get => _POPTAVKA_Objednat;
        set
        {
            if (_POPTAVKA_Objednat != value)
            {
                _POPTAVKA_Objednat = value;
                OBJEDNAVKAPOPTAVKA_UpdatePrice_all();
                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_Objednat));
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }
    #endregion

    #region public method NABIDKA_UpdatePrice_all_NAKUP
    /// <summary>
    /// Unlike the order quantity, the notification here fires before the totals are recomputed; the
    /// totals then read the new value, which is already stored.
    /// </summary>
    public int OBJEDNAVKAPOPTAVKA_Nabidnout
    {
        get => _POPTAVKA_Nabidnout;
        set
        {
            if (_POPTAVKA_Nabidnout != value)
            {
                _POPTAVKA_Nabidnout = value;

                NotifyPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_Nabidnout));
                NABIDKA_UpdatePrice_all_NAKUP();
                StoreDataService.OBJEDNAVKAPOPTAVKAPOPTAVKA_SaveState(_globalData,
                    _Page_ObjednavkaPoptavkaNabidka_State);
            }
        }
    }
    #endregion
    #region public method OBJEDNAVKAPOPTAVKA_TotalPrice_demand__UPDATE  OBJEDNAVKAPOPTAVKA_TotalPrice_offer__UPDATE
    /// <summary>
    /// Sums quantity times requested price over every product. For example, 2 × 180 plus 1 × 50
    /// gives 410.
    /// </summary>
    public void OBJEDNAVKAPOPTAVKA_TotalPrice_demand__UPDATE()
    {
        _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice_demand = _globalData.Products.Sum(item =>
            item.OBJEDNAVKAPOPTAVKA_Objednat * item.OBJEDNAVKAPOPTAVKA_pozadovana_cena);
    }

    /// <summary>
    /// Products are grouped by VAT rate, and each group's net sum is raised by its own rate. For
    /// example, 10 units at 100 with rate 21 give 1000 × 1.21 = 1210 with VAT and 1000 without.
    /// </summary>
    public void OBJEDNAVKAPOPTAVKA_TotalPrice_offer__UPDATE()
    {
        // 1) výpočty totalu podle sazeb DPH (DPH je v procentech)
        var sumByRate = _globalData.Products
            .GroupBy(item => item.DPH)
            .ToDictionary(
                group => group.Key,
                group => group.Sum(item => item.OBJEDNAVKAPOPTAVKA_Nabidnout * item.OBJEDNAVKAPOPTAVKA_nabizena_cena) * (1
                    + group.Key / 100)
            );

        _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakupVAT_offer = sumByRate.Values.Sum();

        // Netto (bez DPH)
        _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup_offer = _globalData.Products
            .Sum(item => item.OBJEDNAVKAPOPTAVKA_Nabidnout * item.OBJEDNAVKAPOPTAVKA_nabizena_cena);
    }
    #endregion

    #region public method NABIDKA_UpdatePrice_all_NAKUP 

    /// <summary>
    /// Bit 28 tracks whether this item has a nonzero offer quantity. The totals that follow span
    /// all products: the offer totals, the total at catalogue purchase price, and a flag that is
    /// true when any offered product has a purchase price of 0.
    /// </summary>
    public void NABIDKA_UpdatePrice_all_NAKUP()
    {
        if (OBJEDNAVKAPOPTAVKA_Nabidnout == 0)
            BitFilterUnlimited.Set(28, false);
        else
            BitFilterUnlimited.Set(28, true);

        OBJEDNAVKAPOPTAVKA_CountNakup__UPDATE();

        OBJEDNAVKAPOPTAVKA_TotalPrice_offer__UPDATE();
        _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup = _globalData.Products
            .Sum(item => item.OBJEDNAVKAPOPTAVKA_Nabidnout * item.CenaNakup);

        _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_nulova_cena = _globalData.Products
            .Any(item => item.OBJEDNAVKAPOPTAVKA_Nabidnout > 0 && item.CenaNakup == 0);
    }
    #endregion

    #region public method OBJEDNAVKAPOPTAVKA_UpdatePrice_all()
    /// <summary>
    /// Bit 29 tracks whether this item has a nonzero order quantity. The demand total is refreshed,
    /// and then the order totals are summed over all products.
    /// </summary>
    public void OBJEDNAVKAPOPTAVKA_UpdatePrice_all()
    {
        if (OBJEDNAVKAPOPTAVKA_Objednat == 0)
            BitFilterUnlimited.Set(29, false);
        else
            BitFilterUnlimited.Set(29, true);

        OBJEDNAVKAPOPTAVKA_Count__UPDATE();

        OBJEDNAVKAPOPTAVKA_TotalPrice_demand__UPDATE();

        decimal totalPriceVAT = 0;
        decimal totalPrice = 0;
        foreach (var item in _globalData.Products)
        {
            var qty = item.OBJEDNAVKAPOPTAVKA_Objednat;
            // Any nonzero quantity counts, negative ones included.
            if (qty != 0)
            {
                totalPriceVAT += qty * item.MojeCena;
                totalPrice += qty * item.Cena;
            }
        }

        _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice = totalPriceVAT; // s aplikovanou cenou
        // List price minus applied price. For example, quantity 3 with Cena 100 and MojeCena 90
        // gives 300 − 270 = 30.
        _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Total_Discount = totalPrice - totalPriceVAT;


        // True when at least one product is ordered while its list price is 0.
        _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_nulova_cena = _globalData.Products
            .Any(item => item.OBJEDNAVKAPOPTAVKA_Objednat > 0 && item.Cena == 0);
    }
    #endregion

    #region local method OBJEDNAVKAPOPTAVKA_Count__UPDATE OBJEDNAVKAPOPTAVKA_CountNakup__UPDATE

    private void OBJEDNAVKAPOPTAVKA_Count__UPDATE()
    {
        U.LOCAL_OBJEDNAVKAPOPTAVKA_Count__UPDATE(_globalData, _Page_ObjednavkaPoptavkaNabidka_State);
    }

    private void OBJEDNAVKAPOPTAVKA_CountNakup__UPDATE()
    {
        U.LOCAL_OBJEDNAVKAPOPTAVKA_CountNakup__UPDATE(_globalData, _Page_ObjednavkaPoptavkaNabidka_State);
    }
    #endregion

    #endregion

    #region označení, použití, komponenty

    /// <summary>
    /// Each call replaces the whole collection; the auto-property raises no PropertyChanged, so a
    /// reader holding the previous instance keeps the old entries. A blank key yields an empty
    /// collection.
    /// </summary>
    public void NaplnOznaceniItems_NO_LINQ(string mdbSortimentKeyPripravek)
    {
        if (string.IsNullOrWhiteSpace(mdbSortimentKeyPripravek))
        {
            OznaceniItems = new ObservableCollection<OznaceniItem>();
            return;
        }

        OznaceniItems = new ObservableCollection<OznaceniItem>(OznaceniPouzitiJoin.Build(
            mdbSortimentKeyPripravek,
            _globalData.LookupOznaceni(mdbSortimentKeyPripravek),
            _globalData.LookupPouzitiByKey(mdbSortimentKeyPripravek)));
    }

    /// <summary>
    /// Same replacement behaviour as for the markings: a blank key gives an empty collection,
    /// otherwise the entries come from the lookup by key.
    /// </summary>
    public void NaplnPouzitiItems_NO_LINQ(string mdbSortimentKeyPripravek)
    {
        if (string.IsNullOrWhiteSpace(mdbSortimentKeyPripravek))
        {
            PouzitiItems = new ObservableCollection<PouzitiItem>();
            return;
        }

        PouzitiItems = new ObservableCollection<PouzitiItem>(_globalData.LookupPouzitiByKey(mdbSortimentKeyPripravek));
    }

    /// <summary>
    /// The constructor does not call this, so KomponentaItems stays empty until a caller passes the
    /// full product list. Matches keep the order of vsechnyProdukty, not the order of the ids, and
    /// a repeated id adds no duplicate.
    /// </summary>
    public void NaplnKomponenty(ObservableCollection<ProductItem> vsechnyProdukty)
    {
        if (id_komponenty == null || !id_komponenty.Any())
        {
            KomponentaItems = new ObservableCollection<ProductItem>();
            return;
        }

        var komponenty = vsechnyProdukty
            .Where(product => id_komponenty.Contains(product.EXTID_MDB))
            .ToList();
        KomponentaItems = new ObservableCollection<ProductItem>(komponenty);
    }

    #endregion

    #region texty pro filtry

    /// <summary>
    /// Checks are made in order: package, then seeds (bits 21–25), then commodities (bit 26), then
    /// all other products. An item matching several groups gets the texts of the first one.
    /// </summary>
    public (string?, string?, string?) GetFilterTexts()
    {
        if (IsBalicek)
            return GetBalicekFilterTexts();

        // osiva
        if (IsAnySet(BitFilterUnlimited, 21, 22, 23, 24, 25))
            return (Pripravek, VyrobceItem?.Name, Baleni);

        // komodity: "Název - popis"
        if (IsAnySet(BitFilterUnlimited, 26))
        {
            // A commodity name is split at the first dash. For example, "Abc - def" gives ("Abc",
            // "def", null); a name without a dash gives (whole name, null, null).
            var text = Pripravek ?? string.Empty;
            var dash = text.IndexOf('-');
            string nazev;
            string? popis;
            if (dash >= 0)
            {
                nazev = text.Substring(0, dash).Trim();
                popis = text.Substring(dash + 1).Trim();
            }
            else
            {
                nazev = text.Trim();
                popis = null;
            }

            return (nazev, popis, null);
        }

        // Other products show either a formatted pack count or the free Baleni text, depending on
        // ShowPack; for any other ShowPack value the second text stays null.
        string? baleniText = null;
        if (ShowPack == ShowPackEnum.CountPerUnit)
            baleniText = FormatPack(ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI, ZAKLADNI_Jednotka);
        else if (ShowPack == ShowPackEnum.Text)
            baleniText = Baleni;

        return (Pripravek, baleniText, null);
    }

    /// <summary>
    /// Each of these three helpers recomputes all the filter texts and keeps one of them, turning
    /// null into an empty string.
    /// </summary>
    public string GetText1() => GetFilterTexts().Item1 ?? string.Empty;

    public string GetText2() => GetFilterTexts().Item2 ?? string.Empty;

    public string GetText3() => GetFilterTexts().Item3 ?? string.Empty;

    /// <summary>
    /// Positions outside the array are skipped instead of throwing, so callers can pass fixed bit
    /// numbers safely.
    /// </summary>
    private static bool IsAnySet(BitArray bits, params int[] positions)
    {
        foreach (var position in positions)
        {
            if (position >= 0 && position < bits.Length && bits[position])
                return true;
        }

        return false;
    }

    /// <summary>
    /// The count is taken as object, so a decimal? can be passed; a null or unconvertible value
    /// gives an empty string. G29 drops trailing zeros: 2.50 with "kg" gives "Balení 2.5" and a
    /// non-breaking space before "kg", using the current culture's decimal separator.
    /// </summary>
    private static string FormatPack(object count, string unit)
    {
        if (!QtyHelpers.TryGetDecimal(count, out var pocet))
            return string.Empty;

        var pocetText = pocet.ToString("G29", CultureInfo.CurrentCulture);
        const string nbsp = "\u00A0";
        var unitText = string.IsNullOrWhiteSpace(unit) ? "" : nbsp + unit;
        return "Balení " + pocetText + unitText;
    }

    #endregion

    #region balíček

    /// <summary>
    /// Bit 13 comes from the package menu flag set in the constructor; the null and length checks
    /// keep this false rather than throwing.
    /// </summary>
    public bool IsBalicek =>
        BitFilterUnlimited != null && BitFilterUnlimited.Length > 13 && BitFilterUnlimited[13];

    public string BalicekKomponentyText => JoinKomponentyText(KomponentaItems, true);

    /// <summary>
    /// Components are listed with their packs; without components, the item's own Pripravek and
    /// Baleni are joined with blanks skipped.
    /// </summary>
    public string BalicekDisplayText
    {
        get
        {
            if (KomponentaItems != null && KomponentaItems.Count > 0)
                return BalicekKomponentyText;

            return ConcatSpace(Pripravek, Baleni);
        }
    }

    public string BalicekObjednavkaDisplayText
    {
        get
        {
            if (KomponentaItems != null && KomponentaItems.Count > 0)
                return BalicekKomponentyText;

            return (Pripravek ?? string.Empty).Trim();
        }
    }

    public string BalicekObjednavkaDisplayBaleni
    {
        get
        {
            if (KomponentaItems != null && KomponentaItems.Count > 0)
                return string.Empty;

            return Baleni ?? string.Empty;
        }
    }

    /// <summary>
    /// Falls back to Pripravek when the display text is blank, and always labels the item as a
    /// package.
    /// </summary>
    public (string?, string?, string?) GetBalicekFilterTexts()
    {
        return (!string.IsNullOrWhiteSpace(BalicekDisplayText) ? BalicekDisplayText : Pripravek, BalicekLabel, null);
    }

    /// <summary>
    /// Null entries are skipped. Each entry after the first adds ", " before its trimmed name and,
    /// when includeBaleni is set, its trimmed pack. For example, components ("A", "1 l") and ("B",
    /// "") give "A 1 l, B".
    /// </summary>
    private static string JoinKomponentyText(ObservableCollection<ProductItem> items, bool includeBaleni)
    {
        if (items == null || items.Count == 0)
            return string.Empty;

        var sb = new StringBuilder(128);
        for (var i = 0; i < items.Count; i++)
        {
            var komponenta = items[i];
            if (komponenta == null)
                continue;

            if (sb.Length > 0)
                sb.Append(", ");

            var nazev = (komponenta.Pripravek ?? string.Empty).Trim();
            if (nazev.Length > 0)
                sb.Append(nazev);

            if (includeBaleni)
            {
                var baleniKomponenty = (komponenta.Baleni ?? string.Empty).Trim();
                if (baleniKomponenty.Length > 0)
                {
                    sb.Append(' ');
                    sb.Append(baleniKomponenty);
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Blank parts are dropped and the rest are trimmed and joined by single spaces. For example,
    /// (" Abc ", null, "5 kg") gives "Abc 5 kg".
    /// </summary>
    private static string ConcatSpace(params string[] parts)
    {
        var sb = new StringBuilder(64);
        foreach (var part in parts)
        {
            if (string.IsNullOrWhiteSpace(part))
                continue;

            if (sb.Length > 0)
                sb.Append(' ');
            sb.Append(part.Trim());
        }

        return sb.ToString();
    }

    #endregion
}
