using System.Resources;
using InteractiveChat.Example.Components;
using Syncfusion.Blazor;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddSyncfusionBlazor();
// Registered as a singleton, so one localizer instance serves every component on every connection.
builder.Services.AddSingleton<ISyncfusionStringLocalizer, DefaultTexts>();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();
app.Run();

// No translations: every component falls back to its built-in English text.
class DefaultTexts : ISyncfusionStringLocalizer
{
    public string? GetText(string key) => null;
    public ResourceManager ResourceManager => null!;
}
