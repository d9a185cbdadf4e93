namespace tech.pritenix.portal;

public static class Program
{
	/// <summary>
	/// Passes the app factory method itself, not an app instance, plus the version and window
	/// title.
	/// </summary>
	public static void Main() => MauiLinuxHost.LinuxHead.Run(MauiProgram.CreateMauiApp, PRITENIX.C.Version, "WELROVEL portál");
}
