/*
 * Loads JSON data as a list or as a single object of a caller-chosen type. In offline mode it
 * reads a file from the app data directory; in online mode it downloads the text through
 * GlobalData, using a URL looked up by key in RECEIVED_LOCAL_DATA_KEYS. Public methods resolve the
 * path with GetJsonFilePathAsync, then fetch and deserialize through a private helper. They return
 * the result wrapped in ReturnValue_Property__OK_Error, or build items with a caller-supplied
 * factory and give those items consecutive positions. Failures come back as ERROR results, some of
 * them reported to Sentry, except a missing offline file, which is thrown.
 */
using PRITENIX;

using Newtonsoft.Json;

using System.Collections.Concurrent;

using PRITENIX.Paths;
using PRITENIX.ReturnValues; 
using PRITENIX.DATA;


namespace tech.pritenix.portal;



public class ItemLoader
{
	private IPathsService _pathsService;
	public ItemLoader(IPathsService pathsService)
	{
		_pathsService = pathsService;
	}
	/// <summary>
	/// In online mode it returns an empty string, which later appears only inside messages and in
	/// the File.Exists check. Offline it throws FileNotFoundException when the file is absent, so
	/// callers receive an exception instead of an ERROR result.
	/// </summary>
	private async Task<string> GetJsonFilePathAsync(bool bWasmOnlineMode, string fileName)
	{
		if(bWasmOnlineMode)
		{
			return string.Empty;
		}

		string appDataPath = _pathsService.getAppDataDirectory();
		string path = Path.Combine(appDataPath, fileName);
		if (!File.Exists(path))
			throw new FileNotFoundException($"{nameof(GetJsonFilePathAsync)}: Soubor {fileName} nebyl nalezen v {appDataPath}");
		return path;
	}

	/// <summary>
	/// This is the same pipeline as ONLINE_LoadJsonData_Async, except that a null deserialization
	/// result, such as the JSON text null, becomes ERROR rather than an empty list. Only
	/// ONLINE_LoadItemFromFileAsync uses it.
	/// </summary>
	private async Task<ReturnValue_Property__OK_Error<List<U>>> 
		ONLINE_LoadJsonData_ITEM_Async<U>(
		string jsonFilePath, bool bWasmOnlineMode, string Key, 
		GlobalData globalData)
		where U : class
	{
		string fileContent = string.Empty;
		// This offline read sits outside the try, so I/O exceptions propagate to the caller
		// unconverted.
		if(bWasmOnlineMode == false)
			fileContent = await File.ReadAllTextAsync(jsonFilePath); // Asynchronní načtení
		else
		{

			// Comparing with != true treats a null dictionary and a missing key the same way,
			// returning ERROR before any download is attempted.
			if (globalData.RECEIVED_LOCAL_DATA_KEYS?.ContainsKey(Key) != true)
			{
				return new ReturnValue_Property__OK_Error<List<U>>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message = "ONLINE_LoadJsonData_ITEM_Async: Nemám data pro klíč " + Key
				};
			}
			string url = globalData.RECEIVED_LOCAL_DATA_KEYS[Key]; // Get the URL from the dictionary
			var downloaded = await globalData.GETONLINE_DownloadFileFromWebAsync(Key, url);
			if (downloaded.Result == ResultEnum__OK_Error.ERROR)
			{
				return new ReturnValue_Property__OK_Error<List<U>>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message = "ONLINE_LoadJsonData_ITEM_Async: Chyba získání dat online " + jsonFilePath
				};
			}
			else
				fileContent = downloaded.OkObject; // Assign the downloaded content to fileContent
		}

		// Deserializuj JSON synchronně
		try
		{
			var data = JsonConvert.DeserializeObject<List<U>>(fileContent);
			if (data == null)
			{
				return new ReturnValue_Property__OK_Error<List<U>>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message = "ONLINE_LoadJsonData_ITEM_Async: Chyba deserializace objektu ze souboru " + jsonFilePath
				};
			}
			return new ReturnValue_Property__OK_Error<List<U>>
			{
				Result = ResultEnum__OK_Error.OK,
				OkObject = data
			};
		}
		catch(Exception e)
		{
			// Parse exceptions are sent to Sentry and turned into an ERROR result that carries the
			// exception message.
			Sentry.SentrySdk.CaptureException(e);
			return new ReturnValue_Property__OK_Error<List<U>>
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = $"{nameof(ONLINE_LoadJsonData_ITEM_Async)}: Chyba deserializace objektu ze souboru {jsonFilePath}, vyjimka {e.Message}"
			};
		}
	}
	/// <summary>
	/// Used by all three list loaders. A null deserialization result is replaced with an empty
	/// list, so an OK result from here always carries a non-null list.
	/// </summary>
	private async Task<ReturnValue_Property__OK_Error<List<U>>> 
		ONLINE_LoadJsonData_Async<U>(
		string jsonFilePath, 
		bool bWasmOnlineMode, 
		string Key, 
		GlobalData globalData
		)
		where U : class
	{
		string fileContent = string.Empty;
		if(bWasmOnlineMode == false)
			fileContent = await File.ReadAllTextAsync(jsonFilePath); // Asynchronní načtení
		else
		{
			if(globalData.RECEIVED_LOCAL_DATA_KEYS?.ContainsKey(Key) != true)
			{
				return new ReturnValue_Property__OK_Error<List<U>>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message = "ONLINE_LoadJsonData_Async: Nemám data pro klíč " + Key
				};
			}
			string url = globalData.RECEIVED_LOCAL_DATA_KEYS[Key]; // Get the URL from the dictionary
			var downloaded = await globalData.GETONLINE_DownloadFileFromWebAsync(Key, url);
			if (downloaded.Result == ResultEnum__OK_Error.ERROR)
			{
				return new ReturnValue_Property__OK_Error<List<U>>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message="ONLINE_LoadJsonData_Async: Chyba získání dat online " + jsonFilePath
				};
			}
			else
				fileContent = downloaded.OkObject; // Assign the downloaded content to fileContent


		}


		// Deserializuj JSON synchronně
		try
		{
			var data = JsonConvert.DeserializeObject<List<U>>(fileContent) ?? new List<U>();
			return new ReturnValue_Property__OK_Error<List<U>>
			{
				Result = ResultEnum__OK_Error.OK,
				OkObject = data
			};
		}
		catch(Exception e)
		{
			Sentry.SentrySdk.CaptureException(e);
			return new ReturnValue_Property__OK_Error<List<U>>
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = $"{nameof(ONLINE_LoadJsonData_Async)}: Chyba deserializace objektu ze souboru {jsonFilePath}, vyjimka {e.Message}"
			};
		}
	}
	public async Task<ReturnValue_Property__OK_Error<U>> ONLINE_LoadJsonDataOBJECT_Async<U>(
		string sFileKey, bool bWasmOnlineMode, GlobalData globalData)
		where U : class
	{
		// A FileNotFoundException thrown here happens before the try block and escapes to the
		// caller.
		var jsonFilePath = await GetJsonFilePathAsync(bWasmOnlineMode,sFileKey);
		// Asynchronně načti soubor
		try
		{
			string fileContent = string.Empty;
			if(bWasmOnlineMode == false)
				fileContent = await File.ReadAllTextAsync(jsonFilePath); // Asynchronní načtení
			else
			{

				if(globalData.RECEIVED_LOCAL_DATA_KEYS?.ContainsKey(sFileKey) != true)
				{
					return new ReturnValue_Property__OK_Error<U>
					{
						Result = ResultEnum__OK_Error.ERROR,
						Message = "ONLINE_LoadJsonDataOBJECT_Async: Nemám data pro klíč " + sFileKey
					};
				}
				string url = globalData.RECEIVED_LOCAL_DATA_KEYS[sFileKey]; // Get the URL from the dictionary
				var downloaded = await globalData.GETONLINE_DownloadFileFromWebAsync(sFileKey, url);
				if (downloaded.Result == ResultEnum__OK_Error.ERROR)
				{
					return new ReturnValue_Property__OK_Error<U>
					{
						Result = ResultEnum__OK_Error.ERROR,
						Message = "ONLINE_LoadJsonDataOBJECT_Async: Chyba získání dat online " + jsonFilePath
					};
				}
				else
					fileContent = downloaded.OkObject; // Assign the downloaded content to fileContent

			}


			// Deserializuj JSON synchronně
			var data = JsonConvert.DeserializeObject<U>(fileContent) ?? null; // Deserializuj JSON do určeného typu U
			// A null result from deserialization is reported as ERROR instead of being returned as
			// OK.
			if (data == null)
			{
				return new ReturnValue_Property__OK_Error<U>
				{
					Result = ResultEnum__OK_Error.ERROR,
					Message = "ONLINE_LoadJsonDataOBJECT_Async: Chyba deserializace objektu ze souboru " + jsonFilePath
				};
			}

			return new ReturnValue_Property__OK_Error<U>
			{
				Result = ResultEnum__OK_Error.OK,
				OkObject = data
			};
		}
		catch (Exception e)
		{
			// Any exception from the read, the download or the parse is reported to Sentry. If the
			// local JSON file exists, it is deleted, and any error from that delete is ignored. In
			// online mode jsonFilePath is empty, File.Exists returns false, and nothing is
			// deleted.
			Sentry.SentrySdk.CaptureException(e);
			try
			{
				if(File.Exists(jsonFilePath))
				{
					File.Delete(jsonFilePath);
				}
			}
			catch
			{
			}
			return new ReturnValue_Property__OK_Error<U>
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = $"{nameof(ONLINE_LoadJsonDataOBJECT_Async)}: Chyba deserializace objektu ze souboru {jsonFilePath}, vyjimka {e.Message}"
			};
		}
	}

	/// <summary>
	/// Each record goes to itemFactory with the constant 2048 and its own position. For example, a
	/// start of 10 with 3 records gives 10, 11 and 12 and returns 13 as the next free position. On
	/// a load error the message goes to Sentry, and the method returns an empty list with the start
	/// position unchanged, so a caller chaining several files keeps its numbering.
	/// </summary>
	public async Task<(List<T>, short)> ONLINE_LoadItemsFromFileAsync<T, U>(
			string sFileKey,
			short startingBitPosition,
			bool bWasmOnlineMode,
			 GlobalData globalData,
			Func<int, short, U, T> itemFactory)
			where U : class
	{
		// Získání cesty k JSON souboru
		var jsonFilePath = await GetJsonFilePathAsync(bWasmOnlineMode, sFileKey);

		var records = await ONLINE_LoadJsonData_Async<U>(jsonFilePath, bWasmOnlineMode,sFileKey,globalData);
		if (records.Result == ResultEnum__OK_Error.ERROR)
		{
			Sentry.SentrySdk.CaptureMessage(records.Message, Sentry.SentryLevel.Error);
			return (new List<T>(), startingBitPosition);
		}

		var recordsToBePopulated = records.OkObject;
		var items = new List<T>();

		// Iterace přes záznamy a vytvoření položek
		foreach (var blk in recordsToBePopulated)
		{
			items.Add(itemFactory(2048, startingBitPosition, blk));
			startingBitPosition++;
		}


		return (items, startingBitPosition);
	}

	/// <summary>
	/// Numbers the items like the other overload, but also passes GlobalData and pageState to the
	/// factory and sizes the list in advance.
	/// </summary>
	public async Task<(List<T>, short)> ONLINE_LoadItemsFromFileAsync<T, U>(
				string sFileKey,
				short startingBitPosition,
				bool bWasmOnlineMode,
				Func<int, short, GlobalData, U, IPage_ObjednavkaPoptavkaNabidka_State, T> itemFactory,
				GlobalData globalData,
				IPage_ObjednavkaPoptavkaNabidka_State pageState)
				where U : class
	{
		var jsonFilePath = await GetJsonFilePathAsync(bWasmOnlineMode, sFileKey);

		var records = await ONLINE_LoadJsonData_Async<U>(jsonFilePath, bWasmOnlineMode,sFileKey,globalData);
		if (records.Result == ResultEnum__OK_Error.ERROR)
		{
			Sentry.SentrySdk.CaptureMessage(records.Message, Sentry.SentryLevel.Error);
			return (new List<T>(), startingBitPosition);
		}

		var recordsToBePopulated = records.OkObject;
		
		// Pre-allocate list capacity for better performance
		var items = new List<T>(recordsToBePopulated.Count);

		// currentBitPosition advances per record, while startingBitPosition stays as returned on
		// the error path.
		short currentBitPosition = startingBitPosition;
		int created = 0;

		foreach (var blk in recordsToBePopulated)
		{
			items.Add(itemFactory(2048, currentBitPosition, globalData, blk, pageState));
			currentBitPosition++;
			// Yields after every 200th item; with 450 records it yields after the 200th and the
			// 400th, so other queued work can run between batches.
			if (++created % 200 == 0)
				await Task.Yield();
		}
		return (items, currentBitPosition);
	}

	/// <summary>
	/// Returns null, not an empty list, on any load error and reports nothing to Sentry, so callers
	/// must check for null.
	/// </summary>
	public async Task<List<T>> ONLINE_LoadItemsFromFilePLAINAsync<T, U>(
			string sFileKey,
			bool bWasmOnlineMode,
			GlobalData globalData,
			Func<U, T> itemFactory)
			where U : class
	{
		var jsonFilePath = await GetJsonFilePathAsync(bWasmOnlineMode, sFileKey);
		var records = await ONLINE_LoadJsonData_Async<U>(jsonFilePath, bWasmOnlineMode,sFileKey,globalData);
		if (records.Result == ResultEnum__OK_Error.ERROR)
		{
			return null;
		}

		if(records.OkObject == null)
		{
			return null;
		}
		var recordsToBePopulated = records.OkObject;
		var items = new List<T>();
		foreach (var blk in recordsToBePopulated)
		{
			items.Add(itemFactory(blk));
		}


		return items;
	}
	/// <summary>
	/// Deserializes a JSON array and returns only its first element. An empty array becomes ERROR,
	/// and extra elements are ignored.
	/// </summary>
	public async Task<ReturnValue_Property__OK_Error<T>> ONLINE_LoadItemFromFileAsync<T>(
			string sFileKey,
			 bool bWasmOnlineMode,
			 GlobalData globalData)
			where T : class
	{
		var jsonFilePath = await GetJsonFilePathAsync(bWasmOnlineMode, sFileKey);

		var records = await ONLINE_LoadJsonData_ITEM_Async<T>(jsonFilePath, bWasmOnlineMode,sFileKey, globalData);
		if (records.Result == ResultEnum__OK_Error.ERROR)
		{
			return new ReturnValue_Property__OK_Error<T>()
			{
				Result = records.Result,
				Message = records.Message
			};
		}
		if (records.OkObject == null)
		{
			return new ReturnValue_Property__OK_Error<T>()
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = "Deserializovavy objekt je null"
			};
		}
		try
		{
			var recordsToBePopulated = records.OkObject;
			if (recordsToBePopulated.Count > 0)
			{
				return new ReturnValue_Property__OK_Error<T>()
				{
					Result = records.Result,
					OkObject = recordsToBePopulated[0]
				};
			}
			return new ReturnValue_Property__OK_Error<T>()
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = "Deserializovavy objekt je prazdny"
			};
		}
		catch (Exception e)
		{
			Sentry.SentrySdk.CaptureException(e);
			return new ReturnValue_Property__OK_Error<T>()
			{
				Result = ResultEnum__OK_Error.ERROR,
				Message = $"{nameof(ONLINE_LoadItemFromFileAsync)}: Chyba vytvoreni objektu z dat ze souboru {jsonFilePath}, vyjimka {e.Message}"
			};
		}
	}
}
