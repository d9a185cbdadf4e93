using System;
using System.Collections.Generic;

namespace tech.pritenix.welrovel.contracts
{
    /// <summary>
    /// Represents an product item from MySQL database when count tables (like counfing plodiny) are not needed.
    /// </summary>
    public class ProductItemJSON
    {


        /// <summary>
        /// A flat product record. Fields prefixed MERGE, MDB and POHODA come from different
        /// sources.
        /// </summary>
        public string? OUTPUT_MERGE_PRIPRAVEK { get; set; }
        public int OUTPUT_MDB_Sortiment_Pol { get; set; }
        public string? OUTPUT_MERGE_KATALOG { get; set; }
        public string? OUTPUT_MDB_Sortiment_CisBal { get; set; }
        public int OUTPUT_MERGE_VIDITELNOSTZASOBY { get; set; }
        public string? OUTPUT_POHODA_EXTID { get; set; }
        public string? OUTPUT_POHODA_ProductID { get; set; }
        public string? OUTPUT_MDB_Sortiment_Baleni { get; set; }
        /// <summary>
        /// Superseded by the string field OUTPUT_MERGE_Sortiment_ProdejniCena below.
        /// </summary>
        [Obsolete]
        public decimal MDB_Sortiment_ProdejniCena { get; set; }
        public string? OUTPUT_MERGE_Sortiment_ProdejniCena { get; set; }
        public decimal OUTPUT_MERGE_NakupC { get; set; }
        public string? OUTPUT_MERGE_poznamka1 { get; set; }
        public string? OUTPUT_MERGE_poznamka2 { get; set; }
        public string? OUTPUT_MDB_string_01 { get; set; }
        /// <summary>
        /// Reuses the order line JSON type.
        /// </summary>
        public List<ObjednavkaRadekItemJSON>? OUTPUT_POHODA_Radky { get; set; }
        //Menu flags pro bitmask 
        public int menu00_vse { get; set; }
        /// <summary>
        /// Top-level menu flags are not nullable and default to 0 when absent.
        /// </summary>
        public int menu01_welrovel { get; set; }
        public int menu02_ochrana { get; set; }
        public int menu03_balicky { get; set; }
        public int menu04_hnojiva { get; set; }
        public int menu05_biostimulanty { get; set; }
        public int menu06_osiva { get; set; }
        /// <summary>
        /// Submenu flags are nullable, so an absent flag stays distinct from 0.
        /// </summary>
        public int? menu06_01 { get; set; }
        public int? menu06_02 { get; set; }
        public int? menu06_03 { get; set; }
        public int? menu06_04 { get; set; }
        public int menu07_komodity { get; set; }
        public int? menu05_01 { get; set; }
        public int? menu05_02 { get; set; }
        public int? menu05_03 { get; set; }
        public int? menu04_01 { get; set; }
        public int? menu04_02 { get; set; }
        public int? menu02_01 { get; set; }
        public int? menu02_02 { get; set; }
        public int? menu02_03 { get; set; }
        public int? menu02_04 { get; set; }
        public int? menu02_05 { get; set; }
        public int? menu02_06 { get; set; }
        public int? menu02_07 { get; set; }
        public int? menu02_08 { get; set; }
        public int? menu02_09 { get; set; }
        public int? menu02_10 { get; set; }
        public decimal? OUTPUT_MDB_Sortiment_CenaKomponenty { get; set; }


        /// <summary>
        /// The value decides visibility, with 0 meaning the product is hidden.
        /// </summary>
        public int OUTPUT_MERGE_VIP { get; set; }//2 means VIP, 1 means normal product, 0 means hidden
        public string? OUTPUT_MERGE_DOSTUPNOST { get; set; }
        /// <summary>
        /// CISLO_REGISTRACE
        /// </summary>
        public string? OUTPUT_MDB_key_pripravek { get; set; }
        /// <summary>
        /// Obchodní název produktu.
        /// </summary>
        public string? OUTPUT_MDB_Pripravky_NazUcLatP { get; set; }
        public string? OUTPUT_MDB_Pripravky_BioFunP { get; set; }

        public int OUTPUT_id_vyrobce { get; set; }
        public int OUTPUT_id_forma { get; set; }
        public int OUTPUT_id_stavrozhodnuti { get; set; }
        public int OUTPUT_id_drzitelpovoleni { get; set; }
        /// <summary>
        /// These lists may be null when absent, not just empty.
        /// </summary>
        public List<int>? OUTPUT_id_biologickafunkce { get; set; }
        public List<int>? OUTPUT_id_ucinnalatka { get; set; }
        public List<int>? OUTPUT_id_komponenta { get; set; }

        /// <summary>
        /// List of produkct file keys.
        /// </summary>
        public List<FileItemJSON>? OUTPUT_HDD_FileKeys { get; set; }

        /// <summary>
        /// Unit of measure from MDB (JEDNOTKA_VYCHOZI).
        /// </summary>
        public string? MDB_JednotkaVychozi { get; set; }
        /// <summary>
        /// Unit of measure from MDB (JEDNOTKA_ALTERNATIVNI).
        /// </summary>
        public string? MDB_JednotkaAlternativni { get; set; }
        /// <summary>
        /// Merged unit of measure used in output.
        /// </summary>
        public string? OUTPUT_MERGE_JEDNOTKA { get; set; }
        /// <summary>
        /// Merged number of base units per package/container.
        /// </summary>
        public decimal? OUTPUT_MERGE_JEDNOTEK_V_BALENI { get; set; }
        /// <summary>
        /// ŽNS - in Pohoda:OTÚAM
        /// </summary>
        public string? OUTPUT_POHODA_MJ { get; set; }
    }

}
