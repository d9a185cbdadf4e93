// Stand-in for the MAUI Essentials platform layer on Linux: Preferences, SecureStorage, FileSystem, Launcher/Browser, AppInfo, DeviceInfo.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace MauiLinuxHost
{
	sealed class JsonFileStore<T> where T : new()
	{
		readonly string path; public readonly T Data; readonly object gate = new();
		public JsonFileStore(string path)
		{
			this.path = path;
			Data = File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? new T() : new T();
		}
		public R Use<R>(Func<T, R> f, bool save = false)
		{
			lock (gate)
			{
				var r = f(Data);
				if (save)
				{
					File.WriteAllText(path, JsonSerializer.Serialize(Data));
					if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite);
				}
				return r;
			}
		}
	}

	sealed class LinuxPreferences(string path) : IPreferences
	{
		readonly JsonFileStore<Dictionary<string, Dictionary<string, string>>> s = new(path);
		Dictionary<string, string> Sh(Dictionary<string, Dictionary<string, string>> d, string? n) => d.TryGetValue(n ?? "", out var x) ? x : d[n ?? ""] = new();
		public bool ContainsKey(string key, string? sharedName = null) => s.Use(d => Sh(d, sharedName).ContainsKey(key));
		public void Remove(string key, string? sharedName = null) => s.Use(d => Sh(d, sharedName).Remove(key), true);
		public void Clear(string? sharedName = null) => s.Use(d => d.Remove(sharedName ?? ""), true);
		public void Set<T>(string key, T value, string? sharedName = null)
		{
			if (value is null) { Remove(key, sharedName); return; }
			string v = value switch
			{
				DateTime dt => dt.ToBinary().ToString(CultureInfo.InvariantCulture),
				DateTimeOffset dto => dto.ToString("O", CultureInfo.InvariantCulture),
				_ => Convert.ToString(value, CultureInfo.InvariantCulture)!
			};
			s.Use(d => Sh(d, sharedName)[key] = v, true);
		}
		public T Get<T>(string key, T defaultValue, string? sharedName = null)
		{
			var v = s.Use(d => Sh(d, sharedName).TryGetValue(key, out var x) ? x : null);
			if (v is null) return defaultValue;
			try
			{
				var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
				if (t == typeof(DateTime)) return (T)(object)DateTime.FromBinary(long.Parse(v, CultureInfo.InvariantCulture));
				if (t == typeof(DateTimeOffset)) return (T)(object)DateTimeOffset.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				return (T)Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
			}
			catch (FormatException) { return defaultValue; }
		}
	}

	// not encrypted: a user-only readable file in the app data folder
	sealed class LinuxSecureStorage(string path) : ISecureStorage
	{
		readonly JsonFileStore<Dictionary<string, string>> s = new(path);
		public Task<string?> GetAsync(string key) => Task.FromResult(s.Use(d => d.TryGetValue(key, out var v) ? v : null));
		public Task SetAsync(string key, string value) { s.Use(d => d[key] = value, true); return Task.CompletedTask; }
		public bool Remove(string key) => s.Use(d => d.Remove(key), true);
		public void RemoveAll() => s.Use(d => { d.Clear(); return 0; }, true);
	}

	sealed class LinuxFileSystem(string data, string cache) : IFileSystem
	{
		public string AppDataDirectory => data;
		public string CacheDirectory => cache;
		static string P(string f) => Path.Combine(AppContext.BaseDirectory, f);
		public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(P(filename)));
		public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(P(filename)));
	}

	// there is no desktop to hand a link to: print it
	sealed class PrintingLauncher : ILauncher, IBrowser
	{
		static Task<bool> Print(object what) { Console.WriteLine($"Open in a browser: {what}"); return Task.FromResult(true); }
		public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
		public Task<bool> OpenAsync(Uri uri) => Print(uri);
		public Task<bool> OpenAsync(OpenFileRequest request) => Print(request.File?.FullPath ?? "");
		public Task<bool> TryOpenAsync(Uri uri) => Print(uri);
		public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Print(uri);
	}

	sealed class LinuxAppInfo(string name, string version) : IAppInfo
	{
		public string PackageName => Assembly.GetEntryAssembly()?.GetName().Name ?? name;
		public string Name => name;
		public string VersionString => version;
		public Version Version => Version.TryParse(version, out var v) ? v : new Version(0, 0);
		public string BuildString => version;
		public void ShowSettingsUI() { }
		public AppTheme RequestedTheme => AppTheme.Light;
		public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
		public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
	}

	sealed class LinuxDeviceInfo : IDeviceInfo
	{
		public string Model => "Linux";
		public string Manufacturer => "";
		public string Name => Environment.MachineName;
		public string VersionString => Environment.OSVersion.VersionString;
		public Version Version => Environment.OSVersion.Version;
		public DevicePlatform Platform => DevicePlatform.Create("Linux");
		public DeviceIdiom Idiom => DeviceIdiom.Desktop;
		public DeviceType DeviceType => DeviceType.Physical;
	}

	static class Essentials
	{
		static void SetDefault(Type t, string method, object impl) =>
			t.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [impl]);

		public static void Install(string name, string version, Func<bool> isMainThread, Action<Action> beginInvoke)
		{
			var folder = Assembly.GetEntryAssembly()?.GetName().Name ?? name;
			string Xdg(string v, string fallback) => Path.Combine(Environment.GetEnvironmentVariable(v) is { Length: > 0 } x ? x
				: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), fallback), folder);
			var data = Directory.CreateDirectory(Xdg("XDG_DATA_HOME", ".local/share")).FullName;
			var cache = Directory.CreateDirectory(Xdg("XDG_CACHE_HOME", ".cache")).FullName;
			SetDefault(typeof(FileSystem), "SetCurrent", new LinuxFileSystem(data, cache));
			SetDefault(typeof(Preferences), "SetDefault", new LinuxPreferences(Path.Combine(data, "preferences.json")));
			SetDefault(typeof(SecureStorage), "SetDefault", new LinuxSecureStorage(Path.Combine(data, "securestorage.json")));
			var launcher = new PrintingLauncher();
			SetDefault(typeof(Launcher), "SetDefault", launcher);
			SetDefault(typeof(Browser), "SetDefault", launcher);
			SetDefault(typeof(AppInfo), "SetCurrent", new LinuxAppInfo(name, version));
			SetDefault(typeof(DeviceInfo), "SetCurrent", new LinuxDeviceInfo());
			Fcm.IsAvailable = true;
			typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [isMainThread, beginInvoke]);
		}
	}
}
