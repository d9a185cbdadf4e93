/*
 * Declares an empty service class with only a parameterless constructor.
 */
using Syncfusion.Blazor.Notifications;

namespace tech.pritenix.portal;

public class SendDataService
{

	public SendDataService()
	{
	}
}
