using System.Runtime.CompilerServices;
using Syncfusion.Telemetry;

/// <summary>
/// Module initializer - runs BEFORE the app constructor.
/// Guarantees telemetry disable without "risky code in app constructor".
/// </summary>
internal static class SyncfusionTelemetryStartup
{
    /// <summary>
    /// Runs once when the module loads, before app code reaches Syncfusion.
    /// </summary>
    [ModuleInitializer]
    internal static void DisableTelemetry()
    {
        Syncfusion.Telemetry.Telemetry.Disable();
    }
}
