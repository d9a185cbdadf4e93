using System.IO;
using System.IO.Compression;
using System.Net.Http;
using Newtonsoft.Json;

namespace tech.pritenix.portal;

/// <summary>
/// Implementace <see cref="IMainLayout"/> pro Android/Windows nativní aplikaci.
/// Stahuje ZIP soubory a rozbaluje je do složky dat aplikace.
/// </summary>
public class MainLayout_APP : IMainLayout
{
	private readonly HttpClient _httpClient;

	public MainLayout_APP(HttpClient httpClient)
	{
		_httpClient = httpClient;
	}

	public async Task UpdateFilesAsync()
	{
		string[] urlsToZipFiles = new string[]
		{
			"https://updates.example/package.zip",
			// Přidejte libovolný počet odkazů na ZIP soubory
		};

		var downloadTasks = new Task[urlsToZipFiles.Length];

		for (int i = 0; i < urlsToZipFiles.Length; i++)
		{
			string zipUrl = urlsToZipFiles[i];
			downloadTasks[i] = DownloadAndExtractZipAsync(zipUrl);
		}

		// Počkat na dokončení všech úkolů
		await Task.WhenAll(downloadTasks);

		Console.WriteLine("Všechny soubory byly úspěšně aktualizovány.");
	}

	private async Task DownloadAndExtractZipAsync(string zipUrl)
	{
		try
		{
			// Stažení ZIP souboru a rozbalení kvůli aktualizacím html appky
			string appDataPath = FileSystem.AppDataDirectory;
			string zipFileName = Path.GetFileName(zipUrl);
			string zipFilePath = Path.Combine(appDataPath, zipFileName);

			using (HttpResponseMessage response = await _httpClient.GetAsync(zipUrl))
			{
				response.EnsureSuccessStatusCode();
				using (FileStream fs = new(zipFilePath, FileMode.Create))
				{
					await response.Content.CopyToAsync(fs);
				}
			}

			// Rozbalení ZIP souboru
			ZipFile.ExtractToDirectory(zipFilePath, appDataPath, true);

			// Smazat ZIP soubor po extrakci
			File.Delete(zipFilePath);

			Console.WriteLine("Soubory z " + zipUrl + " byly úspěšně aktualizovány.");
		}
		catch(Exception ex)
		{
			Console.WriteLine("Chyba při aktualizaci souborů z " + zipUrl + ": " + ex.Message);
		}
	}
}
