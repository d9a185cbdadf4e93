/*
 * Defines integer codes for the data exchanged between client, hub and server, and for the states
 * of orders, inquiries, customers and invoices. Several enums give one number more than one name,
 * and some start from 1 or skip values, so the numeric values, not the declaration order, identify
 * a member.
 */
namespace PRITENIX.DATA
{
	/// <summary>
	/// QUAVITRO codes 10–12 share their numbers with DataType_HUB_TO_SRV.
	/// </summary>
	public enum BINARYDATA__CLI_TO_HUB
	{
		SharedOrder = 1,
		NewOrder = 2,
		QUAVITRO_Prodej = 10,
		QUAVITRO_Nakup = 11,
		QUAVITRO_Inventura = 12
	}

	public enum ChunkReceiverReturnValue
	{
		NotAll = 0,
		Ok = 1,
		Done = 2
	}

	/// <summary>
	/// The alias names share a value with Schvaleno and Zamitnuta; ToString on such a value may
	/// return either name.
	/// </summary>
	public enum Customer_Stav
	{
		ZAK_bez_vyjadreni = 1,
		Schvaleno = 2,
		Zamitnuta = 3,
		ACCEPTED_CUSTOMER = Schvaleno, REFUSE_CUSTOMER = Zamitnuta
	}

	/// <summary>
	/// CLIENTAPP_SETINGS (3) and DATAID (2) use the same numbers as in DataType_SRV_TO_HUB.
	/// </summary>
	public enum DataType_HUB_TO_CLI
	{
		SharedOrders = 5,
		SharedOrder = 4,
		CLIENTAPP_SETINGS = 3,
		DATAID = 2
	}

	public enum DataType_HUB_TO_SRV
	{
		QUAVITRO_Prodej = 10,
		QUAVITRO_Nakup = 11,
		QUAVITRO_Inventura = 12
	}

	public enum DataType_SRV_TO_HUB
	{
		FASTFILES_LIST = 0,
		CLIENTAPP_SETINGS = 3,
		SLOWFILES_LIST = 1,
		DATAID = 2,
		LIST_Customers = 10,
		LIST_Activations = 11,
		LIST_Lives = 12,
		NATURA_EanVsName = 13,
		UNDEFINED = 999
	}

	/// <summary>
	/// Numbering differs from FakturaVisualStatus (Paid is 3 here, 0 there), so casting one enum to
	/// the other does not keep the meaning.
	/// </summary>
	public enum FakturaStatusFilter
	{
		All = 0,
		Unpaid = 1,
		Overdue = 2,
		Paid = 3
	}

	public enum FakturaVisualStatus
	{
		Paid = 0,
		Overdue = 1,
		DueToday = 2,
		BeforeDue = 3,
		Unpaid = 4
	}

	public enum HUB_ConnectionType
	{
		LANDATOR_APP = 0,
		UNKNOW = 1
	}

	public enum HUB_WarehouseTransportType
	{
		ByID = 0,
		byEXTID = 1
	}

	public enum LOGISTIK_Stav
	{
		K_Vyjadreni = 1,
		Schvaleno = 2,
		Zamitnuta = 3,
		Zamitnuto = Zamitnuta
	}

	/// <summary>
	/// Not marked [Flags], so a combined value such as OZ_full | Katalog (6) has no name and prints
	/// as 6.
	/// </summary>
	public enum OSAccountRightType
	{
		User = 0,
		OZ_limited = 1,
		OZ_full = 2,
		Katalog = 4
	}

	public enum OZ_Stav
	{
		K_Vyjadreni = 1,
		Schvaleno = 2,
		Zamitnuta = 3,
		Zamitnuto = Zamitnuta, ACCEPTED_OZ = Schvaleno, REFUSE_OZ = Zamitnuta
	}

	public enum OrderState
	{
		HUB = 0,
		SERVER_RAW = 1,
		SERVER_RECEIVED = 2,
		SERVER_IMPORT = 3,
		SERVER_ACHIV = 4,
		ERROR = 5
	}

	internal enum PendingQueueRemovalReason
	{
		Expired = 0,
		MissingCreatedAt = 1,
		InvalidItem = 2
	}

	public enum PriceType
	{
		Action = 0,
		DPC = 1,
		Base = 2
	}

	public enum STOREDATA_DATATYPE
	{
		Orders = 0,
		Inquiries = 1
	}

	/// <summary>
	/// No member is 0, so an unset field holds an unnamed value.
	/// </summary>
	public enum SalesOrderDelivery
	{
		CustomerOwn = 3,
		Landator = 1,
		Spedice = 2
	}

	public enum SalesOrderPayment
	{
		Invoice = 0,
		InAdvance = 1,
		OnDelivery = 2,
		CashToOZ = 3
	}

	public enum ShowPackEnum
	{
		None = 0,
		CountPerUnit = 1,
		Text = 2
	}

	public enum StavObjednavky_GLOBAL
	{
		OZ_Ceka_na_vyjadreni_Od_OZ = 10,
		OZ_Odmitnuta = 11,
		OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA = 12,
		LOGISTIK_Odmitnuta = 20,
		LOGISTIK_Potrzena = 21,
		POHODA_Pripraveno = 4,
		POHODA_Odeslano = 5,
		nepodporovany = 6,
		processing = 7,
		schvalenoOZ = OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA, zamitnutoOZ = OZ_Odmitnuta, schvalenoLogistik = LOGISTIK_Potrzena, zamitnutoLogistik = LOGISTIK_Odmitnuta
	}

	/// <summary>
	/// evaluated and OZ_schvalena_ceka_na_navrh both equal ZAK_ceka_na_rozhodnuti (3); cancelled
	/// and OZ_zamitnuta equal OZ_Odmitnuta (20).
	/// </summary>
	public enum StavPoptavky_GLOBAL
	{
		OZ_nova_ceka_na_vyjadreni = 1,
		OZ_Odmitnuta = 20,
		ZAK_ceka_na_rozhodnuti = 3,
		ZAK_Objednano = 40,
		ZAK_Odmitnuto = 50,
		nepodporovany = 66,
		processing = 70,
		evaluated = ZAK_ceka_na_rozhodnuti, OZ_schvalena_ceka_na_navrh = ZAK_ceka_na_rozhodnuti, cancelled = OZ_Odmitnuta, OZ_zamitnuta = OZ_Odmitnuta,
		AcceptedByCustomer = ZAK_Objednano, RejectedOffline = ZAK_Odmitnuto
	}

	public enum Stav_PRO_Zakaznika
	{
		posouzeni = 1,
		zamitnuta = 2,
		POTVRZENO = 3,
		objednano = 4,
		zruseno = 5
	}

	public enum WorkOrder
	{
		Order_A = 0,
		Order_B = 1,
		Order_C = 2,
		Order_D = 3,
		Order_E = 4,
		Order_T1_1_F = 5,
		Order_T1_2_G = 6,
		Order_T2_1_H = 7,
		Order_T2_2_I = 8
	}
}
