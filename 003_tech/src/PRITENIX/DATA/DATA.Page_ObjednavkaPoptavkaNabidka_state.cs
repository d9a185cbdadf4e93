/*
 * Holds the editing state of a product document page on top of the shared info page state. It
 * keeps two ProductItem lists, a selected item for each, text notes and statements, a requested
 * due date, and a set of totals, counts and zero-price flags. Every scalar property uses the same
 * pattern: the setter compares the new value with the stored one, and only when they differ does
 * it store the value and call the inherited OnPropertyChanged with the property's name. Nothing in
 * this class computes the totals, counts or flags from the lists, so whatever fills the lists must
 * also set them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text.Json;
using PRITENIX.DATA;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Notifications;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Grids;
using System.Reflection.Metadata;
using PRITENIX;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Syncfusion.Blazor.Spinner;
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;
using Syncfusion.Blazor.Cards;
using Welrovel;
using Microsoft.Extensions.Primitives;
using System.Net.Mail;
using Syncfusion.Blazor.Calendars;
using Microsoft.AspNetCore.SignalR.Client;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
#pragma warning disable CS8618 // Non-nullable property must contain a non-null value when exiting constructor. Consider declaring as nullable.
namespace PRITENIX.DATA
{
    /// <summary>
    /// Lists, selections and scalar fields are independent. Changing one never updates another, so
    /// callers have to keep them consistent.
    /// </summary>
    public class DATA_Page_ObjednavkaPoptavkaNabidka_State : DATA_Page_default_info_State, IPage_ObjednavkaPoptavkaNabidka_State
    {
        /// <summary>
        /// This is set once, when the state object is built, to the local current time plus 14
        /// days, time of day included. For example, an object created at 10:30 on the 1st gets
        /// 10:30 on the 15th.
        /// </summary>
        private DateTime _OBJEDNAVKAPOPTAVKA_pozadovaneDatum = DateTime.Now.Add(TimeSpan.FromDays(14));
        public DateTime OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti
        {
            get { return _OBJEDNAVKAPOPTAVKA_pozadovaneDatum; }
            set
            {
                // DateTime equality compares ticks only. Assigning the same instant with a
                // different Kind therefore keeps the old value and raises nothing.
                if (_OBJEDNAVKAPOPTAVKA_pozadovaneDatum != value)
                {
                    _OBJEDNAVKAPOPTAVKA_pozadovaneDatum = value;
                    // The name is passed as a literal here rather than with nameof, so it has to
                    // match the property name exactly for bindings to update.
                    OnPropertyChanged("OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti");
                }
            }

        }

        /// <summary>
        /// This starts empty. Items added or removed notify through the collection, but assigning a
        /// new collection raises no property notification.
        /// </summary>
        public ObservableCollection<ProductItem> OBJEDNAVKAPOPTAVKA_List { get; set; } = new ObservableCollection<ProductItem>();

        /// <summary>
        /// String fields start as empty strings, not null. The ordinal != check still lets null in,
        /// and replacing an empty string with null counts as a change and notifies.
        /// </summary>
        private string _OBJEDNAVKAPOPTAVKA_poznamka = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_USER_poznamka
        {
            get { return _OBJEDNAVKAPOPTAVKA_poznamka; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_poznamka != value)
                {
                    _OBJEDNAVKAPOPTAVKA_poznamka = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_USER_poznamka));
                }
            }
        }

        private string _OBJEDNAVKAPOPTAVKA_puvodniPoptavka = string.Empty;
        /// <summary>
        /// This is stored as a plain string; nothing in this class checks its format or looks it
        /// up.
        /// </summary>
        public string OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo
        {
            get { return _OBJEDNAVKAPOPTAVKA_puvodniPoptavka; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_puvodniPoptavka != value)
                {
                    _OBJEDNAVKAPOPTAVKA_puvodniPoptavka = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_PuvodniPoptavkaCislo));
                }
            }
        }

        /// <summary>
        /// This uses the same pattern as the number above. The two stored numbers are independent,
        /// so both may be set at once.
        /// </summary>
        private string _OBJEDNAVKAPOPTAVKA_puvodniObjednavka = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo
        {
            get { return _OBJEDNAVKAPOPTAVKA_puvodniObjednavka; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_puvodniObjednavka != value)
                {
                    _OBJEDNAVKAPOPTAVKA_puvodniObjednavka = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_PuvodniObjednavkaCislo));
                }
            }
        }

        /// <summary>
        /// Null means no value. The lifted != treats a change from null to a date, or from a date
        /// to null, as a change, and null to null as no change.
        /// </summary>
        private DateTime? _OBJEDNAVKAPOPTAVKA_datumOZ = null;
        public DateTime? OBJEDNAVKAPOPTAVKA_datumOZ
        {
            get { return _OBJEDNAVKAPOPTAVKA_datumOZ; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_datumOZ != value)
                {
                    _OBJEDNAVKAPOPTAVKA_datumOZ = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_datumOZ));
                }
            }
        }

        /// <summary>
        /// This starts empty and is never derived from the date above; setting one does not set the
        /// other.
        /// </summary>
        private string _OBJEDNAVKAPOPTAVKA_jmenoOZ = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_jmenoOZ
        {
            get { return _OBJEDNAVKAPOPTAVKA_jmenoOZ; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_jmenoOZ != value)
                {
                    _OBJEDNAVKAPOPTAVKA_jmenoOZ = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_jmenoOZ));
                }
            }
        }

        private string _OBJEDNAVKAPOPTAVKA_vyjadreniOZ = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_vyjadreniOZ
        {
            get { return _OBJEDNAVKAPOPTAVKA_vyjadreniOZ; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_vyjadreniOZ != value)
                {
                    _OBJEDNAVKAPOPTAVKA_vyjadreniOZ = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_vyjadreniOZ));
                }
            }
        }

        /// <summary>
        /// The public and internal variants of each statement are separate fields, so setting one
        /// leaves its pair unchanged.
        /// </summary>
        private string _OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni
        {
            get { return _OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni != value)
                {
                    _OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_vyjadreniOZinterni));
                }
            }
        }

        private string _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK
        {
            get { return _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK != value)
                {
                    _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIK));
                }
            }
        }

        /// <summary>
        /// Like the pair above, this internal variant is stored apart from its public counterpart.
        /// </summary>
        private string _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = string.Empty;
        public string OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni
        {
            get { return _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni; }
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni != value)
                {
                    _OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_vyjadreniLOGISTIKinterni));
                }
            }
        }

        /// <summary>
        /// Decimal totals start at zero. Decimal equality ignores scale, so setting 10.00 while
        /// 10.0 is stored counts as no change: the old 10.0 stays, and its ToString still shows one
        /// decimal place.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPrice;
        public decimal OBJEDNAVKAPOPTAVKA_TotalPrice
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPrice;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPrice != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPrice = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_TotalPrice));
                }
            }
        }

        /// <summary>
        /// This is stored as given, and no relation to OBJEDNAVKAPOPTAVKA_TotalPrice is enforced.
        /// The two can disagree if only one of them is updated.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceVAT;
        public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceVAT;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceVAT != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceVAT = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_TotalPriceVAT));
                }
            }
        }

        /// <summary>
        /// This is stored independently of the totals above; nothing here subtracts it from them.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_Total_Discount;
        public decimal OBJEDNAVKAPOPTAVKA_Total_Discount
        {
            get => _OBJEDNAVKAPOPTAVKA_Total_Discount;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_Total_Discount != value)
                {
                    _OBJEDNAVKAPOPTAVKA_Total_Discount = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_Total_Discount));
                }
            }
        }



        /// <summary>
        /// This is a separate figure from OBJEDNAVKAPOPTAVKA_TotalPriceVAT; updating one leaves the
        /// other as it was.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice;
        public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_TotalPriceVAT_MyPrice));
                }
            }
        }

        /// <summary>
        /// The _demand pair is another independent set of totals with the same compare-then-notify
        /// setter.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPrice_demand;
        public decimal OBJEDNAVKAPOPTAVKA_TotalPrice_demand
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPrice_demand;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPrice_demand != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPrice_demand = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_TotalPrice_demand));
                }
            }
        }

        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand;
        public decimal OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_TotalPriceVAT_demand));
                }
            }
        }

        /// <summary>
        /// The backing fields keep the OBJEDNAVKAPOPTAVKA prefix while the properties use NABIDKA.
        /// Notifications carry the property name through nameof, so bindings must use the NABIDKA
        /// names.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceNakup;
        public decimal NABIDKA_TotalPriceNakup
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceNakup;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceNakup != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceNakup = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceNakup));
                }
            }
        }

        /// <summary>
        /// This is paired with NABIDKA_TotalPriceNakup but is not computed from it.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT;
        public decimal NABIDKA_TotalPriceNakupVAT
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceNakupVAT));
                }
            }
        }


        /// <summary>
        /// The _MyPrice and _offer variants below are four more independent decimals, each starting
        /// at zero.
        /// </summary>
        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_MyPrice;
        public decimal NABIDKA_TotalPriceNakup_MyPrice
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_MyPrice;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceNakup_MyPrice != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_MyPrice = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceNakup_MyPrice));
                }
            }
        }

        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceVATNakup_MyPrice;
        public decimal NABIDKA_TotalPriceVATNakup_MyPrice
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceVATNakup_MyPrice;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceVATNakup_MyPrice != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceVATNakup_MyPrice = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceVATNakup_MyPrice));
                }
            }
        }


        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_offer;
        public decimal NABIDKA_TotalPriceNakup_offer
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_offer;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceNakup_offer != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceNakup_offer = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceNakup_offer));
                }
            }
        }

        private decimal _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT_offer;
        public decimal NABIDKA_TotalPriceNakupVAT_offer
        {
            get => _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT_offer;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT_offer != value)
                {
                    _OBJEDNAVKAPOPTAVKA_TotalPriceNakupVAT_offer = value;
                    OnPropertyChanged(nameof(NABIDKA_TotalPriceNakupVAT_offer));
                }
            }
        }

        /// <summary>
        /// Counts start at 0 and are set by callers. Nothing here keeps them equal to the number of
        /// items in OBJEDNAVKAPOPTAVKA_List or NABIDKA_List.
        /// </summary>
        private int _OBJEDNAVKAPOPTAVKA_Count;
        public int OBJEDNAVKAPOPTAVKA_Count
        {
            get => _OBJEDNAVKAPOPTAVKA_Count;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_Count != value)
                {
                    _OBJEDNAVKAPOPTAVKA_Count = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_Count));
                }
            }
        }

        /// <summary>
        /// This is separate from OBJEDNAVKAPOPTAVKA_Count; the two counters are never compared or
        /// synchronized here.
        /// </summary>
        private int _OBJEDNAVKAPOPTAVKA_CountNakup;
        public int NABIDKA_CountNakup
        {
            get => _OBJEDNAVKAPOPTAVKA_CountNakup;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_CountNakup != value)
                {
                    _OBJEDNAVKAPOPTAVKA_CountNakup = value;
                    OnPropertyChanged(nameof(NABIDKA_CountNakup));
                }
            }
        }

        /// <summary>
        /// The flag starts false and is stored exactly as set. It is not derived from the totals,
        /// so a zero total does not turn it on by itself.
        /// </summary>
        private bool _OBJEDNAVKAPOPTAVKA_nulova_cena;
        public bool OBJEDNAVKAPOPTAVKA_nulova_cena
        {
            get => _OBJEDNAVKAPOPTAVKA_nulova_cena;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_nulova_cena != value)
                {
                    _OBJEDNAVKAPOPTAVKA_nulova_cena = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_nulova_cena));
                }
            }
        }

        /// <summary>
        /// This is the same kind of flag for the NABIDKA side, independent of the flag above.
        /// </summary>
        private bool _NABIDKA_nulova_cena;
        public bool NABIDKA_nulova_cena
        {
            get => _NABIDKA_nulova_cena;
            set
            {
                if (_NABIDKA_nulova_cena != value)
                {
                    _NABIDKA_nulova_cena = value;
                    OnPropertyChanged(nameof(NABIDKA_nulova_cena));
                }
            }
        }

        /// <summary>
        /// The setter compares with != on ProductItem, so reassigning the same reference raises
        /// nothing. The selection is not checked against OBJEDNAVKAPOPTAVKA_List and may refer to
        /// an item that is no longer in it.
        /// </summary>
        private ProductItem _OBJEDNAVKAPOPTAVKA_SELECTED_Item;
        public ProductItem OBJEDNAVKAPOPTAVKA_SELECTED_Item
        {
            get => _OBJEDNAVKAPOPTAVKA_SELECTED_Item;
            set
            {
                if (_OBJEDNAVKAPOPTAVKA_SELECTED_Item != value)
                {
                    _OBJEDNAVKAPOPTAVKA_SELECTED_Item = value;
                    OnPropertyChanged(nameof(OBJEDNAVKAPOPTAVKA_SELECTED_Item));
                }
            }
        }

        /// <summary>
        /// This is the selection for the NABIDKA side, kept apart from the one above; it starts as
        /// null.
        /// </summary>
        private ProductItem _NABIDKA_SELECTED_Item;
        public ProductItem NABIDKA_SELECTED_Item
        {
            get => _NABIDKA_SELECTED_Item;
            set
            {
                if (_NABIDKA_SELECTED_Item != value)
                {
                    _NABIDKA_SELECTED_Item = value;
                    OnPropertyChanged(nameof(NABIDKA_SELECTED_Item));
                }
            }
        }

        // PropertyChanged a OnPropertyChanged jsou ze základní třídy (nové deklarace je skrývaly).

        public ObservableCollection<ProductItem> NABIDKA_List { get; set; } = new ObservableCollection<ProductItem>();
    }
}
