/*
 * Renders an order footer with a due-date picker, a note button and action buttons chosen by the
 * application user mode held in GlobalData. The date picker binds two-way to the injected page
 * state, so a picked date is written straight into that shared state. Each action button goes
 * through OpenConfirmationDialog, which hands the parent a task-returning wrapper plus a question
 * text. The wrapper raises the matching parent callback only if the parent invokes it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using System.Linq.Expressions;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_OrderFooter : Microsoft.AspNetCore.Components.ComponentBase
{
    [Parameter] public EventCallback OnOpenOrderNote { get; set; }
    /// <summary>
    /// Carries the action to run on confirmation and the question text to show. The footer itself
    /// never runs that action.
    /// </summary>
    [Parameter] public EventCallback<(Func<Task>, string)> OnOpenConfirmationDialog { get; set; }
    [Parameter] public EventCallback OnSendOrder { get; set; }
    [Parameter] public EventCallback OnSendInquiry { get; set; }
    [Parameter] public EventCallback OnSendInquiry_ObchodniZastupceProPotvrzeni { get; set; }
    [Parameter] public EventCallback OnDeleteOrder { get; set; }

    [Inject] IPage_ObjednavkaPoptavkaNabidka_State _DATA_Page_State { get; set; }
    [Inject] GlobalData _globalData { get; set; } = default!;

    /// <summary>
    /// When true, the buttons of every user mode are shown at once, whatever the current mode is.
    /// </summary>
    private bool bDevel = false;
    
    // Texty potvrzení
    private string csPUBLIC_USER_DOTAZ = "Skutečně chcete poslat poptávku na uvedené zboží?";
    /// <summary>
    /// Question texts passed with each action to the confirmation dialog. OBJEDNAT and REALIZOVAT
    /// both lead to OnSendOrder, and DOTAZ and POPTAT both lead to OnSendInquiry, differing only in
    /// the text shown.
    /// </summary>
    private string csUSER_OBJEDNAT = "Skutečně OBJEDNÁVÁTE toto zboží?";
    private string csUSER_POPTAT = "Chcete odeslat tuto poptávku?";
    private string csPOWERUSER_REALIZOVAT = "Předat objednávku k REALIZACI?";
    private string csPOWERUSER_NABIDNOUT = "Opravdu předat tuto nabídku zákazníkovi?";
    private string csDELETE = "Opravdu smazat rozpracovanou poptávku?";

    /// <summary>
    /// Returning false means the footer renders only on first display. Later parameter or state
    /// changes, including a new note or mode, do not rebuild it.
    /// </summary>
    protected override bool ShouldRender() => false;

    /// <summary>
    /// Sequence numbers are fixed literals per source position, so the renderer's diff can match
    /// elements. Buttons inside the mode blocks keep their own numbers even when a block is
    /// skipped.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "orderlist-footer");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "flex-container");
        __builder.AddMarkupContent(4, "<label>Požadovaná splatnost:</label>\r\n        ");

        __builder.OpenComponent<SfDatePicker<DateTime>>(5);
        __builder.AddComponentParameter(6, "Width", "150");
        __builder.AddComponentParameter(7, "Value", _DATA_Page_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti);
        // Value, ValueChanged and ValueExpression together form a two-way binding. Each date the
        // user picks overwrites OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti in the shared
        // page state.
        __builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, __value => _DATA_Page_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti = __value));
        __builder.AddComponentParameter(9, "ValueExpression", (Expression<Func<DateTime>>)(() => _DATA_Page_State.OBJEDNAVKAPOPTAVKA_USER_PozadovaneDatumSplatnosti));
        __builder.CloseComponent();
        __builder.AddMarkupContent(10, "\r\n        ");

        __builder.OpenComponent<SfButton>(11);
        __builder.AddComponentParameter(12, "Content", "Poznámka");
        __builder.AddComponentParameter(13, "CssClass", "e-flat");
        // Shows an edit icon once a note text exists, and a plus icon when the note is null or
        // empty.
        __builder.AddComponentParameter(14, "IconCss", !string.IsNullOrEmpty(_DATA_Page_State.OBJEDNAVKAPOPTAVKA_USER_poznamka) ? "e-icons e-edit" : "e-icons e-plus");
        __builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenOrderNoteDialog));
        __builder.CloseComponent();

        // Mode decides the buttons. For example, basic_user gets Poznámka, OBJEDNAT, POPTAT and
        // SMAZAT, while public_user gets Poznámka, DOTAZ and SMAZAT.
        if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.public_user || bDevel)
        {
            __builder.OpenComponent<SfButton>(16);
            __builder.AddComponentParameter(17, "Content", "DOTAZ");
            __builder.AddComponentParameter(18, "CssClass", "ralign");
            __builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnSendInquiryConfirm, csPUBLIC_USER_DOTAZ)));
            __builder.CloseComponent();
        }

        if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.basic_user || bDevel)
        {
            __builder.OpenComponent<SfButton>(20);
            __builder.AddComponentParameter(21, "Content", "OBJEDNAT");
            __builder.AddComponentParameter(22, "CssClass", "ralign");
            __builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnSendOrderConfirm, csUSER_OBJEDNAT)));
            __builder.CloseComponent();

            __builder.OpenComponent<SfButton>(24);
            __builder.AddComponentParameter(25, "Content", "POPTAT");
            __builder.AddComponentParameter(26, "CssClass", "ralign");
            __builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnSendInquiryConfirm, csUSER_POPTAT)));
            __builder.CloseComponent();
        }

        // power_user and admin_user share the same pair of buttons.
        if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user || _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.admin_user || bDevel)
        {
            __builder.OpenComponent<SfButton>(28);
            __builder.AddComponentParameter(29, "Content", "REALIZOVAT");
            __builder.AddComponentParameter(30, "CssClass", "ralign");
            __builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnSendOrderConfirm, csPOWERUSER_REALIZOVAT)));
            __builder.CloseComponent();

            __builder.OpenComponent<SfButton>(32);
            __builder.AddComponentParameter(33, "Content", "NABÍDNOUT");
            __builder.AddComponentParameter(34, "CssClass", "ralign");
            // NABÍDNOUT is the only button that routes to
            // OnSendInquiry_ObchodniZastupceProPotvrzeni.
            __builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnSendInquiry_ObchodniZastupceProPotvrzeni_Confirm, csPOWERUSER_NABIDNOUT)));
            __builder.CloseComponent();
        }

        // SMAZAT is outside all mode checks, so it appears in every mode.
        __builder.OpenComponent<SfButton>(36);
        __builder.AddComponentParameter(37, "Content", "SMAZAT");
        __builder.AddComponentParameter(38, "CssClass", "e-danger ralign");
        __builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenConfirmationDialog(OnDeleteOrderConfirm, csDELETE)));
        __builder.CloseComponent();

        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// With no handler bound by the parent, clicking Poznámka does nothing.
    /// </summary>
    private void OpenOrderNoteDialog()
    {
        if (OnOpenOrderNote.HasDelegate)
        {
            OnOpenOrderNote.InvokeAsync(null);
        }
    }

    /// <summary>
    /// Wrappers that defer raising a parent callback until the confirmation receiver calls them.
    /// </summary>
    private Task OnSendOrderConfirm() => OnSendOrder.InvokeAsync();

    private Task OnSendInquiryConfirm() => OnSendInquiry.InvokeAsync();

    private Task OnSendInquiry_ObchodniZastupceProPotvrzeni_Confirm() => OnSendInquiry_ObchodniZastupceProPotvrzeni.InvokeAsync();

    private Task OnDeleteOrderConfirm() => OnDeleteOrder.InvokeAsync();

    /// <summary>
    /// Packs the action and text into one tuple, because an EventCallback takes a single argument.
    /// If the parent bound no handler, the click is dropped and the action never runs.
    /// </summary>
    private void OpenConfirmationDialog(Func<Task> action, string confirmationType)
    {
        if (OnOpenConfirmationDialog.HasDelegate)
        {
            OnOpenConfirmationDialog.InvokeAsync((action, confirmationType));
        }
    }
}
