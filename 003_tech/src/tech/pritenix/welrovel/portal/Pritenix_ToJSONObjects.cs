/*
 * Defines shapes for JSON data and two filter item types built from it. The JSON classes are plain
 * property bags whose missing values stay null, zero or their initializer. BiologickaFunkceItem
 * and DrzitelPovoleniItem each take a total bit count and a position. They build a BitArray of
 * that length with only that bit set and throw ArgumentOutOfRangeException for a position outside
 * the range. They raise PropertyChanged when their name or code really changes, and they expose a
 * shortened FilterName for display.
 */
using System.Collections;
using static System.Collections.Specialized.BitVector32;

namespace tech.pritenix.welrovel.portal;

/// <summary>
/// Flat settings record: every property is nullable with no initializer, so a key absent from the
/// input stays null, including the file key list.
/// </summary>
public class AppSettingsJSON
{

    public string? OUTPUT_MDB_ZalvoVik_Firma { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_IC { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_DIC { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_SidloSpolecnosti { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Provozovna { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis01 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis02 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis03 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis04 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis05 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis06 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis07 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis08 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis09 { get; set; }
    public string? OUTPUT_MDB_ZalvoVik_Popis10 { get; set; }

    public string? OUTPUT_POHODA_PLstromAkce1 { get; set; }
    public string? OUTPUT_POHODA_PLstromAkce2 { get; set; }
    public string? OUTPUT_POHODA_PLstromAktualne1 { get; set; }
    public string? OUTPUT_POHODA_PLstromAktualne2 { get; set; }
    public string? OUTPUT_POHODA_PLstromBalProd1 { get; set; }
    public string? OUTPUT_POHODA_PLstromBalProd2 { get; set; }
    public string? OUTPUT_POHODA_PLstromBiostim1 { get; set; }
    public string? OUTPUT_POHODA_PLstromBiostim2 { get; set; }
    public string? OUTPUT_POHODA_PLstromDlePouziti1 { get; set; }
    public string? OUTPUT_POHODA_PLstromDlePouziti2 { get; set; }
    public string? OUTPUT_POHODA_PLstromDoporuc1 { get; set; }
    public string? OUTPUT_POHODA_PLstromDoporuc2 { get; set; }
    public string? OUTPUT_POHODA_PLstromFaktury1 { get; set; }
    public string? OUTPUT_POHODA_PLstromFaktury2 { get; set; }
    public string? OUTPUT_POHODA_PLstromHnojiva1 { get; set; }
    public string? OUTPUT_POHODA_PLstromHnojiva2 { get; set; }
    public string? OUTPUT_POHODA_PLstromKomodity1 { get; set; }
    public string? OUTPUT_POHODA_PLstromKomodity2 { get; set; }
    public string? OUTPUT_POHODA_PLstromKontakt1 { get; set; }
    public string? OUTPUT_POHODA_PLstromKontakt2 { get; set; }
    public string? OUTPUT_POHODA_PLstromNovCzGold1 { get; set; }
    public string? OUTPUT_POHODA_PLstromNovCzGold2 { get; set; }
    public string? OUTPUT_POHODA_PLstromZalvoVik1 { get; set; }
    public string? OUTPUT_POHODA_PLstromZalvoVik2 { get; set; }
    public string? OUTPUT_POHODA_PLstromObjPopt1 { get; set; }
    public string? OUTPUT_POHODA_PLstromObjPopt2 { get; set; }
    public string? OUTPUT_POHODA_PLstromOchrRostlin1 { get; set; }
    public string? OUTPUT_POHODA_PLstromOchrRostlin2 { get; set; }
    public string? OUTPUT_POHODA_PLstromOsiva1 { get; set; }
    public string? OUTPUT_POHODA_PLstromOsiva2 { get; set; }

    public string? OUTPUT_POHODA_PLstromSeznamPoptavek1 { get; set; }
    public string? OUTPUT_POHODA_PLstromSeznamPoptavek2 { get; set; }

    public string? OUTPUT_POHODA_PLstromSeznamObjednavek1 { get; set; }
    public string? OUTPUT_POHODA_PLstromSeznamObjednavek2 { get; set; }

    public List<FileItemJSON>? OUTPUT_HDD_FileKeys { get; set; }

}


/// <summary>
/// Filter item with an id, a name, a code and a one-bit mask; the JSON constructor forwards to the
/// normal one.
/// </summary>
public class BiologickaFunkceItem : System.ComponentModel.INotifyPropertyChanged , IObjectFilter
{
    private string name = string.Empty;
    private string code = string.Empty;

    /// <summary>
    /// Number of code characters FilterName shows before it appends two dots.
    /// </summary>
    private const short iMaxLength = 2;

    public BitArray BitMaskUnlimited { get; private set; }

    /// <summary>
    /// Stored alongside the mask so the set index is known without scanning the bits.
    /// </summary>
    public short BitPosition { get; private set; }  // Tracks bit position

    // Constructor for deserializing from JSON
    public BiologickaFunkceItem(int bitCount, short bitPosition, BiologickaFunkceItemJSON item)
        : this(bitCount, bitPosition, item.Name!, item.Code!, item.Id)
    {
    }

    // Constructor for normal operations
    public BiologickaFunkceItem(int bitCount, short bitPosition, string name, string code, int id)
    {
        this.BitPosition = bitPosition;  // Store bit position
        // The array starts all false with length bitCount; for example, bitCount 16 and position 5
        // give sixteen bits with only index 5 set.
        BitMaskUnlimited = new BitArray(bitCount);

        // Set the bit in the appropriate bitmask
        if (bitPosition >= 0 && bitPosition < bitCount) BitMaskUnlimited.Set(bitPosition, true);
        else throw new ArgumentOutOfRangeException(nameof(bitPosition), "Bit position must be within the range of bit count.");

        // Initialize other properties
        Name = name ?? string.Empty;
        // Null becomes empty here, which also covers a null Name or Code arriving through the JSON
        // constructor; these setter calls raise PropertyChanged, but nothing can be subscribed
        // yet.
        Code = code ?? string.Empty;
        Id = id;
    }

    // Properties with PropertyChanged notifications
    public string Name
    {
        get { return name; }
        set
        {
            // Uses plain string equality, so assigning the current value raises no event.
            if (name != value)
            {
                name = value;
                NotifyPropertyChanged(nameof(Name));
            }
        }
    }

    public string Code
    {
        get { return code; }
        set
        {
            if (code != value)
            {
                code = value;
                NotifyPropertyChanged(nameof(Code));
            }
        }
    }

    /// <summary>
    /// Reads the code field: "AB" stays "AB", "ABC" becomes "AB..", and a null or empty code gives
    /// a fixed placeholder text.
    /// </summary>
    public string FilterName
    {
        get
        {
            if (!String.IsNullOrEmpty(code))
            {
                // Return the full code if its length is less than or equal to iMaxLength
                if (code.Length <= iMaxLength)
                    return code;

                // Otherwise, return up to iMaxLength characters followed by ".."
                return code.Substring(0, iMaxLength) + "..";
            }
            else
            {
                return "Neuvedeno";
            }
        }

    }
    /// <summary>
    /// Set only by the constructor and not part of change notification.
    /// </summary>
    public int Id { get; private set; }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Only invoked from setters after a real change; with no subscribers the null-conditional call
    /// does nothing.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Name and Code may be null here; BiologickaFunkceItem turns null into empty.
/// </summary>
public class BiologickaFunkceItemJSON
{
    public string? Name { get; set; }
    public string? Code { get; set; }
    public int Id { get; set; }
}

/// <summary>
/// Customer record: the id is a non-nullable int and becomes 0 when absent, while every other
/// scalar and the four nested lists stay null when missing from the input.
/// </summary>
public class CompanyItemJSON
{
    public int OUTPUT_POHODA_CUSTOMER_ID { get; set; }
    public string? OUTPUT_POHODA_ICO { get; set; }
    public string? OUTPUT_POHODA_IsForUser { get; set; }
    public string? OUTPUT_POHODA_Firma { get; set; }
    public string? OUTPUT_POHODA_Jmeno { get; set; }
    public string? OUTPUT_POHODA_Ulice { get; set; }
    public string? OUTPUT_POHODA_Obec { get; set; }
    public string? OUTPUT_POHODA_Okres { get; set; }
    public string? OUTPUT_POHODA_PSC { get; set; }
    public string? OUTPUT_POHODA_DIC { get; set; }
    public string? OUTPUT_POHODA_VPrPLKomText { get; set; }
    public string? OUTPUT_POHODA_VPrPLVydText { get; set; }
    public string? OUTPUT_POHODA_VPrPLPokusyText { get; set; }
    public string? OUTPUT_POHODA_VPrPLIndiPodm { get; set; }
    public string? OUTPUT_POHODA_Email { get; set; }
    public string? OUTPUT_POHODA_POWERUSER_EXTID { get; set; }
    public string? OUTPUT_POHODA_POWERUSER_NAME { get; set; }
    public string? OUTPUT_POHODA_POWERUSER_EMAIL { get; set; }
    public string? OUTPUT_POHODA_POWERUSER_PHONE { get; set; }
    public string? OUTPUT_POHODA_POWERUSER_KEY { get; set; }
    public string? OUTPUT_POHODA_USER_KEY { get; set; }
    public string? OUTPUT_POHODA_COMPANY_KEY { get; set; }
    public DateTime? OUTPUT_POHODA_DatumPosledniAktivity { get; set; }
    public string? key_zastupce { get; set; }
    public int? Priority { get; set; }

    /// <summary>
    /// Count and date fields are all nullable, so a missing value stays null rather than becoming 0
    /// or DateTime.MinValue.
    /// </summary>
    public int? OUTPUT_POHODA_OBJ_OZ_TODO { get; set; }
    public int? OUTPUT_POHODA_OBJ_LOGA_TODO { get; set; }
    public int? OUTPUT_POHODA_OBJ_LOGB_TODO { get; set; }
    public int? OUTPUT_POHODA_OBJ_LOGC_TODO { get; set; }
    public DateTime? OUTPUT_POHODA_OZJ_OZ_MINDATE { get; set; }
    public DateTime? OUTPUT_POHODA_OZJ_LOGA_MINDATE { get; set; }
    public DateTime? OUTPUT_POHODA_OZJ_LOGB_MINDATE { get; set; }
    public DateTime? OUTPUT_POHODA_OZJ_LOGC_MINDATE { get; set; }

    public int? OUTPUT_POHODA_POP_ZAKAZNIK_TODO { get; set; }
    public int? OUTPUT_POHODA_POP_OZ_TODO { get; set; }
    public DateTime? OUTPUT_POHODA_POP_OZ_MINDATE { get; set; }
    public DateTime? OUTPUT_POHODA_POP_ZAKAZNIK_MINDATE { get; set; }

    public string? OUTPUT_POHODA_Tel { get; set; }
    public string? OUTPUT_POHODA_Tel2 { get; set; }
    public string? OUTPUT_POHODA_GSM { get; set; }

    public List<FakturaItemJSON>? OUTPUT_POHODA_Invoices { get; set; }
    public List<ObjednavkaItemJSON>? OUTPUT_POHODA_Orders { get; set; }
    public List<PoptavkaItemJSON>? OUTPUT_POHODA_Inquiries { get; set; }
    public List<CenyItemJSON>? OUTPUT_POHODA_Prices { get; set; }

}


/// <summary>
/// Follows the same one-bit mask pattern as BiologickaFunkceItem, but is built only from its JSON
/// form, with no null handling for the name and an Id that can be reassigned without a change
/// event.
/// </summary>
public class DrzitelPovoleniItem : System.ComponentModel.INotifyPropertyChanged , IObjectFilter
{
    private string name;
    public BitArray BitMaskUnlimited { get; private set; }
    public short BitPosition { get; private set; }  // Tracks bit position

    // Constructor for deserializing from JSON
    public DrzitelPovoleniItem(int bitCount, short bitPosition, DrzitelPovoleniItemJSON item)
    {
        // The position is stored before the range check; an out-of-range value throws, so no
        // object is returned with it.
        this.BitPosition = bitPosition;  // Store bit position
        BitMaskUnlimited = new BitArray(bitCount);

        // Set the bit in the appropriate bitmask
        if (bitPosition >= 0 && bitPosition < bitCount) BitMaskUnlimited.Set(bitPosition, true);
        else throw new ArgumentOutOfRangeException(nameof(bitPosition), "Bit position must be within the range of bit count.");

        // The name field starts null, so assigning any non-null name goes through the setter as a
        // change; no handler can be attached yet.
        this.Name = item.Name;
        this.Id = item.Id;
    }

    public int Id { get; set; }

    public string Name
    {
        get { return this.name; }
        set
        {
            if (this.name != value)
            {
                this.name = value;
                NotifyPropertyChanged(nameof(this.Name));
            }
        }
    }

    public string FilterName
    {
        get
        {
            // Cuts at ten characters: a 10-character name is returned whole, and a 12-character
            // name becomes its first 10 characters plus "..".
            if (this.Name.Length <= 10)
                return this.Name;

            return this.Name.Substring(0, 10) + "..";
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    private void NotifyPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// Name defaults to empty when the input omits it.
/// </summary>
public class DrzitelPovoleniItemJSON
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}

/// <summary>
/// All four values are kept as nullable strings, dates and price included, so no parsing happens in
/// this class.
/// </summary>
public class CenyItemJSON
{
    public string? OUTPUT_POHODA_ProductID { get; set; }
    public string? OUTPUT_POHODA_DatOd { get; set; }
    public string? OUTPUT_POHODA_Akce { get; set; }
    public string? OUTPUT_POHODA_Cena { get; set; }
}

/// <summary>
/// Invoice record: dates are strings, amounts are nullable decimals, and only the key has a
/// non-null default.
/// </summary>
public class FakturaItemJSON
{
    public string? OUTPUT_POHODA_Cislo { get; set; }
    public string? OUTPUT_POHODA_Datum { get; set; }
    public string? OUTPUT_POHODA_DatSplat { get; set; }
    public string? OUTPUT_POHODA_DatLikv { get; set; }
    public decimal? OUTPUT_POHODA_TotalTax { get; set; }
    public decimal? OUTPUT_POHODA_TotalNoTax { get; set; }
    public decimal? OUTPUT_POHODA_KcLikv { get; set; }
    public string OUTPUT_POHODA_Key { get; set; } = "";


}
