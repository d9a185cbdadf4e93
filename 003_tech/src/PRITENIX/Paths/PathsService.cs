/*
 * Resolves and caches the application's working directories: a data root under the platform's
 * application-data folder, a temp folder, and "files" and "tasks" subfolders of the data root.
 * Each getter computes its path once, creates the directory if needed and keeps the path in a
 * field, so later calls return the cached string. The constructor resolves the data root, tasks
 * and files folders immediately, so it throws if the data root cannot be prepared. On Windows the
 * data root also gets an access rule for the world SID.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PRITENIX.Paths;

public class PathsService : IPathsService
{
	/// <summary>
	/// Cached paths. Null means the path is not resolved yet; once set, a field is never cleared.
	/// </summary>
	private string? _getAppDataDirectory;
	private string? _tempFilesPath;
	private string? _getFILESDirectory;
	private string? _getTASKSDirectory;

	public PathsService()
	{
		getAppDataDirectory();
		getTASKSDirectory();
		getFILESDirectory();
	}

	public string getAppDataDirectory()
	{
		if (!Equals(_getAppDataDirectory, null)) return _getAppDataDirectory;

		var sDir = "";

		// mimo Windows: data uživatele (CommonApplicationData je /usr/share, bez práva zápisu)
		sDir = Environment.GetFolderPath(OperatingSystem.IsWindows() ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create); // application common app data
		// The field is set before the directory work below, so if that work throws, a later call
		// returns this path from the cache without retrying.
		_getAppDataDirectory = Path.Combine(sDir, "welrovel");

		try
		{
			string sDir2 = _getAppDataDirectory;

			if (!OperatingSystem.IsWindows())
			{
				// oprávnění (ACL) jen na Windows
				Directory.CreateDirectory(sDir2);
			}
			else if (Directory.Exists(sDir2))
			{
				// Pokud adresář existuje, nastav oprávnění
				var dirInfo = new DirectoryInfo(sDir2);
				var directorySecurity = dirInfo.GetAccessControl();

				// Přidat oprávnění pro všechny uživatele pro editaci/čtení/zápis
				var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
				// SetAccessRule replaces any Allow rule already held by the same SID instead of
				// adding a second one. NoPropagateInherit limits inheritance to direct children of
				// the folder.
				directorySecurity.SetAccessRule(new FileSystemAccessRule(
					everyone,
					FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.NoPropagateInherit,
					AccessControlType.Allow));

				dirInfo.SetAccessControl(directorySecurity);
				Console.WriteLine("Oprávnění byla nastavena pro existující adresář: " + dirInfo.FullName);
			}
			else
			{
				// Pokud adresář neexistuje, vytvoř ho a nastav oprávnění
				DirectoryInfo oDir = Directory.CreateDirectory(sDir2);
				Console.WriteLine("Adresář byl vytvořen nebo již existoval: " + oDir.FullName);

				var directorySecurity = oDir.GetAccessControl();
				var accessRule = new FileSystemAccessRule(
					new SecurityIdentifier(WellKnownSidType.WorldSid, null),
					FileSystemRights.FullControl,
					InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
					PropagationFlags.NoPropagateInherit,
					AccessControlType.Allow);

				directorySecurity.SetAccessRule(accessRule);
				oDir.SetAccessControl(directorySecurity);
			}
		}
		catch (Exception e)
		{
			// A failure while creating the folder or changing its ACL surfaces as this exception,
			// which names the path.
			throw new Exception("Nelze vytvořit adresář pro data aplikace: " + _getAppDataDirectory);
		}

		return _getAppDataDirectory;
	}


	public string getTempDirectory()
	{
		if (!Equals(_tempFilesPath, null)) return _tempFilesPath;

		// Cesta k dočasnému adresáři v systému
		_tempFilesPath = Path.Combine(Path.GetTempPath(), "welrovel");

		// Zkontroluj, zda adresář existuje, pokud ne, vytvoř ho
		if (!Directory.Exists(_tempFilesPath))
		{
			Directory.CreateDirectory(_tempFilesPath);
		}

		return _tempFilesPath;
	}

	public string getLockDirectory()
	{
		// The lock and installation locations are both the data root itself.
		return getAppDataDirectory();
	}

	public string getInstalationDirectory()
	{
		return getAppDataDirectory();
	}

	public string? getFILESDirectory()
	{
		if (_getFILESDirectory != null)
		{
			return _getFILESDirectory;
		}

		// Calling getAppDataDirectory first makes sure the parent exists, with its Windows access
		// rule, before the subfolder is created. The result is never null despite the nullable
		// return type.
		_getFILESDirectory = Path.Combine(getAppDataDirectory(), "files");
		if (!Directory.Exists(_getFILESDirectory))
		{
			Directory.CreateDirectory(_getFILESDirectory);
		}

		return _getFILESDirectory;
	}

	public string? getTASKSDirectory()
	{
		if (_getTASKSDirectory != null)
		{
			return _getTASKSDirectory;
		}

		_getTASKSDirectory = Path.Combine(getAppDataDirectory(), "tasks");
		if (!Directory.Exists(_getTASKSDirectory))
		{
			Directory.CreateDirectory(_getTASKSDirectory);
		}

		return _getTASKSDirectory;
	}
}
