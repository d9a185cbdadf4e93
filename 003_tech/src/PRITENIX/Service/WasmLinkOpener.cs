/*
 * Opens a URL by invoking the JavaScript function mm.openInNewTab through the injected JS runtime.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace PRITENIX.Service;

public sealed class WasmLinkOpener : ILinkOpener
{
	private readonly IJSRuntime _js;

	public WasmLinkOpener(IJSRuntime js)
	{
		_js = js;
	}

	public async Task OpenAsync(string url)
	{
		await _js.InvokeVoidAsync("mm.openInNewTab", url);
	}
}
