namespace PRITENIX.BrowserInterop
{
	// registriert v MauiProgram, bez dalšího volajícího
	public class BrowserSizeService
	{
	}
}
