/*
 * Adds a private toast severity enum to MainLayout; an unset value is Info.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Layout
{
	public partial class MainLayout : LayoutComponentBase, IDisposable
	{
		private enum AppToastSeverity
		{
			Info,
			Success,
			Warning,
			Error
		}
	}
}
