// Stand-in for Firebase Cloud Messaging on the Linux head: hands in a push token, one per installation (made once,
// kept in the head's Preferences); nothing is ever delivered to it.
using Microsoft.Maui.Storage;

namespace MauiLinuxHost
{
	public static class Fcm
	{
		/// <summary>Set when the head installs its platform layer (Essentials.Install); without it there is no push service.</summary>
		public static bool IsAvailable { get; internal set; }

		public static string GetToken()
		{
			var token = Preferences.Default.Get("linuxhead.fcm.token", "");
			if (token.Length == 0) Preferences.Default.Set("linuxhead.fcm.token", token = "linux-standin-" + Guid.NewGuid().ToString("N"));
			return token;
		}
	}
}
