// Stand-in for Sentry.Maui (not served): UseSentry runs the options callback and starts no client (no error-reporting server here).
namespace Sentry.Maui
{
	public class SentryMauiOptions : SentryOptions { }
}

namespace Microsoft.Maui.Hosting
{
	public static class SentryMauiAppBuilderExtensions
	{
		public static MauiAppBuilder UseSentry(this MauiAppBuilder builder, Action<Sentry.Maui.SentryMauiOptions> configure)
		{
			configure(new Sentry.Maui.SentryMauiOptions());
			return builder;
		}
	}
}
