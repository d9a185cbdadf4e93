namespace tech.pritenix.portal
{
    /// <summary>
    /// Base page kde lze otevřít generický dialog pro potvrzení.
    /// 
    ///- OpenConfirmationDialog pro bezparametrické funkce
    ///- OpenConfirmationDialog<T> pro parametrické ('funkce s parametrem')
    ///- OnConfirmYes(), kterým by se měl spojit na click="OnConfirmYes".Všichni zdědění by na tu stejnou akci měli navázat.
    /// 
    /// Texty pro potvrzení jsou v konstantách
    /// </summary>
    public class ConfirmDialogFunctionsComponent_v2 : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// Prompt texts for the confirmation dialog; pages pass one of these as the message
        /// argument.
        /// </summary>
        public const string csPUBLIC_USER_DOTAZ = "Opravdu chcete odeslat poptávku na uvedené zboží?";
        public const string csUSER_OBJEDNAT = "Opravdu si přejete toto zboží objednat?";
        public const string csLOGISTIK_OBJEDNAT = "Opravdu chcete založit tuto objednávku do systému POHODA?";
        public const string csLOGISTIK_OBJEDNAT_MODIFIKOVANOU = "Opravdu chcete založit upravenou objednávku do systému POHODA?";
        public const string csUSER_POPTAT = "Chcete odeslat tuto poptávku?";
        public const string csPOWERUSER_REALIZOVAT = "Chcete předat objednávku k realizaci?";
        public const string csPOWERUSER_NABIDNOUT = "Chcete předat tuto nabídku zákazníkovi?";
        public const string csPOWERUSER_MODIFIKOVAT = "Chcete předat tuto upravenou nabídku zákazníkovi?";
        public const string csDELETE = "Chcete opravdu smazat rozpracovanou poptávku?";

        /// <summary>
        /// Bound by the dialog markup; only the Open and Close methods below set it, and so does
        /// OnConfirmYes.
        /// </summary>
        protected bool isConfirmationDialogVisible = false;
        private Func<Task>? _confirmActionAsync;

        // Dialog pro zadání potvrzení s parametrem
        protected void OpenConfirmationDialog<T>(Func<T, Task> action, T arg, string message)
        {
            // The argument is captured now, so the action later runs with the value given at open
            // time, not a later one.
            _confirmActionAsync = () => action(arg);
            confirmationMessage = message;
            isConfirmationDialogVisible = true;
            StateHasChanged();
        }

        // Dialog pro zadání potvrzení bez parametru / normalni neparametricka metoda
        protected void OpenConfirmationDialog(Func<Task> action, string message)
        {
            // Only one pending action is held; opening another dialog before confirming replaces
            // the earlier action.
            _confirmActionAsync = action;
            confirmationMessage = message;
            isConfirmationDialogVisible = true;
            StateHasChanged();
        }

        /// <summary>
        /// Uzavření dialogu
        /// </summary>
        protected void CloseConfirmationDialog()
        {
            isConfirmationDialogVisible = false;
            _confirmActionAsync = null;
            StateHasChanged();
        }

        /// <summary>
        /// Potvrzovací tlačítko pro dialog
        /// </summary>
        protected async Task OnConfirmYes(Microsoft.AspNetCore.Components.Web.MouseEventArgs a)
        {
            // The action is copied and cleared before awaiting, so a second click while it runs
            // finds null and cannot run it twice; the dialog also closes before long work starts.
            var action = _confirmActionAsync;
            isConfirmationDialogVisible = false;
            _confirmActionAsync = null;
            StateHasChanged();

            if (action != null)
                await action();
        }

        protected string confirmationMessage = string.Empty;
    }
}
