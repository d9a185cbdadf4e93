/*
 * Builds the whole orders overview page directly with RenderTreeBuilder instead of Razor markup.
 * The page has a browser title, one confirmation dialog and two comment dialogs (OZ and LOGISTIK),
 * a toolbar with search, reset-order and refresh buttons, an info note, and a content area. That
 * content area switches between a loading skeleton, an empty-state component and a Syncfusion grid
 * of ObjednavkaItem rows. All values and handlers come from component members such as _PageState,
 * _globalData, IsLoading and the dialog visibility flags. BuildRenderTree is the entry point; it
 * calls the helper methods inside regions so each can number its sequences from zero. A large
 * style block is emitted after the content on every render.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography.Xml;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using static System.Net.Mime.MediaTypeNames;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace tech.pritenix.portal.Components.Pages
{
    public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute with no value to every element opened in this file, so that
        /// scoped selectors can match them. The hand-written markup strings here repeat the same
        /// literal instead of reading this constant, so the constant and those strings must change
        /// together.
        /// </summary>
        private const string CssScope = "b-oon8ntiv82";
        /// <summary>
        /// Limit for the public comment in both comment dialogs. It is passed to the SfTextArea as
        /// MaxLength, shown as the denominator of the character counter (for example 37/500), and
        /// compared with the comment length to disable the send button.
        /// </summary>
        private const int PublicNoteMaxLength = 500;
        /// <summary>
        /// Same three uses as the public limit, applied to the internal note: textarea MaxLength,
        /// counter denominator and send-button check. An internal note of 4000 characters still
        /// allows sending; 4001 characters disables it.
        /// </summary>
        private const int InternalNoteMaxLength = 4000;

        /// <summary>
        /// Blazor calls this on each render. The sequence numbers given to the builder must be
        /// fixed literals that grow within one method, because the diff matches frames between
        /// renders by them. The three dialogs come first and sit outside the page container; the
        /// style block comes last, after both container divs are closed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // PageTitle takes its text through a ChildContent fragment rather than a string
            // parameter. The lambda writes into its own builder, so sequence 2 there cannot clash
            // with the frames of this method.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(2, "Objednávky")));
            builder.CloseComponent();

            // Each helper numbers its frames from zero. Wrapping the call in a region gives it a
            // separate numbering space, so its frames never collide with the outer numbers of this
            // method.
            builder.OpenRegion(3);
            RenderConfirmationDialog(builder);
            builder.CloseRegion();

            builder.OpenRegion(4);
            // Both comment dialogs go through one renderer and differ only in arguments: approval
            // flag, visibility flag plus a lambda that writes it back, texts, input handlers,
            // close and send actions. The header and meta markup strings are rebuilt by the static
            // helpers on every render.
            RenderCommentDialog(builder,
                approved: bOBJEDNAVKA_OZ_SCHVALENA,
                visible: IsOZCommentDialogVisible,
                visibleChanged: value => IsOZCommentDialogVisible = value,
                header: OZCommentDialogHeader,
                close: OBJEDNAVKA_OZ_VYJADRENI_Zavrit,
                publicHeaderMarkup: NoteHeaderMarkup("fas fa-user", "Vyjádření obchodního zástupce", false),
                comment: OZComment,
                onCommentInput: OnOZInput,
                placeholder: OZCommentDialogPlaceholder,
                commentMetaMarkup: NoteMetaMarkup("far fa-comment-dots", "Krátce a věcně"),
                internalHeaderMarkup: NoteHeaderMarkup("fas fa-user-shield", "Interní poznámka OZ", true),
                internalComment: OZCommentInterni,
                onInternalInput: OnOZInterniInput,
                send: ODESLAT_OBJEDNAVKA_OZ_VYJADRENI);
            builder.CloseRegion();

            builder.OpenRegion(5);
            // Same call shape as the OZ dialog, bound to the LOGISTIK flags, texts and handlers.
            // Both calls produce identical sequence numbers inside the helper, so the separate
            // regions 4 and 5 are what keep the two dialogs apart in the diff.
            RenderCommentDialog(builder,
                approved: bOBJEDNAVKA_LOGISTIK_SCHVALENA,
                visible: IsLOGISTIKCommentDialogVisible,
                visibleChanged: value => IsLOGISTIKCommentDialogVisible = value,
                header: LOGISTIKCommentDialogHeader,
                close: OBJEDNAVKA_LOGISTIK_VYJADRENI_Zavrit,
                publicHeaderMarkup: NoteHeaderMarkup("fas fa-truck", "Vyjádření logistiky", false),
                comment: LOGISTIKComment,
                onCommentInput: OnLOGInput,
                placeholder: LOGISTIKCommentDialogPlaceholder,
                commentMetaMarkup: NoteMetaMarkup("far fa-sticky-note", "Doporučeno stručně"),
                internalHeaderMarkup: NoteHeaderMarkup("fas fa-shield-alt", "Interní poznámka Logistiky", true),
                internalComment: LOGISTIKCommentInterni,
                onInternalInput: OnLOGInterniInput,
                send: ODESLAT_OBJEDNAVKA_LOGISTIK_VYJADRENI);
            builder.CloseRegion();

            // Outer page container. Its class list includes mobile-page, which the style block
            // keys on for the 100dvh height and the flex column that lets the grid fill the
            // remaining height.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "documents-page orders-page page-container mobile-page");
            // Mirrors IsLoading so assistive technology can tell the content is still loading.
            // Blazor renders a bool attribute when it is true and omits it when it is false.
            builder.AddAttribute(8, "aria-busy", IsLoading);
            builder.AddAttribute(9, CssScope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "documents-shell");
            builder.AddAttribute(12, CssScope);

            builder.OpenRegion(13);
            RenderToolbar(builder);
            builder.CloseRegion();

            builder.OpenComponent<COMPONENT_DismissibleInfoNote>(14);
            // Both info rows come from the page state and are passed as null when _PageState is
            // null.
            builder.AddComponentParameter(15, "InfoRow1", _PageState?.InfoRow1);
            builder.AddComponentParameter(16, "InfoRow2", _PageState?.InfoRow2);
            // Visibility is read from ShouldShowInfoPanel on every render. OnDismiss calls
            // DismissInfoPanel with this component as receiver, so the page re-renders after the
            // dismissal runs.
            builder.AddComponentParameter(17, "IsVisible", ShouldShowInfoPanel);
            builder.AddComponentParameter(18, "AriaLabel", "Informace k objednávkám");
            builder.AddComponentParameter(19, "OnDismiss", EventCallback.Factory.Create(this, DismissInfoPanel));
            builder.CloseComponent();

            // The content helper also numbers from zero, so it gets its own region like the
            // toolbar and the dialogs.
            builder.OpenRegion(20);
            RenderOrdersContent(builder);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();

            // Raw markup written after both container divs are closed, so the style element is a
            // sibling of the page rather than inside it. Its selectors carry no scope attribute,
            // so the rules apply to the whole document while this page is rendered.
            builder.AddMarkupContent(21, PageStyleMarkup);
        }

        /// <summary>
        /// Builds the single confirmation dialog. Title, icon, message, hint, confirm text and
        /// confirm icon are read from component members at render time, so the same markup shows
        /// whichever values are current. The header close button and the Zrušit footer button both
        /// call CloseConfirmationDialog; only the primary button calls OnConfirmYes.
        /// </summary>
        private void RenderConfirmationDialog(RenderTreeBuilder builder)
        {
            // Fixed 440px modal. While it is shown, the overlay blocks the page behind it.
            builder.OpenComponent<SfDialog>(0);
            builder.AddComponentParameter(1, "Width", "440px");
            builder.AddComponentParameter(2, "IsModal", true);
            // With the built-in close icon off, the header template's own button is the only
            // header close control. It goes through CloseConfirmationDialog rather than the plain
            // flag update in VisibleChanged.
            builder.AddComponentParameter(3, "ShowCloseIcon", false);
            builder.AddComponentParameter(4, "CssClass", ConfirmationDialogCssClass);
            builder.AddComponentParameter(5, "Visible", isConfirmationDialogVisible);
            // Two-way binding written by hand. Visible pushes the field into the dialog, and
            // VisibleChanged stores any change the dialog reports back into
            // isConfirmationDialogVisible, so the next render does not reopen a dialog the user
            // has closed.
            builder.AddComponentParameter(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => isConfirmationDialogVisible = value));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(dialog =>
            {
                // DialogTemplates carries the Header and Content fragments. The footer buttons
                // live in a separate DialogButtons component that is opened after this one closes.
                dialog.OpenComponent<DialogTemplates>(8);
                dialog.AddAttribute(9, "Header", (RenderFragment)(header =>
                {
                    header.OpenElement(10, "div");
                    header.AddAttribute(11, "class", "ozd-header");
                    header.AddAttribute(12, CssScope);

                    header.OpenElement(13, "i");
                    // The trailing space in the literal separates the base class from
                    // ConfirmationDialogIconCss. An empty icon value leaves only the base class.
                    header.AddAttribute(14, "class", "ozd-header-icon " + ConfirmationDialogIconCss);
                    header.AddAttribute(15, "aria-hidden", "true");
                    header.AddAttribute(16, CssScope);
                    header.CloseElement();

                    header.OpenElement(17, "div");
                    header.AddAttribute(18, "class", "ozd-header-text");
                    header.AddAttribute(19, CssScope);
                    header.OpenElement(20, "div");
                    header.AddAttribute(21, "class", "ozd-title");
                    header.AddAttribute(22, CssScope);
                    header.AddContent(23, ConfirmationDialogTitle);
                    header.CloseElement();
                    // The fixed subtitle goes in as a single markup frame, which the diff compares
                    // as one unit instead of as separate element and text frames.
                    header.AddMarkupContent(24, "<div class=\"ozd-subtitle\" b-oon8ntiv82>Přehled objednávek</div>");
                    header.CloseElement();

                    header.OpenElement(25, "button");
                    header.AddAttribute(26, "type", "button");
                    header.AddAttribute(27, "class", "ozd-iconbtn");
                    // An EventCallback assigned to onclick wires the DOM click to
                    // CloseConfirmationDialog. type=button cancels the default submit behaviour of
                    // a button element.
                    header.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConfirmationDialog));
                    header.AddAttribute(29, "title", "Zavřít");
                    header.AddAttribute(30, "aria-label", "Zavřít potvrzení akce");
                    header.AddAttribute(31, CssScope);
                    header.AddMarkupContent(32, "<i class=\"fas fa-times\" aria-hidden=\"true\" b-oon8ntiv82></i>");
                    header.CloseElement();

                    header.CloseElement();
                }));
                // The body holds the message paragraph and a warning line with the hint. Both
                // texts are written with AddContent, so markup characters in them are encoded and
                // shown literally.
                dialog.AddAttribute(33, "Content", (RenderFragment)(content =>
                {
                    content.OpenElement(34, "div");
                    content.AddAttribute(35, "class", "order-flow-dialog__body order-flow-dialog__confirmation");
                    content.AddAttribute(36, CssScope);

                    content.OpenElement(37, "p");
                    content.AddAttribute(38, "class", "order-flow-dialog__intro");
                    content.AddAttribute(39, CssScope);
                    // A null confirmationMessage renders as empty text, and the paragraph itself
                    // is still emitted.
                    content.AddContent(40, confirmationMessage);
                    content.CloseElement();

                    content.OpenElement(41, "div");
                    content.AddAttribute(42, "class", "order-flow-dialog__confirmation-note");
                    content.AddAttribute(43, CssScope);
                    content.AddMarkupContent(44, "<i class=\"fas fa-exclamation-triangle\" aria-hidden=\"true\" b-oon8ntiv82></i>\n");
                    content.OpenElement(45, "span");
                    content.AddAttribute(46, CssScope);
                    // ConfirmationDialogHint sits next to the warning triangle icon inside the
                    // note box.
                    content.AddContent(47, ConfirmationDialogHint);
                    content.CloseElement();
                    content.CloseElement();

                    content.CloseElement();
                }));
                dialog.CloseComponent();

                // DialogButtons renders its children in order: Zrušit first, then the primary
                // confirm button.
                dialog.OpenComponent<DialogButtons>(48);
                dialog.AddAttribute(49, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(50);
                    buttons.AddComponentParameter(51, "Content", "Zrušit");
                    buttons.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseConfirmationDialog));
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(53);
                    buttons.AddComponentParameter(54, "Content", ConfirmationDialogConfirmText);
                    buttons.AddComponentParameter(55, "IsPrimary", true);
                    // Only this button runs OnConfirmYes. Closing the dialog by any other route
                    // skips it.
                    buttons.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirmYes));
                    buttons.AddComponentParameter(57, "IconCss", ConfirmationDialogConfirmIconCss);
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shared renderer for the OZ and LOGISTIK comment dialogs. When approved is true it uses
        /// the classes oz-dialog oz-ok and a check-circle icon; when false it uses oz-dialog
        /// oz-storno and a times-circle icon. The style block colours these green and red. comment
        /// and internalComment are only read here; edits leave through onCommentInput and
        /// onInternalInput, and the updated values arrive as arguments on the next render.
        /// </summary>
        private void RenderCommentDialog(RenderTreeBuilder builder, bool approved, bool visible, Action<bool> visibleChanged,
            string header, Action close, string publicHeaderMarkup, string comment, Action<TextAreaInputEventArgs> onCommentInput,
            string placeholder, string commentMetaMarkup, string internalHeaderMarkup, string internalComment,
            Action<TextAreaInputEventArgs> onInternalInput, Action send)
        {
            builder.OpenComponent<SfDialog>(0);
            // 600px wide, wider than the confirmation dialog, to fit two stacked note blocks.
            builder.AddComponentParameter(1, "Width", "600px");
            builder.AddComponentParameter(2, "IsModal", true);
            builder.AddComponentParameter(3, "ShowCloseIcon", false);
            // The class also drives the 4px top bar drawn by the oz-dialog ::before rule: #28a745
            // for oz-ok and #dc3545 for oz-storno.
            builder.AddComponentParameter(4, "CssClass", approved ? "oz-dialog oz-ok" : "oz-dialog oz-storno");
            builder.AddComponentParameter(5, "Visible", visible);
            // The caller's lambda is wrapped in an EventCallback<bool> with this component as
            // receiver. After the lambda updates its flag, the page re-renders with the new value.
            builder.AddComponentParameter(6, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visibleChanged));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(8);
                dialog.AddAttribute(9, "Header", (RenderFragment)(head =>
                {
                    head.OpenElement(10, "div");
                    head.AddAttribute(11, "class", "ozd-header");
                    head.AddAttribute(12, CssScope);

                    head.OpenElement(13, "i");
                    // The icon follows the same approved flag as the CssClass, so the header icon
                    // colour rules (oz-ok green, oz-storno red) always match the icon shape.
                    head.AddAttribute(14, "class", "ozd-header-icon " + (approved ? "fas fa-check-circle" : "fas fa-times-circle"));
                    head.AddAttribute(15, CssScope);
                    head.CloseElement();

                    head.OpenElement(16, "div");
                    head.AddAttribute(17, "class", "ozd-header-text");
                    head.AddAttribute(18, CssScope);
                    head.OpenElement(19, "div");
                    head.AddAttribute(20, "class", "ozd-title");
                    head.AddAttribute(21, CssScope);
                    // Caller-supplied header text, encoded by AddContent.
                    head.AddContent(22, header);
                    head.CloseElement();
                    head.OpenElement(23, "div");
                    head.AddAttribute(24, "class", "ozd-subtitle");
                    head.AddAttribute(25, CssScope);
                    head.AddMarkupContent(26, "<i class=\"far fa-clock\" b-oon8ntiv82></i>\r\n");
                    // Shows DateTime.Now in the pattern d. M. yyyy HH:mm: day and month without
                    // leading zeros, four-digit year, 24-hour time. It is read each time this
                    // header fragment renders, so it shows the latest render time, not the moment
                    // the dialog opened.
                    head.AddContent(27, DateTime.Now.ToString("d. M. yyyy HH:mm"));
                    head.CloseElement();
                    head.CloseElement();

                    head.OpenElement(28, "button");
                    head.AddAttribute(29, "type", "button");
                    head.AddAttribute(30, "class", "ozd-iconbtn");
                    // The header close button and the footer Zavřít button call the same
                    // caller-supplied close action, so each dialog has one closing path for both
                    // buttons.
                    head.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, close));
                    head.AddAttribute(32, "title", "Zavřít (Esc)");
                    head.AddAttribute(33, CssScope);
                    head.AddMarkupContent(34, "<i class=\"fas fa-times\" b-oon8ntiv82></i>");
                    head.CloseElement();

                    head.CloseElement();
                }));
                dialog.AddAttribute(35, "Content", (RenderFragment)(content =>
                {
                    // Both RenderNoteBlock calls produce the same sequence numbers, so each one
                    // gets its own region inside the content fragment.
                    content.OpenRegion(36);
                    // Public note: the caller's header, placeholder and meta markup, the
                    // 500-character limit and the RowCount sizing parameter, with no inline style.
                    RenderNoteBlock(content, "note-block note-public", null, publicHeaderMarkup, comment, onCommentInput,
                        placeholder, PublicNoteMaxLength, true, commentMetaMarkup);
                    content.CloseRegion();

                    content.OpenRegion(37);
                    // Internal note: a 12px top margin to separate it from the public note, a
                    // fixed placeholder and meta text, the 4000-character limit, and the Rows
                    // sizing parameter instead of RowCount.
                    RenderNoteBlock(content, "note-block note-private", "margin-top:12px;", internalHeaderMarkup, internalComment, onInternalInput,
                        "Interní poznámka (zákazník nevidí)", InternalNoteMaxLength, false,
                        NoteMetaMarkup("far fa-sticky-note", "Jen pro interní potřebu"));
                    content.CloseRegion();
                }));
                dialog.CloseComponent();

                // Footer buttons appear in order: Odeslat as primary, then Zavřít.
                dialog.OpenComponent<DialogButtons>(38);
                dialog.AddAttribute(39, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<DialogButton>(40);
                    buttons.AddComponentParameter(41, "Content", "Odeslat");
                    buttons.AddComponentParameter(42, "IsPrimary", true);
                    buttons.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, send));
                    buttons.AddComponentParameter(44, "IconCss", "fas fa-paper-plane");
                    // Send is disabled when either text is longer than its limit; a null text
                    // counts as length 0. For example, a 500-character comment with a
                    // 3000-character internal note leaves it enabled, while 501 characters in the
                    // comment disables it. The check uses the values passed to this render.
                    buttons.AddComponentParameter(45, "Disabled", (comment?.Length ?? 0) > PublicNoteMaxLength || (internalComment?.Length ?? 0) > InternalNoteMaxLength);
                    buttons.CloseComponent();

                    buttons.OpenComponent<DialogButton>(46);
                    buttons.AddComponentParameter(47, "Content", "Zavřít");
                    buttons.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, close));
                    buttons.AddComponentParameter(49, "IconCss", "fas fa-times");
                    buttons.CloseComponent();
                }));
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one note box: raw header markup, an SfTextArea showing value, and a footer line
        /// with meta markup and a length counter. The style attribute is added only when non-null.
        /// useRowCount chooses between the RowCount parameter (int 4) and the Rows parameter
        /// (string "4"), and each branch has its own sequence number.
        /// </summary>
        private void RenderNoteBlock(RenderTreeBuilder builder, string cssClass, string style, string headerMarkup, string value,
            Action<TextAreaInputEventArgs> onInput, string placeholder, int maxLength, bool useRowCount, string metaMarkup)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            // Skipping the attribute leaves sequence 2 unused in that render. Blazor permits this,
            // because sequence numbers must increase but need not be contiguous.
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddAttribute(3, CssScope);
            // headerMarkup is inserted as raw markup, not encoded, so it must be valid markup
            // built by NoteHeaderMarkup or similar.
            builder.AddMarkupContent(4, headerMarkup);

            builder.OpenComponent<SfTextArea>(5);
            // Value is pushed one way. The text area reports edits only through the Input callback
            // below, and the shown value follows the caller's field on the next render.
            builder.AddComponentParameter(6, "Value", value);
            // The callback has this component as receiver, so each call triggers a re-render of
            // the page. That re-render refreshes the counter and the send-button check.
            builder.AddComponentParameter(7, "Input", EventCallback.Factory.Create<TextAreaInputEventArgs>(this, onInput));
            builder.AddComponentParameter(8, "Placeholder", placeholder);
            // The textarea's MaxLength uses the same limit as the counter and the send-button
            // check, so all three agree on 500 or 4000.
            builder.AddComponentParameter(9, "MaxLength", maxLength);
            if (useRowCount)
            {
                // RowCount takes an int; only the public note goes down this branch.
                builder.AddComponentParameter(10, "RowCount", 4);
            }
            else
            {
                // Rows is given as a string; only the internal note goes down this branch. The
                // distinct sequence number keeps the diff from treating it as the RowCount
                // parameter.
                builder.AddComponentParameter(11, "Rows", "4");
            }
            builder.AddComponentParameter(12, "Width", "100%");
            builder.CloseComponent();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "note-meta");
            builder.AddAttribute(15, CssScope);
            builder.AddMarkupContent(16, metaMarkup);
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, CssScope);
            // Current length over the limit. For example, a 37-character public comment gives
            // 37/500, and a null value counts as 0 and gives 0/500.
            builder.AddContent(19, $"{value?.Length ?? 0}/{maxLength}");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Builds a note header as a markup string: an icon, the title, and a pill. The pill reads
        /// interní with a lock icon when isInternal is true, or veřejné with an eye icon otherwise;
        /// the style block colours them grey and green. iconCss and title are inserted verbatim, so
        /// they must already be valid markup text; every call in this file passes literals.
        /// </summary>
        private static string NoteHeaderMarkup(string iconCss, string title, bool isInternal)
        {
            string pill = isInternal
                ? "<span class=\"pill pill-private\" b-oon8ntiv82><i class=\"fas fa-lock\" b-oon8ntiv82></i> interní</span>"
                : "<span class=\"pill pill-public\" b-oon8ntiv82><i class=\"far fa-eye\" b-oon8ntiv82></i> veřejné</span>";
            // The CRLF breaks between icon, title and pill become whitespace in the rendered flex
            // row.
            return $"<div class=\"note-header\" b-oon8ntiv82><i class=\"{iconCss}\" b-oon8ntiv82></i>\r\n{title}\r\n{pill}</div>";
        }

        /// <summary>
        /// Wraps an icon and a short text in a span for the left side of a note's meta line. The
        /// counter span that RenderNoteBlock adds after it is pushed to the right end by the
        /// note-meta rule's space-between. Arguments are inserted verbatim, as in NoteHeaderMarkup.
        /// </summary>
        private static string NoteMetaMarkup(string iconCss, string text)
        {
            return $"<span b-oon8ntiv82><i class=\"{iconCss}\" b-oon8ntiv82></i> {text}</span>\r\n";
        }

        /// <summary>
        /// Builds the search section and the two action buttons. The search box shows
        /// _PageState.SearchText and calls FilterGridSyncFusionAsync on input. The buttons call
        /// ResetGridOrder and RefreshOverviewAsync. Each callback has this component as receiver.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "documents-toolbar");
            // role=search plus the aria-label mark the whole toolbar as one search landmark for
            // assistive technology.
            builder.AddAttribute(2, "role", "search");
            builder.AddAttribute(3, "aria-label", "Vyhledávání a akce objednávek");
            builder.AddAttribute(4, CssScope);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "documents-search");
            builder.AddAttribute(7, CssScope);
            // The label's for attribute points at orders-search, the ID given to the SfTextBox
            // below. The two values must stay equal for the label to target the input.
            builder.AddMarkupContent(8, "<label for=\"orders-search\" b-oon8ntiv82>Hledat v objednávkách</label>\n");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "documents-search__control");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"fas fa-search\" aria-hidden=\"true\" b-oon8ntiv82></i>\n");
            builder.OpenComponent<SfTextBox>(13);
            builder.AddComponentParameter(14, "ID", "orders-search");
            // Shows an empty string when either the page state or its SearchText is null. Typed
            // text reaches the page only through the Input callback.
            builder.AddComponentParameter(15, "Value", _PageState?.SearchText ?? string.Empty);
            builder.AddComponentParameter(16, "ShowClearButton", true);
            builder.AddComponentParameter(17, "Placeholder", "Číslo, datum nebo další údaj…");
            builder.AddComponentParameter(18, "CssClass", "documents-search__input");
            builder.AddComponentParameter(19, "Width", "100%");
            // Input is wired to FilterGridSyncFusionAsync, so filtering runs from the input event
            // instead of a separate search button.
            builder.AddComponentParameter(20, "Input", EventCallback.Factory.Create<InputEventArgs>(this, FilterGridSyncFusionAsync));
            // searchBoxRef is assigned after the text box has rendered, so it is still unset
            // during the first BuildRenderTree pass.
            builder.AddComponentReferenceCapture(21, reference => searchBoxRef = (SfTextBox)reference);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "documents-toolbar__actions");
            builder.AddAttribute(24, CssScope);

            builder.OpenElement(25, "button");
            builder.AddAttribute(26, "type", "button");
            builder.AddAttribute(27, "class", "documents-icon-button");
            builder.AddAttribute(28, "title", "Nastavit výchozí řazení");
            builder.AddAttribute(29, "aria-label", "Nastavit výchozí řazení");
            // Clicking this button calls ResetGridOrder; it shows only an icon, so title and
            // aria-label carry its meaning.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetGridOrder));
            builder.AddAttribute(31, CssScope);
            builder.AddMarkupContent(32, "<i class=\"fas fa-sort-amount-down-alt\" aria-hidden=\"true\" b-oon8ntiv82></i>");
            builder.CloseElement();

            // While _isRefreshing is true, the refresh button is disabled, its title and
            // aria-label switch to the in-progress text, and the icon becomes a spinning
            // circle-notch. When the flag turns false, all three revert on the next render.
            string refreshLabel = _isRefreshing ? "Probíhá obnova objednávek" : "Obnovit objednávky";
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "type", "button");
            builder.AddAttribute(35, "class", "documents-icon-button documents-refresh-button");
            // Disabling the button while _isRefreshing is true stops further clicks from starting
            // RefreshOverviewAsync again until the flag is cleared.
            builder.AddAttribute(36, "disabled", _isRefreshing);
            builder.AddAttribute(37, "title", refreshLabel);
            builder.AddAttribute(38, "aria-label", refreshLabel);
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshOverviewAsync));
            builder.AddAttribute(40, CssScope);
            builder.OpenElement(41, "i");
            builder.AddAttribute(42, "class", _isRefreshing ? "fas fa-circle-notch fa-spin" : "fas fa-sync-alt");
            builder.AddAttribute(43, "aria-hidden", "true");
            builder.AddAttribute(44, CssScope);
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Chooses one of three states in order. IsLoading takes precedence over everything; next,
        /// an empty or missing filtered list shows the empty-state component; only a list with at
        /// least one item builds the grid. A null _PageState counts as zero items and lands in the
        /// empty-state branch.
        /// </summary>
        private void RenderOrdersContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "main");
            builder.AddAttribute(1, "class", "documents-content content");
            builder.AddAttribute(2, CssScope);

            if (IsLoading)
            {
                // A visually hidden status line gives screen readers the loading message, while
                // the skeleton itself is aria-hidden.
                builder.AddMarkupContent(3, "<p class=\"documents-sr-only\" role=\"status\" b-oon8ntiv82>Načítám objednávky…</p>\n");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "documents-skeleton");
                builder.AddAttribute(6, "aria-hidden", "true");
                builder.AddAttribute(7, CssScope);
                // Seven identical placeholder rows of four spans each. Repeating sequence 8 inside
                // the loop is normal for Blazor: every iteration comes from the same source
                // position, and the diff pairs them by order.
                for (int row = 0; row < 7; row++)
                {
                    builder.AddMarkupContent(8, "<div b-oon8ntiv82><span b-oon8ntiv82></span>\n<span b-oon8ntiv82></span>\n<span b-oon8ntiv82></span>\n<span b-oon8ntiv82></span></div>");
                }
                builder.CloseElement();
            }
            else if ((_PageState?.LIST_FilteredItems.Count ?? 0) == 0)
            {
                builder.OpenComponent<COMPONENT_DocumentsEmptyState>(9);
                builder.AddComponentParameter(10, "DocumentName", "objednávky");
                // NoCompanySelected is true when no active company item is set. HasSearch comes
                // from HasSearchQuery, and OnClearSearch calls ClearSearchAsync with this
                // component as receiver.
                builder.AddComponentParameter(11, "NoCompanySelected", _globalData.ACTIVE_CompanyItem == null);
                builder.AddComponentParameter(12, "HasSearch", HasSearchQuery);
                builder.AddComponentParameter(13, "OnClearSearch", EventCallback.Factory.Create(this, ClearSearchAsync));
                builder.CloseComponent();
            }
            else
            {
                // The grid-wrapper class is what the mobile-page rules make into a flex column
                // with hidden overflow, so scrolling happens inside the grid content rather than
                // on the page.
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "documents-grid grid-wrapper");
                builder.AddAttribute(16, "id", "ordersGridWrap");
                builder.AddAttribute(17, CssScope);
                builder.OpenRegion(18);
                RenderOrdersGrid(builder);
                builder.CloseRegion();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// On the path through RenderOrdersContent the page state is non-null here, because a null
        /// state gives a count of 0 and the empty-state branch. So the new empty collection
        /// fallback does not come into play on that path. Paging is off, so every filtered row is
        /// in one scrolling view.
        /// </summary>
        private void RenderOrdersGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfGrid<ObjednavkaItem>>(0);
            builder.AddComponentParameter(1, "DataSource", _PageState?.LIST_FilteredItems ?? new ObservableCollection<ObjednavkaItem>());
            builder.AddComponentParameter(2, "AllowSorting", true);
            builder.AddComponentParameter(3, "AllowResizing", true);
            builder.AddComponentParameter(4, "Height", "100%");
            builder.AddComponentParameter(5, "AllowSelection", true);
            builder.AddComponentParameter(6, "AllowTextWrap", true);
            builder.AddComponentParameter(7, "AllowPaging", false);
            builder.AddComponentParameter(8, "Width", "100%");
            // The method group becomes a RenderFragment that the grid invokes with its own
            // builder, so RenderGridSettings starts its numbering at zero.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)RenderGridSettings);
            // GRID_List is set after the grid renders, so it is unset during the first
            // BuildRenderTree pass. Later renders reassign it to the current instance.
            builder.AddComponentReferenceCapture(10, grid => GRID_List = (SfGrid<ObjednavkaItem>)grid);
            builder.CloseComponent();
        }

        /// <summary>
        /// Declares the grid's configuration as child components: text wrapping in header and
        /// content, single-row selection, three row events, an initial sort, the empty and detail
        /// templates, and the columns.
        /// </summary>
        private void RenderGridSettings(RenderTreeBuilder grid)
        {
            grid.OpenComponent<GridTextWrapSettings>(0);
            grid.AddComponentParameter(1, "WrapMode", Syncfusion.Blazor.Grids.WrapMode.Both);
            grid.CloseComponent();

            // Row mode with Single type allows at most one selected row at a time. RowSelected and
            // RowDeselected below therefore track that one row.
            grid.OpenComponent<GridSelectionSettings>(2);
            grid.AddComponentParameter(3, "Mode", Syncfusion.Blazor.Grids.SelectionMode.Row);
            grid.AddComponentParameter(4, "Type", Syncfusion.Blazor.Grids.SelectionType.Single);
            grid.CloseComponent();

            // The three row events go to List_OnRowSelected, OnMasterRecordClick and
            // List_OnRowDeselected, each with this component as receiver so the page re-renders
            // after the handler.
            grid.OpenComponent<GridEvents<ObjednavkaItem>>(5);
            grid.AddComponentParameter(6, "RowSelected", EventCallback.Factory.Create<RowSelectEventArgs<ObjednavkaItem>>(this, List_OnRowSelected));
            grid.AddComponentParameter(7, "OnRecordClick", EventCallback.Factory.Create<RecordClickEventArgs<ObjednavkaItem>>(this, OnMasterRecordClick));
            grid.AddComponentParameter(8, "RowDeselected", EventCallback.Factory.Create<RowDeselectEventArgs<ObjednavkaItem>>(this, List_OnRowDeselected));
            grid.CloseComponent();

            grid.OpenComponent<GridSortSettings>(9);
            grid.AddAttribute(10, "ChildContent", (RenderFragment)(sort =>
            {
                sort.OpenComponent<GridSortColumns>(11);
                sort.AddAttribute(12, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridSortColumn>(13);
                    // Initial sort is DatumVytvoreni descending, so the newest orders come first.
                    // The string must match the ObjednavkaItem property and the Field of the
                    // creation-date column.
                    columns.AddComponentParameter(14, "Field", "DatumVytvoreni");
                    columns.AddComponentParameter(15, "Direction", Syncfusion.Blazor.Grids.SortDirection.Descending);
                    columns.CloseComponent();
                }));
                sort.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<GridTemplates>(16);
            // The template ignores its context and always shows the same fixed heading,
            // description and hint about no matching order.
            grid.AddAttribute(17, "EmptyRecordTemplate", (RenderFragment<EmptyRecordTemplateContext>)(context => empty =>
            {
                empty.OpenComponent<COMPONENT_EmptyGrid>(18);
                empty.AddComponentParameter(19, "Eyebrow", "Přehled objednávek");
                empty.AddComponentParameter(20, "Title", "Žádná objednávka neodpovídá výběru");
                empty.AddComponentParameter(21, "Description", "Pro zadaný výraz nebo nastavené období jsme nenašli žádnou odpovídající objednávku.");
                empty.AddComponentParameter(22, "Hint", "Upravte hledání, stav dokladu nebo časové období.");
                empty.AddComponentParameter(23, "IconCssClass", "fas fa-file-alt");
                empty.CloseComponent();
            }));
            // Each row's expandable detail is rendered by RenderObjednavkaDetail, which receives
            // the row's data object uncast, as the grid passes it.
            grid.AddAttribute(24, "DetailTemplate", (RenderFragment<object>)(objednavka => detail => RenderObjednavkaDetail(detail, objednavka)));
            grid.CloseComponent();

            grid.OpenComponent<GridColumns>(25);
            // Like the settings fragment, the column method is invoked with its own builder and
            // numbers its columns from zero.
            grid.AddAttribute(26, "ChildContent", (RenderFragment)RenderGridColumns);
            grid.CloseComponent();
        }

        /// <summary>
        /// Declares the columns in display order. Most templates cast the row object with as, so a
        /// row of another type yields null and the null-conditional access leaves the text empty
        /// instead of throwing. Fixed-width columns give Width, MinWidth and MaxWidth the same
        /// value, and several also turn resizing off.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<GridColumn>(0);
            // Never shown, but IsPrimaryKey tells the grid that this field identifies a row.
            columns.AddComponentParameter(1, "Field", "POHODA_OBJEDNAVKA_ID");
            columns.AddComponentParameter(2, "HeaderText", "ID");
            columns.AddComponentParameter(3, "IsPrimaryKey", true);
            columns.AddComponentParameter(4, "Visible", false);
            columns.CloseComponent();

            // No Field is set; the cell content comes entirely from RenderStateBadge, which also
            // handles a null row.
            columns.OpenComponent<GridColumn>(5);
            columns.AddComponentParameter(6, "HeaderText", "Stav");
            columns.AddComponentParameter(7, "Width", "120px");
            columns.AddComponentParameter(8, "MinWidth", "120px");
            columns.AddComponentParameter(9, "MaxWidth", "120px");
            columns.AddComponentParameter(10, "AllowResizing", false);
            columns.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell => RenderStateBadge(cell, context as ObjednavkaItem)));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(12);
            columns.AddComponentParameter(13, "Field", "Cislo");
            columns.AddComponentParameter(14, "HeaderText", "Číslo");
            columns.AddComponentParameter(15, "Width", "115px");
            columns.AddComponentParameter(16, "MaxWidth", "115px");
            columns.AddComponentParameter(17, "MinWidth", "115px");
            columns.AddAttribute(18, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(19, "strong");
                cell.AddAttribute(20, "class", "document-number");
                cell.AddAttribute(21, CssScope);
                // A null row or a null Cislo renders an empty strong element.
                cell.AddContent(22, (context as ObjednavkaItem)?.Cislo);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(23);
            columns.AddComponentParameter(24, "Field", "DatumVytvoreni");
            columns.AddComponentParameter(25, "HeaderText", "Datum vytvoření");
            columns.AddComponentParameter(26, "Width", "110px");
            // Four columns hide at different maximum widths: due date at 1120px, Poptávka at
            // 980px, sent date at 820px and creation date at 620px. At a 900px viewport, for
            // example, the due date and Poptávka columns are hidden while both dates stay visible;
            // below 620px all four are hidden.
            columns.AddComponentParameter(27, "HideAtMedia", "(max-width: 620px)");
            columns.AddAttribute(28, "Template", (RenderFragment<object>)(item => cell =>
            {
                // When DatumVytvoreni is null, or the row is not an ObjednavkaItem, the cell gets
                // no span at all.
                DateTime? created = (item as ObjednavkaItem)?.DatumVytvoreni;
                if (created.HasValue)
                {
                    cell.OpenElement(29, "span");
                    cell.AddAttribute(30, "class", "document-date");
                    cell.AddAttribute(31, CssScope);
                    cell.AddContent(32, created.Value.ToString("dd.MM.yyyy"));
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(33);
            columns.AddComponentParameter(34, "Field", "DatumOdeslani");
            columns.AddComponentParameter(35, "HeaderText", "Datum odeslání");
            columns.AddComponentParameter(36, "Width", "110px");
            columns.AddComponentParameter(37, "MaxWidth", "110px");
            columns.AddComponentParameter(38, "MinWidth", "110px");
            columns.AddComponentParameter(39, "HideAtMedia", "(max-width: 820px)");
            columns.AddAttribute(40, "Template", (RenderFragment<object>)(context => cell =>
            {
                DateTime? sent = (context as ObjednavkaItem)?.DatumOdeslani;
                cell.OpenElement(41, "span");
                cell.AddAttribute(42, "class", "document-date");
                cell.AddAttribute(43, CssScope);
                // Unlike the creation date, this cell always emits its span and writes an empty
                // string when DatumOdeslani is null.
                cell.AddContent(44, sent.HasValue ? sent.Value.ToString("dd.MM.yyyy") : "");
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(45);
            columns.AddComponentParameter(46, "Field", "ORDER_PuvodniPoptavkaCislo");
            columns.AddComponentParameter(47, "HeaderText", "Poptávka");
            columns.AddComponentParameter(48, "Width", "115px");
            columns.AddComponentParameter(49, "MaxWidth", "115px");
            columns.AddComponentParameter(50, "MinWidth", "115px");
            columns.AddComponentParameter(51, "AllowResizing", false);
            columns.AddComponentParameter(52, "HideAtMedia", "(max-width: 980px)");
            columns.AddAttribute(53, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenElement(54, "span");
                cell.AddAttribute(55, "class", "document-reference");
                cell.AddAttribute(56, CssScope);
                // Shows the number of the inquiry the order came from; null renders as empty text
                // inside the span.
                cell.AddContent(57, (context as ObjednavkaItem)?.ORDER_PuvodniPoptavkaCislo);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(58);
            columns.AddComponentParameter(59, "Field", "HodnotaSDPH");
            columns.AddComponentParameter(60, "HeaderText", "Cena s DPH");
            // Format C and the template's ToString("C") both use the current culture's currency
            // format.
            columns.AddComponentParameter(61, "Format", "C");
            columns.AddComponentParameter(62, "Width", "105px");
            columns.AddComponentParameter(63, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
            columns.AddAttribute(64, "Template", (RenderFragment<object>)(item => cell =>
            {
                // An amount of exactly zero renders nothing, so zero-value orders show an empty
                // price cell; any non-zero value, including negative, is shown.
                if (item is ObjednavkaItem order && order.HodnotaSDPH != decimal.Zero)
                {
                    cell.OpenElement(65, "strong");
                    cell.AddAttribute(66, "class", "document-amount");
                    cell.AddAttribute(67, CssScope);
                    cell.AddContent(68, order.HodnotaSDPH.ToString("C"));
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(69);
            columns.AddComponentParameter(70, "Field", "USER_PozadovaneDatumSplatnosti");
            columns.AddComponentParameter(71, "HeaderText", "Požadované datum splatnosti");
            columns.AddComponentParameter(72, "Width", "110px");
            columns.AddComponentParameter(73, "HideAtMedia", "(max-width: 1120px)");
            columns.AddAttribute(74, "Template", (RenderFragment<object>)(item => cell =>
            {
                // Same pattern as the creation date: no span when USER_PozadovaneDatumSplatnosti
                // is null.
                DateTime? dueDate = (item as ObjednavkaItem)?.USER_PozadovaneDatumSplatnosti;
                if (dueDate.HasValue)
                {
                    cell.OpenElement(75, "span");
                    cell.AddAttribute(76, "class", "document-date");
                    cell.AddAttribute(77, CssScope);
                    cell.AddContent(78, dueDate.Value.ToString("dd.MM.yyyy"));
                    cell.CloseElement();
                }
            }));
            columns.CloseComponent();

            // Added only when the application mode is power_user and the active power user has
            // IsLogistik_A set. A null power user item makes the comparison with true fail. Admin
            // mode does not add this column, unlike the state badge check, which accepts
            // power_user and admin.
            if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user
                && _globalData?.ACTIVE_PowerUserItem?.IsLogistik_A == true)
            {
                columns.OpenComponent<GridColumn>(79);
                columns.AddComponentParameter(80, "HeaderText", "Logistik");
                columns.AddComponentParameter(81, "MinWidth", "102px");
                columns.AddComponentParameter(82, "MaxWidth", "102px");
                columns.AddComponentParameter(83, "Width", "102px");
                columns.AddComponentParameter(84, "AllowResizing", false);
                // LogistikaPotvrzeniTemplate returns the cell fragment itself and receives the raw
                // row object.
                columns.AddAttribute(85, "Template", (RenderFragment<object>)(context => LogistikaPotvrzeniTemplate(context)));
                columns.CloseComponent();
            }

            // Same rule with IsOZ. A power user with both flags sees both columns, Logistik first.
            if (_globalData.MOD_APLIKACE__AppUserMode == AppUserMode.power_user
                && _globalData?.ACTIVE_PowerUserItem?.IsOZ == true)
            {
                columns.OpenComponent<GridColumn>(86);
                columns.AddComponentParameter(87, "HeaderText", "OZ");
                columns.AddComponentParameter(88, "MinWidth", "102px");
                columns.AddComponentParameter(89, "MaxWidth", "102px");
                columns.AddComponentParameter(90, "Width", "102px");
                columns.AddComponentParameter(91, "AllowResizing", false);
                columns.AddAttribute(92, "Template", (RenderFragment<object>)(context => OzPotvrzeniTemplate(context)));
                columns.CloseComponent();
            }

            // Narrow fixed 34px column with an empty header; RenderActionsColumn gets the raw row
            // object.
            columns.OpenComponent<GridColumn>(93);
            columns.AddComponentParameter(94, "HeaderText", "");
            columns.AddComponentParameter(95, "MinWidth", "34px");
            columns.AddComponentParameter(96, "MaxWidth", "34px");
            columns.AddComponentParameter(97, "Width", "34px");
            columns.AddComponentParameter(98, "AllowResizing", false);
            columns.AddAttribute(99, "Template", (RenderFragment<object>)(context => cell => RenderActionsColumn(cell, context)));
            columns.CloseComponent();
        }

        /// <summary>
        /// Maps the order's StavObjednavky_GLOBAL to one badge. A null order gives a null switch
        /// value that matches no case, leaving the cell empty; the same happens for any state
        /// without a case here. Each case writes a different sequence number, so a state change
        /// replaces the cell's frame.
        /// </summary>
        private void RenderStateBadge(RenderTreeBuilder cell, ObjednavkaItem order)
        {
            // True for power_user and for admin. The two "K vyjádření" cases below also need the
            // matching flag on ACTIVE_PowerUserItem.
            bool isPowerMode = _globalData.MOD_APLIKACE__AppUserMode is AppUserMode.power_user or AppUserMode.admin;

            switch (order?.StavObjednavky_GLOBAL)
            {
                // nepodporovany shows the grey Neznámý badge.
                case StavObjednavky_GLOBAL.nepodporovany:
                    cell.AddMarkupContent(0, StateBadgeMarkup("state-neznamy", "fa-question-circle", "Neznámý"));
                    break;
                case StavObjednavky_GLOBAL.processing:
                    // Processing is the only state built from element frames, because it embeds
                    // the COMPONENT_Spinner component, which a markup string cannot contain.
                    cell.OpenElement(1, "span");
                    cell.AddAttribute(2, "class", "welrovel-badge state-processing auto-scale");
                    cell.AddAttribute(3, CssScope);
                    cell.OpenComponent<COMPONENT_Spinner>(4);
                    cell.CloseComponent();
                    cell.AddMarkupContent(5, "\r\nZpracovává se\r\n");
                    cell.CloseElement();
                    break;
                // A waiting-for-OZ order shows the actionable K vyjádření badge only in power or
                // admin mode when the active power user has IsOZ. A power_user without IsOZ, or
                // any other mode, sees Bez vyjádření. A null power user item counts as false.
                case StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ:
                    cell.AddMarkupContent(6, isPowerMode && (_globalData.ACTIVE_PowerUserItem?.IsOZ ?? false)
                        ? StateBadgeMarkup("state-kvyjadreni", "fa-edit", "K vyjádření")
                        : StateBadgeMarkup("state-bezvyjadreni", "fa-hourglass-half", "Bez vyjádření"));
                    break;
                case StavObjednavky_GLOBAL.OZ_Odmitnuta:
                    cell.AddMarkupContent(7, StateBadgeMarkup("state-odmitnuto", "fa-thumbs-down", "Odmítnuto"));
                    break;
                // Same decision for the LOGISTIK step, keyed on IsLogistik_A instead of IsOZ.
                case StavObjednavky_GLOBAL.OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA:
                    cell.AddMarkupContent(8, isPowerMode && (_globalData.ACTIVE_PowerUserItem?.IsLogistik_A ?? false)
                        ? StateBadgeMarkup("state-kvyjadreni", "fa-edit", "K vyjádření")
                        : StateBadgeMarkup("state-bezvyjadreni", "fa-hourglass-half", "Bez vyjádření"));
                    break;
                case StavObjednavky_GLOBAL.LOGISTIK_Odmitnuta:
                    // Uses the same red state-odmitnuto class as the OZ rejection, but a
                    // times-circle icon instead of thumbs-down, so the two rejection steps look
                    // different.
                    cell.AddMarkupContent(9, StateBadgeMarkup("state-odmitnuto", "fa-times-circle", "Odmítnuto"));
                    break;
                case StavObjednavky_GLOBAL.LOGISTIK_Potrzena:
                    cell.AddMarkupContent(10, StateBadgeMarkup("state-objednano", "fa-check-circle", "Potvrzeno"));
                    break;
                // Shares the green state-objednano class with LOGISTIK_Potrzena; only the label
                // differs.
                case StavObjednavky_GLOBAL.POHODA_Pripraveno:
                    cell.AddMarkupContent(11, StateBadgeMarkup("state-objednano", "fa-check-circle", "Připraveno"));
                    break;
                case StavObjednavky_GLOBAL.POHODA_Odeslano:
                    // state-odeslano is the orange badge in the style block.
                    cell.AddMarkupContent(12, StateBadgeMarkup("state-odeslano", "fa-paper-plane", "Odesláno"));
                    break;
            }
        }

        /// <summary>
        /// Returns the badge markup. iconCss is placed after the far prefix, so callers pass only
        /// the icon name, such as fa-edit. The welrovel-badge rule fixes the badge at 100px wide,
        /// inside the 120px Stav column. The text is inserted verbatim; every caller passes
        /// literals.
        /// </summary>
        private static string StateBadgeMarkup(string stateCss, string iconCss, string text)
        {
            return $"<span class=\"welrovel-badge {stateCss} auto-scale\" b-oon8ntiv82><i class=\"far {iconCss} badge-icon\" b-oon8ntiv82></i>\r\n{text}\r\n</span>";
        }

        /// <summary>
        /// Verbatim C# string of CSS. Each doubled quote becomes one quote in the output, so the
        /// pseudo-element content rules end up as an empty CSS string. The rules this page's markup
        /// uses are the oz-dialog block (top bar, header, note blocks, pills, note-meta), the
        /// welrovel-badge and state classes for the Stav column, and the mobile-page layout rules
        /// that fix the page at 100dvh and let the grid content scroll internally.
        /// </summary>
        private const string PageStyleMarkup = @"<style b-oon8ntiv82>
    /*TARE STYLY O ODSTRANENI !!!!!!!!!!! */
    /* ==== Obecné drobnosti ==== */
    .icon-only-button {
        width: 28px;
        height: 28px;
        border-radius: 50%;
        padding: 0 !important;
        margin: auto;
        display: flex !important;
        align-items: center;
        justify-content: center;
    }

        .icon-only-button .e-btn-icon {
            margin: 0 !important;
            padding: 0 !important;
            font-size: 18px;
            line-height: 1;
            width: auto;
            position: relative;
            left: -1px;
        }

    .fix-icon .e-icons {
        color: #0078d4 !important;
    }

    /* Hlavička nad gridem */
    .grid_header {
        display: flex;
        align-items: center;
        justify-content: space-between;
        width: 100%;
        margin-top: -5px;
        margin-bottom: 4px;
    }

    .left-text {
        flex: 0;
        text-align: left;
    }

    .center-items {
        flex: 1;
        display: flex;
        align-items: center;
        justify-content: center;
        gap: 10px;
    }

    /* Výběrové zvýraznění v gridu (když bude povoleno) */
    .e-grid .e-selectionbackground {
        background-color: var(--primary-highlight-color) !important;
    }

        .e-grid .e-selectionbackground * {
            color: #fff !important;
        }

    /* Layout stránky */
    .page-container, .content {
        height: 100%;
        margin-top: -10px;
        display: flex;
        flex-direction: column;
        min-height: 0;
    }

    .e-spin-center-2 {
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%);
        z-index: 10;
    }

    .grid-container {
        flex: 1;
        display: flex;
        flex-direction: column;
        overflow: visible;
        min-height: 0;
    }

        .grid-container > .grid-card {
            flex: 1 1 0%;
            min-height: 0;
            overflow: hidden;
            height: 100%;
        }

    .grid-card .e-grid {
        height: 100%;
        overflow: auto;
    }

    .sfcard_list_top {
        margin-top: 0;
        margin-bottom: 0;
        margin-left: 6px;
        width: calc(100% - 12px);
    }

    /* Badge stavy */
    .welrovel-badge {
        display: inline-flex;
        align-items: center;
        gap: 6px;
        width: 100px;
        padding: 6px 6px;
        border-radius: 6px;
        background-color: #6c757d;
        color: #fff;
        white-space: nowrap;
        font-size: 0.9rem;
        line-height: 1;
    }

    .badge-icon {
        font-size: 1rem;
        flex-shrink: 0;
    }

    .state-kvyjadreni {
        background-color: #17a2b8;
        color: #fff;
    }

    .state-bezvyjadreni {
        background-color: #6c757d;
        color: #fff;
    }

    .state-odmitnuto {
        background-color: #dc3545;
        color: #fff;
    }

    .state-objednano {
        background-color: #28a745;
        color: #fff;
    }

    .state-odeslano {
        background-color: darkorange;
        color: #fff;
    }
    /* sjednoceno s Poptávkami */
    .state-neznamy {
        background-color: #666;
        color: #fff;
    }

    /* Detail sekce */
    .detail-container {
        display: grid;
        gap: 1rem;
        grid-template-columns: 1fr;
    }

    

    

    .detail-info-compact p {
        margin: .1rem 0;
        font-size: .75rem;
        line-height: 1.1;
    }

    .sfgrid-header-no-break_space_size12 {
        white-space: normal;
        word-break: normal;
        overflow-wrap: normal;
        hyphens: none;
        font-size: 12px;
    }

    /* === OZ/LOGISTIK dialog – full style (sdílený) === */
    .oz-dialog.e-dialog {
        position: relative;
        border-radius: 12px;
        overflow: hidden;
        background: #fff;
    }

        .oz-dialog.e-dialog::before {
            content: """";
            position: absolute;
            top: 0;
            left: 0;
            right: 0;
            height: 4px;
            background: transparent;
            pointer-events: none;
        }

    .oz-dialog.oz-ok.e-dialog::before {
        background: #28a745;
    }

    .oz-dialog.oz-storno.e-dialog::before {
        background: #dc3545;
    }

    .oz-dialog .e-dlg-header-content {
        position: relative;
        display: flex;
        align-items: center;
        gap: 10px;
        padding: 8px 44px 8px 12px;
        width: 100%;
        box-sizing: border-box;
        border-bottom: 1px solid #f0f2f5;
        background: #fff;
    }

    .oz-dialog .ozd-header {
        display: flex;
        align-items: center;
        gap: 10px;
        width: 100%;
    }

    .oz-dialog .ozd-header-icon {
        font-size: 18px;
        opacity: .9;
    }

    .oz-dialog.oz-ok .ozd-header-icon {
        color: #28a745;
    }

    .oz-dialog.oz-storno .ozd-header-icon {
        color: #dc3545;
    }

    .oz-dialog .ozd-header-text {
        display: flex;
        flex-direction: column;
        line-height: 1.2;
    }

    .oz-dialog .ozd-title {
        font-size: 15px;
        font-weight: 600;
    }

    .oz-dialog .ozd-subtitle {
        font-size: 12px;
        color: #6c757d;
        display: flex;
        align-items: center;
        gap: 6px;
    }

    .oz-dialog .ozd-iconbtn {
        position: absolute;
        top: 8px;
        right: 8px;
        border: 0;
        background: transparent;
        cursor: pointer;
        padding: 6px;
        border-radius: 8px;
        z-index: 2;
    }

        .oz-dialog .ozd-iconbtn:hover {
            background: #f6f7f9;
        }

    .oz-dialog .e-dlg-header-content .e-dlg-closeicon-btn {
        display: none !important;
    }

    .oz-dialog .note-block {
        padding: 12px 14px;
        border-radius: 12px;
        background: #fff;
        box-shadow: 0 1px 4px rgba(0,0,0,0.06);
        border-left: 3px solid #28a745;
        margin-top: 8px;
    }

    .oz-dialog .note-header {
        display: flex;
        align-items: center;
        gap: 6px;
        margin-bottom: 6px;
        font-size: 14px;
        font-weight: 500;
        line-height: 1.2;
    }

    .oz-dialog .pill {
        margin-left: auto;
        font-size: 11px;
        padding: 1px 6px;
        border-radius: 999px;
        display: inline-flex;
        align-items: center;
        gap: 4px;
        line-height: 1.4;
    }

    .oz-dialog .pill-public {
        background: #e6f4ea;
        color: #1e7e34;
    }

    .oz-dialog .note-meta {
        display: flex;
        justify-content: space-between;
        align-items: center;
        gap: 8px;
        margin-top: 8px;
        padding-top: 6px;
        border-top: 1px dashed #dfe3e7;
        font-size: 12px;
        color: #6c757d;
    }

    .oz-dialog .e-dlg-content {
        padding-top: 12px;
    }

    .oz-dialog .e-footer-content {
        border-top: 1px solid #f0f2f5;
    }

    .e-dlg-overlay {
        background-color: #0b0f19;
        opacity: .35;
    }

    /* Interní varianta bloku a pilulky */
    .oz-dialog .note-private {
        padding: 12px 14px;
        border-radius: 12px;
        background: #fff;
        box-shadow: 0 1px 4px rgba(0,0,0,0.06);
        border-left: 3px solid #6c757d; /* neutrální šedá pro ""interní"" */
    }

    .oz-dialog .pill-private {
        background: #eceff3;
        color: #495057;
    }

    :root {
        --app-header-height: 56px; /* nebo reálná výška tvého top headeru */
    }

    /* jednotné sticky chování a nulové offsety jako na produktech */
    .products-page,
    .products-page .content {
        display: flex;
        flex-direction: column;
        height: 100%;
        min-height: 0;
    }

        .products-page .grid-container {
            flex: 1 1 auto;
            display: flex;
            flex-direction: column;
            overflow: visible;
            min-height: 0;
        }

        .products-page .top-info {
            position: sticky;
            top: var(--app-header-height);
            z-index: 30; /* nad grid header */
            background: var(--body-bg, #fff);
            padding-top: 0; /* žádná mezera nahoře */
            padding-bottom: 0; /* jistota */
            margin: 0; /* žádný margin okolo */
        }

        .products-page .e-grid .e-gridheader {
            z-index: 20; /* pod infopanelem */
        }

        /* jen tady zruš globální -10px */
        .products-page,
        .products-page .content {
            margin-top: 0 !important;
        }

    /* SfCard hned pod infopanelem */
    .sfcard_list_top {
        margin-top: 0;
    }



      
    /*  ******************  NOVE STYLE  */
    /* =========================================================================
                 /poweruser – CSS bez media queries
                 - Fix: stránka má pevnou výšku (100dvh) a grid je plně flex → vyplní zbytek.
                 ======================================================================= */

    /* == 1) Layout a scroll plumbing ======================================= */
    article:has(.mobile-page) {
        display: flex;
        flex-direction: column;
        min-height: 0;
        overflow: hidden !important;
        padding-bottom: 0 !important;
    }
        /* Layoutový prvek z MainLayoutu – jen na stránkách s .mobile-page */
        article:has(.mobile-page) .content-boundary {
            min-height: 0 !important;
        }

    .mobile-page.page-container {
        height: 100dvh; /* zásadní: „definitivní“ výška pro 100% uvnitř */
        display: flex;
        flex-direction: column;
    }

    .mobile-page .content {
        flex: 1 1 auto;
        min-height: 0;
        display: flex;
        flex-direction: column;
        overflow: hidden;
        gap: 10px;
    }

    /* Grid wrapper je flex sloupec a nese „100% výšku“ až dolů */
    .mobile-page .grid-wrapper {
        flex: 1 1 auto;
        min-height: 0;
        overflow: hidden; /* scroll až uvnitř gridu */
        display: flex;
        flex-direction: column;
    }

        /* Grid = flex sloupec: header auto, content vyplní zbytek */
        .mobile-page .grid-wrapper .e-grid {
            /* height: 100% !important;  // už není třeba, řeší flex níže */
            flex: 1 1 auto;
            min-height: 0;
            display: flex;
            flex-direction: column;
        }

            .mobile-page .grid-wrapper .e-grid .e-gridheader {
                flex: 0 0 auto;
            }

            .mobile-page .grid-wrapper .e-grid .e-gridcontent,
            .mobile-page .grid-wrapper .e-grid .e-content {
                flex: 1 1 auto;
                min-height: 0;
                overflow: auto !important;
                -webkit-overflow-scrolling: touch;
                overscroll-behavior: contain;
                touch-action: pan-y;
            }

    /* Centerovaný spinner na stránce */
    .mobile-page .e-spin-center-2 {
        position: absolute;
        top: 50%;
        left: 50%;
        transform: translate(-50%, -50%);
        z-index: 10;
    }

    /* == 2) Toolbar ========================================================= */
    .mobile-page .toolbar {
        position: sticky;
        top: 0;
        z-index: 3;
        display: flex;
        align-items: center;
        gap: 10px;
        padding: 10px 12px;
        margin-block: 6px 10px;
        background: #fff;
        border: 1px solid #e5e7eb;
        border-radius: 12px;
        box-shadow: 0 1px 2px rgba(16,24,40,.05);
    }

    .mobile-page .toolbar__left {
        flex: 0 0 auto;
    }

    .mobile-page .toolbar__label {
        font-size: .8rem;
        letter-spacing: .04em;
        opacity: .8;
    }

    .mobile-page .toolbar__center {
        flex: 1 1 auto;
        min-width: 0;
        display: flex;
        align-items: center;
        gap: 8px;
    }

    .mobile-page .toolbar__icon {
        font-size: .95rem;
        opacity: .6;
    }

    .mobile-page .toolbar__search.e-input-group,
    .mobile-page .toolbar__search.e-input-group.e-control-wrapper {
        flex: 1 1 auto;
        min-width: 0;
    }

    .mobile-page .toolbar__right {
        flex: 0 0 auto;
        display: flex;
        align-items: center;
        gap: 6px;
    }

    /* == 3) Grid – decentní výběr řádku ==================================== */
    .mobile-page .e-grid .e-selectionbackground,
    .mobile-page .e-grid .e-selectionbackground .e-rowcell {
        background-color: transparent !important;
    }

        .mobile-page .e-grid .e-selectionbackground .e-rowcell {
            box-shadow: inset 0 -1px 0 rgba(0,0,0,.08);
        }

    /* == 4) Akční ikonová tlačítka ========================================= */
    .icon-only-button {
        width: 28px;
        height: 28px;
        border-radius: 50%;
        padding: 0 !important;
        margin: auto;
        display: flex !important;
        align-items: center;
        justify-content: center;
        transition: box-shadow .15s ease, transform .12s ease;
    }

        .icon-only-button .e-btn-icon {
            margin: 0 !important;
            padding: 0 !important;
            font-size: 18px;
            line-height: 1;
            width: auto;
            position: relative;
            left: -1px;
        }

        .icon-only-button:hover {
            transform: translateY(-1px);
        }

        .icon-only-button:focus {
            outline: none;
        }

    /* Soft barevné varianty */
    .icon-btn--soft-primary {
        background: rgba(13,110,253,.12);
        border: 1px solid rgba(13,110,253,.35);
    }

    .icon-btn--soft-secondary {
        background: rgba(108,117,125,.12);
        border: 1px solid rgba(108,117,125,.35);
    }

    .icon-btn--soft-warning {
        background: rgba(255,193,7,.15);
        border: 1px solid rgba(255,193,7,.45);
    }

    .icon-only-button.icon-btn--soft-primary:hover,
    .icon-only-button.icon-btn--soft-primary:focus {
        box-shadow: 0 0 0 .18rem rgba(13,110,253,.18);
    }

    .icon-only-button.icon-btn--soft-secondary:hover,
    .icon-only-button.icon-btn--soft-secondary:focus {
        box-shadow: 0 0 0 .18rem rgba(108,117,125,.22);
    }

    .icon-only-button.icon-btn--soft-warning:hover,
    .icon-only-button.icon-btn--soft-warning:focus {
        box-shadow: 0 0 0 .18rem rgba(255,193,7,.28);
    }

    /* Akce v buňce gridu */
    .mobile-page .e-grid .mobile-actions {
        display: inline-flex;
        align-items: center;
        gap: 4px;
        white-space: nowrap;
    }

        .mobile-page .e-grid .mobile-actions .e-btn,
        .mobile-page .e-grid .mobile-actions .icon-only-button {
            display: inline-flex;
            align-items: center;
            justify-content: center;
            width: 24px;
            height: 24px;
            min-width: 0;
            padding: 0;
        }

    /* == 5) Sloupce: Firma/Osoba, adresa =================================== */
    .mobile-page .col-entity .entity-title {
        font-weight: 600;
        line-height: 1.2;
    }

    .mobile-page .col-entity .entity-subtle {
        font-size: .85rem;
        color: #6b7280;
    }

    .mobile-page .addr .addr-line {
        line-height: 1.2;
    }

    /* == 6) IČ/DIČ „pilulky“ – použito v gridu i dialogu =================== */
    .mobile-page .id-chip-wrap, .dlg-company-detail .id-chip-wrap {
        display: flex;
        flex-wrap: wrap;
        gap: .25rem;
        align-items: center;
    }

    .mobile-page .id-chip, .dlg-company-detail .id-chip {
        display: inline-flex;
        align-items: center;
        gap: .35rem;
        padding: .1rem .4rem;
        border-radius: .35rem;
        background: #f9fafb;
        border: 1px dashed #e5e7eb;
        line-height: 1.3;
    }

    .mobile-page .id-chip__label, .dlg-company-detail .id-chip__label {
        font-size: .72rem;
        text-transform: uppercase;
        letter-spacing: .02em;
        color: #6b7280;
    }

    .mobile-page .id-chip__value, .dlg-company-detail .id-chip__value {
        font-family: ui-monospace,SFMono-Regular,Menlo,Monaco,Consolas,""Liberation Mono"",""Courier New"",monospace;
        font-size: .85rem;
    }

    /* == 7) E‑mail „chips“ – grid i dialog ================================= */
    .mobile-page .email-chip-wrap, .dlg-company-detail .email-chip-wrap {
        display: flex;
        flex-wrap: wrap;
        gap: .25rem;
        align-items: center;
    }

    .mobile-page .email-chip, .dlg-company-detail .email-chip {
        display: inline-block;
        padding: .15rem .5rem;
        border-radius: 999px;
        background: #f3f4f6;
        border: 1px solid #e5e7eb;
        text-decoration: none;
        font-size: .85rem;
        line-height: 1.6;
        white-space: nowrap;
    }

        .mobile-page .email-chip:hover, .dlg-company-detail .email-chip:hover {
            text-decoration: underline;
        }

    .mobile-page .email-chip--more, .dlg-company-detail .email-chip--more {
        cursor: default;
        text-decoration: none !important;
        background: #f8f9fa;
        border-style: dashed;
    }

    /* == 8) Status badge (přístup) ========================================= */
    .mobile-page .status-badge {
        display: flex;
        flex-direction: column;
        align-items: center;
        justify-content: center;
        gap: .2rem;
        line-height: 1;
        padding: .15rem .25rem;
        border-radius: .35rem;
        border: 1px solid transparent;
        min-height: 34px;
    }

    .mobile-page .status-badge--ok {
        background: rgba(25,135,84,.08);
        border-color: rgba(25,135,84,.35);
    }

    .mobile-page .status-badge--danger {
        background: rgba(220,53,69,.12);
        border-color: rgba(220,53,69,.45);
        box-shadow: inset 0 0 0 .15rem rgba(220,53,69,.08);
    }

    /* == 9) „Rozpracováno“ – pila (desktop i mobil) ======================== */
    .mobile-page .todo-col {
        display: flex;
        flex-direction: column;
        gap: .25rem;
        padding: .1rem 0;
    }

    .mobile-page .todo-row {
        display: flex;
        gap: .35rem;
    }

    .mobile-page .todo-row--stack {
        align-items: flex-start;
    }

    .mobile-page .todo-row__label {
        width: 28px;
        flex: 0 0 28px;
        font-size: .72rem;
        font-weight: 600;
        letter-spacing: .01em;
        color: #6b7280;
        text-transform: uppercase;
        line-height: 1.4;
    }

    .mobile-page .todo-stack {
        display: flex;
        flex-direction: column;
        gap: .25rem;
    }

    .mobile-page .todo-badge {
        position: relative; /* pro glow ::after */
        display: inline-flex;
        align-items: baseline;
        gap: .35rem;
        padding: .12rem .45rem;
        border-radius: 999px;
        background: #f3f4f6;
        border: 1px solid #e5e7eb;
        font-size: .82rem;
        line-height: 1.2;
        white-space: nowrap;
        transition: box-shadow .15s ease, transform .12s ease;
    }

        .mobile-page .todo-badge:hover {
            transform: translateY(-1px);
        }

        .mobile-page .todo-badge .todo-line {
            display: inline-flex;
            align-items: baseline;
            gap: .35rem;
        }

        .mobile-page .todo-badge .todo-count {
            font-weight: 600;
        }

        .mobile-page .todo-badge .todo-date {
            font-size: .72rem;
            opacity: .85;
        }

    .mobile-page .todo-dot {
        opacity: .45;
    }

    /* Role barvy */
    .mobile-page .role-oz {
        background: rgba(13,110,253,.12);
        border-color: rgba(13,110,253,.35);
    }

    .mobile-page .role-la {
        background: rgba(32,201,151,.12);
        border-color: rgba(32,201,151,.35);
    }

    .mobile-page .role-lb {
        background: rgba(255,193,7,.15);
        border-color: rgba(255,193,7,.45);
    }

    .mobile-page .role-lc {
        background: rgba(111,66,193,.12);
        border-color: rgba(111,66,193,.35);
    }

    .mobile-page .role-zak {
        background: rgba(25,135,84,.12);
        border-color: rgba(25,135,84,.35);
    }

    .mobile-page .role-obj {
        background: rgba(99,102,241,.12);
        border-color: rgba(99,102,241,.35);
    }

    /* Zvýraznění „mojich“ a kritických */
    .mobile-page .todo-badge--attention {
        background: rgba(255,140,0,.20);
        border-color: rgba(255,140,0,.95) !important;
        box-shadow: 0 0 0 .24rem rgba(255,140,0,.40), 0 0 .85rem .05rem rgba(255,140,0,.55);
    }

    .mobile-page .todo-badge--critical {
        background: rgba(220,53,69,.20);
        border-color: rgba(220,53,69,.95) !important;
        box-shadow: 0 0 0 .26rem rgba(220,53,69,.45), 0 0 1rem .06rem rgba(220,53,69,.60);
    }

    .mobile-page .todo-badge--attention strong,
    .mobile-page .todo-badge--attention .todo-count {
        color: #b54700;
    }

    .mobile-page .todo-badge--critical strong,
    .mobile-page .todo-badge--critical .todo-count {
        color: #8f0e16;
    }

    /* Jemné pulzování glowa (respektuje reduced-motion) */
    .mobile-page .todo-badge--attention::after,
    .mobile-page .todo-badge--critical::after {
        content: """";
        position: absolute;
        inset: -2px;
        border-radius: 999px;
        pointer-events: none;
        animation: glowPulse 1.8s ease-in-out infinite;
    }

    @keyframes glowPulse {
        0% {
            transform: scale(0.98);
            opacity: .85;
        }

        50% {
            transform: scale(1.02);
            opacity: .45;
        }

        100% {
            transform: scale(0.98);
            opacity: .85;
        }
    }

    /* == 10) Dialogy (globální – rendrují se do tagu body) ==================== */
    /* Interní poznámka: šířkové omezení bez media queries */
    .dlg-internal-note .e-dlg-content {
        max-height: 60vh;
        overflow: auto;
    }

    .dlg-internal-note .e-footer-content .e-btn + .e-btn {
        margin-left: 8px;
    }

    .dlg-internal-note .e-dlg-content,
    .dlg-internal-note.e-dialog {
        width: calc(100vw - 2rem) !important;
        max-width: 640px !important;
    }

    /* Detail odběratele: vždy „desktopový“ layout bez překlápění */
    .dlg-company-detail .e-dialog,
    .dlg-company-detail.e-dialog {
        width: calc(100vw - 2rem) !important;
        max-width: 720px !important;
    }

    .dlg-company-detail .e-dlg-content {
        max-height: calc(100dvh - 10rem);
        overflow: auto;
    }

    .dlg-company-detail .e-dialog,
    .dlg-company-detail.e-dialog {
        margin: 0 auto;
    }
    /* centrování */

    /* Fullscreen sheet varianta zůstává vázaná na .dlg--phone (nikoli na šířku) */
    .dlg-company-detail.dlg--phone .e-dialog,
    .dlg-company-detail.dlg--phone.e-dialog {
        width: 100vw !important;
        max-width: 100vw !important;
        height: 100dvh !important;
        max-height: 100dvh !important;
        margin: 0 !important;
        border-radius: 0 !important;
        display: flex;
        flex-direction: column;
        padding: env(safe-area-inset-top) env(safe-area-inset-right) env(safe-area-inset-bottom) env(safe-area-inset-left);
    }

    .dlg-company-detail.dlg--phone .e-dlg-header-content {
        position: sticky;
        top: 0;
        background: #fff;
        z-index: 1;
        border-bottom: 1px solid #eee;
    }

    .dlg-company-detail.dlg--phone .e-dlg-content {
        flex: 1 1 auto;
        overflow: auto;
        -webkit-overflow-scrolling: touch;
    }

    .dlg-company-detail.dlg--phone .e-footer-content {
        position: sticky;
        bottom: 0;
        background: #fff;
        border-top: 1px solid #eee;
    }

    /* Struktura párových řádků v detailu (bez překlápění na 1 sloupec) */
    .dlg-company-detail .detail-card {
        display: flex;
        flex-direction: column;
        gap: .5rem;
        padding-top: .25rem;
    }

    .dlg-company-detail .detail-row {
        display: grid;
        grid-template-columns: 120px 1fr;
        gap: .75rem;
        align-items: start;
    }

    .dlg-company-detail .detail-key {
        font-size: .8rem;
        text-transform: uppercase;
        letter-spacing: .02em;
        color: #6b7280;
        line-height: 1.4;
    }

    .dlg-company-detail .detail-val {
        line-height: 1.35;
    }

    .dlg-company-detail .e-dlg-closeicon-btn {
        min-width: 36px;
        min-height: 36px;
    }

    /* == 11) Tooltip pro interní poznámku (globální) ======================= */
    .tt-note-tooltip .e-tooltip-wrap {
        max-width: 360px;
    }

    .tt-body {
        white-space: pre-wrap;
        overflow: auto;
        max-height: 200px;
        line-height: 1.3;
    }

    .tt-empty {
        opacity: .65;
        font-style: italic;
    }

    .tt-hint {
        font-size: .75rem;
        opacity: .55;
        margin-top: .25rem;
    }


    /* =========================================================================
                     WELROVEL – Products Page (scoped)
                     Většina pravidel je scoped přes .products-page, aby se nešířila globálně.
                     Výjimkou jsou tooltippy (.reg-tt …), které Syncfusion renderuje do tagu body.
                     ======================================================================= */

    /* == 1) Detailní informace v panelu/detail template ===================== */
    .products-page .detail-info-compact p {
        margin: 0.1rem 0;
        font-size: 0.75rem;
        line-height: 1.1;
    }

    .products-page .subdetail-info-compact {
        display: flex;
        flex-wrap: wrap; /* zalamování, pokud se nevejdou */
        align-items: center; /* svislé centrování */
        gap: 0.5rem; /* mezera mezi položkami */
    }

    /* == 2) Syncfusion Grid – kompaktní zobrazení ========================== */
    .products-page .compact-grid .e-row,
    .products-page .compact-grid .e-alt-row {
        height: 14px !important;
    }

    .products-page .compact-grid .e-headercell {
        height: 14px !important;
    }

        .products-page .compact-grid .e-headercell .e-headertext,
        .products-page .compact-grid .e-rowcell {
            padding: 1px 1px;
            font-size: 0.75rem;
        }

    /* == 3) Ikony souborů (PDF / IMG) ====================================== */
    .products-page .file-icons {
        display: flex;
        gap: 0.5rem;
        margin-top: 0.5rem;
    }

        .products-page .file-icons .fix-icon img {
            width: 1.2rem;
            height: 1.2rem;
        }

    /* == 4) Regulační tooltip (renderuje se do tagu body, bez scopu) =========== */
    .reg-tt .reg-tt__content {
        max-width: 560px;
        font-size: 0.82rem;
        line-height: 1.25;
    }

    .reg-tt .reg-title {
        font-weight: 600;
        margin: 0.25rem 0 0.2rem;
        display: flex;
        align-items: center;
        gap: 0.4rem;
    }

    .reg-tt .reg-subtitle {
        font-weight: 600;
        margin: 0.2rem 0 0.1rem;
        font-size: 0.8rem;
        display: flex;
        align-items: center;
        gap: 0.35rem;
    }

    .reg-tt .reg-note {
        font-size: 0.75rem;
        opacity: 0.75;
        margin: 0.1rem 0 0.3rem;
    }

    .reg-tt .reg-list {
        margin: 0.2rem 0 0.5rem 1rem;
        padding: 0;
    }

    /* == 5) Regulační „chipy“ v gridu ====================================== */
    .products-page .reg-chips {
        display: flex;
        flex-wrap: wrap;
        gap: 0.3rem;
    }

    .products-page .reg-chip {
        display: inline-flex;
        align-items: center;
        gap: 0.35rem;
        padding: 0.12rem 0.5rem;
        border: 1px solid #e0e0e0;
        border-radius: 999px;
        background: #f8f8f8;
        font-size: 0.75rem;
        line-height: 1;
        -webkit-user-select: none; /* Safari */
        user-select: none;
    }

        .products-page .reg-chip i {
            font-size: 0.9rem;
            opacity: 0.9;
        }

    .products-page .reg-chip__code {
        font-weight: 600;
        font-size: 0.74rem;
    }

    .products-page .reg-chip__val {
        font-size: 0.72rem;
        opacity: 0.9;
        /* Pro případné zkracování dlouhých textů odkomentujte:
                       min-width: 0;
                       max-width: 36ch;
                       overflow: hidden;
                       text-overflow: ellipsis;
                       white-space: nowrap;
                    */
    }

    .products-page .reg-chip:hover {
        background: #f2f2f2;
        cursor: pointer;
    }

    /* Barevné varianty (aktivní pouze s .reg-chips--colored na wrapperu) */
    .products-page .reg-chips--colored .reg-chip--1 {
        background: #eef3f8;
        border-color: #d5e1ef;
        color: #1f3147;
    }

    .products-page .reg-chips--colored .reg-chip--2 {
        background: #e8f3ff;
        border-color: #c8e0ff;
        color: #0b3f7a;
    }

    .products-page .reg-chips--colored .reg-chip--3A {
        background: #e5f6ff;
        border-color: #b8e5ff;
        color: #0a496f;
    }

    .products-page .reg-chips--colored .reg-chip--3B {
        background: #eaf7ea;
        border-color: #cfe9d0;
        color: #1b5e20;
    }

    .products-page .reg-chips--colored .reg-chip--3C {
        background: #f2eaff;
        border-color: #d9ccff;
        color: #4a148c;
    }

    .products-page .reg-chips--colored .reg-chip--4 {
        background: #fff4e5;
        border-color: #ffe0b2;
        color: #7a4a00;
    }

    .products-page .reg-chips--colored .reg-chip--5 {
        background: #e8f6f2;
        border-color: #c7e7de;
        color: #004d40;
    }

    .products-page .reg-chip--help {
        font-weight: 700;
        width: 1.4rem;
        height: 1.4rem;
        display: inline-flex;
        align-items: center;
        justify-content: center;
        padding: 0;
        min-width: 1.4rem;
    }

    /* == 6) Buňka přepínače měrných jednotek ================================ */
    .products-page .unit-cell {
        /* rezervace místa pro ikonu napravo */
        --unit-icon-w: 22px;
        --unit-icon-h: 22px;
        --unit-gap: 6px;
        position: relative;
        padding-right: calc(var(--unit-icon-w) + var(--unit-gap));
        text-align: right;
        min-width: 0; /* povolí ellipsis */
    }

        .products-page .unit-cell .unit-val {
            display: inline-block;
            max-width: 100%;
            white-space: nowrap;
            overflow: hidden;
            text-overflow: ellipsis;
        }

    .products-page .unit-change-btn {
        position: absolute;
        right: 0;
        top: 50%;
        transform: translateY(-50%);
        width: var(--unit-icon-w);
        min-width: var(--unit-icon-w);
        height: var(--unit-icon-h);
        padding: 0; /* přesný rozměr tlačítka */
        line-height: 1;
    }
</style>";
    }
}
