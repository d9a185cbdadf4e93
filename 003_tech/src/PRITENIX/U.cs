using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Security.Cryptography;
using PRITENIX.DATA;

namespace PRITENIX;

/// <summary>
/// Pomocné funkce (datumy, ceny, názvy souborů, dešifrování dokumentů, soubory aktualizace, PowerShell).
/// </summary>
public static class U
{
	/// <summary>Text bez diakritiky (pro hledání).</summary>
	public static string RemoveDiacritics(string? s)
		=> new string((s ?? "").Normalize(System.Text.NormalizationForm.FormD).Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark).ToArray()).Normalize(System.Text.NormalizationForm.FormC);

	#region data
	/// <summary>
	/// Invariant round-trip parsing is tried first, which keeps the Kind from a "Z" or offset. The
	/// Czech day.month.year form is tried second. Null or unparsable input gives null.
	/// </summary>
	public static DateTime? GetDateTimeOrNull(string? value)
		=> DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d)
			|| DateTime.TryParse(value, CultureInfo.GetCultureInfo("cs-CZ"), DateTimeStyles.None, out d) ? d : null;

	/// <summary>"450,50 Kč/l" → 450.50 a "l"; bez lomítka je jednotka null.</summary>
	public static bool TryParseProdejniCena(string value, out decimal price, out string? unit)
	{
		price = 0m;
		unit = null;
		if (string.IsNullOrWhiteSpace(value)) return false;
		var parts = value.Split('/', 2);
		// Only digits, ',', '.' and '-' are kept, so currency text and spaces drop out. Example:
		// "450,50 Kč" becomes "450.50", which parses to 450.50m.
		var number = new string(parts[0].Where(ch => char.IsDigit(ch) || ch is ',' or '.' or '-').ToArray()).Replace(',', '.');
		if (!decimal.TryParse(number, NumberStyles.Number, CultureInfo.InvariantCulture, out price)) return false;
		// A blank part after the slash leaves unit null, but the price still counts as parsed.
		if (parts.Length == 2 && !string.IsNullOrWhiteSpace(parts[1])) unit = parts[1].Trim();
		return true;
	}

	/// <summary>
	/// Podepsaný název "TYP_NAZEV_PORADI_SHA256_MD5.ext" (název smí obsahovat '_'); SHA256 je hex klíč k dešifrování.
	/// Jiný tvar vrátí položku jen s FullFileName.
	/// </summary>
	public static FileItem ProcessFileName(string signedFileName)
	{
		var fi = new FileItem { FullFileName = signedFileName, FileType = "", OriginalName = "", Sequence = "", SHA256 = "", MD5Content = "", Extension = Path.GetExtension(signedFileName) };
		var p = Path.GetFileNameWithoutExtension(signedFileName ?? "").Split('_');
		// Under five parts the name is not signed, so every field but FullFileName and Extension
		// stays an empty string.
		if (p.Length < 5) return fi;
		fi.FileType = p[0];
		// The last three parts have fixed roles, so everything between the type and them is joined
		// back into the name. Example: "A_my_doc_3_h1_h2" gives name "my_doc", sequence "3",
		// SHA256 "h1" and MD5 "h2".
		fi.OriginalName = string.Join("_", p[1..^3]);
		fi.Sequence = p[^3];
		fi.SHA256 = p[^2];
		fi.MD5Content = p[^1];
		return fi;
	}

	public static void LOCAL_OBJEDNAVKAPOPTAVKA_Count__UPDATE(GlobalData gd, IPage_ObjednavkaPoptavkaNabidka_State state)
		=> state.OBJEDNAVKAPOPTAVKA_Count = gd.Products.Count(p => p.OBJEDNAVKAPOPTAVKA_Objednat > 0);

	public static void LOCAL_OBJEDNAVKAPOPTAVKA_CountNakup__UPDATE(GlobalData gd, IPage_ObjednavkaPoptavkaNabidka_State state)
		=> state.NABIDKA_CountNakup = gd.Products.Count(p => p.OBJEDNAVKAPOPTAVKA_Nabidnout > 0);
	#endregion

	#region dokumenty
	public static byte[] HexStringToBytes(string hex) => Convert.FromHexString(hex.Trim());

	/// <summary>AES-256-CBC, PKCS7; prvních 16 bajtů dat je IV.</summary>
	public static byte[] DecryptBytes_AES256(byte[] data, byte[] key)
	{
		using var aes = Aes.Create();
		aes.Key = key;
		// Data shorter than 16 bytes throws. The key length picks the AES variant: 32 bytes gives
		// AES-256, and lengths other than 16, 24 or 32 throw.
		return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16), PaddingMode.PKCS7);
	}

	/// <summary>MIME typ obrázku podle prvních bajtů (PNG, JPEG, GIF, WEBP, SVG); jinak application/octet-stream.</summary>
	public static string GuessImageMime(byte[] data)
	{
		var s = data.AsSpan();
		if (s.StartsWith(new byte[] { 0x89, 0x50, 0x4E, 0x47 })) return "image/png";
		if (s.StartsWith(new byte[] { 0xFF, 0xD8, 0xFF })) return "image/jpeg";
		if (s.StartsWith("GIF8"u8)) return "image/gif";
		// Length > 11 makes sure bytes 8..11 exist before the slice.
		if (s.Length > 11 && s.StartsWith("RIFF"u8) && s[8..12].SequenceEqual("WEBP"u8)) return "image/webp";
		// SVG is matched only if "<svg" appears in the first 256 bytes read as UTF-8, after all
		// binary signatures have failed.
		if (System.Text.Encoding.UTF8.GetString(s[..Math.Min(s.Length, 256)]).Contains("<svg")) return "image/svg+xml";
		return "application/octet-stream";
	}

	/// <summary>Obsah první položky ZIP archivu.</summary>
	public static byte[] UnzipArchive(byte[] zipped)
	{
		using var zip = new ZipArchive(new MemoryStream(zipped), ZipArchiveMode.Read);
		// First() throws on an empty archive. Any further entries are ignored.
		using var s = zip.Entries.First().Open();
		using var ms = new MemoryStream();
		s.CopyTo(ms);
		return ms.ToArray();
	}
	#endregion

	#region soubory aktualizace
	public static void SetFileNamesForForceUpdateLock(string lockDir, out string lockFile) => lockFile = Path.Combine(lockDir, "forceupdate.lock");

	public static void SetFileNamesForShortcut(string dir, out string runScriptPath, out string iconPath)
	{
		runScriptPath = Path.Combine(dir, "run.ps1");
		iconPath = Path.Combine(dir, "welrovel.ico");
	}

	private static void Delete(string dir, string pattern, Func<System.IO.FileInfo, bool>? filter = null)
	{
		if (!Directory.Exists(dir)) return;
		// Files that are locked or access-denied are skipped silently, so one stuck file does not
		// stop the rest.
		foreach (var f in new DirectoryInfo(dir).GetFiles(pattern).Where(filter ?? (_ => true)))
			try { f.Delete(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}

	public static void DeleteLockFiles(string dir) => Delete(dir, "*.lock");
	/// <summary>
	/// LastWriteTime is local time, so it is compared with local now. For example, hours = 24
	/// deletes locks last written more than a day ago.
	/// </summary>
	public static void DeleteLockFilesOLD(string dir, int hours) => Delete(dir, "*.lock", f => f.LastWriteTime < DateTime.Now.AddHours(-hours));
	public static void DeleteTmpFiles(string dir) => Delete(dir, "*.tmp");
	public static void DeleteMSIXBundleFiles(string dir) => Delete(dir, "*.msixbundle");

	/// <summary>Stáhne soubor; progress dostává podíl 0..1.</summary>
	public static async Task DownloadMsixBundleProgress(string url, string targetPath, IProgress<double> progress)
	{
		using var http = new HttpClient();
		using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
		response.EnsureSuccessStatusCode();
		var total = response.Content.Headers.ContentLength;
		await using var source = await response.Content.ReadAsStreamAsync();
		await using var target = File.Create(targetPath);
		var buffer = new byte[81920];
		long done = 0;
		int n;
		while ((n = await source.ReadAsync(buffer)) > 0)
		{
			await target.WriteAsync(buffer.AsMemory(0, n));
			done += n;
			// Without a Content-Length header no intermediate progress is reported. The final 1 is
			// reported once the copy completes.
			if (total > 0) progress.Report((double)done / total.Value);
		}
		progress.Report(1);
	}
	#endregion

	#region Windows (PowerShell, zástupce na ploše)
	/// <summary>Jen na Windows; bWait čeká na konec skriptu.</summary>
	public static async Task RunPowerShellScriptAsync(string script, bool bWait)
	{
		// On other platforms the call is a no-op. Without bWait the method returns as soon as the
		// process starts.
		if (!OperatingSystem.IsWindows()) return;
		var path = Path.Combine(Path.GetTempPath(), $"welrovel_{Guid.NewGuid():N}.ps1");
		await File.WriteAllTextAsync(path, script);
		var p = Process.Start(new ProcessStartInfo("powershell.exe", $"-NoProfile -ExecutionPolicy Bypass -File \"{path}\"") { CreateNoWindow = true, UseShellExecute = false });
		if (bWait && p != null) await p.WaitForExitAsync();
	}

	public static async Task SaveIconToDisk(string embeddedResourceName, string path)
	{
		await using var s = typeof(U).Assembly.GetManifestResourceStream(embeddedResourceName)
			?? throw new FileNotFoundException("Chybí zdroj " + embeddedResourceName);
		await using var f = File.Create(path);
		await s.CopyToAsync(f);
	}

	public static void CreateShortCut(string runScriptPath, string iconPath)
	{
		var lnk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "WELROVEL portál.lnk");
		// Single quotes are doubled because each path sits inside a PowerShell single-quoted
		// string. The call is not awaited, so the caller never sees script errors.
		_ = RunPowerShellScriptAsync($@"$s = (New-Object -ComObject WScript.Shell).CreateShortcut('{lnk.Replace("'", "''")}')
$s.TargetPath = 'powershell.exe'
$s.Arguments = '-NoProfile -WindowStyle Hidden -File ""{runScriptPath.Replace("'", "''")}""'
$s.IconLocation = '{iconPath.Replace("'", "''")}'
$s.Save()", false);
	}
	#endregion
}
