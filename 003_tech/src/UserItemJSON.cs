/*
 * Holds one customer record as plain properties for JSON deserialization: a numeric customer id,
 * mostly string fields for company, contact and key data, an optional priority, and four lists of
 * related item types.
 */
using System.Collections.Generic;

public class UserItemJSON
{
    /// <summary>
    /// This id and Priority are the only value-typed fields; a missing JSON value leaves this id at
    /// 0.
    /// </summary>
    public int OUTPUT_POHODA_CUSTOMER_ID { get; set; }
    public string OUTPUT_POHODA_ICO { get; set; }
    /// <summary>
    /// Stored as text rather than a bool, so any flag meaning has to be parsed by the code that
    /// reads it.
    /// </summary>
    public string OUTPUT_POHODA_IsForUser { get; set; }
    public string OUTPUT_POHODA_Firma { get; set; }
    public string OUTPUT_POHODA_Jmeno { get; set; }
    public string OUTPUT_POHODA_Ulice { get; set; }
    public string OUTPUT_POHODA_Obec { get; set; }
    public string OUTPUT_POHODA_Okres { get; set; }
    public string OUTPUT_POHODA_PSC { get; set; }
    public string OUTPUT_POHODA_DIC { get; set; }
    public string OUTPUT_POHODA_VPrPLKomText { get; set; }
    public string OUTPUT_POHODA_VPrPLVydText { get; set; }
    public string OUTPUT_POHODA_VPrPLPokusyText { get; set; }
    public string OUTPUT_POHODA_VPrPLIndiPodm { get; set; }
    public string OUTPUT_POHODA_Email { get; set; }
    public string OUTPUT_POHODA_POWERUSER_EXTID { get; set; }
    public string OUTPUT_POHODA_POWERUSER_NAME { get; set; }
    public string OUTPUT_POHODA_POWERUSER_EMAIL { get; set; }
    public string OUTPUT_POHODA_POWERUSER_PHONE { get; set; }
    public string OUTPUT_POHODA_POWERUSER_KEY { get; set; }
    public string OUTPUT_POHODA_USER_KEY { get; set; }
    public string OUTPUT_POHODA_COMPANY_KEY { get; set; }
    public string key_zastupce { get; set; }
    /// <summary>
    /// Nullable, so a record without a priority stays null instead of becoming 0.
    /// </summary>
    public int? Priority { get; set; }
    /// <summary>
    /// These lists stay null when they are absent from the input, so readers should check before
    /// iterating them.
    /// </summary>
    public List<FakturaItemJSON> OUTPUT_POHODA_Invoices { get; set; }
    public List<ObjednavkaItemJSON> OUTPUT_POHODA_Orders { get; set; }
    public List<PoptavkaItemJSON> OUTPUT_POHODA_Inquiries { get; set; }
    public List<CenyItemJSON> OUTPUT_POHODA_Prices { get; set; }
}
