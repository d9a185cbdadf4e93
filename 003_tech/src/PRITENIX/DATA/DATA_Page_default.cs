/*
 * Holds per-page view state: panel visibility, info text, search text, filter result, full and
 * filtered item lists, and the selected item. The classes build on each other. Info state adds
 * change notification, document state adds the footer flag and search, and product state adds the
 * product lists and selection. The page classes derive from product state, and a few of them add a
 * selection or an image cache. Notifying setters raise PropertyChanged only when the value
 * actually changes. The lists are ObservableCollections, so adding or removing items is announced,
 * but assigning a new list is not.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using Syncfusion.Blazor.Grids;

//-------------------------------
namespace PRITENIX.DATA;

/// <summary>
/// Root of the notifying chain: derived classes raise their own property changes through the one
/// PropertyChanged event declared here, so a page subscribes once.
/// </summary>
public class DATA_Page_default_info_State  : IPage_default_info_base
{
    private bool _IsTopPanelVisible = true;
    private string _InfoRow2 ;
    private string _InfoRow1 ;

    public bool IsTopPanelVisible
    {
        get => _IsTopPanelVisible;
        set
        {
            // Comparing first means assigning the current value raises no event; subscribers run
            // only on a real change.
            if (_IsTopPanelVisible != value)
            {
                _IsTopPanelVisible = value;
                OnPropertyChanged(nameof(IsTopPanelVisible));
            }
        }
    }
    public string InfoRow2
    {
        get => _InfoRow2;
        set
        {
            if (_InfoRow2 != value)
            {
                _InfoRow2 = value;
                OnPropertyChanged(nameof(InfoRow2));
            }
        }
    }
    public string InfoRow1
    {
        get => _InfoRow1;
        set
        {
            if (_InfoRow1 != value)
            {
                _InfoRow1 = value;
                OnPropertyChanged(nameof(InfoRow1));
            }
        }
    }
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Protected so derived state classes can announce their own properties; with no subscribers
    /// the null-conditional call does nothing.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    }


//-------------------------------

public class DATA_Page_default_document_State : DATA_Page_default_info_State, IPage_default_document_base, IPage_default_info_base
{
    private bool _IsFooterPanelVisible = true;
    public bool IsFooterPanelVisible
    {
        get => _IsFooterPanelVisible;
        set
        {
            if (_IsFooterPanelVisible != value)
            {
                _IsFooterPanelVisible = value;
                OnPropertyChanged(nameof(IsFooterPanelVisible));
            }
        }
    }
    /// <summary>
    /// SearchText and FilterResult are plain auto-properties, so changing them raises no
    /// PropertyChanged.
    /// </summary>
    public string SearchText { get; set; }
    public FilterResult FilterResult { get; set; } = new FilterResult();
    // PropertyChanged a OnPropertyChanged jsou ze základní třídy, takže odběratelé vidí
    // změny základních i odvozených vlastností (nové deklarace je dříve skrývaly).

    }


    //------------------------------------
    public class DATA_Page_default_product_State : DATA_Page_default_document_State, IPage_default_product_base, IPage_default_info_base
    {
        



        /// <summary>
        /// Null until a product is chosen; the setter notifies only when ProductItem's != operator
        /// reports a different item.
        /// </summary>
        private ProductItem _SELECTED_ProductItem=null;
        public ProductItem SELECTED_ProductItem { 
            get =>_SELECTED_ProductItem;
            set
            {
                if (_SELECTED_ProductItem != value)
                {
                    _SELECTED_ProductItem = value;
                    OnPropertyChanged(nameof(SELECTED_ProductItem));
                }
            }
         }
        /// <summary>
        /// Both lists start empty per instance and are separate collections, so the filtered list
        /// can differ from the full list without altering it.
        /// </summary>
        public ObservableCollection<ProductItem> LIST_ProductItems  { get; set; } = new ObservableCollection<ProductItem>();
        //
        public ObservableCollection<ProductItem> LIST_FilteredProductItems  { get; set; } = new ObservableCollection<ProductItem>();
        //




    public DATA_Page_default_product_State()
    {
          
    }

}






   //----------------------------------
    public class DATA_Page_ZalvoVikGold_State : DATA_Page_default_product_State, IPage_ZalvoVikGold_State
    {
        /// <summary>
        /// Adds nothing to product state; it gives the page a distinct type implementing that
        /// page's interface.
        /// </summary>
        public DATA_Page_ZalvoVikGold_State(){}
    }
    public class DATA_Page_OchranaRostlin_State : DATA_Page_default_product_State, IPage_OchranaRostlin_State
    {
        public DATA_Page_OchranaRostlin_State(){}

    }
    public class DATA_Page_Balicky_State : DATA_Page_default_product_State, IPage_Balicky_State
    {
        public DATA_Page_Balicky_State(){}
        //
        private ProductItem _SELECTED_KomponentaItem=null;
        /// <summary>
        /// A second selection beside SELECTED_ProductItem with the same change-only notification,
        /// so picking a component leaves the selected product as it is.
        /// </summary>
        public ProductItem SELECTED_KomponentaItem { 
            get =>_SELECTED_KomponentaItem;
            set
            {
                if (_SELECTED_KomponentaItem != value)
                {
                    _SELECTED_KomponentaItem = value;
                    OnPropertyChanged(nameof(SELECTED_KomponentaItem));
                }
            }
         }


    }

    public class DATA_Page_Hnojiva_State : DATA_Page_default_product_State, IPage_Hnojiva_State
    {
        public DATA_Page_Hnojiva_State(){}

    }

    public class DATA_Page_Biostimulanty_State : DATA_Page_default_product_State, IPage_Biostimulanty_State
    {
        public DATA_Page_Biostimulanty_State(){}

    }

    public class DATA_Page_Osiva_State : DATA_Page_default_product_State, IPage_Osiva_State
    {
        public DATA_Page_Osiva_State(){}
    }

    public class Page_Komodity_State : DATA_Page_default_product_State, IPage_Komodity_State
    {
        public Page_Komodity_State(){}

    }
   //-------------------------------
    public class DATA_Page_DlePouziti : DATA_Page_default_info_State , IPage_DlePouziti_State
    {
        /// <summary>
        /// Derives from info state rather than document state, so it declares its own footer flag,
        /// search text and filter result, which behave like the document state ones.
        /// </summary>
        private bool _IsFooterPanelVisible = true;
        public bool IsFooterPanelVisible
        {
            get => _IsFooterPanelVisible;
            set
            {
                if (_IsFooterPanelVisible != value)
                {
                    _IsFooterPanelVisible = value;
                    OnPropertyChanged(nameof(IsFooterPanelVisible));
                }
            }
        }
        public string SearchText { get; set; }
        public FilterResult FilterResult { get; set; } = new FilterResult();
        //
        private MergedPouzitiItem _SELECTED_Item=null;
        public MergedPouzitiItem SELECTED_Item { 
            get =>_SELECTED_Item;
            set
            {
                if (_SELECTED_Item != value)
                {
                    _SELECTED_Item = value;
                    OnPropertyChanged(nameof(SELECTED_Item));
                }
            }
         }
        /// <summary>
        /// Two parallel pairs of lists, usage items and products, each with a full and a filtered
        /// collection, all created empty.
        /// </summary>
        public ObservableCollection<MergedPouzitiItem> LIST_PouzitiItems  { get; set; } = new ObservableCollection<MergedPouzitiItem>();
        public ObservableCollection<MergedPouzitiItem> LIST_FilteredPouzitiItems  { get; set; } = new ObservableCollection<MergedPouzitiItem>();
        //
        public ObservableCollection<ProductItem> LIST_ProductItems  { get; set; } = new ObservableCollection<ProductItem>();
        //
        public ObservableCollection<ProductItem> LIST_FilteredProductItems  { get; set; } = new ObservableCollection<ProductItem>();
        //


        public DATA_Page_DlePouziti(){}


    }



    //-------------------------------
    // KAMARÁDI STAV
    public class DATA_Page_Admin_State : IPage_Admin_State
    {
        /// <summary>
        /// Unlike the classes above, the lists and FilterResult here start as null, and setting a
        /// property raises no event unless a derived class calls OnPropertyChanged.
        /// </summary>
        public PowerUserItem? SELECTED_PowerUserItem { get; set; }
        public ObservableCollection<PowerUserItem> LIST_PowerUsersItems { get; set; }
        public ObservableCollection<PowerUserItem> LIST_FilteredPowerUsersItems { get; set; }

        public string SearchText { get; set; }
        public FilterResult FilterResult { get; set; }
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }



    }
   //-------------------------------
    // POWERUSER STAV
    public class DATA_Page_PowerUser_State : IPage_PowerUser_State
    {
        /// <summary>
        /// Same pattern as the admin state: the selection, the filtered list and the filter start
        /// null, and assignments are not announced.
        /// </summary>
        public CompanyItem? SELECTED_CompanyItem { get; set; }
        public ObservableCollection<CompanyItem> LIST_FilteredItems { get; set; }

        public string SearchText { get; set; }
        public FilterResult FilterResult { get; set; }
        
    
        
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

   //-------------------------------
    // HOME STAV
    public class DATA_Page_Novinky_State : DATA_Page_default_product_State, IPage_Novinky_State
    {
        /// <summary>
        /// Image sources cached under a content key. The cache starts empty with a null key, so a
        /// caller can compare CachedContentKey with its current key.
        /// </summary>
        private IReadOnlyList<string> _cachedImageSources = Array.Empty<string>();

        public IReadOnlyList<string> CachedImageSources => _cachedImageSources;

        public string? CachedContentKey { get; private set; }

        public void StoreCachedImages(string contentKey, IEnumerable<string> imageSources)
        {
            // ToArray copies the sequence, and null stores an empty list. Example:
            // StoreCachedImages("k1", null) leaves CachedImageSources empty and sets
            // CachedContentKey to "k1".
            _cachedImageSources = imageSources?.ToArray() ?? Array.Empty<string>();
            CachedContentKey = contentKey;
        }
    }
        //-------------------------------
        // novos STAVY
    public class DATA_Page_Doporucujeme_State : DATA_Page_default_product_State, IPage_Doporucujeme_State
    {
        public DATA_Page_Doporucujeme_State() { }
    }
   
     public class DATA_Page_Akce_State : DATA_Page_default_product_State, IPage_Akce_State
    {
        public DATA_Page_Akce_State() { }
    }
