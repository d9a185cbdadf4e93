/*
 * Relays toast requests to any OnShow subscribers; with none attached, ShowToast does nothing.
 */
using System;

namespace PRITENIX.Service;

public class ToastService
{
	public event Action<string, string>? OnShow;

	public void ShowToast(string title, string message)
	{
		OnShow?.Invoke(title, message);
	}

	public void DEBUG_ShowToast(string title, string message)
	{
	}
}
