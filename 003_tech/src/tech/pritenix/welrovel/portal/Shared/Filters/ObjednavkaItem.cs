/*
 * Defines the order contracts and turns an order line into its display form. ObjednavkaItemJSON
 * carries an order header with decimal totals and its line list, while ObjednavkaItemJSONdel holds
 * a similar header with its totals as strings. Each ObjednavkaRadekItem copies the raw fields of
 * an ObjednavkaRadekItemJSON and then calls TryApplyDocUnitConversion. That call may overwrite
 * Mnozstvi, Jednotka and OUTPUT_POHODA_KcJedn. It must stay last, because the KcJedn copied just
 * before it is the value kept whenever no conversion applies.
 */
using tech.pritenix.welrovel.contracts;
using PRITENIX.DATA;

namespace tech.pritenix.welrovel.portal.Shared.Filters;
/// <summary>
/// Represents an order item JSON object.
/// </summary>
public  class ObjednavkaItemJSON
{

    public string OUTPUT_POHODA_OBJEDNAVKA_ID { get; set; } = string.Empty;
    public string? OUTPUT_POHODA_Datum { get; set; }
    public string? OUTPUT_POHODA_Cislo { get; set; }
    public decimal OUTPUT_POHODA_TotalNoTax { get; set; }
    public decimal OUTPUT_POHODA_TotalTax { get; set; }
    public decimal OUTPUT_POHODA_KcJedn { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPVyriz { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjTermOd { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPPozn { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPzPopt { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjTerZ { get; set; }
    public string? OUTPUT_POHODA_VPrPLOBJPozadSpl { get; set; }
    public string? OUTPUT_POHODA_RefVPrPLOBJPoOZs { get; set; }
    public string? OUTPUT_POHODA_VPrPLOBJDatVyjOZ { get; set; }
    public string? OUTPUT_POHODA_VPrPLOBJTexVyOZ { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPotvrOZj { get; set; }
    public List<ObjednavkaRadekItemJSON>? OUTPUT_POHODA_Radky { get; set; }
    public string? OUTPUT_POHODA_LOGISTIK_DATUM { get; set; }
    public string? OUTPUT_POHODA_LOGISTIK_STAV { get; set; }
    public string? OUTPUT_POHODA_LOGISTIK_VYJADRENI { get; set; }
    public string? OUTPUT_POHODA_OZ_Komentar_Neverejny { get; set; }
    public string? OUTPUT_POHODA_LO_Komentar_Neverejny { get; set; }
}

/// <summary>
/// Differs from ObjednavkaItemJSON in holding the totals as strings and in lacking the logistics
/// and non-public comment fields.
/// </summary>
public class ObjednavkaItemJSONdel
{
    public string? OUTPUT_POHODA_OBJEDNAVKA_ID { get; set; }
    public string? OUTPUT_POHODA_Datum { get; set; }
    public string? OUTPUT_POHODA_TotalNoTax { get; set; }
    public string? OUTPUT_POHODA_Cislo { get; set; }
    public string? OUTPUT_POHODA_TotalTax { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPPozn { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPzPopt { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPVyriz { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjTerZ { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPotvrOZ { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPotvrOZj { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjTermOd { get; set; }
    public string? OUTPUT_POHODA_VPrPLOBJPozadSpl { get; set; }
    public List<ObjednavkaRadekItemJSON>? OUTPUT_POHODA_Radky { get; set; }
}

public class ObjednavkaRadekItem
{
    /// <summary>
    /// item must not be null, since its members are read directly here; globalData is only passed
    /// on to the product lookup.
    /// </summary>
    public ObjednavkaRadekItem(ObjednavkaRadekItemJSON item, GlobalData globalData)
    {
        Text = item.OUTPUT_POHODA_Text;
        Product_POHODA_ID = item.OUTPUT_POHODA_ProductID;
        Product_POHODA_Katalog = item.OUTPUT_POHODA_ProductKod;
        OUTPUT_POHODA_PriceTax = item.OUTPUT_POHODA_PriceTax;
        OUTPUT_POHODA_PriceNoTax = item.OUTPUT_POHODA_PriceNoTax;
        OUTPUT_POHODA_KcJedn = item.OUTPUT_POHODA_KcJedn;
        Polozka_Poznamka_Zakaznik = item.OUTPUT_POHODA_VPrPLObjPolPozn;
        Polozka_Pozadovana_Cena = item.OUTPUT_POHODA_VPrPLObjPolPozCe;
        Polozka_Pozadovana_Sleva_Procenta = item.OUTPUT_POHODA_VPrPLObjPolPozPr;
        // A line without a sort position gets 0.
        OUTPUT_POHODA_OrderFld = item.OUTPUT_POHODA_OrderFld ?? 0;
        TryApplyDocUnitConversion(item, globalData);
    }

    /// <summary>
    /// Converts qty/price from document unit (user-selected) to base unit when doc unit differs from base.
    /// When DOKLAD_MJ is null/empty (legacy rows), the quantity is taken as entered.
    /// </summary>
    private void TryApplyDocUnitConversion(ObjednavkaRadekItemJSON item, GlobalData globalData)
    {
        // A null quantity is treated as 0.
        var qtyEntered = item?.OUTPUT_POHODA_Mnozstvi ?? 0m;
        if (string.IsNullOrWhiteSpace(item?.OUTPUT_POHODA_DOKLAD_MJ))
        {
            // The decimal is cut toward zero, not rounded, so 2.7 becomes 2 and -2.7 becomes -2.
            // Jednotka stays null on this path, and an amount beyond the int range throws
            // OverflowException.
            Mnozstvi = (int?)qtyEntered ?? 0;
            return;
        }
        // Looks the product up by id or catalogue code. If none is found, the quantity and the raw
        // unit price are kept in the document unit.
        var product = GlobalData.TryFindProduct(globalData, item?.OUTPUT_POHODA_ProductID, item?.OUTPUT_POHODA_ProductKod);
        if (product == null)
        {
            // Truncates as in the blank-unit path, but the document unit is kept in Jednotka.
            Mnozstvi = (int)qtyEntered;
            Jednotka = item.OUTPUT_POHODA_DOKLAD_MJ;
            return;
        }
        // Falls back to "ks" and one base unit per package when the product lacks these. Both
        // conversions must succeed; otherwise the quantity and the raw price are kept in the
        // document unit.
        if (C.TryConvertQtyToBase(qtyEntered, item.OUTPUT_POHODA_DOKLAD_MJ, product.ZAKLADNI_Jednotka ?? "ks", product.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1, out var qtyBase)
            && C.TryConvertUnitPriceToBase(item.OUTPUT_POHODA_KcJedn ?? 0m, item.OUTPUT_POHODA_DOKLAD_MJ, product.ZAKLADNI_Jednotka ?? "ks", product.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1, out var priceBase))
        {
            // Only this path rounds, half away from zero: a base quantity of 12.5 becomes 13 and
            // 12.4 becomes 12.
            Mnozstvi = (int)Math.Round(qtyBase, 0, MidpointRounding.AwayFromZero);
            OUTPUT_POHODA_KcJedn = priceBase;
            // Jednotka takes the product's stored base unit, which can be null even when "ks" was
            // used for the conversion.
            Jednotka = product.ZAKLADNI_Jednotka;
        }
        else
        {
            Mnozstvi = (int)qtyEntered;
            Jednotka = item.OUTPUT_POHODA_DOKLAD_MJ;
        }
    }

    /// <summary>
    /// Whole units only: every path stores an int, so fractional amounts are lost.
    /// </summary>
    public int Mnozstvi { get; set; }
    public string? Jednotka { get; set; }
    public string? Text { get; set; }
    public string? Product_POHODA_ID { get; set; } = string.Empty;
    public string? Product_POHODA_Katalog { get; set; }
    public decimal? OUTPUT_POHODA_PriceTax { get; set; }
    public decimal? OUTPUT_POHODA_PriceNoTax { get; set; }
    public decimal? OUTPUT_POHODA_KcJedn { get; set; }
    public decimal? Polozka_Pozadovana_Cena { get; set; }
    public decimal? Polozka_Pozadovana_Sleva_Procenta { get; set; }
    public string? Polozka_Poznamka_Zakaznik { get; set; }
    public int OUTPUT_POHODA_OrderFld { get; set; }
}
//JSON
public class ObjednavkaRadekItemJSON()
{
    public decimal? OUTPUT_POHODA_Mnozstvi { get; set; }
    public string? OUTPUT_POHODA_Text { get; set; }
    public decimal? OUTPUT_POHODA_PriceTax { get; set; }
    public decimal? OUTPUT_POHODA_PriceNoTax { get; set; }
    public decimal? OUTPUT_POHODA_KcJedn { get; set; }
    public decimal? OUTPUT_POHODA_VPrPLObjPolPozCe { get; set; }
    public decimal? OUTPUT_POHODA_VPrPLObjPolPozPr { get; set; }
    public string? OUTPUT_POHODA_VPrPLObjPolPozn { get; set; }
    public int? OUTPUT_POHODA_OrderFld { get; set; }
    public string? OUTPUT_POHODA_ProductID { get; set; }
    public string? OUTPUT_POHODA_ProductKod { get; set; }
    /// <summary>
    /// Unit in which the quantity and unit price were entered; a blank value marks a line that gets
    /// no unit conversion.
    /// </summary>
    public string? OUTPUT_POHODA_DOKLAD_MJ { get; set; }
}
