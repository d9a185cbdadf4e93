using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using tech.pritenix.portal;

namespace Program.Tests;

[Collection("App")]
public class MauiProgramTests
{
    // the head's Essentials (Preferences, SecureStorage, MainThread...), as LinuxHead.Run installs them
    internal static void InstallEssentials() =>
        typeof(MauiLinuxHost.LinuxHead).Assembly.GetType("MauiLinuxHost.Essentials")!.GetMethod("Install")!
            .Invoke(null, ["Program.Tests", PRITENIX.C.Version, (Func<bool>)(() => true), (Action<Action>)(a => a())]);

    [Fact]
    public void EveryRegisteredServiceResolves()
    {
        InstallEssentials();
        var services = MauiProgram.CreateMauiApp().Services;
        // the provider's own list of descriptors (MauiApp keeps no IServiceCollection)
        var factory = services.GetType().GetProperty("CallSiteFactory", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(services)!;
        // Both members are non-public on the provider, so a change to these names in the runtime
        // makes this line throw.
        var descriptors = (ServiceDescriptor[])factory.GetType().GetProperty("Descriptors", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(factory)!;
        Assert.Contains(descriptors, d => d.ServiceType == typeof(PRITENIX.HUB.SignalRService));

        // A scope lets scoped registrations resolve as well as singletons.
        using var scope = services.CreateScope();
        var failed = new List<string>();
        // Open generic types cannot be resolved without type arguments. Distinct resolves a type
        // registered several times only once, and GetServices still builds every registration of
        // it.
        foreach (var type in descriptors.Select(d => d.ServiceType).Where(t => !t.ContainsGenericParameters).Distinct())
        {
            // Every failure is collected rather than stopping at the first. GetBaseException
            // reports the innermost cause.
            try { _ = scope.ServiceProvider.GetServices(type).ToList(); }
            catch (Exception e) { failed.Add($"{type}: {e.GetBaseException().Message}"); }
        }
        Assert.Empty(failed);
    }

    [Fact]
    public async Task TheRunIconTheStartWritesIsAnIcon()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("icon").FullName, "welrovel.ico");
        await PRITENIX.U.SaveIconToDisk("tech.pritenix.portal.Resources.AppIcon.green_transparent_logo.ico", path);
        // An ICO file starts with a reserved zero word followed by type 1, stored little-endian.
        Assert.Equal(new byte[] { 0, 0, 1, 0 }, File.ReadAllBytes(path)[..4]);
    }
}
