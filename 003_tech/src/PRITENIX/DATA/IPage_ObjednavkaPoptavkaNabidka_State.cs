/*
 * Defines the state contract for a page that holds two lists of ProductItem,
 * OBJEDNAVKAPOPTAVKA_List and NABIDKA_List, each with its own selected item, text and date fields,
 * counts, zero-price flags and decimal totals. It extends INotifyPropertyChanged, so
 * implementations can raise change events for bound views.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRITENIX.DATA;
public interface IPage_ObjednavkaPoptavkaNabidka_State: IPage_default_info_base, INotifyPropertyChanged
{
    /// <summary>
    /// Static members belong to the interface type itself, so implementers do not get their own
    /// copies and code reads them through the interface name.
    /// </summary>
    public static readonly decimal PriceAdjustmentPercentageMax = 0.3m;
    public static readonly decimal PriceAdjustmentPercentageMin = 0.3m;
    // Business values (Product items)

    // text variables
    public ObservableCollection<ProductItem> OBJEDNAVKAPOPTAVKA_List { get; set; }
    /// <summary>
    /// ObservableCollection raises CollectionChanged on add, remove or replace, but not when a
    /// property of an item inside it changes.
    /// </summary>
    public ObservableCollection<ProductItem> NABIDKA_List { get; set; }
    public ProductItem OBJEDNAVKAPOPTAVKA_SELECTED_Item { get; set; }
    public ProductItem NABIDKA_SELECTED_Item { get; set; }

    public DateTime OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti { get; set; }
    public string OBJEDNAVKAPOPTAVKA_USER_poznamka { get; set; }
    public string OBJEDNAVKAPOPTAVKA_vyjadreniOZ { get; set; }
    public string OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni { get; set; }
    public string OBJEDNAVKAPOPTAVKA_jmenoOZ { get; set; }
    /// <summary>
    /// Nullable, unlike the date above, so implementations can leave it without a value.
    /// </summary>
    public DateTime? OBJEDNAVKAPOPTAVKA_datumOZ { get; set; }
    public string OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK { get; set; }
    public string OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni { get; set; }
    public string OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo { get; set; }
    public string OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo { get; set; }

    // definujeme ostatni promenne
    public int OBJEDNAVKAPOPTAVKA_Count { get; set; }
    public bool OBJEDNAVKAPOPTAVKA_nulova_cena { get; set; }
    /// <summary>
    /// Every total here has a public setter, so the interface does not tie it to the list contents;
    /// keeping them consistent is up to the implementation.
    /// </summary>
    public decimal OBJEDNAVKAPOPTAVKA_TotalPrice { get; set; }
    public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT { get; set; }
    public decimal OBJEDNAVKAPOPTAVKA_Total_Discount { get; set; }
    public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice { get; set; }	// počítaná hodnota
    public decimal OBJEDNAVKAPOPTAVKA_TotalPrice_demand { get; set; }
    public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand { get; set; }

    public int NABIDKA_CountNakup { get; set; }
    public bool NABIDKA_nulova_cena { get; set; }
    public decimal NABIDKA_TotalPriceNakup { get; set; }
    public decimal NABIDKA_TotalPriceNakupVAT { get; set; }
    public decimal NABIDKA_TotalPriceNakup_MyPrice { get; set; }   // počítaná hodnota
    public decimal NABIDKA_TotalPriceVATNakup_MyPrice { get; set; } // počítaná hodnota
    public decimal NABIDKA_TotalPriceNakup_offer { get; set; }
    public decimal NABIDKA_TotalPriceNakupVAT_offer { get; set; }
}
