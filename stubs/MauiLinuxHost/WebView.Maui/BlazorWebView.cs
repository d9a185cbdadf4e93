// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served): the BlazorWebView the app's MainPage.xaml holds; MauiLinuxHost shows it. The assembly bears the package's name because MAUI takes types into its default XAML xmlns only from assemblies named Microsoft*/System*.
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Components.WebView.Maui;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MauiLinuxHost")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
	public class BlazorWebView : View
	{
		public string? HostPage { get; set; }
		public RootComponentsCollection RootComponents { get; } = new();
		public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;
		internal void RaiseInitialized() => BlazorWebViewInitialized?.Invoke(this, new BlazorWebViewInitializedEventArgs());
	}

	public class RootComponentsCollection : ObservableCollection<RootComponent> { }

	public class RootComponent
	{
		public string? Selector { get; set; }
		public Type? ComponentType { get; set; }
		public IDictionary<string, object?>? Parameters { get; set; }
	}
}

namespace Microsoft.AspNetCore.Components.WebView
{
	public class BlazorWebViewInitializedEventArgs : EventArgs { }
}

namespace Microsoft.Extensions.DependencyInjection
{
	public static class MauiBlazorWebViewServiceCollectionExtensions
	{
		public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services) => services.AddBlazorWebView();
	}
}
