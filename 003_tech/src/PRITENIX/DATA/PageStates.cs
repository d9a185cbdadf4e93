/*
 * Declares the state contracts that pages expose: shared info rows and panel flags, search text, a
 * filter result, the selected item and a full list with its filtered view. Document and product
 * pages build on two base interfaces, and most page states also extend INotifyPropertyChanged so
 * bound views can react to changes. Product category pages reuse one shape through empty
 * interfaces.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRITENIX.DATA
{
	public interface IPage_default_info_base
	{
		string InfoRow1 { get; set; }
		string InfoRow2 { get; set; }
		bool IsTopPanelVisible { get; set; }
	}

	public interface IPage_default_document_base : IPage_default_info_base
	{
		string SearchText { get; set; }
		FilterResult FilterResult { get; set; }
		bool IsFooterPanelVisible { get; set; }
	}

	/// <summary>
	/// Repeats SearchText, FilterResult and IsFooterPanelVisible instead of extending the document
	/// base, so the two bases share only the info rows.
	/// </summary>
	public interface IPage_default_product_base : IPage_default_info_base
	{
		ProductItem SELECTED_ProductItem { get; set; }
		ObservableCollection<ProductItem> LIST_ProductItems { get; set; }
		ObservableCollection<ProductItem> LIST_FilteredProductItems { get; set; }
		string SearchText { get; set; }
		FilterResult FilterResult { get; set; }
		bool IsFooterPanelVisible { get; set; }
	}

	/// <summary>
	/// Unlike most page states it has no info rows, since it does not extend
	/// IPage_default_info_base.
	/// </summary>
	public interface IPage_Admin_State : INotifyPropertyChanged
	{
		PowerUserItem SELECTED_PowerUserItem { get; set; }
		ObservableCollection<PowerUserItem> LIST_PowerUsersItems { get; set; }
		ObservableCollection<PowerUserItem> LIST_FilteredPowerUsersItems { get; set; }
		string SearchText { get; set; }
		FilterResult FilterResult { get; set; }
	}

	/// <summary>
	/// Adds a second selection for a component alongside SELECTED_ProductItem; it does not declare
	/// INotifyPropertyChanged, unlike its sibling states.
	/// </summary>
	public interface IPage_Balicky_State : IPage_default_product_base, IPage_default_info_base
	{
		ProductItem SELECTED_KomponentaItem { get; set; }
	}

	/// <summary>
	/// Holds two list pairs, usage items and products, each with a full and a filtered collection.
	/// </summary>
	public interface IPage_DlePouziti_State : IPage_default_info_base, INotifyPropertyChanged
	{
		MergedPouzitiItem SELECTED_Item { get; set; }
		ObservableCollection<MergedPouzitiItem> LIST_PouzitiItems { get; set; }
		ObservableCollection<MergedPouzitiItem> LIST_FilteredPouzitiItems { get; set; }
		ObservableCollection<ProductItem> LIST_ProductItems { get; set; }
		ObservableCollection<ProductItem> LIST_FilteredProductItems { get; set; }
		string SearchText { get; set; }
		FilterResult FilterResult { get; set; }
		bool IsFooterPanelVisible { get; set; }
	}

	/// <summary>
	/// Same shape as the order and inquiry states, differing only in the item type FakturaItem.
	/// </summary>
	public interface IPage_Faktury_State : IPage_default_document_base, IPage_default_info_base, INotifyPropertyChanged
	{
		FakturaItem SELECTED_Item { get; set; }
		string DismissedInfoSignature { get; set; }
		ObservableCollection<FakturaItem> LIST_Items { get; set; }
		ObservableCollection<FakturaItem> LIST_FilteredItems { get; set; }
	}

	/// <summary>
	/// Flat company and representative fields; each Log flag pairs with a Text string of the same
	/// prefix.
	/// </summary>
	public interface IPage_MojeFirma_State : IPage_default_info_base, INotifyPropertyChanged
	{
		string DismissedInfoSignature { get; set; }
		string IC { get; set; }
		string Telefon { get; set; }
		string Email { get; set; }
		string Firma { get; set; }
		string Jmeno { get; set; }
		string Ulice { get; set; }
		string Obec { get; set; }
		string PSC { get; set; }
		string DIC { get; set; }
		string TextovaAdresa { get; set; }
		bool KomiseLog { get; set; }
		string KomiseText { get; set; }
		bool VydejkyLog { get; set; }
		string VydejkyText { get; set; }
		bool PokusyLog { get; set; }
		string PokusyText { get; set; }
		string IndiPodm { get; set; }
		string Zastupce_Name { get; set; }
		string Zastupce_Email { get; set; }
		string Zastupce_Phone { get; set; }
	}

	/// <summary>
	/// Cache members are read-only here; StoreCachedImages is the only way through this interface
	/// to set the key and image list, and it sets them together.
	/// </summary>
	public interface IPage_Novinky_State : IPage_default_info_base, INotifyPropertyChanged
	{
		IReadOnlyList<string> CachedImageSources { get; }
		string CachedContentKey { get; }
		void StoreCachedImages(string contentKey, IEnumerable<string> imageSources);
	}

	public interface IPage_Objednavky_State : IPage_default_document_base, IPage_default_info_base, INotifyPropertyChanged
	{
		ObjednavkaItem SELECTED_Item { get; set; }
		string DismissedInfoSignature { get; set; }
		ObservableCollection<ObjednavkaItem> LIST_Items { get; set; }
		ObservableCollection<ObjednavkaItem> LIST_FilteredItems { get; set; }
	}

	public interface IPage_Poptavky_State : IPage_default_document_base, IPage_default_info_base, INotifyPropertyChanged
	{
		PoptavkaItem SELECTED_Item { get; set; }
		string DismissedInfoSignature { get; set; }
		ObservableCollection<PoptavkaItem> LIST_Items { get; set; }
		ObservableCollection<PoptavkaItem> LIST_FilteredItems { get; set; }
	}

	/// <summary>
	/// Exposes only the filtered company list, with no full list to filter from.
	/// </summary>
	public interface IPage_PowerUser_State : INotifyPropertyChanged
	{
		CompanyItem SELECTED_CompanyItem { get; set; }
		ObservableCollection<CompanyItem> LIST_FilteredItems { get; set; }
		string SearchText { get; set; }
		FilterResult FilterResult { get; set; }
	}

	/// <summary>
	/// These nine interfaces add no members; they differ from IPage_default_product_base only as
	/// separate types, one per category page.
	/// </summary>
	public interface IPage_ZalvoVikGold_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_OchranaRostlin_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Hnojiva_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Biostimulanty_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Osiva_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Komodity_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Doporucujeme_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_Akce_State : IPage_default_product_base, INotifyPropertyChanged { }
	public interface IPage_ZalvoVik_State : IPage_default_product_base, INotifyPropertyChanged { }
}
