/*
 * Returns three identifiers, for the installation, the active id and the next id. Each is obtained
 * by passing a fixed key to the preferences service's GetOrCreateGuid, and that service decides
 * what comes back.
 */
using PRITENIX.Paths;
using PRITENIX.Preferences; // Ujistěte se, že máte tyto namespace definovány

namespace PRITENIX.Instalation;

public class InstallationIdService : IInstallationIdService
{
    private const string InstallationIdKey = "InstallationId";
    private const string ActiveIdKey = "ActiveId";
    private const string NextIdKey = "NextId";
    private IPathsService pathsService;
    private IPreferencesService preferencesService;

    public InstallationIdService(IPathsService _pathsService, IPreferencesService _preferencesService)
    {
        this.pathsService = _pathsService;
        this.preferencesService = _preferencesService;
    }

    public Guid GetInstallationId()
    {
        return GetOrCreateGuid(InstallationIdKey);
    }

    public Guid GetActiveId()
    {
        return GetOrCreateGuid(ActiveIdKey);
    }

    public Guid GetNextId()
    {
        return GetOrCreateGuid(NextIdKey);
    }

    /// <summary>
    /// All three public methods go through this one call, so the values they return differ only by
    /// key.
    /// </summary>
    private Guid GetOrCreateGuid(string key)
    {
        return preferencesService.GetOrCreateGuid(key);
    }
}
