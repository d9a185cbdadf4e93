/*
 * Builds the render trees for two dialogs of the main layout, a logout confirmation and a
 * developer tools panel, and provides small setters that assign layout state fields from a single
 * argument. Each fragment emits a DialogTemplates component followed by a sibling DialogButtons
 * component, and the fragments' buttons route clicks to the layout's own handlers. The fragments
 * read component state (confirmationMessage, DeveloperToolsExtensionFragment,
 * _isResettingDismissedInfoNotes) each time they render, so a re-render picks up current values.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;

namespace tech.pritenix.portal.Components.Layout
{
    #region INHERITS

    public partial class MainLayout : LayoutComponentBase, IDisposable
    {
        #region FRAGMENTS
        /// <summary>
        /// Sequence numbers 24 to 63 are fixed per position so Blazor's diffing can match frames
        /// between renders; a new element needs its own unused number rather than a shifted one.
        /// Header and Content go in as RenderFragment attributes of DialogTemplates, and the
        /// buttons form a second top-level component after it.
        /// </summary>
        private RenderFragment RenderConfirmationDialogFragment() => __builder => {
            __builder.OpenComponent<DialogTemplates>(24);
            __builder.AddAttribute(25, nameof(DialogTemplates.Header), (RenderFragment)(__builder2 => {
                __builder2.OpenElement(26, "div");
                __builder2.AddAttribute(27, "class", "logout-confirm-dialog__header");
                // The valueless scope attribute on every element is what the component's scoped
                // stylesheet selectors match; an element added without it is not reached by those
                // styles.
                __builder2.AddAttribute(28, "b-nqn5nn99g0");
                __builder2.AddMarkupContent(29, "<span class=\"logout-confirm-dialog__header-icon\" aria-hidden=\"true\" b-nqn5nn99g0><i class=\"fas fa-sign-out-alt\" b-nqn5nn99g0></i></span>\n                ");
                __builder2.AddMarkupContent(30, "<span class=\"logout-confirm-dialog__heading\" b-nqn5nn99g0><strong b-nqn5nn99g0>Odhlásit se</strong>\n                    <small b-nqn5nn99g0>Ukončení aktuální relace</small></span>\n                ");
                __builder2.OpenElement(31, "button");
                __builder2.AddAttribute(32, "type", "button");
                __builder2.AddAttribute(33, "class", "logout-confirm-dialog__close");
                __builder2.AddAttribute(34, "title", "Zavřít");
                __builder2.AddAttribute(35, "aria-label", "Zavřít potvrzení odhlášení");
                // Because the callback is created with this as receiver, running it also
                // re-renders the layout. The header close button and the "Zůstat přihlášený"
                // button both call CloseConfirmationDialog, so either one dismisses the dialog
                // without logging out.
                __builder2.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConfirmationDialog));
                __builder2.AddAttribute(37, "b-nqn5nn99g0");
                __builder2.AddMarkupContent(38, "<i class=\"fas fa-times\" aria-hidden=\"true\" b-nqn5nn99g0></i>");
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(39, nameof(DialogTemplates.Content), (RenderFragment)(__builder2 => {
                __builder2.OpenElement(40, "div");
                __builder2.AddAttribute(41, "class", "logout-confirm-dialog__body");
                __builder2.AddAttribute(42, "b-nqn5nn99g0");
                __builder2.OpenElement(43, "p");
                __builder2.AddAttribute(44, "class", "logout-confirm-dialog__intro");
                __builder2.AddAttribute(45, "b-nqn5nn99g0");
                // AddContent writes the message as encoded text, unlike the fixed AddMarkupContent
                // blocks that insert raw markup, so characters in confirmationMessage cannot turn
                // into HTML.
                __builder2.AddContent(46, confirmationMessage);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(47, "\n\n                ");
                __builder2.AddMarkupContent(48, "<div class=\"logout-confirm-dialog__summary\" b-nqn5nn99g0><span class=\"logout-confirm-dialog__summary-icon\" aria-hidden=\"true\" b-nqn5nn99g0><i class=\"fas fa-user-shield\" b-nqn5nn99g0></i></span>\n                    <span b-nqn5nn99g0><strong b-nqn5nn99g0>Odhlášení z tohoto zařízení</strong>\n                        <small b-nqn5nn99g0>Aplikace ukončí aktivní relaci a zobrazí přihlašovací obrazovku.</small></span></div>\n\n                ");
                __builder2.AddMarkupContent(49, "<div class=\"logout-confirm-dialog__hint\" b-nqn5nn99g0><i class=\"fas fa-info-circle\" aria-hidden=\"true\" b-nqn5nn99g0></i>\n                    <span b-nqn5nn99g0>Pro další práci bude potřeba se znovu přihlásit.</span></div>");
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(50, "\n    ");
            __builder.OpenComponent<DialogButtons>(51);
            __builder.AddAttribute(52, nameof(DialogButtons.ChildContent), (RenderFragment)(__builder2 => {
                __builder2.OpenComponent<DialogButton>(53);
                __builder2.AddComponentParameter(54, nameof(DialogButton.Content), "Zůstat přihlášený");
                __builder2.AddComponentParameter(55, nameof(DialogButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseConfirmationDialog));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(56, "\n        ");
                __builder2.OpenComponent<DialogButton>(57);
                __builder2.AddComponentParameter(58, nameof(DialogButton.Content), "Odhlásit se");
                __builder2.AddComponentParameter(59, nameof(DialogButton.IsPrimary), true);
                __builder2.AddComponentParameter(60, nameof(DialogButton.IconCss), "fas fa-sign-out-alt");
                // This primary button is the only control in the fragment wired to OnConfirmYes;
                // every other control only calls CloseConfirmationDialog.
                __builder2.AddComponentParameter(61, nameof(DialogButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmYes));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        };

        /// <summary>
        /// Same shape as the confirmation fragment, with sequence numbers 71 to 90 and no Header
        /// slot, so DialogTemplates gets only Content.
        /// </summary>
        private RenderFragment RenderDeveloperToolsFragment() => __builder => {
            __builder.OpenComponent<DialogTemplates>(71);
            __builder.AddAttribute(72, nameof(DialogTemplates.Content), (RenderFragment)(__builder2 => {
                __builder2.OpenElement(73, "div");
                __builder2.AddAttribute(74, "class", "developer-tools-dialog");
                __builder2.AddAttribute(75, "b-nqn5nn99g0");
                __builder2.AddMarkupContent(76, "<div class=\"developer-tools-dialog__item\" b-nqn5nn99g0><i class=\"fas fa-info-circle\" aria-hidden=\"true\" b-nqn5nn99g0></i>\n                    <div b-nqn5nn99g0><strong b-nqn5nn99g0>Informační texty</strong>\n                        <p b-nqn5nn99g0>\n                            Obnoví všechny informační texty zavřené pomocí křížku.\n                            Ostatní nastavení aplikace zůstane beze změny.\n                        </p></div></div>\n                ");
                // Adding a RenderFragment renders it inline after the fixed info item, and a null
                // DeveloperToolsExtensionFragment renders nothing, leaving just that item.
                __builder2.AddContent(77, DeveloperToolsExtensionFragment);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(78, "\n    ");
            __builder.OpenComponent<DialogButtons>(79);
            __builder.AddAttribute(80, nameof(DialogButtons.ChildContent), (RenderFragment)(__builder2 => {
                __builder2.OpenComponent<DialogButton>(81);
                __builder2.AddComponentParameter(82, nameof(DialogButton.Content), "Obnovit informační texty");
                __builder2.AddComponentParameter(83, nameof(DialogButton.IsPrimary), true);
                // Both buttons read _isResettingDismissedInfoNotes at render time. While it is
                // true the reset cannot be started again and the dialog cannot be closed through
                // Zavřít, and the buttons enable again on the first render after it turns false.
                __builder2.AddComponentParameter(84, nameof(DialogButton.Disabled), _isResettingDismissedInfoNotes);
                __builder2.AddComponentParameter(85, nameof(DialogButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, ResetDismissedInfoNotesAsync));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(86, "\n        ");
                __builder2.OpenComponent<DialogButton>(87);
                __builder2.AddComponentParameter(88, nameof(DialogButton.Content), "Zavřít");
                __builder2.AddComponentParameter(89, nameof(DialogButton.Disabled), _isResettingDismissedInfoNotes);
                __builder2.AddComponentParameter(90, nameof(DialogButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, CloseDeveloperToolsDialog));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        };
        #endregion
        #region VARIABLES
        /// <summary>
        /// Read only by the developer tools fragment to disable its buttons; false by default, so
        /// both buttons start enabled.
        /// </summary>
        private bool _isResettingDismissedInfoNotes;
        #endregion
        #region FLOW
        /// <summary>
        /// The cast throws InvalidCastException for any non-null value that is not an SfToast,
        /// while null is stored as null.
        /// </summary>
        private void SetMainToastReference(object value)
        {
            sfMainToast = (SfToast)value;
        }

        /// <summary>
        /// Each setter here only assigns its field and does not call StateHasChanged itself, so the
        /// UI updates only when a render happens through other means, such as an event callback on
        /// this component.
        /// </summary>
        private void SetConfirmationDialogVisible(bool value)
        {
            isConfirmationDialogVisible = value;
        }

        private void SetDeveloperToolsDialogVisible(bool value)
        {
            _developerToolsDialogVisible = value;
        }

        private void SetMobileMenuOpen(bool value)
        {
            _mobileMenuOpen = value;
        }
        #endregion
    }

    #endregion
}
