/*
 * Holds the state of a yes/no confirmation dialog for a Blazor component. An Open call stores the
 * action and prompt and makes the dialog visible; OnConfirmYes runs the stored action and then
 * hides the dialog.
 */
using System;
using PRITENIX.DATA;
using PRITENIX.Log;
using Microsoft.AspNetCore.Components;

namespace tech.pritenix.portal.Pages;

public partial class ConfirmDialogFunctionsComponent : ComponentBase
{
	public bool isConfirmationDialogVisible;
	public string confirmationMessage;
	/// <summary>
	/// Replaced by each Open call. Closing without confirming leaves the action stored but never
	/// run.
	/// </summary>
	public Action confirmAction;

	public const string csPUBLIC_USER_DOTAZ = "Opravdu chcete odeslat poptávku na uvedené zboží?";
	public const string csUSER_OBJEDNAT = "Opravdu si přejete toto zboží objednat?";
	public const string csLOGISTIK_OBJEDNAT = "Opravdu chcete založit tuto objednávku do systému POHODA?";
	public const string csLOGISTIK_OBJEDNAT_MODIFIKOVANOU = "Opravdu chcete založit upravenou objednávku do systému POHODA?";
	public const string csUSER_POPTAT = "Chcete odeslat tuto poptávku?";
	public const string csPOWERUSER_REALIZOVAT = "Chcete předat objednávku k realizaci?";
	public const string csPOWERUSER_NABIDNOUT = "Chcete předat tuto nabídku zákazníkovi?";
	public const string csPOWERUSER_MODIFIKOVAT = "Chcete předat tuto upravenou nabídku zákazníkovi?";
	public const string csDELETE = "Chcete opravdu smazat rozpracovanou poptávku?";
	
	
	public void OpenConfirmationDialog(Action actionToConfirm, string? message = "Opravdu chcete pokračovat?")
	{
		confirmAction = actionToConfirm;
		confirmationMessage = message;
		isConfirmationDialogVisible = true;
	}

	public void OpenConfirmationDialog<T>(Action<T>? actionToConfirm, T? parameter, string? message = "Opravdu chcete pokračovat?")
	{
		// The parameter is captured in the closure at open time and passed to the action only when
		// the user confirms.
		confirmAction = () => { actionToConfirm.Invoke(parameter); };
		confirmationMessage = message;
		isConfirmationDialogVisible = true;
	}

	public void CloseConfirmationDialog()
	{
		isConfirmationDialogVisible = false;
	}

	public void OnConfirmYes()
	{
		// The action runs before the dialog closes, so an exception from it leaves the dialog
		// visible.
		confirmAction?.Invoke();
		CloseConfirmationDialog();
	}
}
