/*
 * Supplies Syncfusion Blazor component strings by looking each key up in the SfResources resource
 * table.
 */
using tech.pritenix.portal.Resources;

namespace PRITENIX.Service
{
	public class SyncfusionLocalizer : Syncfusion.Blazor.ISyncfusionStringLocalizer
	{
		public string? GetText(string key)
		{
			return SfResources.ResourceManager.GetString(key);
		}

		// Výchozí implementace pro MAUI
		public System.Resources.ResourceManager ResourceManager => SfResources.ResourceManager;
	}
}
