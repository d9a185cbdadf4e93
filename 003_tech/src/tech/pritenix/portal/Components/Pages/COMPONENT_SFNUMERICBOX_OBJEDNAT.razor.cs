/*
 * Renders an integer-only Syncfusion numeric box bound to
 * SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat, followed by a modal dialog that asks the user to
 * confirm a changed quantity. Focus records the current quantity, and each keystroke commits
 * straight into SelectedItem through ValueChanged. On blur the stored and current values are
 * compared; if they differ, a message is chosen and the dialog opens. The "Ano" button keeps the
 * new quantity and "Ne" writes the focus-time value back. All of this relies on focus firing
 * before blur, because _originalQuantity is only set on focus.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages
{
	/// <summary>
	/// SelectedItem must be set before the first render, since BuildRenderTree reads its quantity
	/// without a null check.
	/// </summary>
	public class COMPONENT_SFNUMERICBOX_OBJEDNAT : ComponentBase
	{
		[Parameter]
		public string Width { get; set; } = "80px";

		[Parameter]
		public string? sCssClass { get; set; }

		[Parameter]
		public ProductItem SelectedItem { get; set; }
        [Parameter]
        public string sId { get; set; } = "";

        [Parameter]
        public string sPlaceholder { get; set; } = "";

        SfDialog? confirmationDialog;
		/// <summary>
		/// Passed as Visible and updated through VisibleChanged, so closing with the close icon
		/// only clears this flag and leaves the edited quantity in SelectedItem.
		/// </summary>
		bool isDialogVisible = false;  // Controls dialog visibility
		string confirmationMessage = ""; // Dialog message text

		/// <summary>
		/// Set on focus and read on blur and by the "Ne" button; it starts at 0 and otherwise keeps
		/// the last focus value.
		/// </summary>
		private int _originalQuantity;
		/// <summary>
		/// Copied from SelectedItem on blur and written back by the "Ano" button.
		/// </summary>
		private int _newQuantity;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			// Sequence numbers are fixed literals per call site so Blazor can diff the tree
			// between renders.
			builder.OpenComponent<SfNumericTextBox<int>>(0);
			builder.AddComponentParameter(1, "CssClass", sCssClass);
			// Zero decimals together with the "n0" format keep both input and display
			// whole-number.
			builder.AddComponentParameter(2, "Decimals", (int?)0);
			builder.AddComponentParameter(3, "Field", "OBJEDNAVKAPOPTAVKA_Objednat");
			builder.AddComponentParameter(4, "FloatLabelType", FloatLabelType.Never);
			builder.AddComponentParameter(5, "Format", "n0");
			builder.AddComponentParameter(6, "ID", sId);
			// The lower bound of 0 makes zero the "remove from order" case handled on blur.
			builder.AddComponentParameter(7, "Min", 0);
			builder.AddComponentParameter(8, "Placeholder", sPlaceholder);
			builder.AddComponentParameter(9, "ShowSpinButton", false);
			builder.AddComponentParameter(10, "style", "text-align-last:end; margin-right:10px;");
			builder.AddComponentParameter(11, "ValidateDecimalOnType", true);
			builder.AddComponentParameter(12, "Width", Width);
			builder.AddComponentParameter(13, "onfocus", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericFocusHandler));
			builder.AddComponentParameter(14, "onblur", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, OnNumericBlurHandler));
			builder.AddComponentParameter(15, "Value", SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat);
			// Writing straight into the item means the blur handler already sees the typed value
			// when it compares against _originalQuantity.
			builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) =>
			{
				SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = value;
			}));
			// Identifies the bound property for edit-context validation of the input.
			builder.AddComponentParameter(17, "ValueExpression", (Expression<Func<int>>)(() => SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat));
			builder.CloseComponent();

			builder.OpenComponent<SfDialog>(19);
			builder.AddComponentParameter(20, "Width", "300px");
			builder.AddComponentParameter(21, "IsModal", true);
			builder.AddComponentParameter(22, "ShowCloseIcon", true);
			builder.AddComponentParameter(23, "Header", "Potvrzení akce");
			builder.AddComponentParameter(24, "Visible", isDialogVisible);
			builder.AddComponentParameter(25, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) =>
			{
				isDialogVisible = value;
			}));
			builder.AddAttribute(26, "ChildContent", (RenderFragment)(dialogBuilder =>
			{
				dialogBuilder.OpenComponent<DialogTemplates>(27);
				dialogBuilder.AddAttribute(28, "Content", (RenderFragment)(contentBuilder =>
				{
					contentBuilder.OpenElement(29, "p");
					contentBuilder.AddContent(30, confirmationMessage);
					contentBuilder.CloseElement();
				}));
				dialogBuilder.CloseComponent();

				dialogBuilder.OpenComponent<DialogButtons>(32);
				dialogBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(buttonsBuilder =>
				{
					buttonsBuilder.OpenComponent<DialogButton>(34);
					buttonsBuilder.AddComponentParameter(35, "Content", "Ano");
					buttonsBuilder.AddComponentParameter(36, "IsPrimary", true);
					buttonsBuilder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmYes));
					buttonsBuilder.CloseComponent();

					buttonsBuilder.OpenComponent<DialogButton>(39);
					buttonsBuilder.AddComponentParameter(40, "Content", "Ne");
					buttonsBuilder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDialogConfirmNo));
					buttonsBuilder.CloseComponent();
				}));
				dialogBuilder.CloseComponent();
			}));
			// Stores the dialog instance after render; the dialog is opened and closed through
			// isDialogVisible.
			builder.AddComponentReferenceCapture(42, reference => confirmationDialog = (SfDialog)reference);
			builder.CloseComponent();
		}

		private void OnNumericFocusHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs e)
		{
			// Store original value at focus
			_originalQuantity = SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat;
		}

		private async Task OnNumericBlurHandler(Microsoft.AspNetCore.Components.Web.FocusEventArgs e)
		{
			// An unchanged value (for example 4 on focus and 4 on blur) opens no dialog.
			if (SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat != _originalQuantity)
			{
				_newQuantity = SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat;

				// Prepare message before showing the dialog
				if (_newQuantity == 0)
				{
					// The new value is 0, for example 5 to 0, so the message asks about removal.
					confirmationMessage = $"Skutečně odstranit z objednávky?";
				}
				else if (_originalQuantity == 0)
				{
					// Starting from 0, for example 0 to 3, the message names the added 3 units.
					confirmationMessage = $"Skutečně přidat {_newQuantity} m.j. do objenávky?";
				}
				else
				{
					// Any other change, for example 2 to 7, quotes both numbers.
					confirmationMessage = $"Skutečně změnit objednávku z {_originalQuantity} na {_newQuantity} m.j.?";
				}

				// Show dialog and request UI refresh
				isDialogVisible = true;
				// Going through InvokeAsync runs the re-render on the component's dispatcher so
				// the dialog appears.
				await InvokeAsync(StateHasChanged);
			}
		}

		private async Task OnDialogConfirmYes()
		{
			// Apply the value and close dialog
			SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = _newQuantity;
			isDialogVisible = false;
			await InvokeAsync(StateHasChanged); // Ensure UI updates
		}

		private async Task OnDialogConfirmNo()
		{
			// Revert to original and close dialog
			SelectedItem.OBJEDNAVKAPOPTAVKA_Objednat = _originalQuantity;
			isDialogVisible = false;
			await InvokeAsync(StateHasChanged); // Ensure UI updates
		}
	}
}
