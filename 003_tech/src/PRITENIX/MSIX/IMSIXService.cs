using PRITENIX.ReturnValues;
using System.Threading.Tasks;

namespace PRITENIX.MSIX
{
    public interface IMSIXService
    {
        Task CheckAppUpdateAsync();                                //Komunikace s internetem - stažení verze v txt souboru
        /// <summary>
        /// The first flag decides whether install and restart follow the download. The second marks
        /// a retry started by the user.
        /// </summary>
        Task GetAndInstallNewVersionAsync(bool ExecureInstallAndRestart, bool bUserForcedTry);         //Stažení aktualizace a provedení aktualizace
        Task ExecuteUpdateAsync(string sFileNameToInstall);                           //Spuštění aktualizace ze staženého souboru
    }
}
