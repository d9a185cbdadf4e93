using PRITENIX.Log;
using PRITENIX.Paths;
using System.Diagnostics;

namespace PRITENIX.MSIX;

// Windows desktop implementation: MSIX / NSIS installer / portable exe.
public class MSIXService : IMSIXService
{
    private readonly IMSIXDataService _globalData;
    private readonly IPathsService _pathsService;
    public MSIXService(IMSIXDataService globalData, IPathsService pathsService)
    {
        _globalData = globalData;
        _pathsService = pathsService;
    }
    public async Task CheckAppUpdateAsync()
    {
        await L.MCAsync("CHECKING version");
        try
        {
            var tempDirectory = _pathsService.getTempDirectory();
            await L.MCAsync("deleting LOCK files : " + tempDirectory);
            U.DeleteLockFilesOLD(_pathsService.getLockDirectory(), 1);

            await L.MCAsync("deleting tmp filess : " + tempDirectory);
            U.DeleteTmpFiles(tempDirectory);

            string sVersionURL = "https://updates.example/version.txt";
            await L.MCAsync("version url : " + sVersionURL);
            var iVersionString = await GetTextFileContentWithTimeout(sVersionURL, 10000);
            if (string.IsNullOrWhiteSpace(iVersionString) || !int.TryParse(iVersionString, out var iversion))
            {
                return;
            }
            await L.MCAsync("cislo verze : " + iVersionString);
            await L.MCAsync("cislo verze int: " + iversion);
            if (iversion > 101233)
            {
                _globalData.MSIX_UpdateRequired = true;
                await L.MCAsync("vetsi nez + 1: primy update");
                string sUpdateURLf = "https://updates.example/url.txt";
                await GetTextFileContentWithTimeout(sUpdateURLf, 10000);

                _ = Task.Run(() => GetAndInstallNewVersionAsync(true, false));
                return;
            }
            if (iversion > 101232)
            {
                await L.MCAsync("vetsi nez 101232: update na klik");
                // ostatní verze - normální update
                string sUpdateURLs = "https://updates.example/url.txt";
                await L.MCAsync("update url " + sUpdateURLs);
                var sDownLoadURL = await GetTextFileContentWithTimeout(sUpdateURLs, 10000);
                await L.MCAsync("download url " + sDownLoadURL);

                _ = Task.Run(() => GetAndInstallNewVersionAsync(false, false));

            }
            else
            {
                await L.MCAsync("jsme aktualni, uklid ");
                await L.MCAsync("delete bundle files $" + tempDirectory);
                U.DeleteMSIXBundleFiles(tempDirectory);
                await L.MCAsync("delete lockfiles $" + tempDirectory);
                U.DeleteLockFiles(_pathsService.getLockDirectory());
            }
        }
        catch (Exception e)
        {
            await L.MCAsync("EXCEPTION $" + e.Message);
        }
    }

    public async Task GetAndInstallNewVersionAsync(bool ExecuteInstallAndRestart, bool UserForcedTry)
    {
        try
        {
            var downloadUrlTask = await GetTextFileContentWithTimeout("https://updates.example/url.txt", 1000);

            if (string.IsNullOrWhiteSpace(downloadUrlTask))
            {
                throw new InvalidOperationException("Stahovací URL je prázdné.");
            }
            var sFileNameWithExt = Path.GetFileName(new Uri(downloadUrlTask).AbsolutePath);
            var tempPath = Path.Combine(_pathsService.getTempDirectory(), "file.tmp");
            var finalPath = Path.Combine(_pathsService.getTempDirectory(), sFileNameWithExt);

            // Pokud updatefile existuje, update je že už stažený
            if (!File.Exists(finalPath))
            {
                var progress = new Progress<double>(fraction =>
                {
                    _globalData.MSIX_ProgressPercent = (int)Math.Round(fraction * 100, 1);
                });

                await U.DownloadMsixBundleProgress(downloadUrlTask, tempPath, progress);

                File.Move(tempPath, finalPath);
            }
            // Stažený update je označen
            _globalData.MSIX_UpdateFileName = finalPath;
            _globalData.MSIX_FileReady = true;

            if (ExecuteInstallAndRestart)
            {
                U.SetFileNamesForForceUpdateLock(_pathsService.getLockDirectory(), out var LockOfUpdateFile);
                var tOneHourAgo = DateTime.Now.AddHours(-1);

                if (UserForcedTry || !File.Exists(LockOfUpdateFile) || File.GetLastWriteTime(LockOfUpdateFile) < tOneHourAgo)
                {
                    using (File.Create(LockOfUpdateFile)) // just touch check file
                    {
                    }
                    await ExecuteUpdateAsync(finalPath);
                }
            }
            else
            {
                _globalData.MSIX_UpdateReady = true;
            }

        }
        catch (Exception e)
        {
            Sentry.SentrySdk.CaptureException(e);
        }
    }
    public async Task ExecuteUpdateAsync(string sFileNAmeToInstall)
    {
        var sPackageName1 = "";
        var sPackageName2 = "";
        var sPackageNameActual = "";

        sPackageName1 = "com.companyname.pritenix.maui.os.demonet8";
        sPackageName2 = "tech.pritenix.welrovel.portal";
        sPackageNameActual = "tech.pritenix.welrovel.portal";

        var sBatScript_MSIXBundleToRemove_1 = @"
# spozdeni pro vypnuti aplikace
        Start-Sleep -Seconds 5

# odebrani stare aplikace 1
$packageName = ""%%package_name1%%""

# Získání informací o balíčku
$package = Get-AppxPackage -Name $packageName

# Kontrola, zda byl balíček nalezen
if ($package -ne $null) {
    # Získání úplného názvu balíčku (PackageFullName)
    $packageFullName = $package.PackageFullName
    Write-Host ""PackageFullName: $packageFullName""
	
	Remove-AppxPackage -Package $packageFullName
} else {
    Write-Host ""Balíček $packageName nebyl nalezen.""
}

# odebrani stare aplikace 2
#$packageName = ""%%package_name2%%""

# Získání informací o balíčku
#$package = Get-AppxPackage -Name $packageName

# Kontrola, zda byl balíček nalezen
#if ($package -ne $null) {
#    # Získání úplného názvu balíčku (PackageFullName)
#    $packageFullName = $package.PackageFullName
#    Write-Host ""PackageFullName: $packageFullName""
#	
#	Remove-AppxPackage -Package $packageFullName
#} else {
#    Write-Host ""Balíček $packageName nebyl nalezen.""
#}

# instalace nove aplikace

$msixBundlePath = '%%file_to_install%%'

# Zkontrolujte, zda je balíček aplikace již nainstalován
$packageFullName = Get-AppxPackage | Where-Object { $_.InstallLocation -eq $msixBundlePath } | Select-Object -ExpandProperty PackageFullName

if ($packageFullName -eq $null) {
    # Instalace aplikace z MSIX Bundle souboru
    Add-AppxPackage -Path $msixBundlePath
    Write-Host ""Aplikace byla úspěšně nainstalována.""
} else {
    Write-Host ""Aplikace již byla nainstalována.""
}

$packageInfo = Get-AppPackage -Name *%%package_name_actual%%*

 Start-Process ""shell:AppsFolder\$($packageInfo.PackageFamilyName)!App""
".Replace("%%file_to_install%%", (sFileNAmeToInstall ?? string.Empty).Replace("'", "''")).Replace("%%package_name1%%", sPackageName1).Replace("%%package_name2%%", sPackageName2).Replace("%%package_name_actual%%", sPackageNameActual);



        await U.RunPowerShellScriptAsync(sBatScript_MSIXBundleToRemove_1, false);

        Environment.Exit(0);

    }



    private async Task<string> GetTextFileContentWithTimeout(string url, int timeoutMilliseconds)
    {
        using var client = new HttpClient();
        try
        {
            var getContentTask = client.GetStringAsync(url);
            var timeoutTask = Task.Delay(timeoutMilliseconds);

            var completedTask = await Task.WhenAny(getContentTask, timeoutTask);

            if (completedTask == getContentTask)
            {
                // getContentTask completed before timeoutTask
                return getContentTask.Result;
            }
            else
            {
                // timeoutTask completed before getContentTask
                throw new TimeoutException();
            }
        }
        catch (HttpRequestException e)
        {
            Console.WriteLine("Chyba při získávání obsahu souboru: " + e.Message);
            return null;
        }
    }

}
