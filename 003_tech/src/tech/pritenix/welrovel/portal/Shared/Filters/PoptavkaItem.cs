/*
 * Defines the inquiry contracts and turns an inquiry line into its display form, mirroring the
 * order types. PoptavkaItemJSON holds the inquiry header with decimal totals and its
 * PoptavkaRadekItemJSON lines. PoptavkaRadekItem copies a line's raw fields and then calls
 * TryApplyDocUnitConversion. That method reaches the same results as the order line's version, but
 * it sets the document-unit fallback before the product lookup instead of repeating it in each
 * failure branch.
 */
using System;
using System.Collections.Generic;
using tech.pritenix.welrovel.contracts;
using PRITENIX.DATA;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    /// <summary>
    /// Represents an inquiry item JSON object.
    /// </summary>
    public class PoptavkaItemJSON
    {

        public string OUTPUT_POHODA_POPTAVKA_ID { get; set; } = string.Empty;
        public string? OUTPUT_POHODA_Datum { get; set; }
        public string? OUTPUT_POHODA_Cislo { get; set; }
        /// <summary>
        /// Totals are decimal, so a value missing from the input leaves 0 rather than null.
        /// </summary>
        public decimal OUTPUT_POHODA_TotalNoTax { get; set; }
        public decimal OUTPUT_POHODA_TotalTax { get; set; }
        public string? OUTPUT_POHODA_VPrPLPOPPozadSpl { get; set; }
        public string? OUTPUT_POHODA_VPrPLPopPPozn { get; set; }
        public string? OUTPUT_POHODA_RefVPrPLPOPZaSch { get; set; }
        public string? OUTPUT_POHODA_VPrPLPOPZaDatVyj { get; set; }
        public string? OUTPUT_POHODA_VPrPLPOPOZTexVyj { get; set; }
        public string? OUTPUT_POHODA_RefVPrPLPOPOZsch { get; set; }
        public string? OUTPUT_POHODA_VPrPLPOPOZDatVyj { get; set; }
        public string? OUTPUT_POHODA_VPrPLObjPotvrOZj { get; set; }
        public string? OUTPUT_POHODA_OZ_Komentar_Neverejny { get; set; }
        /// <summary>
        /// Raw line data, with each quantity still in the document unit named by
        /// OUTPUT_POHODA_DOKLAD_MJ.
        /// </summary>
        public List<PoptavkaRadekItemJSON>? OUTPUT_POHODA_Radky { get; set; }
    }

    public class PoptavkaRadekItem
    {
        /// <summary>
        /// item is read directly, so it must not be null. The conversion call stays last so that it
        /// can replace the unit price copied here.
        /// </summary>
        public PoptavkaRadekItem(PoptavkaRadekItemJSON item, GlobalData globalData)
        {
            Text = item.OUTPUT_POHODA_Text;
            Product_POHODA_ID = item.OUTPUT_POHODA_ProductID;
            Product_POHODA_Katalog = item.OUTPUT_POHODA_ProductKod;
            OUTPUT_POHODA_PriceTax = item.OUTPUT_POHODA_PriceTax;
            OUTPUT_POHODA_PriceNoTax = item.OUTPUT_POHODA_PriceNoTax;
            OUTPUT_POHODA_KcJedn = item.OUTPUT_POHODA_KcJedn;
            Polozka_Poznamka_Zakaznik= item.OUTPUT_POHODA_VPrPLPopPolPozn;
            Polozka_Pozadovana_Cena = item.OUTPUT_POHODA_VPrPLPopPolPozCe;
            Polozka_Pozadovana_Sleva_Procenta = item.OUTPUT_POHODA_VPrPLPopPolPozPr;
            // A line without a sort position gets 0.
            OUTPUT_POHODA_OrderFld = item.OUTPUT_POHODA_OrderFld ?? 0;
            TryApplyDocUnitConversion(item, globalData);
        }

        /// <summary>
        /// Converts qty/price from document unit (user-selected) to base unit when doc unit differs from base.
        /// When DOKLAD_MJ is null/empty (legacy rows), the quantity is taken as entered.
        /// </summary>
        private void TryApplyDocUnitConversion(PoptavkaRadekItemJSON item, GlobalData globalData)
        {
            // A null quantity is treated as 0.
            var qtyEntered = item?.OUTPUT_POHODA_Mnozstvi ?? 0m;
            if (string.IsNullOrWhiteSpace(item?.OUTPUT_POHODA_DOKLAD_MJ))
            {
                // Truncates toward zero, so 3.9 becomes 3. Jednotka stays null here, and an amount
                // beyond the int range throws OverflowException.
                Mnozstvi = (int?)qtyEntered ?? 0;
                return;
            }
            // Without a matching product or conversion, Mnozstvi keeps the entered quantity in the document
            // unit and the unit price stays raw.
            Mnozstvi = (int)qtyEntered;
            Jednotka = item.OUTPUT_POHODA_DOKLAD_MJ;
            var product = GlobalData.TryFindProduct(globalData, item?.OUTPUT_POHODA_ProductID, item?.OUTPUT_POHODA_ProductKod);
            if (product == null) return;
            if (C.TryConvertQtyToBase(qtyEntered, item.OUTPUT_POHODA_DOKLAD_MJ, product.ZAKLADNI_Jednotka ?? "ks", product.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1, out var qtyBase)
                && C.TryConvertUnitPriceToBase(item.OUTPUT_POHODA_KcJedn ?? 0m, item.OUTPUT_POHODA_DOKLAD_MJ, product.ZAKLADNI_Jednotka ?? "ks", product.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1, out var priceBase))
            {
                // Overwrites the preset values only when both conversions succeed. The base
                // quantity rounds half away from zero, so 7.5 becomes 8 and 7.49 becomes 7.
                Mnozstvi = (int)Math.Round(qtyBase, 0, MidpointRounding.AwayFromZero);
                OUTPUT_POHODA_KcJedn = priceBase;
                // Takes the product's stored base unit, which may be null even though "ks" stood
                // in during the conversion.
                Jednotka = product.ZAKLADNI_Jednotka;
            }
        }

        /// <summary>
        /// Always whole units; fractions are lost by truncation or by rounding, depending on the
        /// path.
        /// </summary>
        public int Mnozstvi { get; set; }
        public string? Text { get; set; }
        public int OUTPUT_POHODA_OrderFld { get; set; }
        public string? Product_POHODA_ID { get; set; } = string.Empty;
        public string? Product_POHODA_Katalog { get; set; }
        public decimal? OUTPUT_POHODA_PriceTax { get; set; }
        public decimal? OUTPUT_POHODA_PriceNoTax { get; set; }
        public string? Jednotka { get; set; }
        public decimal? OUTPUT_POHODA_KcJedn { get; set; }
        public decimal? Polozka_Pozadovana_Cena { get; set; }
        public decimal? Polozka_Pozadovana_Sleva_Procenta { get; set; }
        public string? Polozka_Poznamka_Zakaznik { get; set; }

    }
    //JSON
    public class PoptavkaRadekItemJSON()
    {
        public decimal? OUTPUT_POHODA_Mnozstvi { get; set; }
        public string? OUTPUT_POHODA_Text { get; set; }
        public decimal? OUTPUT_POHODA_PriceTax { get; set; }
        public decimal? OUTPUT_POHODA_PriceNoTax { get; set; }
        public decimal? OUTPUT_POHODA_KcJedn { get; set; }
        public decimal? OUTPUT_POHODA_VPrPLPopPolPozCe { get; set; }
        public decimal? OUTPUT_POHODA_VPrPLPopPolPozPr { get; set; }
        public string? OUTPUT_POHODA_VPrPLPopPolPozn { get; set; }
        public int? OUTPUT_POHODA_OrderFld { get; set; }
        public string? OUTPUT_POHODA_ProductID { get; set; }
        public string? OUTPUT_POHODA_ProductKod { get; set; }
        /// <summary>
        /// Document unit of the entered quantity and price; a blank value means the line is taken
        /// as entered, without conversion.
        /// </summary>
        public string? OUTPUT_POHODA_DOKLAD_MJ { get; set; }
    }
}
