namespace PRITENIX.AppUpdates;

/// <summary>
/// Pure domain decision logic. No platform access,
/// service lifetime dependency or store API call.
/// </summary>
public static class MobileAppUpdateEvaluator
{
    /// <summary>
    /// Update rules:
    /// installed < minimum -> required
    /// installed major < latest major OR (equals && installed minor < latest minor) -> required
    /// installed < latest -> recommended
    /// </summary>
    public static MobileAppUpdateStatus Evaluate(
        bool enabled,
        MobileAppVersion installed,
        MobileAppVersion latest,
        MobileAppVersion minimumSupported)
    {
        // When disabled, returns None without checking the policy, so an invalid minimum/latest
        // pair only throws when enabled.
        return enabled
              ? Evaluate(installed, latest, minimumSupported)
            : MobileAppUpdateStatus.None;
    }

    /// <summary>
    /// local version evaluator
    /// </summary>
    /// <exception cref="ArgumentException">Minimum supported version is higher than latest version.</exception>
    public static MobileAppUpdateStatus Evaluate(
        MobileAppVersion installed,
        MobileAppVersion latest,
        MobileAppVersion minimumSupported)
    {
        // Invalid policy is a configuration defect and should be caught at startup/test time.
        if (minimumSupported > latest)
        {
            // Thrown before the installed version is looked at, so a bad policy fails for every
            // installed version.
            throw new ArgumentException("Minimální podporovaná verze nesmí být vyšší než nejnovější verze.",
                nameof(minimumSupported));
        }
        if (installed < minimumSupported)
        {
              return MobileAppUpdateStatus.Required;
        }

        // testovat minor a major jako shodu, 
        if (
            installed.Major < latest.Major
            || (installed.Major == latest.Major &&  installed.Minor < latest.Minor))
        {
            // Any major or minor behind latest is required even when above the minimum: installed
            // 1.2.9, latest 1.3.0, minimum 1.0.0 gives Required.
            return MobileAppUpdateStatus.Required;
        }

    // jen pokud jsou shodne minor a major , je relevyantni testovat patch
        if (installed < latest)
        {
          // Reached only with major and minor equal to latest, so only patch or revision differ:
          // 1.3.0 against 1.3.2 gives Recommended.
          return MobileAppUpdateStatus.Recommended;
        }

        // Installed is equal to or newer than latest.
        return MobileAppUpdateStatus.None;
    }

    /// <summary>
    /// Non-throwing evaluator for version strings.
    /// Rollout configuration must never crash user startup.
    /// </summary>
    public static bool TryEvaluate(
        bool enabled,
        string? installed,
        string? latest,
        string? minimumSupported,
        out MobileAppUpdateStatus status,
        out string? errorMessage)
    {
        if (!enabled)
        {
            status = MobileAppUpdateStatus.None;
            errorMessage = null;
            return true;
        }


        // Preset so every false return below reports CheckFailed.
        status = MobileAppUpdateStatus.CheckFailed;
        if (!MobileAppVersion.TryParse(installed, out var installedVersion))
        {
            errorMessage = $"Neplatná nainstalovaná verze '{installed}'.";
            return false;
        }

        if (!MobileAppVersion.TryParse(latest, out var latestVersion))
        {
            errorMessage = $"Neplatná nejnovější verze '{latest}'.";
            return false;
        }

        if (!MobileAppVersion.TryParse(minimumSupported, out var minimumVersion))
        {
            errorMessage = $"Neplatná minimální podporovaná verze '{minimumSupported}'.";
            return false;
        }

        // Checked here so the Evaluate call below cannot throw.
        if (minimumVersion > latestVersion)
        {
            errorMessage = "Minimální podporovaná verze je vyšší než nejnovější verze.";
            return false;
        }

        status = Evaluate(installedVersion, latestVersion, minimumVersion);
        errorMessage = null;
        return true;
    }

    public static bool TryEvaluate(
        string? installed,
        string? latest,
        string? minimumSupported,
        out MobileAppUpdateStatus status,
        out string? errorMessage) =>
        TryEvaluate(true, installed, latest, minimumSupported, out status, out errorMessage);
}
