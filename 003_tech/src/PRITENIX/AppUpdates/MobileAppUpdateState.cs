/*
 * Holds one snapshot of the update check for the UI; changes are made by building a new record
 * with `with` and swapping it in whole. Status, versions, message and store link are filled
 * together once a check finishes.
 */
using System.Diagnostics.CodeAnalysis;

namespace PRITENIX.AppUpdates;

/// Immutable UI state. State object that should always be replaced atomically.
public sealed record MobileAppUpdateState
{
    /// <summary>
    /// Shared starting snapshot with every default below, so the UI shows a check in progress
    /// before any result exists.
    /// </summary>
    public static MobileAppUpdateState Initial { get; } = new();

    public MobileAppUpdateStatus Status { get; init; } = MobileAppUpdateStatus.None;
    public bool IsChecking { get; init; } = true;
    public bool HasCompletedCheck { get; init; }
    public string InstalledVersion { get; init; } = string.Empty;
    public string LatestVersion { get; init; } = string.Empty;
    public string MinimumSupportedVersion { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
    public string ErrorMessage { get; init; } = string.Empty;

    public string StoreUrl { get; init; } = string.Empty;
}
