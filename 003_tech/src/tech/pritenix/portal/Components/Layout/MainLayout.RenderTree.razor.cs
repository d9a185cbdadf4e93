/*
 * Renders the application shell by hand: a toast host, modal dialogs for logout, developer tools,
 * data-update restart and Windows package update, a push sidebar for small screens, a top bar with
 * wide, compact and mobile navigation strips, a left column with the category tree, static links
 * and a totals and user footer, and the routed Body inside a keyed wrapper. Visible state mostly
 * comes from the shared _globalData, and OnInitializedAsync first rebuilds the menus and then
 * subscribes to its events, each of which re-renders through InvokeAsync or rebuilds the menus.
 * Three navigation fields and the body key, changed by the route start, body loaded and server
 * call finished events, drive the progress bar and the teardown of the previous page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using tech.pritenix.portal.Shared;
using Microsoft.JSInterop;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Sentry.Protocol;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Syncfusion.Blazor.Navigations;
using System.Reflection;
using static PRITENIX.DATA.GlobalData;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

namespace tech.pritenix.portal.Components.Layout
{
    public partial class MainLayout : LayoutComponentBase, IDisposable
    {
        /// <summary>
        /// Bound two-way to the logout dialog's Visible parameter. The dialog writes a close back
        /// through VisibleChanged, and the close button built in BuildLogoutDialogContent sets it
        /// to false directly, without logging out.
        /// </summary>
        bool isConfirmationDialogVisible = false;
        /// <summary>
        /// True from ROUTE_NAVIGATION_STARTED until SERVER_CALL_Finished or an accepted BODY_LOADED
        /// clears it. While it is true, BuildRenderTree adds the indeterminate progress bar under
        /// the app bar, and BuildMobileMenuContent gives the sidebar shell the is-navigation-busy
        /// class and aria-busy="true".
        /// </summary>
        private bool _isInternalNavigationPending;
        /// <summary>
        /// Starts true, so a BODY_LOADED that arrives before any navigation has started clears the
        /// pending flag at once. ROUTE_NAVIGATION_STARTED sets it to false, and while it is false
        /// with a navigation pending, BODY_LOADED is counted and ignored. SERVER_CALL_Finished sets
        /// it back to true when it ends a pending navigation.
        /// </summary>
        private bool _bodyLoadingCompleted = true;
        /// <summary>
        /// Counts the BODY_LOADED notifications that _globalData_BODY_LOADED ignored because a
        /// navigation was still pending and the body was not marked complete. SERVER_CALL_Finished
        /// resets it to zero when it ends that navigation.
        /// </summary>
        private int _skippedBodyLoadingCompletions;
        /// <summary>
        /// Bound two-way to the sidebar's IsOpen. It is also read when the hamburger button is
        /// built, which gets an extra is-open class while the sidebar is open.
        /// </summary>
        private bool _mobileMenuOpen = false;
        private SfSidebar _mobileMenuRef = default!;

        /// <summary>
        /// Captured from the desktop category tree on render. The entity selection handler and
        /// RebuildAllComponents check it and its FieldsSettings for null and skip the tree work
        /// when either is null, as they are before the tree has rendered.
        /// </summary>
        private SfTreeView<NavNode> _leftTreeRef = default!;
        /// <summary>
        /// Reference to the second tree inside the mobile sidebar. That tree is built from the same
        /// BuildTreeViewSettings fragment, data and selection arrays as the desktop tree but is
        /// captured separately, so code working on _leftTreeRef does not reach it.
        /// </summary>
        private SfTreeView<NavNode>? _mobileTreeRef;
        /// <summary>
        /// Set by the reference capture on the data-update dialog when BuildRenderTree renders it,
        /// and null before that first render.
        /// </summary>
        private SfDialog? _updateDialogRef;
        /// <summary>
        /// Set by the reference capture on the Windows package update dialog when it renders, and
        /// null before that.
        /// </summary>
        private SfDialog? _windowsUpdateDialogRef;
        private SfDialog? _developerToolsDialogRef;
        /// <summary>
        /// Bound two-way to the developer tools dialog. The dialog's close icon writes false back
        /// through VisibleChanged.
        /// </summary>
        private bool _developerToolsDialogVisible;
        private int _versionTapCount;
        private DateTime _lastVersionTapAtUtc = DateTime.MinValue;

        /// <summary>
        /// The same array instance goes to SelectedNodes of both the desktop and the mobile tree,
        /// so both start from the same selection. It starts as an empty array, not null, which
        /// gives both trees no selected node on the first render.
        /// </summary>
        private string[] _selectedLeft = Array.Empty<string>();
        /// <summary>
        /// Expanded node ids, passed as the same array to ExpandedNodes of both trees. It is empty
        /// at start, and assigning a new array here changes what both trees receive on the next
        /// render.
        /// </summary>
        private string[] _expandedLeft = Array.Empty<string>();

        /// <summary>
        /// Klíč obsahové oblasti hlavního layoutu. Mění se jen při začátku navigace,
        /// aby Blazor uvolnil staré komponenty ještě ve stejném renderovacím cyklu.
        /// </summary>
        private string _bodyRenderKey = nameof(MainLayout);

        /// <summary>
        /// Emits every frame of the layout with fixed sequence literals. Blazor's diff pairs frames
        /// across renders by these numbers, so a new frame needs its own unused literal, and a
        /// number must never be computed or reused for a different frame. The order is the banner
        /// fragment, file viewer host, toast, logout and developer dialogs, then the app-shell div
        /// holding the sidebar, two update dialogs, the header and the content row, and last the
        /// style block. It runs on every StateHasChanged, so each helper it calls is evaluated
        /// again each time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Rendered first, ahead of all other output. AddContent with a RenderFragment opens a
            // region of its own, so the fragment's sequence numbers do not clash with the ones
            // used in this method.
            builder.AddContent(0, BuildClassificationBannerFragment);

            // Added with no parameters and no reference capture, so it renders with its own
            // defaults at the top of the output.
            builder.OpenComponent<COMPONENT_FileViewerHost>(2);
            builder.CloseComponent();

            // Single toast host for the whole app. Width, Timeout and close button set here are
            // host defaults. _globalData_TOAST_NOTIFY passes a ToastModel per message that carries
            // its own CSS class and its own Timeout, 4200 ms when the caller gave none.
            builder.OpenComponent<SfToast>(4);
            builder.AddComponentParameter(5, "Width", "320px");
            builder.AddComponentParameter(6, "Timeout", 3000);
            builder.AddComponentParameter(7, "ShowCloseButton", true);
            builder.AddComponentParameter(8, "CssClass", "appflow-toast");
            // Places toasts at the bottom right through the ToastPosition child. The app-toast
            // rules in the stylesheet also pin the container to the bottom-right corner with fixed
            // offsets, shrinking them on medium and small screens.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(toastBuilder =>
            {
                toastBuilder.OpenComponent<ToastPosition>(10);
                toastBuilder.AddComponentParameter(11, "X", "Right");
                toastBuilder.AddComponentParameter(12, "Y", "Bottom");
                toastBuilder.CloseComponent();
            }));
            // Stores the toast instance in sfMainToast once it renders. Until then
            // _globalData_TOAST_NOTIFY finds null, writes a console line and drops the message.
            builder.AddComponentReferenceCapture(13, reference => sfMainToast = (SfToast)reference);
            builder.CloseComponent();

            // Potvrzení odhlášení
            builder.OpenComponent<SfDialog>(15);
            // The logout dialog is modal, cannot be dragged and has no close icon. It is left
            // through its own content or when the component writes false back through
            // VisibleChanged.
            builder.AddComponentParameter(16, "Width", "440px");
            builder.AddComponentParameter(17, "IsModal", true);
            builder.AddComponentParameter(18, "ShowCloseIcon", false);
            builder.AddComponentParameter(19, "AllowDragging", false);
            builder.AddComponentParameter(20, "CssClass", "logout-confirm-dialog");
            builder.AddComponentParameter(21, "Visible", isConfirmationDialogVisible);
            // An EventCallback created with this as receiver: after the lambda stores the new
            // value, Blazor calls StateHasChanged on the layout. The next render then passes the
            // updated flag back into Visible, which keeps the field and the dialog in step. The
            // same pattern binds the developer dialog, the sidebar and the data-update dialog.
            builder.AddComponentParameter(22, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => isConfirmationDialogVisible = value));
            // RenderConfirmationDialogFragment() is called on every render of the layout and
            // supplies the dialog's content.
            builder.AddAttribute(23, "ChildContent", RenderConfirmationDialogFragment());
            builder.CloseComponent();

            // Vývojářské nástroje
            builder.OpenComponent<SfDialog>(63);
            // Opened by setting _developerToolsDialogVisible. Unlike the logout dialog it shows a
            // close icon and a fixed header text, and closing it writes false back through
            // VisibleChanged.
            builder.AddComponentParameter(64, "Width", "420px");
            builder.AddComponentParameter(65, "IsModal", true);
            builder.AddComponentParameter(66, "ShowCloseIcon", true);
            builder.AddComponentParameter(67, "Header", "Vývojářské nástroje");
            builder.AddComponentParameter(68, "Visible", _developerToolsDialogVisible);
            builder.AddComponentParameter(69, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _developerToolsDialogVisible = value));
            // The content comes from RenderDeveloperToolsFragment(), evaluated on every render of
            // the layout even while the dialog is hidden.
            builder.AddAttribute(70, "ChildContent", RenderDeveloperToolsFragment());
            builder.CloseComponent();

            // === HTML layout ===
            builder.OpenElement(92, "div");
            // The id app-shell is what the sidebar's Target selector points at, so the sidebar
            // pushes only this element's content aside. The div stays open until after the content
            // row and so encloses the sidebar, the two update dialogs, the header and the page.
            builder.AddAttribute(93, "class", "main-layout");
            builder.AddAttribute(94, "id", "app-shell");

            // Mobilní overlay menu
            builder.OpenComponent<SfSidebar>(96);
            // A left push sidebar, 280 px wide, with animation off. CloseOnDocumentClick is false,
            // so tapping outside does not close it: it closes through its own close button,
            // through IsOpenChanged, or when _mobileMenuOpen is cleared.
            builder.AddComponentParameter(97, "ID", "mobile-main-menu");
            builder.AddComponentParameter(98, "Animate", false);
            builder.AddComponentParameter(99, "Type", SidebarType.Push);
            builder.AddComponentParameter(100, "Position", SidebarPosition.Left);
            builder.AddComponentParameter(101, "Width", "280px");
            builder.AddComponentParameter(102, "CloseOnDocumentClick", false);
            // The selector must match the id set on the outer div above. Changing one without the
            // other leaves the sidebar without its target element.
            builder.AddComponentParameter(103, "Target", "#app-shell");
            builder.AddComponentParameter(104, "CssClass", "mobile-menu-sidebar");
            builder.AddComponentParameter(105, "IsOpen", _mobileMenuOpen);
            // Two-way binding: when the sidebar reports a change the lambda stores it, and the
            // receiver's re-render feeds it back into IsOpen and into the hamburger button's
            // is-open class.
            builder.AddComponentParameter(106, "IsOpenChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _mobileMenuOpen = value));
            // Method-group conversion to RenderFragment. The content is built inside the sidebar
            // component's own render, so its sequence numbers start again at 0.
            builder.AddAttribute(107, "ChildContent", (RenderFragment)BuildMobileMenuContent);
            builder.CloseComponent();

            // Potvrzení pro okamžité přijetí založené aktualizace
            builder.OpenComponent<SfDialog>(369);
            // Modal restart prompt for a data update. With no close icon, Escape disabled and no
            // dragging, it closes only when UPDATE_DIALOG_VISIBLE becomes false, whether the
            // dialog writes that back itself or other code clears it. Visibility is bound two-way
            // to that global flag.
            builder.AddComponentParameter(370, "IsModal", true);
            builder.AddComponentParameter(371, "Width", "520px");
            builder.AddComponentParameter(372, "ShowCloseIcon", false);
            builder.AddComponentParameter(373, "CloseOnEscape", false);
            builder.AddComponentParameter(374, "AllowDragging", false);
            builder.AddComponentParameter(375, "CssClass", "appflow-dialog");
            builder.AddComponentParameter(376, "Visible", _globalData.UPDATE_DIALOG_VISIBLE);
            builder.AddComponentParameter(377, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => _globalData.UPDATE_DIALOG_VISIBLE = value));
            // BuildUpdateDialogContent reads the UPDATE_PROGRESS_* values from _globalData on each
            // render. APP_UPDATE_PROGRESS_CHANGED therefore only needs to request StateHasChanged
            // for the percent, status and button state to refresh.
            builder.AddAttribute(378, "ChildContent", (RenderFragment)BuildUpdateDialogContent);
            // Captured into _updateDialogRef each time the dialog renders.
            builder.AddComponentReferenceCapture(468, reference => _updateDialogRef = (SfDialog)reference);
            builder.CloseComponent();

            // Windows MSIX update dialog
            builder.OpenComponent<SfDialog>(470);
            // Windows package update dialog. Visible is bound one way to MSIX_UpdateRequired with
            // no VisibleChanged callback, so the dialog follows that flag on each re-render and
            // nothing in the dialog writes back to it. It has no close icon and cannot be dragged.
            builder.AddComponentParameter(471, "IsModal", true);
            builder.AddComponentParameter(472, "Width", "520px");
            builder.AddComponentParameter(473, "ShowCloseIcon", false);
            builder.AddComponentParameter(474, "Visible", _globalData.MSIX_UpdateRequired);
            builder.AddComponentParameter(475, "AllowDragging", false);
            builder.AddComponentParameter(476, "CssClass", "windows-update-dialog");
            builder.AddAttribute(477, "ChildContent", (RenderFragment)BuildWindowsUpdateDialogContent);
            // Captured into _windowsUpdateDialogRef each time the dialog renders.
            builder.AddComponentReferenceCapture(589, reference => _windowsUpdateDialogRef = (SfDialog)reference);
            builder.CloseComponent();

            // Top menu links are computed once per render and shared by all three navigation
            // strips. The compact strip shows the chat link, the cart link and the active link
            // directly, and lists whatever GetCompactTopMenuOverflowLinks returns in the Více
            // dropdown.
            var visibleTopMenuLinks = GetVisibleTopMenuLinks();
            var compactActiveTopMenuLink = GetCompactActiveTopMenuLink(visibleTopMenuLinks);
            var compactOverflowLinks = GetCompactTopMenuOverflowLinks(
                visibleTopMenuLinks,
                compactActiveTopMenuLink);
            // FirstOrDefault takes the first chat link and the first cart link. When no link
            // matches, the result is null and the compact strip leaves that button out.
            var compactChatLink = visibleTopMenuLinks.FirstOrDefault(link => IsChatTopMenuLink(link.Url));
            var compactCartLink = visibleTopMenuLinks.FirstOrDefault(link => IsCartTopMenuLink(link.Url));

            // The header holds the app bar and, while a navigation is pending, the progress bar.
            // The neselect class switches off text selection through the stylesheet.
            builder.OpenElement(590, "header");
            builder.AddAttribute(591, "class", "header neselect");
            // Light-mode app bar. Its ChildContent fragment builds the hamburger, the brand button
            // and three nav elements (wide, compact and mobile). All three are rendered on every
            // pass, and the stylesheet's media queries decide which of them is visible at a given
            // width.
            builder.OpenComponent<SfAppBar>(593);
            builder.AddComponentParameter(594, "ColorMode", AppBarColor.Light);
            builder.AddComponentParameter(595, "CssClass", "welrovel-topbar");
            builder.AddAttribute(596, "ChildContent", (RenderFragment)(appBarBuilder =>
            {
                // Suffix built from the active cart's ID and item count, each 0 when there is no
                // cart or no item list. A cart with ID 17 holding 3 items gives "-cart-17-3". It
                // is appended to the cart button keys, so a changed cart yields a new key and
                // Blazor replaces the button component instead of updating it.
                var cartSuffix = $"-cart-{(_globalData.MOD_MP_Service.ACTIVE_CART?.ID ?? 0)}-{(_globalData.MOD_MP_Service.ACTIVE_CART?.MPCartItems?.Count ?? 0)}";

                // Hamburger button, styled to show only on narrow screens through mobile-only. Its
                // click runs OpenMobileMenu, and the is-open class follows _mobileMenuOpen on each
                // render.
                appBarBuilder.OpenComponent<SfButton>(0);
                appBarBuilder.AddComponentParameter(1, "CssClass", $"e-link e-small appbar-icon-btn mobile-only{(_mobileMenuOpen ? " is-open" : "")}");
                appBarBuilder.AddComponentParameter(2, "IconCss", "fas fa-bars");
                appBarBuilder.AddAttribute(3, "aria-label", "Otevřít hlavní menu");
                appBarBuilder.AddAttribute(4, "aria-haspopup", "true");
                // The onclick attribute is passed through to the button element. Because the
                // EventCallback is bound to this, the layout re-renders after the handler
                // finishes.
                appBarBuilder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMobileMenu));
                appBarBuilder.CloseComponent();

                // Plain HTML button wrapping the brand icon and logo. Its click runs
                // NavigateToCustomersFromAppBar, and the aria-label gives screen readers the
                // action, since the button shows no text of its own.
                appBarBuilder.OpenElement(6, "button");
                appBarBuilder.AddAttribute(7, "type", "button");
                appBarBuilder.AddAttribute(8, "class", "topbar-brand-button");
                appBarBuilder.AddAttribute(9, "aria-label", "Otevřít stránku Zákazníci");
                appBarBuilder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToCustomersFromAppBar));
                // Static markup inserted unencoded in one frame. The image path is relative, so it
                // resolves against the app's base address.
                appBarBuilder.AddMarkupContent(11, "<span class=\"topbar-brand-menu-icon\" aria-hidden=\"true\"><i class=\"fas fa-layer-group\"></i></span>\n<img class=\"navbar-logo\" src=\"welrovel_logo.png\" alt=\"Welrovel\" />");
                appBarBuilder.CloseElement();

                // Široká navigace
                appBarBuilder.OpenElement(12, "nav");
                // Wide strip: every visible link gets a button. Chat and cart go through
                // TopbarMenuButton with a key, which decides whether their component instance is
                // kept or replaced. Every other link is a plain SfButton with label, icon and
                // click handler.
                appBarBuilder.AddAttribute(13, "class", "topnav topnav-wide desktop-only");
                appBarBuilder.AddAttribute(14, "aria-label", "Hlavní navigace aplikace");
                // Each foreach iteration gets a fresh link variable, so the OnClick lambda below
                // opens the link of its own button, not the last link in the list.
                foreach (var link in visibleTopMenuLinks)
                {
                    // Active state is computed per link from its URL and passed to both the keyed
                    // and the plain buttons.
                    var isActive = IsActiveTopMenuLink(link.Url);
                    // Two identities per link: the render identity becomes the component key and
                    // the content cache key, and the state identity becomes StateChangeKey. Cart
                    // buttons append cartSuffix to both key and state key but keep the plain
                    // render identity as content cache key.
                    var wideCacheKey = GetTopMenuLinkRenderIdentity(link.Url);
                    var wideStateKey = GetTopMenuLinkStateIdentity(link.Url);

                    if (IsChatTopMenuLink(link.Url))
                    {
                        // Chat uses the plain render identity as its key here, so the same
                        // component instance survives re-renders, and only parameters such as
                        // Active change.
                        appBarBuilder.AddContent(15, TopbarMenuButton(wideCacheKey, wideCacheKey, wideStateKey, link.Label, link.Url, link.IconCss, "topnav-btn", isActive));
                    }
                    else if (IsCartTopMenuLink(link.Url))
                    {
                        // Cart key example: with a render identity "cart" and suffix "-cart-17-3",
                        // the key is "cart-cart-17-3". Adding an item changes it to
                        // "cart-cart-17-4", so the old button component is disposed and a fresh
                        // one is created with the new state key.
                        appBarBuilder.AddContent(16, TopbarMenuButton($"{wideCacheKey}{cartSuffix}", wideCacheKey, $"{wideStateKey}{cartSuffix}", link.Label, link.Url, link.IconCss, "topnav-btn", isActive));
                    }
                    else
                    {
                        // Plain links reuse the same sequence numbers on each iteration and carry
                        // no key, so Blazor matches these buttons by position. Inserting or
                        // removing a link shifts which instance receives which link's parameters.
                        appBarBuilder.OpenComponent<SfButton>(17);
                        // The CSS class for plain buttons comes from GetTopMenuButtonCssClass,
                        // which receives only the URL.
                        appBarBuilder.AddComponentParameter(18, "CssClass", GetTopMenuButtonCssClass(link.Url));
                        appBarBuilder.AddComponentParameter(19, "Content", link.Label);
                        appBarBuilder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTopMenuLink(link)));
                        // TopMenuItemContent with showExternalIcon true adds the external-page
                        // marker to links flagged ExternalLink. The compact strip passes false, so
                        // its active button never shows the marker.
                        appBarBuilder.AddAttribute(21, "ChildContent", TopMenuItemContent(link, true));
                        appBarBuilder.CloseComponent();
                    }
                }
                // The update status button (no extra class) closes the wide strip. It renders
                // nothing when MSIX_UpdateNavigationLabel is blank.
                appBarBuilder.AddContent(22, UpdateNavigationButton(""));
                appBarBuilder.CloseElement();

                // Kompaktní navigace
                appBarBuilder.OpenElement(23, "nav");
                // Compact strip, in this order: chat, cart, the active link, a Více dropdown with
                // the overflow links, then the compact update button. Each part is skipped when
                // its link is null or its list is empty.
                appBarBuilder.AddAttribute(24, "class", "topnav topnav-compact desktop-only");
                appBarBuilder.AddAttribute(25, "aria-label", "Hlavní navigace aplikace");
                if (compactChatLink != null)
                {
                    var chatCacheKey = GetTopMenuLinkRenderIdentity(compactChatLink.Url);
                    var chatStateKey = GetTopMenuLinkStateIdentity(compactChatLink.Url);
                    // Chat and cart reuse the same identities as in the wide strip. Their keys do
                    // not collide with those buttons because keys are compared among siblings, and
                    // this nav is a different parent element.
                    appBarBuilder.AddContent(26, TopbarMenuButton(chatCacheKey, chatCacheKey, chatStateKey, compactChatLink.Label, compactChatLink.Url, compactChatLink.IconCss, "topnav-btn topnav-btn--compact", IsActiveTopMenuLink(compactChatLink.Url)));
                }

                if (compactCartLink != null)
                {
                    var cartCacheKey = GetTopMenuLinkRenderIdentity(compactCartLink.Url);
                    var cartStateKey = GetTopMenuLinkStateIdentity(compactCartLink.Url);
                    // The compact cart key appends cartSuffix like the wide strip, so a cart
                    // change recreates this button too.
                    appBarBuilder.AddContent(27, TopbarMenuButton($"{cartCacheKey}{cartSuffix}", cartCacheKey, $"{cartStateKey}{cartSuffix}", compactCartLink.Label, compactCartLink.Url, compactCartLink.IconCss, "topnav-btn topnav-btn--compact", IsActiveTopMenuLink(compactCartLink.Url)));
                }

                // The active link is shown as a normal button without the external-page marker.
                // When GetCompactActiveTopMenuLink returns null, no button appears here.
                if (compactActiveTopMenuLink != null)
                {
                    appBarBuilder.OpenComponent<SfButton>(28);
                    appBarBuilder.AddComponentParameter(29, "CssClass", GetTopMenuButtonCssClass(compactActiveTopMenuLink.Url));
                    appBarBuilder.AddComponentParameter(30, "Content", compactActiveTopMenuLink.Label);
                    // The lambda captures compactActiveTopMenuLink, a local set once per render,
                    // so the click opens the link that was active when the strip was built.
                    appBarBuilder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTopMenuLink(compactActiveTopMenuLink)));
                    appBarBuilder.AddAttribute(32, "ChildContent", TopMenuItemContent(compactActiveTopMenuLink, false));
                    appBarBuilder.CloseComponent();
                }

                // The dropdown exists only when there is at least one overflow link. With zero
                // links the strip has no Více button at all.
                if (compactOverflowLinks.Count > 0)
                {
                    appBarBuilder.OpenComponent<SfDropDownButton>(33);
                    appBarBuilder.AddComponentParameter(34, "CssClass", "topnav-more-btn");
                    // Label Více with a bars icon. The stylesheet styles both the button and an
                    // .e-dropdown-popup carrying the topnav-more-btn class.
                    appBarBuilder.AddComponentParameter(35, "Content", "Více");
                    appBarBuilder.AddComponentParameter(36, "IconCss", "fas fa-bars");
                    // DropDownMenuItems and DropDownButtonEvents are configuration children of the
                    // dropdown, and their sequence numbers restart in this nested fragment.
                    appBarBuilder.AddAttribute(37, "ChildContent", (RenderFragment)(dropDownBuilder =>
                    {
                        dropDownBuilder.OpenComponent<DropDownMenuItems>(0);
                        dropDownBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(itemsBuilder =>
                        {
                            foreach (var link in compactOverflowLinks)
                            {
                                // Each item carries the link's label and icon and an Id of the
                                // form top-compact-{Thumb}: a link whose Thumb is orders gives
                                // top-compact-orders. Items are unkeyed and matched by position
                                // between renders.
                                itemsBuilder.OpenComponent<DropDownMenuItem>(0);
                                itemsBuilder.AddComponentParameter(1, "Text", link.Label);
                                itemsBuilder.AddComponentParameter(2, "IconCss", link.IconCss);
                                itemsBuilder.AddComponentParameter(3, "Id", $"top-compact-{link.Thumb}");
                                itemsBuilder.CloseComponent();
                            }
                        }));
                        dropDownBuilder.CloseComponent();

                        dropDownBuilder.OpenComponent<DropDownButtonEvents>(2);
                        // Opening the popup sets the navigation overflow flag on _globalData to
                        // true, and closing it sets the flag back to false, so the global flag
                        // follows the popup's state.
                        dropDownBuilder.AddComponentParameter(3, "OnOpen", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs>(this, () => _globalData.SetNavigationOverflowActive(true)));
                        dropDownBuilder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.BeforeOpenCloseMenuEventArgs>(this, () => _globalData.SetNavigationOverflowActive(false)));
                        // ItemSelected hands the chosen item to OpenCompactTopMenuOverflowLink.
                        // Besides text and icon, the item's Id is the only link-specific value set
                        // on it here.
                        dropDownBuilder.AddComponentParameter(5, "ItemSelected", EventCallback.Factory.Create<Syncfusion.Blazor.SplitButtons.MenuEventArgs>(this, OpenCompactTopMenuOverflowLink));
                        dropDownBuilder.CloseComponent();
                    }));
                    appBarBuilder.CloseComponent();
                }

                // Compact variant of the update button. The leading space in the argument is
                // required, because UpdateNavigationButton appends it directly to its own class
                // list.
                appBarBuilder.AddContent(38, UpdateNavigationButton(" topnav-update-btn--compact"));
                appBarBuilder.CloseElement();

                // Mobilní rychlá navigace
                appBarBuilder.OpenElement(39, "nav");
                // Mobile strip: the same links with short captions. Chat and cart are captioned
                // CHAT and MARKET. Other links show GetTopMenuMobileCaption as plain Content, with
                // no icon child content.
                appBarBuilder.AddAttribute(40, "class", "topnav topnav-mobile mobile-only");
                appBarBuilder.AddAttribute(41, "aria-label", "Rychlá navigace aplikace");
                foreach (var link in visibleTopMenuLinks)
                {
                    var isActive = IsActiveTopMenuLink(link.Url);
                    var mobileCacheKey = GetTopMenuLinkRenderIdentity(link.Url);
                    var mobileStateKey = GetTopMenuLinkStateIdentity(link.Url);
                    if (IsChatTopMenuLink(link.Url))
                    {
                        // The chat key folds in an urgent or normal marker, the help-request
                        // count, the counter, isActive and the notification's VISIBLE flag. A
                        // change in any of them gives a new key and a freshly created button.
                        // Example: count 2, counter 5, active and visible give
                        // "{identity}-urgent-2-5-True-True".
                        var chatCount = PRITENIX.DATA.GlobalData.CriticalChatNotification.CHAT_ZADOST_O_POMOC_COUNT;
                        var chatKey = $"{mobileCacheKey}-{(chatCount > 0 ? "urgent" : "normal")}-{chatCount}-{PRITENIX.DATA.GlobalData.CriticalChatNotification.CHAT_ZADOST_O_POMOC_COUNTER}-{isActive}-{PRITENIX.DATA.GlobalData.CriticalChatNotification.VISIBLE}";
                        // The caption is the fixed text CHAT, not link.Label. The URL, icon and
                        // state key are the same as in the other strips.
                        appBarBuilder.AddContent(42, TopbarMenuButton(chatKey, mobileCacheKey, mobileStateKey, "CHAT", link.Url, link.IconCss, "topnav-btn topnav-btn--mobile", isActive));
                    }
                    else if (IsCartTopMenuLink(link.Url))
                    {
                        // The key adds isActive on top of cartSuffix, so moving to or away from
                        // the cart page also recreates the mobile cart button. The state key keeps
                        // only the cart suffix.
                        appBarBuilder.AddContent(43, TopbarMenuButton($"{mobileCacheKey}{cartSuffix}-{isActive}", mobileCacheKey, $"{mobileStateKey}{cartSuffix}", "MARKET", link.Url, link.IconCss, "topnav-btn topnav-btn--mobile", isActive));
                    }
                    else
                    {
                        appBarBuilder.OpenComponent<SfButton>(44);
                        // The mobile modifier class is appended to whatever
                        // GetTopMenuButtonCssClass returns for the URL.
                        appBarBuilder.AddComponentParameter(45, "CssClass", $"{GetTopMenuButtonCssClass(link.Url)} topnav-btn--mobile");
                        appBarBuilder.AddComponentParameter(46, "Content", GetTopMenuMobileCaption(link));
                        appBarBuilder.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTopMenuLink(link)));
                        appBarBuilder.CloseComponent();
                    }
                }
                appBarBuilder.CloseElement();
            }));
            builder.CloseComponent();
            // The progress bar sits inside the header after the app bar. The stylesheet pins it to
            // the header's bottom edge, 2 px tall, with a sliding animation that becomes a static
            // full bar when reduced motion is requested.
            if (_isInternalNavigationPending)
            {
                // Fixed markup with the progressbar role and no value, which assistive technology
                // reports as an indeterminate progress bar.
                builder.AddMarkupContent(698, "<div class=\"route-navigation-progress\" role=\"progressbar\" aria-label=\"Načítání stránky\"><span></span></div>");
            }
            builder.CloseElement();

            // Content row below the header. The left column and the main content sit side by side
            // in it through the flex rules of content-wrapper.
            builder.OpenElement(700, "div");
            builder.AddAttribute(701, "class", "content-wrapper neselect");

            // ===== LEVÝ PANEL: TreeView + statické odkazy dole =====
            builder.OpenElement(703, "div");
            builder.AddAttribute(704, "class", "left-column");
            // Static heading markup for the column. It does not depend on any state.
            builder.AddMarkupContent(706,
                "<div class=\"left-fixed-header neselect\"><div class=\"left-panel-heading\">" +
                "<span class=\"left-panel-heading__icon\" aria-hidden=\"true\"><i class=\"fas fa-th-large\"></i></span>\n" +
                "<span><strong>Sortiment</strong>\n<small>Kategorie produktů</small></span></div></div>\n");

            builder.OpenElement(707, "div");
            // The scroll container is marked as navigation for assistive technology. Per the
            // nav-scrollable styles it is the part of the column that scrolls, so the heading and
            // footer stay put.
            builder.AddAttribute(708, "class", "nav-scrollable");
            builder.AddAttribute(709, "role", "navigation");
            builder.AddAttribute(710, "aria-label", "Hlavní navigace a kategorie produktů");
            // Desktop category tree with single selection, whole-row selection and expand on
            // click. Its data, field mapping and event hooks come from BuildTreeViewSettings, the
            // same fragment the mobile tree uses.
            builder.OpenComponent<SfTreeView<NavNode>>(712);
            builder.AddComponentParameter(713, "CssClass", "left-nav-tree");
            builder.AddComponentParameter(714, "AllowMultiSelection", false);
            builder.AddComponentParameter(715, "FullRowSelect", true);
            builder.AddComponentParameter(716, "ExpandOn", ExpandAction.Click);
            // The same array instances go to the mobile tree. Assigning new arrays to these fields
            // changes what both trees receive on the next render.
            builder.AddComponentParameter(717, "SelectedNodes", _selectedLeft);
            builder.AddComponentParameter(718, "ExpandedNodes", _expandedLeft);
            builder.AddAttribute(719, "ChildContent", (RenderFragment)BuildTreeViewSettings);
            // The capture keeps _leftTreeRef pointing at this tree. The entity selection and
            // rebuild handlers expand and select nodes in this tree, not in the mobile copy.
            builder.AddComponentReferenceCapture(731, reference => _leftTreeRef = (SfTreeView<NavNode>)reference);
            builder.CloseComponent();

            // Statické položky pod TreeView
            builder.OpenElement(733, "div");
            builder.AddAttribute(734, "class", "left-static-section");
            // Rendered as a region of this builder. The same fragment also fills the sidebar, so
            // each static link has a button in both places.
            builder.AddContent(735, (RenderFragment)BuildLeftStaticLinks);
            builder.CloseElement();
            builder.CloseElement();

            // Dolní patička: součty, uživatel a verze
            builder.OpenElement(777, "div");
            builder.AddAttribute(778, "class", "left-footer-panel neselect");
            // The footer is outside the scroll area, so it stays at the bottom of the column. The
            // stylesheet caps its height and gives it its own scroll when the window is very
            // short. The same fragment renders the sidebar footer.
            builder.AddContent(779, (RenderFragment)BuildUserFooterContent);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(900, "div");
            // main-content fills the row beside the left column. Where the browser supports zoom,
            // the stylesheet shrinks its direct children on medium and small screens, except for
            // two page types it exempts.
            builder.AddAttribute(901, "class", "main-content");
            // Wrapper around the routed page. Its key, _bodyRenderKey, changes at every navigation
            // start. When the diff sees a different key it removes this div and everything
            // rendered from Body and builds a new subtree, which disposes the previous page's
            // components.
            builder.OpenElement(903, "div");
            builder.AddAttribute(904, "class", "content-boundary");
            // Before any navigation the key is "MainLayout". Each navigation start replaces it
            // with "MainLayout-" followed by 32 hexadecimal digits from a new Guid, so no two
            // navigations share a key.
            builder.SetKey(_bodyRenderKey);
            // Body is the routed page content. It sits inside the keyed div, so it is torn down
            // and rebuilt whenever the key changes.
            builder.AddContent(906, Body);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The stylesheet is emitted last, as unencoded markup, on every render. The style
            // element follows the main-layout div at the root of the layout's output.
            builder.AddMarkupContent(908, "<style>" + LayoutStyles + "</style>");
        }

        /// <summary>
        /// Builds the logout dialog's header and body: an icon with title and subtitle, a close
        /// button, and fixed explanatory text. The close button sets isConfirmationDialogVisible to
        /// false without logging out, and because its EventCallback is bound to this, the following
        /// re-render passes false into the dialog's Visible.
        /// </summary>
        private void BuildLogoutDialogContent(RenderTreeBuilder builder)
        {
            // The header row holds the icon, the title block and the close button, which the
            // stylesheet lays out as a three-column grid.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "logout-confirm-dialog__header");
            builder.AddMarkupContent(2,
                "<span class=\"logout-confirm-dialog__header-icon\" aria-hidden=\"true\"><i class=\"fas fa-right-from-bracket\"></i></span>\n" +
                "<span class=\"logout-confirm-dialog__heading\"><strong>Odhlášení</strong>\n<small>Opustit právě otevřenou relaci?</small></span>\n");
            builder.OpenElement(3, "button");
            builder.AddAttribute(4, "type", "button");
            builder.AddAttribute(5, "class", "logout-confirm-dialog__close");
            builder.AddAttribute(6, "aria-label", "Zavřít bez odhlášení");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => isConfirmationDialogVisible = false));
            builder.AddMarkupContent(8, "<i class=\"fas fa-xmark\" aria-hidden=\"true\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            // The body text holds no values, so it is inserted unencoded as a single markup frame.
            builder.AddMarkupContent(9,
                "<div class=\"logout-confirm-dialog__body\">" +
                "<p class=\"logout-confirm-dialog__intro\">Skutečně se chcete odhlásit z aplikace WELROVEL?</p>\n" +
                "<div class=\"logout-confirm-dialog__summary\">" +
                "<span class=\"logout-confirm-dialog__summary-icon\" aria-hidden=\"true\"><i class=\"fas fa-shield-check\"></i></span>\n" +
                "<span><strong>Nepotvrzené rozpracované změny budou zrušeny</strong>\n" +
                "<small>Po odhlášení zůstane otevřená pouze veřejná část aplikace.</small></span></div>\n" +
                "<p class=\"logout-confirm-dialog__hint\"><i class=\"fas fa-circle-info\" aria-hidden=\"true\"></i>\nOdhlášení znovu spustí inicializaci aplikace.</p>" +
                "</div>");
        }

        /// <summary>
        /// Builds the sidebar content: a header with brand and close buttons, a scroll area with a
        /// second copy of the category tree and the static links, and the same user footer as the
        /// desktop column. Sequence numbers start at 0 because this fragment renders inside the
        /// sidebar component.
        /// </summary>
        private void BuildMobileMenuContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // When no navigation is pending, concatenating null leaves a trailing space and the
            // class is "mobile-menu-shell ". During navigation it becomes "mobile-menu-shell
            // is-navigation-busy".
            builder.AddAttribute(1, "class", "mobile-menu-shell " + (_isInternalNavigationPending ? "is-navigation-busy" : null));
            // aria-busy follows the same flag as the literal text true or false.
            builder.AddAttribute(2, "aria-busy", _isInternalNavigationPending ? "true" : "false");

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "mobile-menu-header");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", "mobile-menu-brand");
            builder.AddAttribute(8, "aria-label", "Otevřít stránku Zákazníci");
            // The brand button runs NavigateToCustomersFromMobileMenu, a different handler from
            // the app bar's brand button.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToCustomersFromMobileMenu));
            builder.AddMarkupContent(10,
                "<span class=\"mobile-menu-brand__icon\" aria-hidden=\"true\"><i class=\"fas fa-layer-group\"></i></span>\n" +
                "<span class=\"mobile-menu-brand__copy\"><img class=\"navbar-logo mobile-menu-brand__logo\" src=\"welrovel_logo.png\" alt=\"Welrovel\" />\n<small>Zákazníci</small></span>");
            builder.CloseElement();
            builder.OpenComponent<SfButton>(11);
            // The close button shows an icon and the word Zavřít. Its click runs CloseMobileMenu,
            // one of the sidebar's ways to close, since tapping outside is disabled.
            builder.AddComponentParameter(12, "CssClass", "e-link e-small appbar-icon-btn mobile-close-btn");
            builder.AddComponentParameter(13, "IconCss", "fas fa-times");
            builder.AddComponentParameter(14, "Content", "Zavřít");
            builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenu));
            builder.CloseComponent();
            builder.CloseElement();

            // Obsah menu – strom položek a statické odkazy
            builder.OpenElement(16, "div");
            // Inside the sidebar only this middle area scrolls. The header and footer stay fixed,
            // per the mobile-menu-scroll styles.
            builder.AddAttribute(17, "class", "mobile-menu-scroll");
            builder.OpenElement(18, "section");
            builder.AddAttribute(19, "class", "mobile-section");
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "mobile-tree-wrapper");
            // Second tree instance with the same settings, data and selection arrays as the
            // desktop tree. Node selection, expanding and collapsing here call the same Left_*
            // handlers.
            builder.OpenComponent<SfTreeView<NavNode>>(22);
            builder.AddComponentParameter(23, "CssClass", "left-nav-tree");
            builder.AddComponentParameter(24, "AllowMultiSelection", false);
            builder.AddComponentParameter(25, "FullRowSelect", true);
            builder.AddComponentParameter(26, "ExpandOn", ExpandAction.Click);
            builder.AddComponentParameter(27, "SelectedNodes", _selectedLeft);
            builder.AddComponentParameter(28, "ExpandedNodes", _expandedLeft);
            builder.AddAttribute(29, "ChildContent", (RenderFragment)BuildTreeViewSettings);
            // Captured separately from _leftTreeRef, so expanding and selecting done through that
            // reference leaves this copy to its own state.
            builder.AddComponentReferenceCapture(30, reference => _mobileTreeRef = (SfTreeView<NavNode>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            // Section heading above the static links. BuildLeftStaticLinks then renders the same
            // buttons as in the desktop column.
            builder.AddMarkupContent(31, "<div class=\"mobile-section-chip\">Zákazníci a doklady</div>\n");
            builder.OpenElement(32, "nav");
            builder.AddAttribute(33, "class", "mobile-menu-items mobile-left-items");
            builder.AddContent(34, (RenderFragment)BuildLeftStaticLinks);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(35, "footer");
            // The footer wraps the shared left-footer-panel, which the stylesheet resizes inside
            // mobile-menu-footer.
            builder.AddAttribute(36, "class", "mobile-menu-footer");
            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "left-footer-panel");
            builder.AddAttribute(39, "aria-label", "Identita uživatele a verze aplikace");
            // User footer repeated for the sidebar. Its sequence numbers start at 780 but live in
            // their own region here, so they do not clash with the 0 to 40 range of this fragment.
            builder.AddContent(40, (RenderFragment)BuildUserFooterContent);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared tree configuration: hooks node selection, expanding and collapsing to the Left_*
        /// handlers and maps NavNode properties by name. With both Id and ParentId mapped, the tree
        /// reads _treeNodes as a flat list and nests each node under the node whose Id equals its
        /// ParentId.
        /// </summary>
        private void BuildTreeViewSettings(RenderTreeBuilder builder)
        {
            // TreeViewEvents and TreeViewFieldsSettings are configuration children of the
            // enclosing tree, and each tree rendering this fragment gets its own pair.
            builder.OpenComponent<TreeViewEvents<NavNode>>(0);
            builder.AddComponentParameter(1, "NodeSelected", EventCallback.Factory.Create<NodeSelectEventArgs>(this, Left_NodeSelected));
            builder.AddComponentParameter(2, "NodeExpanding", EventCallback.Factory.Create<NodeExpandEventArgs>(this, Left_NodeExpanding));
            builder.AddComponentParameter(3, "NodeCollapsing", EventCallback.Factory.Create<NodeExpandEventArgs>(this, Left_NodeCollapsing));
            builder.CloseComponent();

            builder.OpenComponent<TreeViewFieldsSettings<NavNode>>(4);
            // _treeNodes is passed on every render. Assigning a new collection to it hands that
            // collection to both trees on their next render.
            builder.AddComponentParameter(5, "DataSource", _treeNodes);
            // These strings are NavNode property names. A renamed property that is not updated
            // here shows up only at run time, not at compile time.
            builder.AddComponentParameter(6, "Id", "Id");
            builder.AddComponentParameter(7, "ParentId", "ParentId");
            builder.AddComponentParameter(8, "Text", "Text");
            builder.AddComponentParameter(9, "HasChildren", "HasChildren");
            builder.AddComponentParameter(10, "Expanded", "Expanded");
            builder.CloseComponent();
        }

        private void BuildLeftStaticLinks(RenderTreeBuilder builder)
        {
            if (_globalData?.LEFT_MENU_LINKS == null)
                return;

            var links = _globalData.LEFT_MENU_LINKS;
            // FirstOrDefault with IsCustomersLink gives at most one Customers button, taken from
            // the first matching link. Without a match the whole Customers block is skipped.
            var zakaznici = links.FirstOrDefault(IsCustomersLink);
            if (zakaznici != null)
            {
                // The badge count is read once per render. Zero or less hides the badge, and 3
                // shows a pill reading 3.
                var zakazniciTodo = GetZakazniciTodoBadgeCount();
                // Separator and label come before the button. The stylesheet hides separators in
                // the desktop column and keeps them as thin lines in the sidebar.
                builder.AddMarkupContent(0, "<div class=\"left-static-separator\"></div>\n<div class=\"left-static-label\">Zákazníci</div>\n");
                builder.OpenComponent<SfButton>(1);
                builder.AddComponentParameter(2, "CssClass", GetLeftStaticButtonCss(zakaznici.Url));
                // Customers uses its own click handler, OpenZakazniciFromLeftMenu, instead of the
                // generic OpenLinkFromLeftMenu.
                builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenZakazniciFromLeftMenu));
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    // Fixed icon and label markup. Only the badge depends on data.
                    contentBuilder.AddMarkupContent(0, "<span class=\"left-menu-icon\"><i class=\"far fa-user\"></i></span>\n<span class=\"menu-label\">Zákazníci</span>");
                    if (zakazniciTodo > 0)
                    {
                        contentBuilder.OpenElement(1, "span");
                        contentBuilder.AddAttribute(2, "class", "mm-badge left-static-badge");
                        contentBuilder.AddContent(3, zakazniciTodo);
                        contentBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }

            // ToList runs the predicate once per link, and both Any and the loop then walk that
            // list. An empty result omits the heading and the whole section.
            var visibleNav = links
                .Where(IsNavigableCommandLink)
                .ToList();
            if (visibleNav.Any())
            {
                builder.AddMarkupContent(5, "<div class=\"left-static-separator\"></div>\n<div class=\"left-static-label\">Doklady a kontakt</div>");
                // The buttons reuse the same sequence numbers with no key, so Blazor matches them
                // by position between renders.
                foreach (var link in visibleNav)
                {
                    builder.OpenComponent<SfButton>(6);
                    builder.AddComponentParameter(7, "CssClass", GetLeftStaticButtonCss(link.Url));
                    // The closure captures this iteration's link, so each button opens its own
                    // link. The class comes from GetLeftStaticButtonCss for the link's URL.
                    builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLinkFromLeftMenu(link)));
                    builder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenElement(0, "span");
                        contentBuilder.AddAttribute(1, "class", "left-menu-icon");
                        contentBuilder.OpenElement(2, "i");
                        // The icon class is taken directly from the link's IconCss.
                        contentBuilder.AddAttribute(3, "class", link.IconCss);
                        contentBuilder.CloseElement();
                        contentBuilder.CloseElement();
                        contentBuilder.OpenElement(4, "span");
                        contentBuilder.AddAttribute(5, "class", "menu-label");
                        contentBuilder.AddContent(6, link.Label);
                        contentBuilder.CloseElement();
                        // Links flagged ExternalLink get a small marker whose tooltip says they
                        // open an external page.
                        if (link.ExternalLink)
                        {
                            contentBuilder.AddMarkupContent(7, "<span class=\"mm-badge left-static-badge\" title=\"Otevře externí stránku\"><i class=\"fas fa-up-right-from-square\"></i></span>");
                        }
                    }));
                    builder.CloseComponent();
                }
            }
        }

        /// <summary>
        /// Builds the totals and identity footer. Sales and purchase blocks appear when their
        /// counts are positive, and a balance appears when both are. After that come a divider, the
        /// company, user and login or logout rows, and the version button. Amounts use N2 in cs-CZ
        /// followed by Kč, so 1234.5 shows as 1 234,50 Kč.
        /// </summary>
        private void BuildUserFooterContent(RenderTreeBuilder builder)
        {
            // Sales block: the price always, a warning row when the zero-price flag is set, and
            // the offer price only when it differs from the price.
            if (_Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_CountNakup > 0)
            {
                builder.OpenElement(780, "div");
                builder.AddAttribute(781, "class", "lf-section");
                builder.AddMarkupContent(783, "<div class=\"lf-section-title\">Komodity (prodej)</div>");
                if (_Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_nulova_cena)
                {
                    builder.AddMarkupContent(784, "<div class=\"lf-info-row lf-warning\"><span>Upozornění:</span>\n<strong>neúplná cena</strong></div>");
                }
                builder.OpenElement(785, "div");
                builder.AddAttribute(786, "class", "lf-info-row");
                builder.AddMarkupContent(788, "<span>Cena:</span>\n");
                builder.OpenElement(789, "strong");
                // Each amount is formatted with a new cs-CZ culture: grouped thousands, a decimal
                // comma and two decimals. The currency text follows as separate markup.
                builder.AddContent(791, _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup.ToString("N2", new CultureInfo("cs-CZ")));
                builder.AddMarkupContent(792, " Kč");
                builder.CloseElement();
                builder.CloseElement();
                // Decimal comparison, so any difference, even 0.01, shows the offer row. Equal
                // totals show the price row only.
                if (_Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup != _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup_offer)
                {
                    builder.OpenElement(793, "div");
                    builder.AddAttribute(794, "class", "lf-info-row");
                    builder.AddMarkupContent(796, "<span>Nabídka:</span>\n");
                    builder.OpenElement(797, "strong");
                    builder.AddContent(799, _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup_offer.ToString("N2", new CultureInfo("cs-CZ")));
                    builder.AddMarkupContent(800, " Kč");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Purchase block: a warning on zero price, the price, a discount row and a demand row,
            // each conditional as below.
            if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Count > 0)
            {
                builder.OpenElement(801, "div");
                builder.AddAttribute(802, "class", "lf-section");
                builder.OpenElement(804, "div");
                // When a sales block is shown too, the purchase title gets text-danger, which the
                // footer styles paint red.
                builder.AddAttribute(805, "class", "lf-section-title " + (_Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_CountNakup > 0 ? "text-danger" : ""));
                builder.AddMarkupContent(807, "Nákup");
                builder.CloseElement();
                if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_nulova_cena)
                {
                    builder.AddMarkupContent(808, "<div class=\"lf-info-row lf-warning\"><span>Upozornění:</span>\n<strong>neúplná cena</strong></div>");
                }
                builder.OpenElement(809, "div");
                builder.AddAttribute(810, "class", "lf-info-row");
                builder.AddMarkupContent(812, "<span>Cena:</span>\n");
                builder.OpenElement(813, "strong");
                builder.AddContent(815, _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice.ToString("N2", new CultureInfo("cs-CZ")));
                builder.AddMarkupContent(816, " Kč");
                builder.CloseElement();
                builder.CloseElement();
                // The discount row shows for any non-zero value, negative ones included.
                if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Total_Discount != decimal.Zero)
                {
                    builder.OpenElement(817, "div");
                    builder.AddAttribute(818, "class", "lf-info-row");
                    builder.AddMarkupContent(820, "<span>Sleva:</span>\n");
                    builder.OpenElement(821, "strong");
                    builder.AddContent(823, _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Total_Discount.ToString("N2", new CultureInfo("cs-CZ")));
                    builder.AddMarkupContent(824, " Kč");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // The demand total is shown only when it differs from the purchase price.
                if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice_demand != _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice)
                {
                    builder.OpenElement(825, "div");
                    builder.AddAttribute(826, "class", "lf-info-row");
                    builder.AddMarkupContent(828, "<span>Poptávka:</span>\n");
                    builder.OpenElement(829, "strong");
                    builder.AddContent(831, _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice_demand.ToString("N2", new CultureInfo("cs-CZ")));
                    builder.AddMarkupContent(832, " Kč");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Balance is the sales offer total minus the purchase demand total, and only when both
            // blocks exist. Example: an offer of 12000 and a demand of 9500 give 2 500,00 Kč.
            // GetBalanceClass picks the CSS class from that value.
            if (_Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_Count > 0 && _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_CountNakup > 0)
            {
                decimal balance = _Page_ObjednavkaPoptavkaNabidka_State.NABIDKA_TotalPriceNakup_offer - _Page_ObjednavkaPoptavkaNabidka_State.OBJEDNAVKAPOPTAVKA_TotalPrice_demand;
                builder.OpenElement(833, "div");
                builder.AddAttribute(834, "class", "lf-section");
                builder.AddMarkupContent(836, "<div class=\"lf-section-title\">Bilance</div>\n");
                builder.OpenElement(837, "div");
                builder.AddAttribute(838, "class", "lf-info-row");
                // The empty label span keeps the row's label and value layout, so the amount
                // aligns right like the other rows.
                builder.AddMarkupContent(840, "<span></span>\n");
                builder.OpenElement(841, "strong");
                builder.AddAttribute(842, "class", GetBalanceClass(balance));
                builder.AddContent(844, balance.ToString("N2", new CultureInfo("cs-CZ")));
                builder.AddMarkupContent(845, " Kč");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // The divider is emitted on every render. The footer styles hide a divider that is the
            // panel's first child, which is where it lands when no totals block comes before it.
            builder.AddMarkupContent(846, "<div class=\"lf-divider\"></div>");

            // Company row for any mode other than public_user when an active company exists. With
            // _globalData null the mode comparison yields null, which is not public_user, but the
            // company check that follows is false, so nothing renders.
            if (_globalData?.MOD_APLIKACE__AppUserMode != PRITENIX.HUB.AppUserMode.public_user)
            {
                if (_globalData?.ACTIVE_CompanyItem != null)
                {
                    builder.OpenElement(847, "div");
                    builder.AddAttribute(848, "class", "lf-row lf-company");
                    builder.AddMarkupContent(850, "<i class=\"fas fa-industry lf-icon\"></i>\n");
                    builder.OpenElement(851, "span");
                    builder.AddAttribute(852, "class", "lf-text");
                    builder.OpenElement(854, "span");
                    builder.AddAttribute(855, "class", "lf-value");
                    // The company name comes from ACTIVE_CompanyItem.Firma. The stylesheet adds a
                    // Firma caption above it through ::before.
                    builder.AddContent(857, _globalData.ACTIVE_CompanyItem.Firma);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // Only basic, power and admin users get a name row. Every other mode, null included,
            // shows the muted row with the fixed text Nepřihlášený uživatel.
            var userMode = _globalData?.MOD_APLIKACE__AppUserMode;
            if (userMode == PRITENIX.HUB.AppUserMode.basic_user || userMode == PRITENIX.HUB.AppUserMode.power_user || userMode == PRITENIX.HUB.AppUserMode.admin_user)
            {
                builder.OpenElement(858, "div");
                builder.AddAttribute(859, "class", "lf-row lf-user");
                builder.AddMarkupContent(861, "<i class=\"fas fa-user lf-icon\"></i>\n");
                builder.OpenElement(862, "span");
                builder.AddAttribute(863, "class", "lf-text");
                builder.OpenElement(865, "span");
                builder.AddAttribute(866, "class", "lf-value");
                // Power and admin users show the power-user name and fall back to the user's
                // email. Basic users show the email. A null result renders an empty value span.
                string? userName = userMode != PRITENIX.HUB.AppUserMode.basic_user
                    ? _globalData.ACTIVE_PowerUserItem?.Name ?? _globalData.ACTIVE_UserItem?.Email
                    : _globalData.ACTIVE_UserItem?.Email;
                builder.AddContent(868, userName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Fixed markup for the not-logged-in row. lf-muted switches it to the grey
                // variant, whose caption the stylesheet supplies.
                builder.AddMarkupContent(869, "<div class=\"lf-row lf-user lf-muted\"><i class=\"fas fa-user lf-icon\"></i>\n<span class=\"lf-text\"><span class=\"lf-value\">Nepřihlášený uživatel</span></span></div>");
            }

            builder.OpenElement(870, "div");
            builder.AddAttribute(871, "class", "lf-row lf-auth");
            builder.OpenElement(873, "div");
            builder.AddAttribute(874, "class", "lf-auth-inner");
            // public_user gets the login button, and every other value, including a null
            // _globalData, gets the logout button wired to Logout.
            if (_globalData?.MOD_APLIKACE__AppUserMode == PRITENIX.HUB.AppUserMode.public_user)
            {
                builder.OpenComponent<SfButton>(876);
                builder.AddComponentParameter(877, "CssClass", "e-link e-small lf-link-btn lf-link-btn--login");
                builder.AddComponentParameter(878, "IconCss", "fas fa-sign-in-alt");
                builder.AddComponentParameter(879, "Content", "Přihlásit");
                // The lambda returns LoginAsync's task, so the EventCallback awaits it and then
                // re-renders the layout.
                builder.AddComponentParameter(880, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoginAsync()));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SfButton>(881);
                builder.AddComponentParameter(882, "CssClass", "e-link e-small lf-link-btn lf-link-btn--logout");
                builder.AddComponentParameter(883, "IconCss", "fas fa-sign-out-alt");
                builder.AddComponentParameter(884, "Content", "Odhlásit se");
                builder.AddComponentParameter(885, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(887, "div");
            builder.AddAttribute(888, "class", "lf-meta");
            builder.OpenElement(890, "button");
            builder.AddAttribute(891, "type", "button");
            builder.AddAttribute(892, "class", "lf-version lf-version-button");
            // The version appears twice, in the aria-label and in the visible text, and both
            // literals need to change together.
            builder.AddAttribute(893, "aria-label", "Verze aplikace 1.1.232");
            // Taps go to HandleVersionTap. Stopping propagation keeps the click from reaching
            // onclick handlers on ancestor elements.
            builder.AddAttribute(894, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleVersionTap));
            builder.AddEventStopPropagationAttribute(895, "onclick", true);
            builder.AddMarkupContent(897, "ver ");
            builder.AddContent(898, "1.1.232");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the data-update prompt from _globalData: the percent in the header and again
        /// above the bar, a bar whose width is that percent, status and message text, a retry
        /// counter on error, the restart button and a hint. It only reads state, and
        /// APP_UPDATE_PROGRESS_CHANGED re-renders it.
        /// </summary>
        private void BuildUpdateDialogContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "data-update-dialog");

            builder.OpenElement(2, "header");
            builder.AddAttribute(3, "class", "data-update-dialog__header");
            // Static header text. Only the percent badge next to it changes between renders.
            builder.AddMarkupContent(4,
                "<span class=\"data-update-dialog__header-icon\" aria-hidden=\"true\"><i class=\"fas fa-download\"></i></span>\n" +
                "<span class=\"data-update-dialog__heading\"><strong>Aktualizace aplikace</strong>\n" +
                "<small>Lze pokračovat v práci. Restart proběhne až po kliknutí na akční tlačítko.</small></span>\n");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "data-update-dialog__percent");
            // The percent is shown twice, in the header badge and in the progress meta row, and
            // both read UPDATE_PROGRESS_PERCENT.
            builder.AddContent(7, _globalData.UPDATE_PROGRESS_PERCENT);
            builder.AddMarkupContent(8, " %");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "data-update-dialog__body");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "data-update-dialog__progress-meta");
            builder.AddMarkupContent(13, "<span>Připravuje se aktualizační záznam</span>\n");
            builder.OpenElement(14, "span");
            builder.AddContent(15, _globalData.UPDATE_PROGRESS_PERCENT);
            builder.AddMarkupContent(16, " %");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "data-update-dialog__progress");
            builder.AddAttribute(19, "aria-label", "Průběh aktualizace aplikace");
            builder.OpenElement(20, "span");
            // The width is the raw percent as a CSS length, so 37 gives "width: 37%". Nothing here
            // clamps it, so values outside 0 to 100 pass through unchanged.
            builder.AddAttribute(21, "style", $"width: {_globalData.UPDATE_PROGRESS_PERCENT}%");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            // is-error switches the status box to red styling. Without an error, concatenating
            // null leaves the class with a trailing space.
            builder.AddAttribute(23, "class", "data-update-dialog__status " + (_globalData.UPDATE_PROGRESS_ERROR ? "is-error" : null));
            builder.AddMarkupContent(24, "<span class=\"data-update-dialog__activity\" aria-hidden=\"true\"><span class=\"data-update-dialog__spinner\"></span></span>\n");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "data-update-dialog__status-copy");
            builder.OpenElement(27, "strong");
            // Status headline and detail text come directly from _globalData.
            builder.AddContent(28, _globalData.UPDATE_PROGRESS_STATUS);
            builder.CloseElement();
            builder.OpenElement(29, "small");
            builder.AddContent(30, _globalData.UPDATE_PROGRESS_MESSAGE);
            builder.CloseElement();
            builder.CloseElement();
            // The attempt counter appears only in the error state and only after at least one
            // attempt, so an attempt count of 0 hides it.
            if (_globalData.UPDATE_PROGRESS_ERROR && _globalData.UPDATE_PROGRESS_ERROR_ATTEMPT > 0)
            {
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", "data-update-dialog__attempt");
                builder.AddMarkupContent(33, "<i class=\"fas fa-rotate-right\" aria-hidden=\"true\"></i>\nOpakování: ");
                builder.AddContent(34, _globalData.UPDATE_PROGRESS_ERROR_ATTEMPT);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Tlačítko restart spustí až po kliknutí uživatele.
            builder.OpenComponent<SfButton>(35);
            // The caption and the hint text come from _globalData. ConfirmDataUpdateRestart runs
            // on click, and the button is disabled while UPDATE_RESTART_IN_PROGRESS is true, which
            // keeps a second click from starting another restart.
            builder.AddComponentParameter(36, "Content", _globalData.UPDATE_CONFIRM_BUTTON_CAPTION);
            builder.AddComponentParameter(37, "CssClass", "e-primary");
            builder.AddComponentParameter(38, "IsPrimary", true);
            builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmDataUpdateRestart));
            builder.AddComponentParameter(40, "Disabled", _globalData.UPDATE_RESTART_IN_PROGRESS);
            builder.CloseComponent();

            builder.OpenElement(41, "p");
            builder.AddAttribute(42, "class", "data-update-dialog__hint");
            builder.AddMarkupContent(43, "<i class=\"fas fa-circle-info\" aria-hidden=\"true\"></i>\n");
            builder.AddContent(44, _globalData.UPDATE_CONFIRM_BUTTON_HINT);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the Windows update dialog from one snapshot of MSIX_UpdateDisplayProgress plus
        /// the detection flags. It derives an error flag, clamped progress values and a label, then
        /// renders the header, a progress card, a notice chosen by state, three step markers, one
        /// action button chosen by state and a Microsoft Store link.
        /// </summary>
        private void BuildWindowsUpdateDialogContent(RenderTreeBuilder builder)
        {
            // The snapshot is read once, so every derived value in this render comes from the same
            // object.
            var displayUpdate = _globalData.MSIX_UpdateDisplayProgress;
            // The error state is either an error message on the snapshot or a failed detection.
            // Either one switches the header, the state badge and the notice to their error forms.
            var hasUpdateError = displayUpdate.ErrorMessage is not null || _globalData.MSIX_UpdateDetectionError;
            // Clamped to 0 to 100: a download progress of 120 counts as 100 and marks the first
            // step complete, and -5 counts as 0.
            var downloadProgress = Math.Clamp(displayUpdate.DownloadProgress, 0d, 100d);
            // Release progress is clamped the same way. It only decides whether the third step is
            // active.
            var releaseProgress = Math.Clamp(displayUpdate.ReleasePreparationProgress, 0d, 100d);
            // Rounded half away from zero, then clamped: 42.5 gives 43, 99.5 gives 100, 104.2
            // gives 104 and then 100, and a negative total gives 0.
            var progressPercent = Math.Clamp((int)Math.Round(displayUpdate.TotalProgressPercent, MidpointRounding.AwayFromZero), 0, 100);
            // Label precedence runs top to bottom: error, then detection pending or preparing,
            // downloading, releasing old assets, installing, completed, else the idle text. If
            // IsDownloading and IsInstalling are both true, the label says downloading, because
            // that test comes first.
            var progressLabel = hasUpdateError
                ? "Aktualizace se nepodařila dokončit"
                : _globalData.MSIX_UpdateDetectionPending || displayUpdate.IsPreparing
                    ? "Ověřuje se dostupnost aktualizace"
                    : displayUpdate.IsDownloading
                        ? "Stahuje se aktualizace"
                        : displayUpdate.IsReleasingOldAssets
                            ? "Připravuje se nasazení"
                            : displayUpdate.IsInstalling
                                ? "Instaluje se aktualizace"
                                : displayUpdate.IsCompleted
                                    ? "Aktualizace je připravena"
                                    : "Docházka spustí aktualizaci na pozadí";

            builder.OpenElement(0, "div");
            // The header class and icon test hasUpdateError before IsCompleted, so an error shows
            // the rotate-left icon even when the snapshot also reports completion.
            builder.AddAttribute(1, "class", "windows-update-dialog__header " + (hasUpdateError ? "is-error" : null));
            builder.AddMarkupContent(2, "<div class=\"windows-update-dialog__icon-ring\" aria-hidden=\"true\"></div>\n");
            builder.OpenElement(3, "span");
            // The icon box gets is-ready when completed, which switches it to the ready gradient.
            builder.AddAttribute(4, "class", "windows-update-dialog__icon " + (displayUpdate.IsCompleted ? "is-ready" : null));
            builder.AddAttribute(5, "aria-hidden", "true");
            builder.OpenElement(6, "i");
            builder.AddAttribute(7, "class", hasUpdateError ? "fas fa-arrow-rotate-left" : displayUpdate.IsCompleted ? "fas fa-circle-check" : "fas fa-arrow-up-from-bracket");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "windows-update-dialog__heading");
            builder.AddMarkupContent(10, "<span class=\"windows-update-dialog__eyebrow\"><span aria-hidden=\"true\"></span> Systémová aktualizace</span>\n");
            builder.OpenElement(11, "strong");
            // Heading precedence matches the icon: error, then completed, else the preparing text.
            builder.AddContent(12, hasUpdateError
                ? "Aktualizace se nepodařila dokončit"
                : displayUpdate.IsCompleted
                    ? "Aktualizace je připravena ke startu"
                    : "Připravuje se systémová aktualizace");
            builder.CloseElement();
            builder.OpenElement(13, "small");
            // Subtitle precedence: detection error, then waiting for the automatic start, then the
            // snapshot's StatusText, with a default sentence when StatusText is null.
            builder.AddContent(14, _globalData.MSIX_UpdateDetectionError
                ? "Systémovou aktualizaci nelze v této relaci ověřit. Zkuste to prosím znovu později."
                : _globalData.MSIX_UpdateAutomaticStartAwaiting
                    ? "Automatický start se provede po uvolnění docházkových úloh. Nerušte prosím aplikaci."
                    : displayUpdate.StatusText ?? "Nová verze se připravuje na pozadí.");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "windows-update-dialog__state " + (displayUpdate.IsCompleted ? "is-ready" : null));
            builder.AddAttribute(17, "aria-hidden", "true");
            // State badge: a check mark and Připraveno when completed. Otherwise it shows a dash
            // and chyba on error, or the rounded percent, such as 43%, with hotovo.
            if (displayUpdate.IsCompleted)
            {
                builder.AddMarkupContent(18, "<i class=\"fas fa-check\"></i>\n<span>Připraveno</span>");
            }
            else
            {
                builder.OpenElement(19, "strong");
                builder.AddContent(20, hasUpdateError ? "—" : _globalData.MSIX_UpdateDetectionError ? "!" : $"{progressPercent}%");
                builder.CloseElement();
                builder.OpenElement(21, "span");
                builder.AddContent(22, hasUpdateError ? "chyba" : _globalData.MSIX_UpdateDetectionError ? "kontrola" : "hotovo");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "windows-update-dialog__body");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "windows-update-dialog__progress-card");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "windows-update-dialog__progress-meta");
            builder.OpenElement(29, "span");
            // The spinner icon spins next to the label in every state, error and completed
            // included.
            builder.AddMarkupContent(30, "<i class=\"fas fa-spinner fa-spin\" aria-hidden=\"true\"></i> ");
            builder.AddContent(31, progressLabel);
            builder.CloseElement();
            builder.OpenElement(32, "strong");
            // The clamped percent as an int, rendered as text such as 43.
            builder.AddContent(33, progressPercent);
            builder.AddMarkupContent(34, " %");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "windows-update-dialog__progress");
            // The bar exposes progressbar semantics with a 0 to 100 range and the clamped percent
            // as aria-valuenow. The inner span's width uses the same percent, and its empty child
            // carries the shimmer animation.
            builder.AddAttribute(37, "role", "progressbar");
            builder.AddAttribute(38, "aria-label", "Průběh systémové aktualizace Welrovel Docházka");
            builder.AddAttribute(39, "aria-valuemin", "0");
            builder.AddAttribute(40, "aria-valuemax", "100");
            builder.AddAttribute(41, "aria-valuenow", progressPercent);
            builder.OpenElement(42, "span");
            builder.AddAttribute(43, "style", $"width: {progressPercent}%");
            builder.AddMarkupContent(44, "<span></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Notice choice: the error notice, showing detection-failure text or the snapshot's
            // ErrorMessage with a fallback; else a ready card when completed; else the notice that
            // the dialog stays open until the update is ready.
            if (hasUpdateError)
            {
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "windows-update-dialog__notice");
                builder.AddMarkupContent(47, "<span><i class=\"fas fa-triangle-exclamation\" aria-hidden=\"true\"></i></span>\n");
                builder.OpenElement(48, "span");
                builder.OpenElement(49, "strong");
                builder.AddContent(50, _globalData.MSIX_UpdateDetectionError
                    ? "Ověření aktualizace se nezdařilo"
                    : "Automatická instalace se nedokončila");
                builder.CloseElement();
                builder.OpenElement(51, "small");
                builder.AddContent(52, _globalData.MSIX_UpdateDetectionError
                    ? "Ostatní části aplikace dál používejte podle potřeby. Dialog zůstane dostupný a po uvolnění systémové služby zkuste ověření zopakovat."
                    : displayUpdate.ErrorMessage ?? "Systém může potřebovat další instalační relaci. Následující pokus je zařazen automaticky.");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (displayUpdate.IsCompleted)
            {
                // The ready card is fixed markup with no values.
                builder.AddMarkupContent(53,
                    "<div class=\"windows-update-dialog__ready-card\">" +
                    "<span class=\"windows-update-dialog__ready-icon\"><i class=\"fas fa-shield-check\"></i></span>\n" +
                    "<span><strong>Nová verze je připravena</strong>\n" +
                    "<small>Staré balíčky byly uvolněny nebo budou ve správném pořadí odstraněny při novém spuštění.</small></span></div>");
            }
            else
            {
                // The default notice is fixed markup.
                builder.AddMarkupContent(54,
                    "<div class=\"windows-update-dialog__notice\">" +
                    "<span><i class=\"fas fa-lock\" aria-hidden=\"true\"></i></span>\n" +
                    "<span><strong>Klidně přecházejte na jiné aplikace</strong>\n" +
                    "<small>Uvolněte aplikaci pro ostatní uživatele, až smíte. Tento dialog se nedá zavřít, dokud aktualizace nedoběhne do připraveného stavu.</small></span></div>");
            }

            // Ordered list of three steps, download, install and release, drawn over a connecting
            // line by the steps styles.
            builder.OpenElement(55, "ol");
            builder.AddAttribute(56, "class", "windows-update-dialog__steps");
            builder.AddAttribute(57, "aria-label", "Postup aktualizace");

            builder.OpenElement(58, "li");
            // Step 1 is complete once the clamped download progress reaches 100, and active while
            // preparing or downloading. A null class leaves it neutral.
            builder.AddAttribute(59, "class", downloadProgress >= 100.0 ? "is-complete" : displayUpdate.IsPreparing || displayUpdate.IsDownloading ? "is-active" : null);
            builder.OpenElement(60, "span");
            // The step number is replaced by a check mark once the step is complete. Steps 2 and 3
            // do the same.
            builder.AddContent(61, downloadProgress >= 100.0 ? "✓" : "1");
            builder.CloseElement();
            builder.AddMarkupContent(62, "<small>Stažení</small>");
            builder.CloseElement();

            builder.OpenElement(63, "li");
            // Step 2 is complete when the update is completed, and active while old assets are
            // released or the package installs.
            builder.AddAttribute(64, "class", displayUpdate.IsCompleted ? "is-complete" : displayUpdate.IsReleasingOldAssets || displayUpdate.IsInstalling ? "is-active" : null);
            builder.OpenElement(65, "span");
            builder.AddContent(66, displayUpdate.IsCompleted ? "✓" : "2");
            builder.CloseElement();
            builder.AddMarkupContent(67, "<small>Instalace</small>");
            builder.CloseElement();

            builder.OpenElement(68, "li");
            // Step 3 is active only while release progress is strictly between 0 and 100, so
            // exactly 0 or 100 without completion leaves it neutral. Completion marks it done.
            builder.AddAttribute(69, "class", displayUpdate.IsCompleted ? "is-complete" : releaseProgress > 0.0 && releaseProgress < 100.0 ? "is-active" : null);
            builder.OpenElement(70, "span");
            builder.AddContent(71, displayUpdate.IsCompleted ? "✓" : "3");
            builder.CloseElement();
            builder.AddMarkupContent(72, "<small>Uvolnění</small>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "windows-update-dialog__actions");
            // One action button, picked in this order: a detection error gives a retry button,
            // background capability gives a start button, completion gives a close-app button, and
            // anything else gives the restart button. Each branch uses its own sequence numbers,
            // so a change of state replaces the button instead of reusing it.
            if (_globalData.MSIX_UpdateDetectionError)
            {
                builder.OpenComponent<SfButton>(75);
                builder.AddComponentParameter(76, "CssClass", "e-primary windows-update-dialog__primary");
                builder.AddComponentParameter(77, "Content", "Zkontrolovat znovu");
                builder.AddComponentParameter(78, "IconCss", "fas fa-rotate-right");
                builder.AddComponentParameter(79, "IsPrimary", true);
                // Retry calls MSIX_RetryUpdateDetectionAsync and is disabled while a detection is
                // already pending.
                builder.AddComponentParameter(80, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _globalData.MSIX_RetryUpdateDetectionAsync));
                builder.AddComponentParameter(81, "Disabled", _globalData.MSIX_UpdateDetectionPending);
                builder.CloseComponent();
            }
            else if (_globalData.MSIX_UpdateCanRunInBackground)
            {
                builder.OpenComponent<SfButton>(82);
                builder.AddComponentParameter(83, "CssClass", "e-primary windows-update-dialog__primary");
                builder.AddComponentParameter(84, "Content", "Spustit na pozadí");
                // Starts the pending update in the background. It is disabled while an automatic
                // trigger is running, so a click cannot start a second run.
                builder.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _globalData.MSIX_StartPendingUpdateAsync));
                builder.AddComponentParameter(86, "Disabled", _globalData.MSIX_UpdateAutoTriggerInProgress);
                builder.CloseComponent();
            }
            else if (displayUpdate.IsCompleted)
            {
                builder.OpenComponent<SfButton>(87);
                builder.AddComponentParameter(88, "CssClass", "e-primary windows-update-dialog__primary");
                builder.AddComponentParameter(89, "Content", "Zavřít aplikaci");
                builder.AddComponentParameter(90, "IconCss", "fas fa-power-off");
                builder.AddComponentParameter(91, "IsPrimary", true);
                // Once the update is completed, the button runs CloseApplicationAfterUpdateReady.
                builder.AddComponentParameter(92, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseApplicationAfterUpdateReady));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SfButton>(93);
                builder.AddComponentParameter(94, "CssClass", "e-primary windows-update-dialog__primary");
                builder.AddComponentParameter(95, "Content", "Restart pro dokončení");
                builder.AddComponentParameter(96, "IconCss", "fas fa-arrow-rotate-right");
                builder.AddComponentParameter(97, "IsPrimary", true);
                builder.AddComponentParameter(98, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _globalData.MSIX_RestartAppAsync));
                // Restart is enabled when the update reports an error, or when it is ready for
                // restart and no restart is running. Example: ready true, restart false, error
                // false gives Disabled = !(false || true) = false. Once the restart starts,
                // Disabled becomes true.
                builder.AddComponentParameter(99, "Disabled", !(_globalData.MSIX_UpdateHasError || (_globalData.MSIX_UpdateReadyForRestart && !_globalData.MSIX_RestartInProgress)));
                builder.CloseComponent();
            }

            builder.OpenElement(100, "a");
            builder.AddAttribute(101, "class", "windows-update-dialog__manual");
            // Manual fallback that opens MSIX_StorePageUrl in a new tab or window. noopener and
            // noreferrer give the opened page no handle to this one and no referrer.
            builder.AddAttribute(102, "href", _globalData.MSIX_StorePageUrl);
            builder.AddAttribute(103, "target", "_blank");
            builder.AddAttribute(104, "rel", "noopener noreferrer");
            builder.AddAttribute(105, "aria-label", "Otevřít aktualizaci v Microsoft Store");
            builder.AddMarkupContent(106, "<i class=\"fas fa-external-link-alt\" aria-hidden=\"true\"></i>\nOtevřít v Microsoft Store");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps the keyed topbar button component used for chat and cart. key decides whether
        /// Blazor keeps or replaces the component instance, and contentCacheKey and stateChangeKey
        /// are passed on as parameters. The divider line is on and visible, and the priority class
        /// is always added besides baseCssClass.
        /// </summary>
        private static RenderFragment TopbarMenuButton(object key, object contentCacheKey, object stateChangeKey, string label, string url, string iconCss, string baseCssClass, bool active) => builder =>
        {
            builder.OpenComponent<Component_Topbar_MenuButton>(0);
            // The key applies to the component just opened. Keys compare by value, so two renders
            // producing the same string keep the same instance, and a different string gives a new
            // one.
            builder.SetKey(key);
            builder.AddComponentParameter(1, "ContentCacheKey", contentCacheKey);
            builder.AddComponentParameter(2, "StateChangeKey", stateChangeKey);
            builder.AddComponentParameter(3, "LABEL", label);
            builder.AddComponentParameter(4, "URL", url);
            builder.AddComponentParameter(5, "IconCss", iconCss);
            builder.AddComponentParameter(6, "BaseCssClass", baseCssClass);
            // The priority class gives chat and cart the filled accent look in the stylesheet,
            // whatever baseCssClass contains.
            builder.AddComponentParameter(7, "CssClass", "topnav-btn--priority");
            builder.AddComponentParameter(8, "TopDividerLineCss", "topnav-separator");
            builder.AddComponentParameter(9, "BadgeCssClass", "topnav-badge");
            builder.AddComponentParameter(10, "Active", active);
            builder.AddComponentParameter(11, "TopDividerLine", true);
            builder.AddComponentParameter(12, "TopDividerLineVisible", true);
            builder.CloseComponent();
        };

        /// <summary>
        /// Content for plain top menu buttons: an icon span, a label span, and the external marker
        /// only when both showExternalIcon and link.ExternalLink are true. It is static and reads
        /// nothing but the link.
        /// </summary>
        private static RenderFragment TopMenuItemContent(Item_LeftMenu link, bool showExternalIcon) => builder =>
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "topnav-item-icon");
            builder.AddAttribute(2, "aria-hidden", "true");
            builder.OpenElement(3, "i");
            builder.AddAttribute(4, "class", link.IconCss);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "topnav-item-label");
            builder.AddContent(7, link.Label);
            builder.CloseElement();
            if (showExternalIcon && link.ExternalLink)
            {
                builder.AddMarkupContent(8, "<span class=\"topnav-external-icon\" title=\"Otevře externí stránku\"><i class=\"fas fa-up-right-from-square\"></i></span>");
            }
        };

        /// <summary>
        /// Update status button shared by the wide and compact strips. It returns an empty fragment
        /// when _globalData is null or its navigation label is blank. extraCssClass is concatenated
        /// as it is, so it needs its own leading space.
        /// </summary>
        private RenderFragment UpdateNavigationButton(string extraCssClass) => builder =>
        {
            if (string.IsNullOrWhiteSpace(_globalData?.MSIX_UpdateNavigationLabel))
                return;

            // Read once, so the class and the icon agree within one render: the warning state adds
            // is-warning and the triangle icon, otherwise the check icon shows. Example class with
            // a warning and no extra class: "e-link e-small topnav-btn topnav-update-btn
            // is-warning".
            var indicatingUpdateState = _globalData.MSIX_UpdateShowsWarningIndicator;
            builder.AddMarkupContent(0, "<span class=\"topnav-separator\" aria-hidden=\"true\"></span>");
            builder.OpenComponent<SfButton>(1);
            builder.AddComponentParameter(2, "CssClass", $"e-link e-small topnav-btn topnav-update-btn{extraCssClass}{(indicatingUpdateState ? " is-warning" : "")}");
            builder.AddComponentParameter(3, "Content", _globalData.MSIX_UpdateNavigationLabel);
            // A click calls MSIX_RefreshUpdateStatusAsync, and the title attribute tells the user
            // that clicking repeats the check.
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, _globalData.MSIX_RefreshUpdateStatusAsync));
            builder.AddAttribute(5, "title", "Kliknutím se kontrola aktualizace opakuje");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(0, "span");
                contentBuilder.AddAttribute(1, "class", "topnav-item-icon");
                contentBuilder.AddAttribute(2, "aria-hidden", "true");
                contentBuilder.OpenElement(3, "i");
                contentBuilder.AddAttribute(4, "class", indicatingUpdateState ? "fas fa-triangle-exclamation" : "fas fa-circle-check");
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
                contentBuilder.OpenElement(5, "span");
                contentBuilder.AddAttribute(6, "class", "topnav-item-label");
                contentBuilder.AddContent(7, _globalData.MSIX_UpdateNavigationLabel);
                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();
        };

        #region Consts and EVENTS
        public Item_User_CompanyUser ACTIVE_CompanyItem { get; set; } = null;



        /// <summary>
        /// The shared mandatory-progress component, taken from _globalData in OnInitializedAsync.
        /// The two properties below read from it and return defaults while it is null.
        /// </summary>
        public COMPONENT_PRITENIX? UPDATE_PROGRESS_mandatory_COMPONENT { get; set; } = null;

        /// <summary>
        /// False while no component is attached, otherwise its Progress_Show.
        /// </summary>
        public bool UPDATE_PROGRESS_mandatory_SHOW
        {
            get
            {
                if (UPDATE_PROGRESS_mandatory_COMPONENT == null)
                {
                    return false;
                }

                return UPDATE_PROGRESS_mandatory_COMPONENT.Progress_Show;
            }
        }

        /// <summary>
        /// 0 while no component is attached, otherwise its Progress_PERCENT.
        /// </summary>
        public int UPDATE_PROGRESS_mandatory_COMPLETED
        {
            get
            {
                if (UPDATE_PROGRESS_mandatory_COMPONENT == null)
                {
                    return 0;
                }

                return UPDATE_PROGRESS_mandatory_COMPONENT.Progress_PERCENT;
            }
        }

        /// <summary>
        /// Startup order: base initialization, the cloud refresh background service, the MAUI
        /// navigation subscription, the mandatory-progress hook-up, a first menu rebuild, and then
        /// the _globalData event subscriptions. Events raised during the awaited steps therefore
        /// reach none of this layout's handlers.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Awaited before anything else, so the layout waits until EnsureStartedAsync
            // completes. An exception there ends OnInitializedAsync before any subscription is
            // made.
            await CloudRefreshBackgroundService.EnsureStartedAsync();

            // aktuální token + subscribe
            _globalData.EnsureMauiNavigationSubscription();

            // Reads _globalData.COMPONENT_MANDATORY through GetExistingFromGlobal, and the null
            // check below covers the case where none exists.
            UPDATE_PROGRESS_mandatory_COMPONENT = GetExistingFromGlobal()!;
            if (UPDATE_PROGRESS_mandatory_COMPONENT is not null)
            {
                Type componentType = UPDATE_PROGRESS_mandatory_COMPONENT.GetType();

                // Looks the events up by name on the runtime type and subscribes only when the
                // event exists with handler type EventHandler<mandatory_progress_args>. Both
                // events go to component_mandatory_progress_updated. That method takes EventArgs,
                // and the delegate conversion compiles because mandatory_progress_args converts to
                // EventArgs.
                EventInfo? newROW_addedEvent = componentType.GetEvent("Updated");
                EventInfo? newROW_completedEvent = componentType.GetEvent("Updated_Completed");

                if ((newROW_addedEvent != null))
                {
                    if (newROW_addedEvent!.EventHandlerType == typeof(EventHandler<mandatory_progress_args>))
                    {
                        UPDATE_PROGRESS_mandatory_COMPONENT!.Updated += component_mandatory_progress_updated;
                    }
                }
                if ((newROW_completedEvent != null))
                {
                    if (newROW_completedEvent!.EventHandlerType == typeof(EventHandler<mandatory_progress_args>))
                    {
                        UPDATE_PROGRESS_mandatory_COMPONENT!.Updated_Completed += component_mandatory_progress_updated;
                    }
                }
            }

            // načtení položek
            await RebuildAllComponents();

            // Entity selection updates the desktop tree, a user-mode change or a login rebuilds
            // the menus, server-call completion ends a pending navigation, TOAST_NOTIFY shows a
            // message, update progress re-renders, and the route start and body loaded events
            // drive the progress bar.
            _globalData.ENTITY_SELECT_RESOLVED += GD_Event_ENTITY_SELECT_RESOLVED;
            _globalData.MOD_APLIKACE__AppUserModeChanged += _globalData_MOD_APLIKACE__AppUserModeChanged;
            _globalData.MOD_APLIKACE_UserLogined += _globalData_MOD_APLIKACE_UserLogined;
            _globalData.SERVER_CALL_Finished += _globalData_SERVER_CALL_Finished;
            _globalData.TOAST_NOTIFY += _globalData_TOAST_NOTIFY;
            _globalData.APP_UPDATE_PROGRESS_CHANGED += _globalData_APP_UPDATE_PROGRESS_CHANGED;
            _globalData.ROUTE_NAVIGATION_STARTED += _globalData_ROUTE_NAVIGATION_STARTED;
            _globalData.BODY_LOADED += _globalData_BODY_LOADED;
        }
        /// <summary>
        /// Marshals the state change to the renderer with InvokeAsync, and the returned task is not
        /// awaited. It sets a new Guid body key in format N (32 hexadecimal digits), marks the body
        /// as not loaded and the navigation as pending, then renders once with all three changes.
        /// </summary>
        void _globalData_ROUTE_NAVIGATION_STARTED()
        {
            InvokeAsync(() =>
            {
                // Staré Blazor komponenty a jejich C#/JS interop se musí uvolnit ještě
                // v aktuálním renderovacím cyklu. Teprve poté se zobrazí jednotný indikátor.
                _bodyRenderKey = $"{nameof(MainLayout)}-{Guid.NewGuid():N}";
                _bodyLoadingCompleted = false;
                _isInternalNavigationPending = true;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Counts and ignores the notification while a navigation is pending and the body is not
        /// marked complete. Example: a navigation starts (pending true, completed false) and
        /// BODY_LOADED arrives; the counter goes to 1 and the bar stays. With nothing pending, or
        /// once completed is true, the flag is cleared and the layout re-renders.
        /// </summary>
        private void _globalData_BODY_LOADED()
        {
            InvokeAsync(() =>
            {
                if (_isInternalNavigationPending && !_bodyLoadingCompleted)
                {
                    _skippedBodyLoadingCompletions++;
                    return;
                }

                _isInternalNavigationPending = false;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Only requests a re-render, because the dialogs read the progress values from _globalData
        /// themselves. The catch covers exceptions thrown synchronously by the InvokeAsync call,
        /// not ones raised by the rendering it schedules.
        /// </summary>
        void _globalData_APP_UPDATE_PROGRESS_CHANGED()
        {
            try
            {
                InvokeAsync(() => StateHasChanged());
            }
            catch (Exception ex)
            {
                Dbg.LogEv(this, ex);
            }
        }

        /// <summary>
        /// Ending a pending navigation also marks the body complete and resets the skip counter, so
        /// a later BODY_LOADED passes its check and just re-renders. When nothing is pending the
        /// fields are left alone and the layout still re-renders.
        /// </summary>
        private void _globalData_SERVER_CALL_Finished()
        {
            // Interně vyvolané navigace (vytvoření kopie, založení položky apod.)
            // se při dokončení okamžitě vykreslí. Uživatelská navigace ponechá
            // spinner viditelný až po skutečném načtení cílové stránky.
            if (_isInternalNavigationPending)
            {
                _bodyLoadingCompleted = true;
                _skippedBodyLoadingCompletions = 0;
                _isInternalNavigationPending = false;
            }

            // Používáme InvokeAsync, abychom byli bezpeční, pokud by 
            // se to někdy někde omylem volalo ne z main threadu.
            // Ale pokud to voláš jen z UI, stačí pak StateHasChanged().
            InvokeAsync(() => StateHasChanged());
        }

        /// <summary>
        /// A change of user mode rebuilds both menus and re-renders. The footer's company, user and
        /// login rows depend on the mode.
        /// </summary>
        private async Task _globalData_MOD_APLIKACE__AppUserModeChanged()
        {
            await RebuildAllComponents();
        }

        /// <summary>
        /// A completed login does the same full rebuild, and the event arguments are not used.
        /// </summary>
        private async Task _globalData_MOD_APLIKACE_UserLogined(MOD_APLIKACE.UserLogined_Args e)
        {
            await RebuildAllComponents();
        }

        /// <summary>
        /// EventHandler-shaped callback that re-renders through InvokeAsync, whatever the sender.
        /// </summary>
        private void CartServiceOnChanged(object? sender, EventArgs e) => InvokeAsync(StateHasChanged);


        /// <summary>
        /// Rebuild wrapper in the async event-handler shape. Failures are logged through Dbg.LogEv
        /// instead of reaching the caller, and since RebuildAllComponents catches its own errors,
        /// this catch only sees what escapes it.
        /// </summary>
        async Task Component_left_menu_updated(object? sender, EventArgs e)
        {
            try
            {
                await RebuildAllComponents();
            }
            catch (Exception ex)
            {
                Dbg.LogEv(this, ex);
            }
        }

        /// <summary>
        /// Shared handler for both mandatory-progress events. When the component is still attached,
        /// it writes the current percent to the console and schedules a re-render. Exceptions are
        /// discarded.
        /// </summary>
        void component_mandatory_progress_updated(object? sender, EventArgs e)
        {
            try
            {
                if (UPDATE_PROGRESS_mandatory_COMPONENT != null)
                {
                    Console.WriteLine($"UPDATE_PROGRESS_mandatory_COMPONENT (main layout) {UPDATE_PROGRESS_mandatory_COMPONENT.Progress_PERCENT}", ConsoleColor.Magenta);
                    InvokeAsync(() => StateHasChanged());
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirrors the resolved entity selection into the desktop tree. The ids are read from
        /// ENTITY_SELECT_INDEX_CURRENT before switching to the renderer. A null index still
        /// triggers a re-render but selects nothing, and the method returns early when the tree has
        /// not rendered yet.
        /// </summary>
        private void GD_Event_ENTITY_SELECT_RESOLVED(GlobalData.ENTITY_SELECT_RESOLVED_Event_Args e)
        {
            if (_leftTreeRef == null || _leftTreeRef.FieldsSettings == null) return;

            // The array holds the node ids of the currently resolved entity selection.
            // SelectAsync is passed exactly that.
            string[]? ids = _globalData.ENTITY_SELECT_INDEX_CURRENT != null
                ? _globalData.ENTITY_SELECT_INDEX_CURRENT.ToStringArray()
                : null;

            InvokeAsync(async () =>
            {
                // SelectAsync runs only when ids were found, and StateHasChanged runs either way.
                if (ids != null) await _leftTreeRef.SelectAsync(ids);
                StateHasChanged();
            });
        }

        /// <summary>
        /// Rebuilds the menus in order: cart preparation, the left link list, clearing
        /// _toggled_Nodes, expanding and selecting the current entity in the desktop tree, then the
        /// top menu, with renders in between. An exception stops the sequence at the step where it
        /// happened and is sent to Dbg.Send with the tag held in me.
        /// </summary>
        private async Task RebuildAllComponents()
        {
            var me = "Gof.Portal.MainLayout.Rebuild";
            try
            {
                // Awaited first, before any menu work starts.
                await _globalData.CART_doSomeprepare();

                await BuildLeftMenuComponent();
                // Cleared after the left links are rebuilt, so whatever _toggled_Nodes tracked is
                // dropped along with the old menu.
                _toggled_Nodes.Clear();

                if (_leftTreeRef != null && _leftTreeRef.FieldsSettings != null)
                {
                    // Expand and select receive the same id array, and the nodes are expanded
                    // first. Without a current entity the tree keeps its state and is just
                    // re-rendered.
                    if(_globalData.ENTITY_SELECT_INDEX_CURRENT != null)
                    {
                        var stringArray = _globalData.ENTITY_SELECT_INDEX_CURRENT.ToStringArray();
                        await _leftTreeRef.ExpandAllAsync(stringArray);
                        await _leftTreeRef.SelectAsync(stringArray);
                    }

                    // Intermediate render right after the tree update, before the top menu step.
                    StateHasChanged();
                }

                await BuildTopMenuComponent();

                // Final render after both menus are done.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                await Dbg.Send(ex, me);
            }
        }

        /// <summary>
        /// Refills _globalData.LEFT_MENU_LINKS in place: it creates the list when null, otherwise
        /// clears the existing instance so holders of that reference see the new contents, then
        /// lets LeftMenuConfig.BuildLinksAsync fill it. Errors are reported and not rethrown, and
        /// the re-render still runs, showing whatever the list holds at that point, which may be
        /// nothing.
        /// </summary>
        private async Task BuildLeftMenuComponent()
        {
            try
            {
                if (_globalData.LEFT_MENU_LINKS == null)
                    _globalData.LEFT_MENU_LINKS = new List<Item_LeftMenu>();

                _globalData.LEFT_MENU_LINKS.Clear();

                await LeftMenuConfig.BuildLinksAsync(_globalData);
            }
            catch (Exception ex)
            {
                await Dbg.Send(ex, "BuildLeftMenuComponent");
            }

            StateHasChanged();
        }

        private Task BuildTopMenuComponent() => Task.CompletedTask;

        /// <summary>
        /// Static callback for topbar button change events. Finished notifications are logged and
        /// stop there. Content or state-change notifications ask the sending component to re-render
        /// through its own InvokeAsync. Errors go to Dbg.Send without awaiting it.
        /// </summary>
        static void Component_updated(object? sender, TopbarButtonChangeEventArgs e)
        {
            try
            {
                if (e.Finished)
                {
                    // The as-cast compared with null is a type test, so a sender that is not a
                    // topbar button is not logged.
                    if (sender as Component_Topbar_MenuButton != null)
                    {
                        Component_Topbar_MenuButton view = (Component_Topbar_MenuButton)sender;
                        Console.WriteLine($"Topbar_MenuButton enabled={view.ENABLED} visible={view.VISIBLE} active={view.ACTIVE} {view.LABEL}");
                    }
                    return;
                }

                if (e.NotifyPC || e.NotifyContentChange)
                {
                    // e.Sender goes through ?., so a notification without a sender skips the
                    // re-render and only reaches the logging below.
                    e.Sender?.InvokeAsync(() => e.Sender.StateHasChanged());

                    if (sender as Component_Topbar_MenuButton != null)
                    {
                        Component_Topbar_MenuButton view = (Component_Topbar_MenuButton)sender;
                        Console.WriteLine($"Topbar_MenuButton enabled={view.ENABLED} visible={view.VISIBLE} active={view.ACTIVE} {view.LABEL}");
                    }
                }
            }
            catch (Exception ex)
            {
                _ = Dbg.Send(ex, "MainLayout.Component_updated");
            }
        }

        /// <summary>
        /// Navigates to the button's URL through _globalData.PAGE_NAVIGATE. A null view or a null
        /// URL does nothing.
        /// </summary>
        void OnButtonClick(Component_Topbar_MenuButton? view)
        {
            if (view?.URL == null) return;
            _globalData.PAGE_NAVIGATE(view.URL);
        }
        #endregion

        #region Fuckin GLobal button
        // Z GlobalData si vezmeme už existující komponentu (vytvořenou ve Splashi)
        public COMPONENT_PRITENIX? GetExistingFromGlobal()
        {
            // May return null, and OnInitializedAsync checks for that before hooking events.
            return _globalData.COMPONENT_MANDATORY;
        }
        #endregion


        #region Další jakýsi init
        /// <summary>
        /// Shows a toast for a global notification. It returns early with a console line when the
        /// toast host has not rendered yet. Before ShowAsync it normalizes the model: a blank
        /// CssClass becomes "app-toast app-toast--info", a class without any app-toast-- variant
        /// gets those two classes appended, and a Timeout of zero or less becomes 4200 ms.
        /// </summary>
        protected async Task _globalData_TOAST_NOTIFY(GlobalData.TOAST_NOTIFY_Event_Args e)
        {
            try
            {
                if (sfMainToast == null)
                {
                    Console.WriteLine("TOAST_NOTIFY: sfMainToast == null");
                    return;
                }

                // The model from the event arguments is changed in place, so the raiser's instance
                // carries the normalized class and timeout afterwards.
                ToastModel model = e.MODEL;

                if (string.IsNullOrWhiteSpace(model.CssClass))
                {
                    // když nedostane konkrétní typ, použije neutrální info styl
                    model.CssClass = "app-toast app-toast--info";
                }
                else if (!model.CssClass.Contains("app-toast--"))
                {
                    // Example: "success-note" becomes "success-note app-toast app-toast--info".
                    // "app-toast app-toast--error" is left as it is, because it already contains
                    // app-toast--.
                    model.CssClass += " app-toast app-toast--info";
                }

                if (model.Timeout <= 0)
                {
                    model.Timeout = 4200;
                }

                // ShowAsync is awaited, and an exception from it is reported through Dbg.Send.
                await sfMainToast.ShowAsync(model);
            }
            catch (Exception ex)
            {
                // The returned task is discarded, so the failure is reported without waiting for
                // Dbg.Send to finish.
                _ = Dbg.Send(ex);
            }
        }

        #endregion

        private const string LayoutStyles = """
    :root {
        --left-col-w: 235px;
        --order-footer-h: 50px;
        --content-max-w: 2600px;
        --content-gutter: clamp(12px, 2.5vw, 24px);
        --color-background: inherit;
        /* co už máš – pro top menu atd. */
        --mm-active-bg: rgb(var(--color-sf-surface, 25,25,25));
        --mm-active-fg: rgb(var(--color-sf-primary, 25,25,25));
        /* LEVÉ MENU – barvy převzaté ze schématu (stejné jako TreeView) */
        /* základní barva textu = on-surface (stejná jako text ve stromu) */
        --left-menu-text-color: rgb(var(--color-sf-on-surface, 230,225,229));
        /* hover pozadí = stejné jako aktivní/hover položka TreeView */
        --left-menu-hover-bg: var( --color-sf-treeview-item-active-hover-bg, rgba(var(--color-sf-on-surface, 230,225,229), 0.10) );
        /* aktivní pozadí = selected background z tématu
                               (když není, padá zpět na TreeView active/hover a pak na tmavší odstín textu) */
        --left-menu-active-bg: var( --color-sf-content-bg-color-selected, var( --color-sf-treeview-item-active-hover-bg, rgba(var(--color-sf-on-surface, 230,225,229), 0.20) ) );
        /* barvy pro mobilni verzi leveho menu - default = stejné jako desktop */
        --mobile-left-menu-text-color: var(--left-menu-text-color);
        --mobile-left-menu-hover-bg: var(--left-menu-hover-bg);
        --mobile-left-menu-active-bg: var(--left-menu-active-bg, #ffd700) !important;
    }

    .main-content .content-boundary {
        width: 100%;
        max-width: var(--content-max-w);
        margin-inline: auto;
        padding-inline: var(--content-gutter);
        box-sizing: border-box;
        min-inline-size: 0;
    }

    .content-wrapper, .main-content, .main-content .content-boundary, .mobile-page .content {
        min-width: 0 !important;
    }

    .data-transfer-error {
        padding: 10px;
        background-color: red;
        color: #000;
        font-weight: bold;
        text-align: center;
    }

    .data-transfer-notification {
        padding: 10px;
        background-color: #ffcc00;
        color: #000;
        font-weight: bold;
        text-align: center;
    }

    .neselect {
        -webkit-user-select: none; /* Safari */
        user-select: none;
    }

    /* Ujistíme se, že kontejner menu zabírá jen tolik, kolik potřebuje */
    .hamburger-menu {
        display: inline-block !important;
        width: auto !important;
        max-width: 60px;
        min-width: 0 !important;
        padding: 0 !important;
        margin: 0 !important;
    }

        /* Přepíšeme styly vnitřního elementu, který obsahuje samotné menu */
        .hamburger-menu .e-menu {
            display: inline-block !important;
            width: auto !important;
            min-width: 0 !important;
            padding: 0 !important;
            margin: 0 !important;
        }

        .hamburger-menu .e-menu {
            color: red !important;
        }

        /* Odstraníme extra padding a margin u položek menu */
        .hamburger-menu .e-menu-item {
            padding-left: 10px !important;
            padding-right: 10px !important;
            margin: 0 !important;
        }


        /* skryti menu v hanburger menu */
        .hamburger-menu .e-caret {
            display: none;
        }

    /* ======== APP HEADER START ========== */
    /*App header, odsazeníNOVUM textu od loga*/
    .logo-text {
        margin-left: 7px; /* upravte hodnotu dle potřeby */
    }


    /* TOP MENU zahlaví aplikace */
    /* umisteni badge na tlacitku top menu */
    .e-top-button {
        position: relative
    }

    /* HIGLIGTED TOP MENU */
    .e-highlighted-top-button {
        position: relative;
    }

    html, body {
        height: 100%;
        margin: 0;
        padding: 0;
        overflow: hidden;
        background-color: var(--color-background)
    }




    .e-badge {
        margin-top: 2px;
    }


    /* barva ikon  ikona s nefunkčním připojením k internetu */
    .e-icons-orange {
        color: #FFB347;
        font-size: 26px;
        margin-right: 10px;
        margin-left: 10px;
    }

    /* INFO panel vlevo dole */
    .compact-info-panel {
        position: absolute;
        bottom: 10px;
        left: 0;
        width: calc(100% - 20px);
        margin: 0 auto;
        padding: 8px;
        background-color: #fff;
        box-shadow: 0 2px 4px rgba(0,0,0,.1);
        border-radius: 5px;
        max-width: 180px;
    }

    .highlighted-row {
        color: red;
        font-weight: bold;
    }

    .compact-info-card {
        padding: 0;
        margin: 0;
        background: none;
        box-shadow: none;
    }

    .info-row {
        display: flex;
        justify-content: space-between;
        align-items: center;
        font-size: .9em;
        padding: 4px 0;
    }

        .info-row span {
            color: #555;
            font-weight: 400;
        }

        .info-row strong {
            font-weight: 600;
            color: #333;
            text-align: right;
        }

    .compact-info-panel .tinysection {
        margin-bottom: 3px;
        font-size: .9em;
    }

    .compact-info-panel .section {
        margin-bottom: 10px;
    }

    .compact-info-panel .text-danger {
        color: red;
    }

    .text-danger {
        color: red;
        font-weight: bold;
    }

    .text-success {
        color: green;
        font-weight: bold;
    }

    .compact-info-panel h4 {
        margin: 5px 0;
        font-size: 1.1em;
        font-weight: bold;
    }
    /* KONEC SEKCE INFO PANEL VLEVO DOLE */



    /* NEZARAZENE  */

    .main-layout {
        margin: 0;
        padding: 0;
        display: flex;
        flex-direction: column;
        height: 100vh; /* fallback */
        height: 100svh; /* iOS: stabilní viditelná výška */
        height: 100dvh; /* moderní */
        min-height: -webkit-fill-available; /* starší Safari */

        overflow: hidden;
        background-color: var(--color-background);
    }

    .footer {
        margin: 0;
        padding: 0;
        height: 0px;
        background-color: var(--color-background);
        text-align: center;
        flex-shrink: 0;
    }



    .main-content {
        margin: 0;
        padding: 0;
        flex-grow: 1;
        background-color: var(--color-background);
        overflow-y: hidden;
        display: flex;
        flex-direction: column;
    }

    .navbar-logo {
        margin: 0;
        padding: 0;
        height: 2.2rem;
    }

    /* STANDART LEFT MENU */
    button.e-inherit.ralign.left-menu-item {
        margin: 0;
        padding: 0.4rem 0;
        display: block;
        width: 100%;
    }

    /* HIGHLIGHT LEFT MENU */
    button.e-inherit.ralign.left-menu-item-highlight {
        margin: 0;
        padding: 0.4rem 0;
        display: block;
        width: 100%;
        background-color: #ffcc00 !important; /* Žluté pozadí */
        color: #000; /* Černý text */
    }

    .content-wrapper {
        display: flex;
        flex-grow: 1;
        background-color: var(--color-background);
        overflow: hidden;
    }

    .header {
        margin: 0;
        padding: 0;
        height: 50px;
        background-color: var(--color-background);
        text-align: initial; /* ✅ pryč s center */
        flex-shrink: 0;
    }

    .main-content > * {
        margin: 0;
        padding: 0;
        flex-grow: 1;
    }

    .left-column {
        width: var(--left-col-w);
        min-width: var(--left-col-w);
    }

    /* Installation GUID */
    .installation-guid {
        margin-top: 1px;
        font-size: .56rem !important;
        line-height: 1.0;
        color: #777;
        opacity: .55;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
        user-select: text !important;
    }

        .installation-guid .guid-label {
            font-size: inherit !important; /* přesně stejně malé jako container */
            opacity: .55;
            margin-right: 4px;
            font-weight: 400;
        }

        .installation-guid .guid-value {
            font-size: .56rem !important;
            font-weight: 400;
            letter-spacing: .005em;
            font-family: system-ui, -apple-system, Segoe UI, Roboto, Arial, sans-serif !important;
            text-transform: lowercase;
        }

        .installation-guid:hover {
            opacity: .9;
        }

    .mobile-only {
        display: none !important;
    }

    .desktop-only {
        display: flex !important;
    }

    @media (max-width: 1268px) {
        .mobile-only {
            display: inline-flex !important;
        }

        .desktop-only {
            display: none !important;
        }

        .header .e-appbar {
            min-height: 48px;
        }

        .navbar-logo {
            height: 1.8rem;
        }

        article:has(.mobile-page) .content-boundary {
            padding-inline: 0 !important; /* edge-to-edge na mobilu/tabletu */
            max-inline-size: min(100vw, var(--content-max-w));
        }
    }

    /* Tlačítka/ikony v AppBaru */
    .appbar-icon-btn {
        min-width: 40px;
        height: 40px;
        border-radius: 6px;
        margin-right: 6px;
    }

    /* Mobile overlay menu */
    .mobile-menu-sidebar .mobile-menu-header {
        display: flex;
        align-items: center;
        justify-content: space-between;
        padding: 12px 12px 8px;
        border-bottom: 1px solid #eee;
    }

    .mobile-menu-logo {
        height: 28px;
    }

    .mobile-menu-items {
        display: flex;
        flex-direction: column;
        padding: 8px;
    }

    .mobile-menu-link {
        width: 100%;
        justify-content: space-between;
        margin: 4px 0;
    }

    .mobile-section {
        padding: 6px 8px 4px;
    }

        .mobile-section + .mobile-section {
            margin-top: 4px;
        }

    .mobile-section-chip {
        display: inline-block;
        padding: 2px 10px;
        border-radius: 999px;
        background: rgba(0,0,0,.06);
        color: #666;
        font-size: .6rem;
        font-weight: 600;
        letter-spacing: .04em;
        text-transform: uppercase;
        margin: 6px auto 4px;
        text-align: center;
    }

    .mobile-left-items {
        display: flex;
        flex-direction: column;
        padding: 0 8px;
    }

        .mobile-left-items .mobile-menu-link {
            width: 100%;
            justify-content: flex-start;
            text-align: left;
        }

    .mobile-user-card {
        padding: 10px 12px;
    }

    .mobile-user-meta {
        display: flex;
        align-items: center;
        gap: 8px;
        margin: 6px 0;
    }

    .mobile-user-card .muted {
        opacity: .75;
    }

    .mobile-guid {
        margin-top: 8px;
        font-size: .72rem;
        line-height: 1.1;
        color: #777;
        opacity: .75;
        word-break: break-all;
    }

        .mobile-guid .guid-label {
            margin-right: 6px;
            opacity: .75;
        }

        .mobile-guid .guid-value {
            font-family: system-ui, -apple-system, Segoe UI, Roboto, Arial, sans-serif;
        }

    .mobile-menu-sidebar .e-sidebar, .mobile-menu-sidebar.e-sidebar {
        overflow-y: auto;
        max-height: 100vh;
    }

    .mobile-menu-sidebar.e-sidebar {
        z-index: 5000;
        overflow-y: auto;
        max-height: 100vh;
    }

    .e-sidebar-overlay {
        background-color: rgba(0,0,0,.35) !important;
    }

    .mobile-menu-link.is-active {
        background: #ffcc00 !important;
        color: #000 !important;
        font-weight: 600;
        border-left: 4px solid #ff9900;
    }

    /* Aktualizace dat – WELROVEL varianta dialogu z LANDATOR */
    .appflow-dialog.e-dialog,
    .appflow-dialog .e-dialog {
        --update-primary: #08745b;
        --update-primary-dark: #075642;
        --update-primary-soft: #e8f5f1;
        --update-border: #d6e4df;
        max-width: calc(100vw - 24px);
        overflow: hidden;
        border: 0;
        border-radius: 16px;
        background: #fff;
        box-shadow: 0 22px 60px rgba(14, 48, 40, .24);
    }

    .appflow-dialog .e-dlg-header-content {
        padding: 0 !important;
        border: 0;
    }

    .appflow-dialog .e-dlg-header {
        display: block;
        width: 100%;
        padding: 0;
    }

    .appflow-dialog .e-dlg-content {
        padding: 0 !important;
        background: #fff;
    }

    .data-update-dialog__header {
        display: grid;
        grid-template-columns: 46px minmax(0, 1fr) auto;
        gap: 12px;
        align-items: center;
        width: 100%;
        box-sizing: border-box;
        padding: 20px 22px 17px;
        border-bottom: 1px solid var(--update-border);
        background: linear-gradient(135deg, #f8fcfa 0%, #eef8f5 100%);
    }

    .data-update-dialog__header-icon {
        display: grid;
        width: 46px;
        height: 46px;
        place-items: center;
        border-radius: 12px;
        color: #fff !important;
        background: var(--update-primary);
        box-shadow: 0 7px 16px rgba(8, 116, 91, .2);
        font-size: 20px;
    }

    .data-update-dialog__header-icon i {
        color: #fff !important;
        opacity: 1 !important;
        filter: drop-shadow(0 1px 1px rgba(0, 0, 0, .2));
    }

    .data-update-dialog__heading {
        display: flex;
        min-width: 0;
        flex-direction: column;
        gap: 3px;
    }

    .data-update-dialog__heading strong {
        color: #143d32;
        font-size: 19px;
        font-weight: 800;
        line-height: 1.2;
    }

    .data-update-dialog__heading small {
        color: #647970;
        font-size: 12px;
        font-weight: 500;
        line-height: 1.35;
        white-space: normal;
    }

    .data-update-dialog__percent {
        box-sizing: border-box;
        justify-self: end;
        min-width: 72px;
        padding: 9px 10px;
        border: 1px solid #c9dfd8;
        border-radius: 9px;
        color: var(--update-primary-dark);
        background: #fff;
        font-size: 18px;
        font-variant-numeric: tabular-nums;
        text-align: center;
    }

    .data-update-dialog__body {
        padding: 20px 22px 18px;
        color: #24473e;
    }

    .data-update-dialog__progress-meta {
        display: flex;
        justify-content: space-between;
        gap: 12px;
        margin-bottom: 8px;
        color: #63776f;
        font-size: 12px;
        font-weight: 700;
    }

    .data-update-dialog__progress {
        position: relative;
        height: 11px;
        overflow: hidden;
        border: 1px solid #d2e0db;
        border-radius: 999px;
        background: #e8efec;
    }

    .data-update-dialog__progress > span {
        display: block;
        height: 100%;
        min-width: 4px;
        border-radius: inherit;
        background: linear-gradient(90deg, var(--update-primary-dark), #13a27e);
        box-shadow: 0 0 10px rgba(8, 116, 91, .28);
        transition: width .35s ease;
    }

    .data-update-dialog__status {
        display: grid;
        grid-template-columns: 34px minmax(0, 1fr);
        gap: 12px;
        align-items: center;
        margin-top: 20px;
        padding: 15px 16px;
        border: 1px solid var(--update-border);
        border-radius: 11px;
        background: #f8fbfa;
    }

    .data-update-dialog__activity {
        display: grid;
        width: 30px;
        height: 30px;
        place-items: center;
        color: var(--update-primary);
    }

    .data-update-dialog__spinner {
        width: 24px;
        height: 24px;
        border: 3px solid #c9ddd7;
        border-top-color: var(--update-primary);
        border-radius: 50%;
        animation: data-update-spin .85s linear infinite;
    }

    .data-update-dialog__status-copy {
        display: flex;
        min-width: 0;
        flex-direction: column;
        gap: 3px;
    }

    .data-update-dialog__status-copy strong {
        color: #173f34;
        font-size: 15px;
        font-weight: 800;
        line-height: 1.25;
    }

    .data-update-dialog__status-copy small {
        color: #64776f;
        font-size: 12px;
        line-height: 1.4;
        overflow-wrap: anywhere;
    }

    .data-update-dialog__status.is-error {
        border-color: #f0c9c5;
        background: #fff7f6;
    }

    .data-update-dialog__status.is-error .data-update-dialog__activity,
    .data-update-dialog__status.is-error .data-update-dialog__status-copy strong {
        color: #a53229;
    }

    .data-update-dialog__attempt {
        display: flex;
        gap: 7px;
        align-items: center;
        margin-top: 10px;
        color: #7a6120;
        font-size: 11px;
        font-weight: 700;
    }

    .data-update-dialog__hint {
        display: flex;
        gap: 9px;
        align-items: flex-start;
        margin: 17px 0 0;
        padding: 12px 2px 0;
        border-top: 1px solid #e2ebe8;
        color: #71827b;
        font-size: 11px;
        line-height: 1.45;
    }

    .data-update-dialog__hint i {
        margin-top: 2px;
        color: var(--update-primary);
    }

    @keyframes data-update-spin {
        to { transform: rotate(360deg); }
    }

    /* Windows update – moderní WELROVEL progress dialog */
    .windows-update-dialog.e-dialog,
    .windows-update-dialog .e-dialog {
        --win-update-accent: #08745b;
        --win-update-accent-dark: #075642;
        --win-update-accent-bright: #14a47f;
        --win-update-accent-soft: #eaf5f1;
        --win-update-border: #d8e4e0;
        --win-update-heading: #173f35;
        --win-update-text: #29483f;
        --win-update-muted: #6e817a;
        max-width: calc(100vw - 32px);
        max-height: calc(100vh - 32px);
        max-height: calc(100dvh - 32px);
        flex-direction: column;
        overflow: hidden;
        border: 0;
        border-radius: 19px;
        background: #fff;
        box-shadow: 0 24px 70px rgba(12, 54, 43, .28), 0 4px 16px rgba(12, 54, 43, .1);
    }

    .windows-update-dialog .e-dlg-header-content {
        flex: 0 0 auto;
        padding: 0 !important;
        border: 0;
    }

    .windows-update-dialog .e-dlg-header {
        display: block;
        width: 100%;
        padding: 0;
    }

    .windows-update-dialog .e-dlg-content {
        min-height: 0;
        padding: 0 !important;
        overflow-y: auto;
        background: #fff;
    }

    .windows-update-dialog__header {
        position: relative;
        display: grid;
        grid-template-columns: 58px minmax(0, 1fr) auto;
        gap: 15px;
        align-items: center;
        width: 100%;
        box-sizing: border-box;
        overflow: hidden;
        padding: 22px 24px 20px;
        border-bottom: 1px solid var(--win-update-border);
        background:
            radial-gradient(circle at 86% -15%, rgba(20, 164, 127, .16) 0, transparent 42%),
            linear-gradient(135deg, #fbfefd 0%, #edf8f4 100%);
    }

    .windows-update-dialog__header::after {
        position: absolute;
        right: -38px;
        bottom: -62px;
        width: 150px;
        height: 150px;
        border: 1px solid rgba(8, 116, 91, .08);
        border-radius: 50%;
        box-shadow: 0 0 0 22px rgba(8, 116, 91, .035);
        content: "";
        pointer-events: none;
    }

    .windows-update-dialog__icon {
        position: relative;
        z-index: 1;
        display: grid;
        width: 56px;
        height: 56px;
        place-items: center;
        border-radius: 17px;
        background: linear-gradient(145deg, var(--win-update-accent-bright), var(--win-update-accent-dark));
        color: #fff;
        box-shadow: 0 10px 24px rgba(8, 116, 91, .25);
        font-size: 1.16rem;
    }

    .windows-update-dialog__icon.is-ready {
        background: linear-gradient(145deg, #13a47f, #08745b);
    }

    .windows-update-dialog__icon-ring {
        position: absolute;
        inset: -5px;
        border: 1px solid rgba(8, 116, 91, .18);
        border-radius: 20px;
        animation: windows-update-pulse 2.2s ease-in-out infinite;
    }

    .windows-update-dialog__heading {
        position: relative;
        z-index: 1;
        display: flex;
        min-width: 0;
        flex-direction: column;
    }

    .windows-update-dialog__eyebrow {
        display: flex;
        gap: 6px;
        align-items: center;
        margin-bottom: 4px;
        color: var(--win-update-accent);
        font-size: .61rem;
        font-weight: 820;
        letter-spacing: .105em;
        line-height: 1.2;
    }

    .windows-update-dialog__eyebrow > span {
        width: 6px;
        height: 6px;
        border-radius: 50%;
        background: var(--win-update-accent-bright);
        box-shadow: 0 0 0 4px rgba(20, 164, 127, .11);
    }

    .windows-update-dialog__heading strong {
        color: var(--win-update-heading);
        font-size: 1.12rem;
        font-weight: 790;
        letter-spacing: -.018em;
        line-height: 1.25;
    }

    .windows-update-dialog__heading small {
        margin-top: 4px;
        color: var(--win-update-muted);
        font-size: .71rem;
        font-weight: 520;
        line-height: 1.4;
    }

    .windows-update-dialog__state {
        position: relative;
        z-index: 1;
        display: inline-flex;
        min-width: 68px;
        min-height: 40px;
        align-items: baseline;
        justify-content: center;
        padding: 9px 10px;
        border: 1px solid rgba(8, 116, 91, .14);
        border-radius: 12px;
        background: rgba(255, 255, 255, .86);
        color: var(--win-update-accent-dark);
        box-shadow: 0 5px 16px rgba(23, 63, 53, .07);
        line-height: 1;
    }

    .windows-update-dialog__state strong {
        font-size: 1rem;
        font-weight: 820;
    }

    .windows-update-dialog__state > span {
        margin-left: 2px;
        font-size: .65rem;
        font-weight: 750;
    }

    .windows-update-dialog__state.is-ready {
        gap: 6px;
        min-width: auto;
        align-items: center;
        border-color: rgba(8, 116, 91, .16);
        background: var(--win-update-accent-soft);
    }

    .windows-update-dialog__state.is-ready > span {
        margin-left: 0;
        font-size: .65rem;
        letter-spacing: .02em;
        text-transform: uppercase;
    }

    .windows-update-dialog__body {
        padding: 24px;
        color: var(--win-update-text);
    }

    .windows-update-dialog__progress-card {
        padding: 16px 17px 17px;
        border: 1px solid var(--win-update-border);
        border-radius: 14px;
        background: #f8fbfa;
    }

    .windows-update-dialog__progress-meta {
        display: flex;
        gap: 12px;
        align-items: center;
        justify-content: space-between;
        margin-bottom: 11px;
        color: var(--win-update-muted);
        font-size: .72rem;
        line-height: 1.3;
    }

    .windows-update-dialog__progress-meta > span {
        display: inline-flex;
        min-width: 0;
        align-items: center;
        gap: 7px;
    }

    .windows-update-dialog__progress-meta i,
    .windows-update-dialog__progress-meta strong {
        color: var(--win-update-accent);
    }

    .windows-update-dialog__progress-meta strong {
        flex: 0 0 auto;
        font-size: .72rem;
        font-weight: 780;
    }

    .windows-update-dialog__progress {
        position: relative;
        height: 10px;
        overflow: hidden;
        border-radius: 999px;
        background: #dfe9e5;
        box-shadow: inset 0 1px 2px rgba(20, 68, 56, .09);
    }

    .windows-update-dialog__progress > span {
        position: relative;
        display: block;
        min-width: 8px;
        height: 100%;
        overflow: hidden;
        border-radius: inherit;
        background: linear-gradient(90deg, var(--win-update-accent-dark), var(--win-update-accent-bright));
        box-shadow: 0 2px 7px rgba(8, 116, 91, .28);
        transition: width .3s ease;
    }

    .windows-update-dialog__progress > span > span {
        position: absolute;
        inset: 0;
        width: 46%;
        background: linear-gradient(90deg, transparent, rgba(255, 255, 255, .42), transparent);
        transform: translateX(-140%);
        animation: windows-update-shimmer 1.65s ease-in-out infinite;
    }

    .windows-update-dialog__notice,
    .windows-update-dialog__ready-card {
        display: grid;
        grid-template-columns: 40px minmax(0, 1fr);
        gap: 12px;
        align-items: center;
        margin-top: 14px;
        padding: 14px 15px;
        border-radius: 13px;
    }

    .windows-update-dialog__notice {
        border: 1px solid #e3ebe8;
        background: #fff;
    }

    .windows-update-dialog__ready-card {
        border: 1px solid rgba(8, 116, 91, .16);
        background: linear-gradient(135deg, #f4fbf8, #eaf6f2);
    }

    .windows-update-dialog__notice > span:first-child,
    .windows-update-dialog__ready-icon {
        display: grid;
        width: 40px;
        height: 40px;
        place-items: center;
        border-radius: 12px;
        background: var(--win-update-accent-soft);
        color: var(--win-update-accent);
        font-size: .9rem;
    }

    .windows-update-dialog__ready-icon {
        background: var(--win-update-accent);
        color: #fff;
        box-shadow: 0 7px 16px rgba(8, 116, 91, .18);
    }

    .windows-update-dialog__notice > span:last-child,
    .windows-update-dialog__ready-card > span:last-child {
        display: flex;
        min-width: 0;
        flex-direction: column;
    }

    .windows-update-dialog__notice strong,
    .windows-update-dialog__ready-card strong {
        color: var(--win-update-heading);
        font-size: .78rem;
        font-weight: 750;
        line-height: 1.35;
    }

    .windows-update-dialog__notice small,
    .windows-update-dialog__ready-card small {
        margin-top: 3px;
        color: var(--win-update-muted);
        font-size: .68rem;
        line-height: 1.45;
    }

    .windows-update-dialog__steps {
        position: relative;
        display: grid;
        grid-template-columns: repeat(3, minmax(0, 1fr));
        margin: 19px 0 0;
        padding: 0;
        list-style: none;
    }

    .windows-update-dialog__steps::before {
        position: absolute;
        top: 16px;
        right: 16.66%;
        left: 16.66%;
        height: 2px;
        background: #dde7e3;
        content: "";
    }

    .windows-update-dialog__steps li {
        position: relative;
        z-index: 1;
        display: flex;
        min-width: 0;
        align-items: center;
        flex-direction: column;
        gap: 7px;
        color: #91a19c;
    }

    .windows-update-dialog__steps li > span {
        display: grid;
        width: 33px;
        height: 33px;
        place-items: center;
        border: 2px solid #e1e9e6;
        border-radius: 50%;
        background: #fff;
        font-size: .67rem;
    }

    .windows-update-dialog__steps li > small {
        font-size: .64rem;
        font-weight: 680;
        line-height: 1.2;
    }

    .windows-update-dialog__steps li.is-active,
    .windows-update-dialog__steps li.is-complete {
        color: var(--win-update-accent);
    }

    .windows-update-dialog__steps li.is-active > span {
        border-color: var(--win-update-accent);
        box-shadow: 0 0 0 5px rgba(8, 116, 91, .1);
    }

    .windows-update-dialog__steps li.is-complete > span {
        border-color: var(--win-update-accent);
        background: var(--win-update-accent);
        color: #fff;
    }

    .windows-update-dialog__actions {
        display: grid;
        grid-template-columns: minmax(0, 1.25fr) minmax(0, 1fr);
        gap: 10px;
        margin-top: 20px;
        padding-top: 18px;
        border-top: 1px solid #e2ebe8;
    }

    .windows-update-dialog__primary.e-btn,
    .windows-update-dialog__manual {
        min-height: 46px;
        border-radius: 12px !important;
        font: inherit;
        font-size: .72rem;
        font-weight: 740;
        line-height: 1.25;
    }

    .windows-update-dialog__primary.e-btn {
        border-color: var(--win-update-accent) !important;
        background: linear-gradient(135deg, var(--win-update-accent-bright), var(--win-update-accent-dark)) !important;
        color: #fff !important;
        box-shadow: 0 8px 20px rgba(8, 116, 91, .23);
    }

    .windows-update-dialog__primary.e-btn:hover,
    .windows-update-dialog__primary.e-btn:focus-visible {
        border-color: var(--win-update-accent-dark) !important;
        background: var(--win-update-accent-dark) !important;
    }

    .windows-update-dialog__manual {
        display: inline-flex;
        align-items: center;
        justify-content: center;
        gap: 7px;
        padding: 9px 12px;
        border: 1px solid var(--win-update-border);
        background: #f8fbfa;
        color: var(--win-update-accent-dark);
        cursor: pointer;
    }

    .windows-update-dialog__manual:hover {
        border-color: #bad3ca;
        background: var(--win-update-accent-soft);
    }

    .windows-update-dialog__primary.e-btn:focus-visible,
    .windows-update-dialog__manual:focus-visible {
        outline: 3px solid rgba(8, 116, 91, .22);
        outline-offset: 2px;
    }

    @keyframes windows-update-pulse {
        0%, 100% { opacity: .65; transform: scale(.96); }
        50% { opacity: 1; transform: scale(1.04); }
    }

    @keyframes windows-update-shimmer {
        55%, 100% { transform: translateX(320%); }
    }

    @media (max-width: 560px) {
        .windows-update-dialog.e-dialog,
        .windows-update-dialog .e-dialog {
            max-width: calc(100vw - 20px);
            border-radius: 15px;
        }

        .windows-update-dialog__header {
            grid-template-columns: 48px minmax(0, 1fr) auto;
            gap: 11px;
            padding: 18px 17px 16px;
        }

        .windows-update-dialog__icon {
            width: 47px;
            height: 47px;
            border-radius: 14px;
        }

        .windows-update-dialog__heading strong {
            font-size: .98rem;
        }

        .windows-update-dialog__heading small {
            font-size: .66rem;
        }

        .windows-update-dialog__state {
            min-width: 58px;
            min-height: 36px;
            padding: 7px 8px;
        }

        .windows-update-dialog__state.is-ready > span {
            display: none;
        }

        .windows-update-dialog__body {
            padding: 18px 17px;
        }

        .windows-update-dialog__actions {
            grid-template-columns: 1fr;
        }
    }

    @media (max-height: 590px) {
        .windows-update-dialog__header {
            padding-block: 16px 14px;
        }

        .windows-update-dialog__body {
            padding-block: 17px;
        }

        .windows-update-dialog__steps {
            margin-top: 14px;
        }
    }

    /* Tree highlight */
    .header .e-appbar .e-top-button.is-active {
        background-color: var(--mm-active-bg) !important;
        color: var(--mm-active-fg) !important;
        border: 1px solid var(--mm-active-fg);
        font-weight: 600;
    }

        .header .e-appbar .e-top-button.is-active .e-badge {
            background-color: var(--mm-active-fg) !important;
            color: #fff !important;
        }

    .mobile-menu-link.is-active {
        background: var(--mm-active-bg) !important;
        color: var(--mm-active-fg) !important;
        font-weight: 600;
        border-left: 3px solid var(--mm-active-fg);
    }

    button.e-inherit.ralign.left-menu-item-highlight {
        background-color: var(--mm-active-bg) !important;
        color: var(--mm-active-fg) !important;
    }

    @media (max-width: 1000px) {
        .left-column {
            display: none !important;
        }

        :root {
            --left-col-w: 0px; /* ať se obsah roztáhne přes celou šířku */
        }
    }


    /* Mobilní layout věci – platí všude (i iOS) */
    @media (max-width: 640px) {
        :root {
            --left-col-w: 0px;
        }

        .navbar-logo {
            height: 1.8rem;
        }

        .appflow-dialog.e-dialog,
        .appflow-dialog .e-dialog {
            width: min(420px, calc(100vw - 24px)) !important;
            max-width: calc(100vw - 24px);
            max-height: calc(100dvh - 20px);
            border-radius: 13px;
            zoom: 1;
        }

        .data-update-dialog__header {
            grid-template-columns: 40px minmax(0, 1fr) auto;
            gap: 9px;
            padding: 16px 14px 14px;
        }

        .data-update-dialog__header-icon {
            width: 40px;
            height: 40px;
            border-radius: 10px;
            font-size: 18px;
        }

        .data-update-dialog__heading strong {
            font-size: 16px;
        }

        .data-update-dialog__heading small {
            font-size: 10px;
        }

        .data-update-dialog__percent {
            min-width: 60px;
            padding: 8px 7px;
            font-size: 15px;
        }

        .data-update-dialog__body {
            padding: 16px 14px 14px;
        }

        .data-update-dialog__status {
            margin-top: 16px;
            padding: 13px;
        }
    }

    /* Malý telefon – zachovat stav a průběh, odstranit vedlejší texty. */
    @media (max-width: 420px) {
        .appflow-dialog.e-dialog,
        .appflow-dialog .e-dialog {
            width: min(340px, calc(100vw - 20px)) !important;
            max-width: calc(100vw - 20px);
            border-radius: 11px;
        }

        .appflow-dialog .e-dlg-content {
            max-height: calc(100dvh - 76px);
            overflow-y: auto;
        }

        .data-update-dialog__header {
            grid-template-columns: 32px minmax(0, 1fr) auto;
            gap: 8px;
            padding: 11px 12px 10px;
        }

        .data-update-dialog__header-icon {
            width: 32px;
            height: 32px;
            border-radius: 8px;
            font-size: 15px;
        }

        .data-update-dialog__heading strong {
            font-size: 14px;
        }

        .data-update-dialog__heading small {
            display: none;
        }

        .data-update-dialog__percent {
            min-width: 52px;
            padding: 6px;
            border-radius: 7px;
            font-size: 13px;
        }

        .data-update-dialog__body {
            padding: 11px 12px 10px;
        }

        .data-update-dialog__progress-meta {
            margin-bottom: 5px;
            font-size: 10px;
        }

        .data-update-dialog__progress {
            height: 8px;
        }

        .data-update-dialog__status {
            grid-template-columns: 25px minmax(0, 1fr);
            gap: 9px;
            margin-top: 11px;
            padding: 9px 10px;
            border-radius: 8px;
        }

        .data-update-dialog__activity {
            width: 24px;
            height: 24px;
        }

        .data-update-dialog__spinner {
            width: 20px;
            height: 20px;
        }

        .data-update-dialog__status-copy strong {
            font-size: 13px;
        }

        .data-update-dialog__status-copy small {
            font-size: 10px;
            line-height: 1.3;
        }

        .data-update-dialog__attempt {
            margin-top: 7px;
            font-size: 9px;
        }

        .data-update-dialog__hint {
            display: none;
        }
    }

    /* Zoom jen tam, kde je podporovaný */
    @supports (zoom: 1) {

        @media (min-width: 641px) and (max-width: 1268px) {
            .header {
                zoom: .8;
            }

            .main-content > * {
                zoom: .8;
            }
        }
        /* MOBIL: ≤640 px */
        @media (max-width: 640px) {

            .header {
                zoom: 0.6;
            }

            .main-content > * {
                zoom: 0.6;
            }

            :root {
                --left-col-w: 0px;
            }
            /* Drobné mobilní doladění loga (volitelné) */
            .navbar-logo {
                height: 1.8rem;
            }
        }
    }

    /*
     * Faktury mají vlastní responzivní layout. Zděděný zoom hlavního obsahu by je
     * na mobilu zmenšil podruhé a změnil souřadný systém position: fixed detailu.
     */
    @supports (zoom: 1) {
        @media (max-width: 1268px) {
            .main-content > .content-boundary:has(.invoices-page),
            .main-content > .content-boundary:has(.welrovel-ai-page) {
                zoom: 1;
            }
        }
    }

    /* Drobné zmenšení badge v mobilu, ale ať je čitelné */
    @media (max-width: 480px) {
        .mobile-menu-link {
            padding: 6px 8px;
        }

            .mobile-menu-link .mm-badge {
                font-size: 0.7rem;
            }
    }

    .mobile-page.page-container {
        min-height: 0 !important; /* zruší 100dvh */
        height: 100%; /* vyplní přidělenou flex výšku */
    }

    .main-content .content-boundary {
        display: flex;
        flex-direction: column;
        flex: 1 1 auto;
        min-height: 0;
        height: 100%;
    }
    /* Ujistíme se, že všechny flex předci dovolí smrštění potomků (kritické u vnořeného scrollu) */
    .content-wrapper,
    .main-content,
    .main-content .content-boundary,
    .mobile-page .content,
    .mobile-page .grid-wrapper {
        min-height: 0 !important;
    }
    /* === Levý panel: 3-zónové rozložení (hlavička / scroll / patička) === */
    .left-column {
        /* původní šířky zůstávají, přidáme pouze flex rozvržení */
        display: flex;
        flex-direction: column;
        height: 100%;
        min-height: 0; /* klíčové pro vnořený scroll v middle části */
        overflow: hidden; /* nic nepřeteče mimo levý sloupec */
    }
    /* pevná hlavička (může být prázdná; nezabere místo, dokud do ní něco nedáte) */
    .left-fixed-header {
        flex: 0 0 auto;
    }
    /* střed – jediná scrollovatelná část */
    .nav-scrollable {
        flex: 1 1 0;
        min-height: 0; /* bez toho by děti v Safari/FF přetékaly */
        overflow: auto; /* vlastní svislý scroll jen pro menu */
        overscroll-behavior: contain; /* kolečko myši neodskroluje celou stránku */
        -webkit-overflow-scrolling: touch;
        scrollbar-gutter: stable both-edges;
    }
    /* patička: přestává být absolute → chová se jako pevná noha panelu */
    .compact-info-panel {
        position: static !important;
        bottom: auto !important;
        left: auto !important;
        /* udrží vzhled na šířku levého sloupce s okraji 10px */
        width: calc(100% - 20px);
        margin: 0 10px 10px; /* stejné „vizuální“ dosednutí na spodní okraj */
        padding: 8px; /* zachování stávajícího vzhledu karet uvnitř */
        /* zbytek vašich původních vlastností ponecháváme:
                                           background, box-shadow, border-radius, atd. */
    }
    /* nic neměníme na responzivitě: ≤1000px je levý sloupec skrytý tak jako dřív */
    @media (max-width: 1000px) {
        .left-column {
            display: none !important;
        }
    }
    /* spodní sekce v levém panelu */
    .left-static-section {
        padding: 6px 4px 8px;
    }
    /* oddělovač mezi TreeView a statickými tlačítky / mezi skupinami */
    .left-static-separator {
        height: 1px;
        margin: 10px 6px 6px;
        background-color: rgba(var(--color-sf-outline-variant, 145,145,145), 0.5);
    }
    /* základní vzhled tlačítek ve spodní sekci */
    /* základní vzhled tlačítek ve spodní sekci */
    /* === LEVÉ DESKTOPOVÉ MENU – STATICKÁ TLAČÍTKA DOLE === */
    /* výchozí stav – fialový text, transparentní pozadí */
    .left-column .left-static-btn {
        width: 100%;
        justify-content: flex-start;
        text-align: left;
        margin-bottom: 2px;
        padding-inline: 8px;
        background-color: transparent !important;
        color: var(--left-menu-text-color, #800080) !important;
        border: none;
    }
        /* HOVER – modré pozadí */
        .left-column .left-static-btn:hover,
        .left-column .left-static-btn:focus-visible {
            background-color: var(--left-menu-hover-bg, #0066ff) !important;
        }
        /* AKTIVNÍ – když GetLeftStaticButtonCss přidá .is-active */
        .left-column .left-static-btn.is-active {
            background-color: var(--left-menu-active-bg, #ffd700) !important;
            color: var(--left-menu-text-color, #800080) !important;
            font-weight: 600;
        }
    /* === Spodní statický footer v levém menu === */
    .left-footer-panel {
        width: calc(100% - 20px);
        margin: 0 10px 10px;
        padding: 8px 10px;
        border-radius: 8px;
        background-color: rgba(var(--color-sf-surface-variant, 73,73,73), 0.35);
        box-shadow: 0 2px 4px rgba(0,0,0,.15);
        display: flex;
        flex-direction: column;
        gap: 4px;
        font-size: 0.82rem;
    }
        /* Řádky (firma, user, login/logout) */
        .left-footer-panel .lf-row {
            display: flex;
            align-items: center;
            min-height: 20px;
        }

        .left-footer-panel .lf-company {
            font-weight: 600;
        }

        .left-footer-panel .lf-user {
            font-weight: 400;
        }

        .left-footer-panel .lf-auth {
            justify-content: flex-end;
        }

        .left-footer-panel .lf-auth-inner {
            margin-left: auto;
        }
        /* Ikona + text */
        .left-footer-panel .lf-icon {
            margin-right: 6px;
            font-size: 0.9rem;
            opacity: 0.9;
        }

        .left-footer-panel .lf-text {
            overflow: hidden;
            text-overflow: ellipsis;
            white-space: nowrap;
        }
        /* Lehce utlumený text (nepřihlášený) */
        .left-footer-panel .lf-muted {
            opacity: .7;
        }
        /* Linkové tlačítko */
        .left-footer-panel .lf-link-btn {
            padding: 0;
            min-width: 0;
        }
        /* Verze aplikace – malé šedé dole vpravo */
        .left-footer-panel .lf-meta {
            margin-top: 4px;
            text-align: right;
        }

        .left-footer-panel .lf-version {
            font-size: 0.7rem;
            color: rgba(200, 200, 200, 0.75);
            letter-spacing: 0.02em;
        }
    /* Spodní panel v levém menu – základ */
    .left-footer-panel {
        width: calc(100% - 20px);
        margin: 0 10px 10px;
        padding: 8px 10px;
        border-radius: 8px;
        background-color: rgba(var(--color-sf-surface-variant, 73,73,73), 0.35);
        box-shadow: 0 2px 4px rgba(0,0,0,.15);
        display: flex;
        flex-direction: column;
        gap: 4px;
        font-size: 0.82rem;
    }
        /* bloky se součty */
        .left-footer-panel .lf-section {
            margin-bottom: 4px;
        }

        .left-footer-panel .lf-section-title {
            font-size: 0.8rem;
            font-weight: 600;
            margin-bottom: 2px;
        }
        /* řádky se součty */
        .left-footer-panel .lf-info-row {
            display: flex;
            justify-content: space-between;
            align-items: center;
            font-size: 0.8rem;
        }

            .left-footer-panel .lf-info-row span {
                opacity: 0.8;
            }

            .left-footer-panel .lf-info-row strong {
                font-weight: 600;
            }
            /* varování – neúplná cena */
            .left-footer-panel .lf-info-row.lf-warning {
                color: #ff6b6b;
                font-weight: 600;
            }
        /* oddělovač mezi součty a uživatelským blokem */
        .left-footer-panel .lf-divider {
            height: 1px;
            margin: 4px 0 4px;
            background-color: rgba(0,0,0,0.15);
        }
    /* === LEFT NAV TREE – odsazení a dvouúrovňová struktura === */
    /* strom jako takový – bez defaultního paddingu/marginu */
    .left-nav-tree.e-treeview {
        margin: 0;
        padding: 0;
    }
        /* KOŘENOVÉ ul – malý okraj od levé hrany panelu kvůli šipce */
        .left-nav-tree.e-treeview > .e-ul {
            margin: 0;
            padding-left: 8px; /* okraj – můžeš si pohrát 4–8 px */
        }
        /* VNITŘNÍ ul – mezera mezi 1. a 2. úrovní */
        .left-nav-tree.e-treeview .e-list-item .e-ul {
            margin: 0;
            padding-left: 12px; /* vzdálenost mezi rodičem a dětmi */
        }
        /* 1. úroveň – Agrochémie, Hnojiva, Osiva… */
        .left-nav-tree.e-treeview .e-list-item.e-level-1 > .e-text-content {
            padding-left: 6px; /* text zůstane zhruba tam kde byl, šipka má okraj z ul */
        }
        /* 2. úroveň – Kukuřice, Slunečnice… */
        .left-nav-tree.e-treeview .e-list-item.e-level-2 > .e-text-content {
            padding-left: 4px; /* menší odsazení, žádná zbytečná „rezerva“ na šipku */
        }
        /* safety: kdyby se někdy omylem objevila šipka i na 2. úrovni, schováme ji */
        .left-nav-tree.e-treeview .e-list-item.e-level-2 .e-icon-expandable,
        .left-nav-tree.e-treeview .e-list-item.e-level-2 .e-icon-collapsible {
            display: none;
        }
    /* =========================================================
                    dolní panel na mobilním menu vytéká
                    ========================================================= */
    .mobile-menu-footer {
        width: 95% !important;
    }
    /* =========================================================
                       Mobile overlay menu – left align SfButton (Info + Doklady)
                       ========================================================= */

    .mobile-menu-shell nav.mobile-menu-items {
        display: flex !important;
        flex-direction: column !important;
        align-items: stretch !important;
        text-align: left !important;
    }
        /* prvek s left-static-btn (může to být wrapper NEBO přímo button) */
        .mobile-menu-shell nav.mobile-menu-items .left-static-btn {
            width: 100% !important;
            text-align: left !important;
        }
            /* reálné tlačítko: buď je to stejný element, nebo je uvnitř wrapperu */
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn.e-btn,
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .e-btn {
                width: 100% !important;
                display: flex !important;
                justify-content: flex-start !important;
                text-align: left !important;
            }
            /* Syncfusion vnitřní wrappery, které často centrují obsah */
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .e-btn-content,
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .e-btn-text {
                width: 100% !important;
                display: flex !important;
                justify-content: flex-start !important;
                text-align: left !important;
            }
            /* tvůj label + badge */
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .menu-label {
                flex: 1 1 auto !important;
                text-align: left !important;
            }

            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .mm-badge,
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn .e-badge {
                margin-left: auto !important;
            }
            /* jen pokud ti do toho zasahuje tvoje "ralign" */
            .mobile-menu-shell nav.mobile-menu-items .left-static-btn.ralign {
                justify-content: flex-start !important;
                text-align: left !important;
            }

    .mobile-menu-items .is-active {
        background: var(--mobile-left-menu-active-bg, #ffd700) !important;
    }
    /*CSS FILE VIEWER */
    .file-viewer-dialog .e-dlg-content {
        padding: 0;
        height: 100%;
    }
    /* PDF */
    .file-viewer-dialog .pdf-host {
        height: calc(85vh - 56px);
        overflow: auto;
        background: #2b2b2b;
        padding: 12px;
    }

        .file-viewer-dialog .pdf-host canvas {
            background: #fff;
            display: block;
            margin: 0 auto 12px auto;
            box-shadow: 0 2px 8px rgba(0,0,0,.25);
        }
    /* IMAGE */
    .file-viewer-dialog .img-host {
        height: calc(85vh - 56px);
        overflow: auto;
        background: #111;
        padding: 12px;
        display: flex;
        align-items: center;
        justify-content: center;
    }

        .file-viewer-dialog .img-host img {
            max-width: 100%;
            height: auto;
            display: block;
        }
    /* Error / fallback */
    .file-viewer-dialog .viewer-error {
        padding: 14px;
    }

    .file-viewer-dialog .viewer-error__title {
        font-weight: 700;
        margin-bottom: 6px;
    }

    .file-viewer-dialog .viewer-error__msg {
        opacity: .85;
        line-height: 1.3;
    }
    /* => NEW  HIT AREA TOP MENU */
    /* Levý blok v AppBaru: burger + logo + velká klikací oblast */
    .appbar-left {
        display: inline-flex;
        align-items: center;
        gap: 8px;
        padding: 6px 10px; /* ✅ větší hit-area */
        border-radius: 10px;
        cursor: pointer;
        -webkit-tap-highlight-color: transparent;
        user-select: none;
    }
        /* Jemná odezva na tap */
        .appbar-left:active {
            opacity: 0.85;
        }
        /* Logo jako blok, ať se nechová divně v řádku */
        .appbar-left .navbar-logo {
            display: block;
            height: 2.2rem; /* můžeš nechat, nebo převzít z .navbar-logo */
        }
    /* Na menších šířkách už logo zmenšuješ – necháme tvoje pravidla, jen ať to sedí i tady */
    @media (max-width: 1268px) {
        .appbar-left .navbar-logo {
            height: 1.8rem;
        }
    }



    /* === Kompaktní notifikace ============================================ */
    .e-toast-container {
        position: fixed !important;
        width: 300px !important;
        max-width: calc(100vw - 24px) !important;
        top: auto !important;
        right: 12px !important;
        bottom: 12px !important;
        left: auto !important;
        transform: none !important;
    }

    .e-toast-container .e-toast.app-toast {
        position: relative;
        width: 100% !important;
        max-width: 100% !important;
        box-sizing: border-box !important;
        min-height: 0 !important;
        margin: 0 !important;
        padding: 10px 34px 10px 13px !important;
        overflow: hidden;
        color: #315047 !important;
        background: rgba(255, 255, 255, .97) !important;
        border: 1px solid #d7e4df !important;
        border-left: 3px solid #3a8f7c !important;
        border-radius: 10px !important;
        box-shadow: 0 8px 22px rgba(20, 60, 50, .14) !important;
    }

    .e-toast-container .app-toast .e-toast-message {
        position: relative;
        min-height: 0 !important;
        padding: 0 0 0 14px !important;
    }

    .e-toast-container .app-toast .e-toast-message::before {
        content: "";
        position: absolute;
        top: 5px;
        left: 0;
        width: 7px;
        height: 7px;
        border-radius: 50%;
        background: #3a8f7c;
    }

    .e-toast-container .app-toast .e-toast-title {
        margin: 0 0 2px !important;
        color: #23483e !important;
        font-size: .78rem !important;
        font-weight: 700 !important;
        line-height: 1.2 !important;
    }

    .e-toast-container .app-toast .e-toast-content {
        margin: 0 !important;
        padding: 0 !important;
        color: #60736d !important;
        font-size: .7rem !important;
        line-height: 1.3 !important;
    }

    .e-toast-container .app-toast .e-toast-close-icon {
        top: 5px !important;
        right: 5px !important;
        width: 26px !important;
        height: 26px !important;
        color: #71847e !important;
        border-radius: 50% !important;
    }

    .e-toast-container .app-toast .e-toast-close-icon:hover {
        color: #174e41 !important;
        background: #edf5f2 !important;
    }

    .e-toast-container .e-toast.app-toast--success {
        background: #f2faf7 !important;
        border-left-color: #128264 !important;
    }

    .e-toast-container .app-toast--success .e-toast-message::before {
        background: #128264;
    }

    .e-toast-container .e-toast.app-toast--warning {
        background: #fffaf0 !important;
        border-color: #ead9ad !important;
        border-left-color: #b17a14 !important;
    }

    .e-toast-container .app-toast--warning .e-toast-message::before {
        background: #b17a14;
    }

    .e-toast-container .e-toast.app-toast--error {
        background: #fff6f6 !important;
        border-color: #eccdcd !important;
        border-left-color: #ba4545 !important;
    }

    .e-toast-container .app-toast--error .e-toast-message::before {
        background: #ba4545;
    }

    /* =========================
       RESPONSIVE – Toast + Confirm dialog
       ========================= */

@supports (zoom: 1) {

    /* TABLET / menší šířky (641–1268) */
    @media (min-width: 641px) and (max-width: 1268px) {

        /* Toast container (Syncfusion) */
        .e-toast-container {
            width: 260px !important;
            top: auto !important;
            right: 9px !important;
            bottom: 9px !important;
            left: auto !important;
            zoom: 1 !important;
        }

        /* Confirm dialog (Syncfusion) */
        .appflow-confirm .e-dialog {
            zoom: .8;
            max-width: 95vw;
        }
    }

    /* MOBIL (≤640) */
    @media (max-width: 640px) {

        .e-toast-container {
            width: 235px !important;
            max-width: calc(100vw - 16px) !important;
            top: auto !important;
            right: 8px !important;
            bottom: 8px !important;
            left: auto !important;
            zoom: 1 !important;
        }

        .e-toast-container .e-toast.app-toast {
            padding: 8px 31px 8px 10px !important;
            border-radius: 9px !important;
            box-shadow: 0 5px 16px rgba(20, 60, 50, .13) !important;
        }

        .e-toast-container .app-toast .e-toast-message {
            padding-left: 12px !important;
        }

        .e-toast-container .app-toast .e-toast-message::before {
            top: 4px;
            width: 6px;
            height: 6px;
        }

        .e-toast-container .app-toast .e-toast-title {
            font-size: .7rem !important;
        }

        .e-toast-container .app-toast .e-toast-content {
            font-size: .64rem !important;
            line-height: 1.25 !important;
        }

        .e-toast-container .app-toast .e-toast-close-icon {
            top: 3px !important;
            right: 3px !important;
            width: 24px !important;
            height: 24px !important;
        }

        .appflow-confirm .e-dialog {
            zoom: .6;
            max-width: 95vw;
        }
    }
}


/* STYLY Pill zakaznici */

    .left-static-badge {
        margin-left: auto !important;
        min-width: 22px;
        text-align: center;
        font-size: .72rem;
        line-height: 1;
    }

    .left-column .left-static-btn.e-btn,
    .mobile-menu-shell .left-static-btn.e-btn {
        display: flex !important;
        align-items: center !important;
    }

    .left-column .left-static-btn .menu-label,
    .mobile-menu-shell .left-static-btn .menu-label {
        flex: 1 1 auto;
        text-align: left;
    }

    /* === Moderní uživatelský panel ======================================== */
    .left-footer-panel {
        --lf-accent: #08745b;
        --lf-accent-dark: #075642;
        --lf-accent-soft: #eaf5f1;
        --lf-border: #d8e4e0;
        --lf-surface-soft: #f6f8f7;
        --lf-text: #173f35;
        --lf-muted-text: #70827c;
        position: relative;
        width: calc(100% - 16px);
        margin: 0 8px 8px;
        padding: 4px 0 0;
        gap: 0;
        overflow: hidden;
        border: 1px solid var(--lf-border);
        border-radius: 14px;
        background: #ffffff;
        color: var(--lf-text);
        box-shadow: 0 7px 22px rgba(18, 66, 54, .10);
        font-size: .8rem;
    }

    /* Desktop: patička se nesmí při zmenšení okna smrštit a oříznout odspodu.
       Volné místo vždy přebírá rolovací navigace nad ní. U opravdu nízkého
       okna má patička vlastní jemný scroll, takže nikdy nepřeteče mimo panel. */
    .left-column > .left-footer-panel {
        flex: 0 0 auto;
        min-height: 0;
        max-height: min(65%, 560px);
        box-sizing: border-box;
        overflow-x: hidden;
        overflow-y: auto;
        overscroll-behavior: contain;
        scrollbar-width: thin;
        scrollbar-color: var(--welrovel-scrollbar-thumb) transparent;
    }

    .left-column > .left-footer-panel::-webkit-scrollbar {
        width: 6px;
    }

    .left-column > .left-footer-panel::-webkit-scrollbar-thumb {
        border-radius: 999px;
        background: var(--welrovel-scrollbar-thumb);
    }

    .left-column > .left-footer-panel::-webkit-scrollbar-thumb:hover {
        background: var(--welrovel-scrollbar-thumb-hover);
    }

    .left-footer-panel::before {
        content: "";
        position: absolute;
        inset: 0 0 auto;
        height: 3px;
        background: var(--lf-accent);
    }

    .left-footer-panel .lf-section {
        margin: 7px 8px 0;
        padding: 7px 8px;
        border: 1px solid #e4ebe8;
        border-radius: 10px;
        background: var(--lf-surface-soft);
    }

    .left-footer-panel .lf-section-title {
        margin: 0 0 4px;
        color: var(--lf-accent-dark);
        font-size: .68rem;
        font-weight: 750;
        line-height: 1.2;
        letter-spacing: .055em;
        text-transform: uppercase;
    }

    .left-footer-panel .lf-section-title.text-danger {
        color: #b5473c !important;
    }

    .left-footer-panel .lf-info-row {
        min-height: 19px;
        gap: 8px;
        color: #536761;
        font-size: .75rem;
        line-height: 1.25;
    }

    .left-footer-panel .lf-info-row span {
        opacity: 1;
    }

    .left-footer-panel .lf-info-row strong {
        margin-left: auto;
        color: #203f37;
        font-weight: 700;
        text-align: right;
        white-space: nowrap;
    }

    .left-footer-panel .lf-info-row.lf-warning {
        min-height: 24px;
        margin: 1px -2px 5px;
        padding: 3px 5px;
        border: 1px solid #f2c8c2;
        border-radius: 7px;
        background: #fff4f2;
        color: #b13e34;
        font-size: .7rem;
    }

    .left-footer-panel .lf-info-row.lf-warning strong {
        color: #b13e34;
    }

    .left-footer-panel .lf-divider {
        height: 1px;
        margin: 9px 10px 0;
        background: #e1e9e6;
    }

    .left-footer-panel > .lf-divider:first-child {
        display: none;
    }

    .left-footer-panel .lf-company {
        min-height: 34px;
        margin: 6px 10px 0;
        padding: 2px 0;
        color: #536761;
        font-weight: 600;
    }

    .left-footer-panel .lf-company .lf-icon {
        display: grid;
        flex: 0 0 27px;
        width: 27px;
        height: 27px;
        margin: 0 8px 0 0;
        place-items: center;
        border-radius: 8px;
        background: #f0f5f3;
        color: var(--lf-accent);
        font-size: .75rem;
        opacity: 1;
    }

    .left-footer-panel .lf-company .lf-text,
    .left-footer-panel .lf-user .lf-text {
        display: flex;
        min-width: 0;
        flex: 1 1 auto;
        flex-direction: column;
        justify-content: center;
        line-height: 1.2;
    }

    .left-footer-panel .lf-company .lf-text::before {
        content: "Firma";
        margin-bottom: 1px;
        color: var(--lf-muted-text);
        font-size: .59rem;
        font-weight: 600;
        letter-spacing: .055em;
        text-transform: uppercase;
    }

    .left-footer-panel .lf-value {
        display: block;
        min-width: 0;
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .left-footer-panel .lf-user {
        min-height: 50px;
        margin: 5px 8px 0;
        padding: 7px 8px;
        border: 1px solid #cce0d9;
        border-radius: 11px;
        background: var(--lf-accent-soft);
        color: var(--lf-text);
        font-weight: 700;
    }

    .left-footer-panel .lf-user .lf-icon {
        display: grid;
        flex: 0 0 34px;
        width: 34px;
        height: 34px;
        margin: 0 9px 0 0;
        place-items: center;
        border-radius: 50%;
        background: var(--lf-accent);
        color: #ffffff;
        box-shadow: 0 3px 9px rgba(8, 116, 91, .22);
        font-size: .84rem;
        opacity: 1;
    }

    .left-footer-panel .lf-user .lf-text::before {
        content: "Přihlášený uživatel";
        margin-bottom: 2px;
        color: #55756b;
        font-size: .59rem;
        font-weight: 650;
        letter-spacing: .05em;
        text-transform: uppercase;
    }

    .left-footer-panel .lf-user.lf-muted {
        border-color: #dfe6e3;
        background: #f4f6f5;
        color: #61716c;
        opacity: 1;
    }

    .left-footer-panel .lf-user.lf-muted .lf-icon {
        background: #87958f;
        box-shadow: none;
    }

    .left-footer-panel .lf-user.lf-muted .lf-text::before {
        content: "Uživatelský účet";
        color: #7b8984;
    }

    .left-footer-panel .lf-auth {
        min-height: 38px;
        margin: 7px 8px 0;
        padding-top: 7px;
        border-top: 1px solid #e4ebe8;
        justify-content: stretch;
    }

    .left-footer-panel .lf-auth-inner {
        width: 100%;
        margin: 0;
    }

    .left-footer-panel .lf-link-btn.e-btn {
        display: inline-flex;
        width: 100%;
        min-height: 34px;
        align-items: center;
        justify-content: center;
        gap: 7px;
        padding: 5px 10px;
        border: 1px solid #bdd6ce !important;
        border-radius: 9px;
        background: #ffffff !important;
        color: var(--lf-accent-dark) !important;
        font-size: .72rem;
        font-weight: 650;
        text-decoration: none;
        transition: background-color .16s ease, border-color .16s ease, box-shadow .16s ease;
    }

    .left-footer-panel .lf-link-btn.e-btn .e-btn-icon {
        margin: 0 !important;
        font-size: .73rem;
    }

    .left-footer-panel .lf-link-btn--logout.e-btn {
        border-color: #d8dedb !important;
        color: #4d625c !important;
    }

    .left-footer-panel .lf-link-btn.e-btn:hover,
    .left-footer-panel .lf-link-btn.e-btn:focus-visible {
        border-color: #85b7a8 !important;
        background: var(--lf-accent-soft) !important;
        color: var(--lf-accent-dark) !important;
        box-shadow: 0 0 0 3px rgba(8, 116, 91, .10);
    }

    .left-footer-panel .lf-meta {
        margin: 5px 10px 7px;
        text-align: center;
        line-height: 1;
    }

    .left-footer-panel .lf-version {
        color: #8a9994;
        font-size: .62rem;
        font-weight: 550;
        letter-spacing: .04em;
    }

    .left-footer-panel .lf-version-button {
        appearance: none;
        border: 0;
        margin: 0;
        padding: 2px 4px;
        background: transparent;
        font-family: inherit;
        line-height: inherit;
        cursor: default;
        -webkit-tap-highlight-color: transparent;
    }

    .left-footer-panel .lf-version-button:focus-visible {
        outline: 2px solid rgba(8, 116, 91, .45);
        outline-offset: 1px;
        border-radius: 3px;
    }

    .developer-tools-dialog {
        display: grid;
        gap: 12px;
        padding: 4px 0;
    }

    .developer-tools-dialog__item {
        display: flex;
        gap: 14px;
        align-items: flex-start;
        padding: 14px;
        border: 1px solid #dfe8e4;
        border-radius: 10px;
        background: #f7faf9;
    }

    .developer-tools-dialog__item > i {
        margin-top: 2px;
        color: #08745b;
        font-size: 1.25rem;
    }

    .developer-tools-dialog__item strong {
        display: block;
        margin-bottom: 5px;
        color: #20342e;
    }

    .developer-tools-dialog__item p {
        margin: 0;
        color: #61716c;
        font-size: .88rem;
        line-height: 1.45;
    }

    /* Potvrzení odhlášení – sjednocené s novými dialogy aplikace */
    .logout-confirm-dialog.e-dialog,
    .logout-confirm-dialog .e-dialog {
        --logout-accent: #08745b;
        --logout-accent-dark: #075642;
        --logout-accent-soft: #eaf5f1;
        --logout-border: #dce6e2;
        --logout-text: #29483f;
        --logout-muted: #71827c;
        max-width: calc(100vw - 24px);
        overflow: hidden;
        border: 0;
        border-radius: 17px;
        background: #fff;
        box-shadow: 0 22px 60px rgba(14, 48, 40, .24);
    }

    .logout-confirm-dialog .e-dlg-header-content {
        padding: 0 !important;
        border: 0;
    }

    .logout-confirm-dialog .e-dlg-header {
        display: block;
        width: 100%;
        padding: 0;
    }

    .logout-confirm-dialog .e-dlg-content {
        padding: 0 !important;
        background: #fff;
    }

    .logout-confirm-dialog__header {
        display: grid;
        grid-template-columns: 43px minmax(0, 1fr) 34px;
        gap: 12px;
        align-items: center;
        width: 100%;
        box-sizing: border-box;
        padding: 18px 20px 16px;
        border-bottom: 1px solid var(--logout-border);
        background: linear-gradient(135deg, #f8fcfa 0%, #eef8f5 100%);
    }

    .logout-confirm-dialog__header-icon,
    .logout-confirm-dialog__summary-icon {
        display: grid;
        place-items: center;
        border-radius: 12px;
        background: var(--logout-accent-soft);
        color: var(--logout-accent);
    }

    .logout-confirm-dialog__header-icon {
        width: 43px;
        height: 43px;
        font-size: 1rem;
        box-shadow: inset 0 0 0 1px rgba(8, 116, 91, .08);
    }

    .logout-confirm-dialog__heading {
        display: flex;
        min-width: 0;
        flex-direction: column;
        line-height: 1.2;
    }

    .logout-confirm-dialog__heading strong {
        color: #1f453a;
        font-size: 1rem;
        font-weight: 760;
    }

    .logout-confirm-dialog__heading small {
        margin-top: 3px;
        color: var(--logout-muted);
        font-size: .7rem;
        font-weight: 520;
    }

    .logout-confirm-dialog__close {
        display: grid;
        width: 34px;
        height: 34px;
        padding: 0;
        place-items: center;
        border: 1px solid transparent;
        border-radius: 10px;
        background: transparent;
        color: #6d817a;
        cursor: pointer;
        font-size: .76rem;
    }

    .logout-confirm-dialog__close:hover,
    .logout-confirm-dialog__close:focus-visible {
        border-color: #d5e1dd;
        background: #fff;
        color: var(--logout-accent-dark);
    }

    .logout-confirm-dialog__close:focus-visible {
        outline: 2px solid rgba(8, 116, 91, .22);
        outline-offset: 2px;
    }

    .logout-confirm-dialog__body {
        padding: 20px;
        color: var(--logout-text);
    }

    .logout-confirm-dialog__intro {
        margin: 0 0 15px;
        color: #29483f;
        font-size: .9rem;
        font-weight: 620;
        line-height: 1.45;
    }

    .logout-confirm-dialog__summary {
        display: flex;
        gap: 12px;
        align-items: center;
        padding: 13px 14px;
        border: 1px solid var(--logout-border);
        border-radius: 13px;
        background: #f7faf9;
    }

    .logout-confirm-dialog__summary-icon {
        width: 38px;
        height: 38px;
        flex: 0 0 38px;
        font-size: .88rem;
    }

    .logout-confirm-dialog__summary > span:last-child {
        display: flex;
        min-width: 0;
        flex-direction: column;
    }

    .logout-confirm-dialog__summary strong {
        color: #274a40;
        font-size: .78rem;
        font-weight: 720;
    }

    .logout-confirm-dialog__summary small {
        margin-top: 3px;
        color: var(--logout-muted);
        font-size: .69rem;
        line-height: 1.4;
    }

    .logout-confirm-dialog__hint {
        display: flex;
        gap: 8px;
        align-items: flex-start;
        margin-top: 13px;
        color: var(--logout-muted);
        font-size: .69rem;
        line-height: 1.4;
    }

    .logout-confirm-dialog__hint i {
        margin-top: 2px;
        color: var(--logout-accent);
    }

    .logout-confirm-dialog .e-footer-content {
        display: flex;
        gap: 8px;
        justify-content: flex-end;
        padding: 0 20px 20px !important;
        background: #fff;
    }

    .logout-confirm-dialog .e-footer-content .e-btn {
        min-height: 36px;
        padding-inline: 14px !important;
        border-radius: 10px !important;
        font-size: .72rem;
        font-weight: 680;
    }

    .logout-confirm-dialog .e-footer-content .e-primary {
        border-color: var(--logout-accent) !important;
        background: var(--logout-accent) !important;
        color: #fff !important;
        box-shadow: 0 5px 14px rgba(8, 116, 91, .18);
    }

    .logout-confirm-dialog .e-footer-content .e-primary:hover,
    .logout-confirm-dialog .e-footer-content .e-primary:focus-visible {
        border-color: var(--logout-accent-dark) !important;
        background: var(--logout-accent-dark) !important;
    }

    @media (max-width: 480px) {
        .logout-confirm-dialog__header {
            grid-template-columns: 39px minmax(0, 1fr) 32px;
            gap: 10px;
            padding: 15px 16px 14px;
        }

        .logout-confirm-dialog__header-icon {
            width: 39px;
            height: 39px;
        }

        .logout-confirm-dialog__body {
            padding: 17px 16px;
        }

        .logout-confirm-dialog .e-footer-content {
            padding: 0 16px 16px !important;
        }
    }

    .mobile-menu-footer .left-footer-panel {
        width: 100%;
        margin: 0 0 10px;
    }

    /* === Moderní levá navigace – desktop + mobil ========================== */
    .left-column,
    .mobile-menu-sidebar,
    .mobile-menu-shell {
        --left-nav-accent: #08745b;
        --left-nav-accent-dark: #075642;
        --left-nav-accent-soft: #eaf5f1;
        --left-nav-surface: #f7f9f8;
        --left-nav-card: #ffffff;
        --left-nav-border: #dce6e2;
        --left-nav-text: #29483f;
        --left-nav-muted: #71827c;
        --left-nav-hover: #eef2f0;
        --left-nav-selected: #e2e6e4;
    }

    /* Desktopový obal */
    .left-column {
        border-right: 1px solid var(--left-nav-border);
        background: var(--left-nav-surface);
        box-shadow: 5px 0 18px rgba(24, 68, 56, .035);
    }

    .left-fixed-header {
        padding: 10px 10px 7px;
        background: var(--left-nav-surface);
    }

    .left-panel-heading {
        display: flex;
        min-width: 0;
        align-items: center;
        gap: 9px;
        padding: 8px 9px;
        border: 1px solid var(--left-nav-border);
        border-radius: 11px;
        background: #ffffff;
    }

    .left-panel-heading__icon {
        display: grid;
        flex: 0 0 29px;
        width: 29px;
        height: 29px;
        place-items: center;
        border-radius: 8px;
        background: var(--left-nav-accent-soft);
        color: var(--left-nav-accent);
        font-size: .75rem;
    }

    .left-panel-heading > span:last-child {
        display: flex;
        min-width: 0;
        flex-direction: column;
        line-height: 1.2;
    }

    .left-panel-heading strong {
        color: var(--left-nav-accent-dark);
        font-size: .77rem;
        font-weight: 750;
    }

    .left-panel-heading small {
        margin-top: 1px;
        color: var(--left-nav-muted);
        font-size: .59rem;
    }

    .left-column .nav-scrollable {
        padding: 0 8px 12px;
        overflow-x: hidden;
        scrollbar-width: thin;
        scrollbar-color: #aec2bb transparent;
    }

    .left-column .nav-scrollable::-webkit-scrollbar {
        width: 6px;
    }

    .left-column .nav-scrollable::-webkit-scrollbar-track {
        background: transparent;
    }

    .left-column .nav-scrollable::-webkit-scrollbar-thumb {
        border-radius: 999px;
        background: #aec2bb;
    }

    .left-column .nav-scrollable::-webkit-scrollbar-thumb:hover {
        background: #789a90;
    }

    /* Strom kategorií – společný základ */
    .left-column .left-nav-tree.e-treeview,
    .mobile-tree-wrapper .e-treeview {
        width: 100%;
        border: 0;
        background: transparent;
        color: var(--left-nav-text);
        font-size: .79rem;
    }

    .left-column .left-nav-tree.e-treeview > .e-ul,
    .mobile-tree-wrapper .e-treeview > .e-ul {
        margin: 0 !important;
        padding: 0 !important;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item,
    .mobile-tree-wrapper .e-treeview .e-list-item {
        padding: 1px 0;
        background: transparent;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item > .e-fullrow,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-fullrow {
        left: 0;
        width: 100%;
        border: 1px solid transparent;
        border-radius: 9px;
        background: transparent;
        transition: background-color .15s ease, border-color .15s ease, box-shadow .15s ease;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item > .e-text-content,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-text-content {
        position: relative;
        z-index: 1;
        min-height: 36px;
        box-sizing: border-box;
        padding-block: 7px;
        color: var(--left-nav-text);
        line-height: 1.25;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item > .e-text-content,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-text-content {
        display: flex !important;
        align-items: center !important;
        padding-top: 0 !important;
        padding-bottom: 0 !important;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item > .e-text-content .e-list-text,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-text-content .e-list-text {
        line-height: 1.15 !important;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-level-1 > .e-text-content,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-level-1 > .e-text-content {
        padding-left: 7px !important;
        font-weight: 650;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item .e-ul,
    .mobile-tree-wrapper .e-treeview .e-list-item .e-ul {
        margin: 2px 0 3px 17px !important;
        padding: 0 0 0 9px !important;
        border-left: 1px solid #dfe7e4;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-level-2 > .e-text-content {
        min-height: 34px;
        padding: 0 7px 0 8px !important;
        color: #60716b;
        font-size: .76rem;
        font-weight: 500;
    }

    .mobile-tree-wrapper .e-treeview .e-list-item.e-level-2 > .e-text-content {
        min-height: 34px;
        padding: 0 7px 0 8px !important;
        color: #60716b;
        font-size: .76rem;
        font-weight: 500;
    }

    .left-column .left-nav-tree.e-treeview .e-list-text,
    .mobile-tree-wrapper .e-treeview .e-list-text {
        color: inherit;
    }

    /* Výchozí Syncfusion šipka je v některých motivech a při zoomu téměř
       neviditelná. Desktop i mobil proto používají stejný kontrastní chevron. */
    .left-column .left-nav-tree.e-treeview .e-icon-expandable,
    .left-column .left-nav-tree.e-treeview .e-icon-collapsible,
    .mobile-tree-wrapper .e-treeview .e-icon-expandable,
    .mobile-tree-wrapper .e-treeview .e-icon-collapsible {
        display: inline-grid !important;
        width: 18px !important;
        min-width: 18px !important;
        height: 34px !important;
        margin: 0 6px 0 2px;
        place-items: center;
        border-radius: 0;
        background: transparent !important;
        color: transparent !important;
        font-size: 0 !important;
        line-height: 1 !important;
    }

    .left-column .left-nav-tree.e-treeview .e-icon-expandable::before,
    .left-column .left-nav-tree.e-treeview .e-icon-collapsible::before,
    .mobile-tree-wrapper .e-treeview .e-icon-expandable::before,
    .mobile-tree-wrapper .e-treeview .e-icon-collapsible::before {
        content: "" !important;
        display: block;
        width: 6px;
        height: 6px;
        box-sizing: border-box;
        border-right: 2px solid var(--left-nav-accent);
        border-bottom: 2px solid var(--left-nav-accent);
    }

    .left-column .left-nav-tree.e-treeview .e-icon-expandable::before,
    .mobile-tree-wrapper .e-treeview .e-icon-expandable::before {
        transform: rotate(-45deg);
    }

    .left-column .left-nav-tree.e-treeview .e-icon-collapsible::before,
    .mobile-tree-wrapper .e-treeview .e-icon-collapsible::before {
        transform: translateY(-1px) rotate(45deg);
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-level-2 .e-icon-expandable,
    .left-column .left-nav-tree.e-treeview .e-list-item.e-level-2 .e-icon-collapsible,
    .left-column .left-nav-tree.e-treeview .e-list-item.e-level-1 > .e-text-content > .e-icons + .e-icons,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-level-2 .e-icon-expandable,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-level-2 .e-icon-collapsible,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-level-1 > .e-text-content > .e-icons + .e-icons {
        display: none !important;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item:hover > .e-text-content .e-icon-expandable::before,
    .left-column .left-nav-tree.e-treeview .e-list-item:hover > .e-text-content .e-icon-collapsible::before,
    .left-column .left-nav-tree.e-treeview .e-list-item.e-active > .e-text-content .e-icon-expandable::before,
    .left-column .left-nav-tree.e-treeview .e-list-item.e-active > .e-text-content .e-icon-collapsible::before,
    .mobile-tree-wrapper .e-treeview .e-list-item:hover > .e-text-content .e-icon-expandable::before,
    .mobile-tree-wrapper .e-treeview .e-list-item:hover > .e-text-content .e-icon-collapsible::before,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-active > .e-text-content .e-icon-expandable::before,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-active > .e-text-content .e-icon-collapsible::before {
        border-color: var(--left-nav-accent-dark);
    }

    .left-column .left-nav-tree.e-treeview .e-list-item:hover > .e-fullrow,
    .left-column .left-nav-tree.e-treeview .e-list-item > .e-fullrow.e-hover,
    .mobile-tree-wrapper .e-treeview .e-list-item:hover > .e-fullrow,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-fullrow.e-hover {
        border-color: #e2e9e6 !important;
        background: var(--left-nav-hover) !important;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-active > .e-fullrow,
    .left-column .left-nav-tree.e-treeview .e-list-item > .e-fullrow.e-active,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-active > .e-fullrow,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-fullrow.e-active {
        border-color: #cfd9d5 !important;
        background: var(--left-nav-selected) !important;
        box-shadow: inset 3px 0 0 var(--left-nav-accent);
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-active > .e-text-content,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-active > .e-text-content,
    .mobile-tree-wrapper .e-treeview .e-list-item > .e-fullrow.e-active + .e-text-content {
        color: #193f34 !important;
        font-weight: 700;
    }

    .left-column .left-nav-tree.e-treeview .e-list-item.e-focused > .e-fullrow,
    .mobile-tree-wrapper .e-treeview .e-list-item.e-focused > .e-fullrow {
        outline: 2px solid rgba(8, 116, 91, .22);
        outline-offset: -2px;
    }

    /* Statické položky – Zákazníci, doklady a mobilní informační menu */
    .left-column .left-static-section {
        margin-top: 8px;
        padding: 8px 2px 4px;
        border-top: 1px solid var(--left-nav-border);
    }

    .left-column .left-static-separator {
        display: none;
    }

    .left-static-label {
        margin: 4px 8px 5px;
        color: var(--left-nav-muted);
        font-size: .59rem;
        font-weight: 700;
        letter-spacing: .065em;
        text-transform: uppercase;
    }

    .left-column .left-static-label + .left-static-btn,
    .left-column .left-static-btn + .left-static-label {
        margin-top: 0;
    }

    .left-column .left-static-btn.e-btn,
    .mobile-menu-shell .left-static-btn.e-btn,
    .mobile-menu-shell .mobile-menu-link.e-btn {
        display: flex !important;
        width: 100% !important;
        min-height: 38px;
        box-sizing: border-box;
        align-items: center !important;
        justify-content: flex-start !important;
        gap: 8px;
        margin: 1px 0 !important;
        padding: 5px 7px !important;
        border: 1px solid transparent !important;
        border-radius: 9px !important;
        background: transparent !important;
        color: var(--left-nav-text) !important;
        box-shadow: none !important;
        font-size: .77rem;
        font-weight: 580;
        text-align: left !important;
        transition: background-color .15s ease, border-color .15s ease, box-shadow .15s ease;
    }

    .left-column .left-static-btn.e-btn:hover,
    .left-column .left-static-btn.e-btn:focus-visible,
    .mobile-menu-shell .left-static-btn.e-btn:hover,
    .mobile-menu-shell .left-static-btn.e-btn:focus-visible,
    .mobile-menu-shell .mobile-menu-link.e-btn:hover,
    .mobile-menu-shell .mobile-menu-link.e-btn:focus-visible {
        border-color: #e0e8e5 !important;
        background: var(--left-nav-hover) !important;
    }

    .left-column .left-static-btn.e-btn:hover .left-menu-icon,
    .left-column .left-static-btn.e-btn:focus-visible .left-menu-icon {
        background: #ffffff;
        color: var(--left-nav-accent-dark);
    }

    .left-column .left-static-btn.e-btn:focus-visible,
    .mobile-menu-shell .left-static-btn.e-btn:focus-visible,
    .mobile-menu-shell .mobile-menu-link.e-btn:focus-visible {
        outline: 2px solid rgba(8, 116, 91, .22);
        outline-offset: -2px;
    }

    .left-column .left-static-btn.e-btn.is-active,
    .mobile-menu-shell .left-static-btn.e-btn.is-active,
    .mobile-menu-shell .mobile-menu-link.e-btn.is-active {
        border-color: #cfd9d5 !important;
        background: var(--left-nav-selected) !important;
        color: #193f34 !important;
        box-shadow: inset 3px 0 0 var(--left-nav-accent) !important;
        font-weight: 700;
    }

    .left-menu-icon {
        display: grid;
        flex: 0 0 28px;
        width: 28px;
        height: 28px;
        place-items: center;
        border-radius: 8px;
        background: #edf3f1;
        color: var(--left-nav-accent);
        font-size: .72rem;
        transition: background-color .15s ease, color .15s ease;
    }

    .mobile-menu-shell .left-menu-icon {
        background: var(--left-nav-accent-soft) !important;
        color: var(--left-nav-accent) !important;
    }

    .mobile-menu-shell .left-menu-icon i {
        color: inherit !important;
    }

    .is-active > .left-menu-icon,
    .left-static-btn.is-active .left-menu-icon,
    .mobile-menu-link.is-active .left-menu-icon {
        background: #ffffff;
        color: var(--left-nav-accent-dark);
    }

    .left-column .left-static-btn .menu-label,
    .mobile-menu-shell .left-static-btn .menu-label,
    .mobile-menu-shell .mobile-menu-link .menu-label {
        min-width: 0;
        flex: 1 1 auto;
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .left-column .left-static-badge,
    .mobile-menu-shell .mm-badge {
        min-width: 21px;
        margin: 0 1px 0 auto !important;
        padding: 3px 6px;
        border-radius: 999px;
        background: var(--left-nav-accent) !important;
        color: #ffffff !important;
        font-size: .64rem;
        font-weight: 750;
        line-height: 1;
    }

    /* Mobilní vysouvací panel */
    .mobile-menu-sidebar.e-sidebar {
        width: min(336px, calc(100vw - 18px)) !important;
        max-width: calc(100vw - 18px);
        overflow: hidden !important;
        border: 0;
        border-radius: 0 16px 16px 0;
        background: var(--left-nav-surface);
        box-shadow: 10px 0 35px rgba(7, 63, 48, .20);
    }

    .mobile-menu-shell {
        display: flex;
        height: 100%;
        min-height: 0;
        flex-direction: column;
        overflow: hidden;
        --left-nav-surface: #ffffff;
        --left-nav-hover: #f1f4f2;
        --left-nav-selected: #e3e6e4;
        background: #ffffff;
    }

    .mobile-menu-shell .mobile-menu-header {
        display: flex !important;
        flex: 0 0 auto;
        align-items: center;
        justify-content: space-between;
        gap: 10px;
        padding: 10px 11px;
        border-bottom: 1px solid var(--left-nav-border);
        background: #ffffff !important;
        box-shadow: 0 3px 12px rgba(21, 69, 56, .055);
    }

    .mobile-menu-brand {
        display: flex;
        min-width: 0;
        flex: 1 1 auto;
        align-items: center;
        gap: 9px;
        margin: 0;
        padding: 2px;
        border: 0;
        border-radius: 10px;
        background: transparent;
        color: inherit;
        cursor: pointer;
        font: inherit;
        text-align: left;
        -webkit-tap-highlight-color: transparent;
    }

    .mobile-menu-brand__icon {
        display: grid;
        flex: 0 0 31px;
        width: 31px;
        height: 31px;
        padding: 0;
        place-items: center;
        border: 0;
        border-radius: 9px;
        background: var(--left-nav-accent-soft);
        color: var(--left-nav-accent);
        cursor: pointer;
        font-size: .76rem;
    }

    .mobile-menu-brand:hover .mobile-menu-brand__icon,
    .mobile-menu-brand:focus-visible .mobile-menu-brand__icon {
        background: #dceee8;
        color: var(--left-nav-accent-dark);
    }

    .mobile-menu-brand:focus-visible {
        outline: 2px solid rgba(8, 116, 91, .25);
        outline-offset: 2px;
    }

    .mobile-menu-brand__copy {
        display: flex;
        min-width: 0;
        flex-direction: column;
        color: var(--left-nav-accent-dark);
        line-height: 1.15;
    }

    .mobile-menu-brand__logo {
        display: block;
        width: auto;
        max-width: 112px;
        height: 23px;
    }

    .mobile-menu-brand__copy small {
        margin-top: 2px;
        color: var(--left-nav-muted);
        font-size: .58rem;
        letter-spacing: .025em;
    }

    .mobile-menu-shell .mobile-close-btn.e-btn {
        flex: 0 0 auto;
        width: auto !important;
        min-width: 72px;
        min-height: 31px;
        margin-left: auto;
        padding: 5px 9px !important;
        border: 1px solid #d5e1dd !important;
        border-radius: 9px !important;
        background: #ffffff !important;
        color: #315249 !important;
        font-size: .68rem;
        font-weight: 650;
    }

    .mobile-menu-shell .mobile-close-btn.e-btn:hover,
    .mobile-menu-shell .mobile-close-btn.e-btn:focus-visible {
        border-color: #a9c9bf !important;
        background: var(--left-nav-accent-soft) !important;
        box-shadow: 0 0 0 3px rgba(8, 116, 91, .09) !important;
    }

    .mobile-menu-scroll {
        flex: 1 1 0;
        min-height: 0;
        padding: 10px 8px 14px;
        overflow-x: hidden;
        overflow-y: auto;
        overscroll-behavior: contain;
        scrollbar-gutter: stable;
    }

    .mobile-menu-shell .mobile-section {
        margin: 0 0 9px;
        padding: 7px;
        border: 1px solid var(--left-nav-border);
        border-radius: 13px;
        background: #ffffff;
        box-shadow: 0 2px 9px rgba(21, 69, 56, .035);
    }

    .mobile-menu-shell .mobile-section + .mobile-section {
        margin-top: 0;
    }

    .mobile-menu-shell .mobile-section-chip {
        display: flex;
        width: 100%;
        box-sizing: border-box;
        align-items: center;
        margin: 0;
        padding: 3px 7px 7px;
        border-radius: 0;
        background: transparent;
        color: var(--left-nav-muted);
        font-size: .6rem;
        font-weight: 750;
        letter-spacing: .065em;
        text-align: left;
        text-transform: uppercase;
    }

    .mobile-menu-shell .mobile-tree-wrapper {
        padding: 0 1px 2px;
    }

    .mobile-menu-shell nav.mobile-menu-items {
        gap: 1px;
        padding: 0 !important;
    }

    .mobile-menu-shell .left-static-separator {
        height: 1px;
        margin: 6px 7px;
        background: #e4ebe8;
    }

    .mobile-menu-footer {
        flex: 0 0 auto;
        width: 100% !important;
        min-height: 0;
        max-height: none;
        box-sizing: border-box;
        padding: 0 8px 8px;
        overflow: visible;
        background: #ffffff;
    }

    .mobile-menu-footer .left-footer-panel {
        width: 100%;
        margin: 0;
    }

    @media (max-width: 420px) {
        .mobile-menu-sidebar.e-sidebar {
            width: calc(100vw - 12px) !important;
            max-width: calc(100vw - 12px);
            border-radius: 0 13px 13px 0;
        }

        .mobile-menu-shell .mobile-menu-header {
            padding: 10px 9px;
        }

        .mobile-menu-scroll {
            padding: 8px 6px 11px;
        }

        .mobile-menu-shell .mobile-section {
            margin-bottom: 7px;
            padding: 6px;
            border-radius: 11px;
        }

        .mobile-menu-footer {
            padding-inline: 6px;
        }
    }

    /* === Moderní horní navigace – desktop + kompaktní + mobil ============= */
    .header,
    .header .welrovel-topbar.e-appbar {
        --topnav-accent: #08745b;
        --topnav-accent-dark: #075642;
        --topnav-accent-soft: #eaf5f1;
        --topnav-surface: #ffffff;
        --topnav-surface-soft: #f7f9f8;
        --topnav-border: #dce6e2;
        --topnav-text: #29483f;
        --topnav-muted: #71827c;
        --topnav-hover: #eef2f0;
        --topnav-warning: #b76d17;
        height: var(--welrovel-mobile-topbar-height, 52px);
        min-height: var(--welrovel-mobile-topbar-height, 52px);
        background: var(--topnav-surface);
    }

    .header {
        position: relative;
        z-index: 1100;
        flex: 0 0 var(--welrovel-mobile-topbar-height, 52px);
        overflow: visible;
    }

    .header .route-navigation-progress {
        position: absolute;
        z-index: 4;
        right: 0;
        bottom: 0;
        left: 0;
        height: 2px;
        overflow: hidden;
        pointer-events: none;
        background: rgba(8, 128, 101, .12);
    }

    .header .route-navigation-progress > span {
        display: block;
        width: 35%;
        height: 100%;
        background: var(--welrovel-green, #087f65);
        box-shadow: 0 0 8px rgba(8, 128, 101, .45);
        transform: translateX(-120%);
        animation: route-navigation-progress 850ms ease-in-out infinite;
    }

    @keyframes route-navigation-progress {
        0% { transform: translateX(-120%); }
        100% { transform: translateX(390%); }
    }

    .header .welrovel-topbar.e-appbar {
        width: 100%;
        box-sizing: border-box;
        align-items: center;
        padding: 6px 10px;
        overflow: visible;
        border: 0;
        border-bottom: 1px solid var(--topnav-border);
        background: var(--topnav-surface);
        color: var(--topnav-text);
        box-shadow: 0 3px 14px rgba(20, 64, 53, .085);
    }

    .header .welrovel-topbar.e-appbar > div:first-child {
        display: flex;
        min-width: 0;
        height: 100%;
        align-items: center;
        gap: 8px;
    }

    .topbar-brand-button {
        display: inline-flex;
        width: calc(var(--left-col-w) - 12px);
        min-width: 178px;
        max-width: calc(var(--left-col-w) - 12px);
        height: 40px;
        box-sizing: border-box;
        flex: 0 0 calc(var(--left-col-w) - 12px);
        align-items: center;
        gap: 9px;
        margin: 0;
        padding: 4px 9px 4px 5px;
        border: 1px solid transparent;
        border-radius: 10px;
        background: transparent;
        color: var(--topnav-accent);
        cursor: pointer;
        font: inherit;
        text-align: left;
        -webkit-tap-highlight-color: transparent;
        transition: background-color .15s ease, border-color .15s ease, box-shadow .15s ease;
    }

    .topbar-brand-button:hover {
        border-color: #e0e8e5;
        background: var(--topnav-hover);
    }

    .topbar-brand-button.is-menu-open {
        border-color: #cfe0da;
        background: var(--topnav-accent-soft);
    }

    .topbar-brand-button:active {
        background: #e5eeeb;
    }

    .topbar-brand-menu-icon {
        display: grid;
        width: 31px;
        height: 31px;
        flex: 0 0 31px;
        place-items: center;
        border-radius: 9px;
        background: var(--topnav-accent-soft);
        color: var(--topnav-accent);
        font-size: .78rem;
    }

    .topbar-brand-button .navbar-logo {
        display: block;
        width: auto;
        max-width: 145px;
        height: 29px;
        margin: 0;
        padding: 0;
    }

    .topnav,
    .topnav-mobile {
        min-width: 0;
        flex: 1 1 auto;
        align-items: center;
        justify-content: flex-end;
        gap: 4px;
        margin: 0;
    }

    .topnav-wide {
        display: flex;
    }

    .topnav-compact,
    .topnav-mobile {
        display: none;
    }

    .header .welrovel-topbar .topnav-btn.e-btn {
        position: relative;
        display: inline-flex !important;
        width: auto;
        min-width: 0;
        min-height: 38px;
        box-sizing: border-box;
        flex: 0 0 auto;
        align-items: center;
        justify-content: center;
        gap: 6px;
        margin: 0;
        padding: 5px 9px !important;
        overflow: visible;
        border: 1px solid transparent !important;
        border-radius: 10px !important;
        background: transparent !important;
        color: var(--topnav-text) !important;
        box-shadow: none !important;
        font-size: .74rem;
        font-weight: 620;
        line-height: 1.15;
        letter-spacing: .005em;
        text-transform: none;
        white-space: nowrap;
        transition: background-color .15s ease, border-color .15s ease, color .15s ease, box-shadow .15s ease;
    }

    .header .welrovel-topbar .topnav-btn.e-btn:hover,
    .header .welrovel-topbar .topnav-btn.e-btn:focus {
        border-color: #e0e8e5 !important;
        background: var(--topnav-hover) !important;
        color: var(--topnav-accent-dark) !important;
    }

    .header .welrovel-topbar .topnav-btn.e-btn.is-active {
        border-color: #c8ddd6 !important;
        background: var(--topnav-accent-soft) !important;
        color: var(--topnav-accent-dark) !important;
        box-shadow: inset 0 -3px 0 var(--topnav-accent) !important;
        font-weight: 750;
    }

    .topnav-item-icon {
        display: grid;
        width: 26px;
        height: 26px;
        flex: 0 0 26px;
        place-items: center;
        border-radius: 8px;
        background: #f0f5f3;
        color: var(--topnav-accent);
        font-size: .72rem;
        transition: background-color .15s ease, color .15s ease;
    }

    .topnav-btn.is-active .topnav-item-icon {
        background: #ffffff;
        color: var(--topnav-accent-dark);
    }

    .topnav-item-label {
        display: block;
        min-width: 0;
        overflow: hidden;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .topnav-external-icon {
        display: inline-grid;
        width: 11px;
        height: 14px;
        place-items: center;
        color: #7d918a;
        font-size: .48rem;
    }

    .header .welrovel-topbar .topnav-badge.e-badge {
        position: static !important;
        top: auto !important;
        min-width: 20px;
        max-width: 72px;
        margin: 0 0 0 1px !important;
        padding: 3px 6px;
        overflow: hidden;
        transform: none !important;
        border: 0;
        border-radius: 999px;
        background: var(--topnav-accent) !important;
        color: #ffffff !important;
        font-size: .61rem;
        font-variant-numeric: tabular-nums;
        font-weight: 780;
        line-height: 1;
        text-overflow: ellipsis;
        white-space: nowrap;
    }

    .header .welrovel-topbar .topnav-btn--priority.e-btn {
        border-color: var(--topnav-accent) !important;
        background: var(--topnav-accent) !important;
        color: #ffffff !important;
        box-shadow: 0 3px 9px rgba(8, 116, 91, .16) !important;
    }

    .header .welrovel-topbar .topnav-btn--priority.e-btn:hover,
    .header .welrovel-topbar .topnav-btn--priority.e-btn:focus {
        border-color: var(--topnav-accent-dark) !important;
        background: var(--topnav-accent-dark) !important;
        color: #ffffff !important;
    }

    .header .welrovel-topbar .topnav-btn--priority.e-btn.is-active {
        border-color: var(--topnav-accent-dark) !important;
        background: var(--topnav-accent-dark) !important;
        color: #ffffff !important;
        box-shadow: inset 0 -3px 0 #bde4d8, 0 3px 9px rgba(8, 116, 91, .18) !important;
    }

    .topnav-btn--priority .topnav-item-icon,
    .topnav-btn--priority.is-active .topnav-item-icon {
        background: rgba(255, 255, 255, .14);
        color: #ffffff;
    }

    .header .welrovel-topbar .topnav-btn--priority .topnav-badge.e-badge {
        background: #ffffff !important;
        color: var(--topnav-accent-dark) !important;
    }

    .topnav-status {
        display: inline-flex;
        min-height: 34px;
        box-sizing: border-box;
        flex: 0 0 auto;
        align-items: center;
        gap: 6px;
        padding: 5px 9px;
        border: 1px solid #efd5b4;
        border-radius: 9px;
        background: #fff7ed;
        color: #9a5b12;
        font-size: .68rem;
        font-weight: 700;
        line-height: 1;
        white-space: nowrap;
    }

    .topnav-status--icon-only {
        display: grid;
        width: 38px;
        min-width: 38px;
        height: 38px;
        min-height: 38px;
        padding: 0;
        place-items: center;
        border-radius: 10px;
    }

    .topnav-separator {
        width: 1px;
        height: 24px;
        flex: 0 0 1px;
        margin: 0 2px;
        background: var(--topnav-border);
    }

    .header .welrovel-topbar .topnav-update-btn.e-btn {
        border-color: #e0aca6 !important;
        background: #fff2f0 !important;
        color: #a63f36 !important;
        font-weight: 740;
    }

    .header .welrovel-topbar .topnav-update-btn.e-btn:hover,
    .header .welrovel-topbar .topnav-update-btn.e-btn:focus {
        border-color: #c86c62 !important;
        background: #ffe8e4 !important;
        color: #8f3028 !important;
    }

    .topnav-update-btn .topnav-item-icon {
        background: #ffe0dc;
        color: #a63f36;
    }

    .header .welrovel-topbar .topnav-more-btn.e-btn {
        display: inline-flex !important;
        min-width: 82px;
        min-height: 38px;
        align-items: center;
        justify-content: center;
        gap: 6px;
        padding: 5px 10px !important;
        border: 1px solid #d7e3df !important;
        border-radius: 10px !important;
        background: #ffffff !important;
        color: var(--topnav-text) !important;
        box-shadow: none !important;
        font-size: .73rem;
        font-weight: 680;
        text-transform: none;
    }

    .header .welrovel-topbar .topnav-more-btn.e-btn:hover,
    .header .welrovel-topbar .topnav-more-btn.e-btn:focus,
    .header .welrovel-topbar .topnav-more-btn.e-btn.e-active {
        border-color: #bdd6ce !important;
        background: var(--topnav-accent-soft) !important;
        color: var(--topnav-accent-dark) !important;
    }

    .topnav-more-btn .e-btn-icon {
        color: var(--topnav-accent);
        font-size: .72rem;
    }

    .e-dropdown-popup.topnav-more-btn {
        --topnav-accent: #08745b;
        --topnav-accent-dark: #075642;
        --topnav-text: #173d35;
        --topnav-hover: #f2f8f6;
        min-width: 210px;
        overflow: hidden;
        border: 1px solid #d7e3df;
        border-radius: 12px;
        background: #ffffff;
        box-shadow: 0 12px 30px rgba(19, 63, 52, .16);
    }

    .e-dropdown-popup.topnav-more-btn .e-dropdown-menu {
        padding: 5px;
        background: #ffffff;
    }

    .e-dropdown-popup.topnav-more-btn .e-item {
        min-height: 38px;
        margin: 1px 0;
        padding: 7px 10px;
        border-radius: 8px;
        color: var(--topnav-text);
        font-size: .75rem;
    }

    .e-dropdown-popup.topnav-more-btn .e-item:hover,
    .e-dropdown-popup.topnav-more-btn .e-item.e-focused {
        background: var(--topnav-hover);
        color: var(--topnav-accent-dark);
    }

    .e-dropdown-popup.topnav-more-btn .e-menu-icon {
        color: var(--topnav-accent);
        font-size: .72rem;
    }

    .topbar-brand-button:focus-visible,
    .header .welrovel-topbar .topnav-btn.e-btn:focus-visible,
    .header .welrovel-topbar .topnav-more-btn.e-btn:focus-visible {
        outline: 2px solid rgba(8, 116, 91, .72) !important;
        outline-offset: 2px;
    }

    @media (min-width: 1001px) and (max-width: 1439px) {
        .topnav-wide {
            display: none;
        }

        .topnav-compact {
            display: flex;
        }

        .topnav-compact .topnav-btn--compact:not(.topnav-btn--priority) {
            max-width: 218px;
        }

        .topnav-update-btn--compact .topnav-item-label {
            display: none;
        }

        .header .welrovel-topbar .topnav-update-btn--compact.e-btn {
            width: 38px;
            min-width: 38px;
            padding: 5px !important;
        }

        .topnav-update-btn--compact .topnav-item-icon {
            width: 26px;
            height: 26px;
            flex-basis: 26px;
        }
    }

    @media (max-width: 1180px) and (min-width: 1001px) {
        .topbar-brand-button {
            width: 178px;
            min-width: 178px;
            max-width: 178px;
            flex-basis: 178px;
        }

        .topbar-brand-button .navbar-logo {
            max-width: 124px;
            height: 26px;
        }

        .topnav-compact .topnav-btn--compact:not(.topnav-btn--priority) {
            max-width: 174px;
        }

        .topnav-compact .topnav-btn--compact:not(.is-active):not(.topnav-btn--priority) .topnav-item-label {
            display: none;
        }

        .topnav-compact .topnav-btn--compact:not(.is-active):not(.topnav-btn--priority) {
            width: 38px;
            min-width: 38px;
            padding: 5px !important;
        }
    }

    @media (max-width: 1000px) {
        .header .welrovel-topbar.e-appbar {
            padding: 5px 8px;
        }

        .topbar-brand-button {
            width: auto;
            min-width: 0;
            max-width: none;
            flex: 0 1 auto;
            gap: 7px;
            padding: 4px 6px 4px 4px;
        }

        .topbar-brand-menu-icon {
            width: 34px;
            height: 34px;
            flex-basis: 34px;
        }

        .topbar-brand-button .navbar-logo {
            max-width: 126px;
            height: 27px;
        }

        .topnav-wide,
        .topnav-compact {
            display: none;
        }

        .topnav-mobile {
            display: flex;
            margin-left: auto;
        }

        .header .welrovel-topbar .topnav-mobile .topnav-btn.e-btn {
            min-height: 42px;
            padding: 6px 9px !important;
        }
    }

    @media (max-width: 480px) {
        .header .welrovel-topbar.e-appbar {
            gap: 4px;
            padding-inline: 6px;
        }

        .topbar-brand-button {
            gap: 5px;
            padding-right: 4px;
        }

        .topbar-brand-button .navbar-logo {
            max-width: 108px;
            height: 24px;
        }

        .topnav-mobile {
            gap: 3px;
        }

        .topnav-mobile .topnav-status--icon-only {
            width: 40px;
            min-width: 40px;
            height: 40px;
        }

        .topnav-mobile .topnav-btn--priority .topnav-item-label {
            position: absolute;
            width: 1px;
            height: 1px;
            margin: -1px;
            padding: 0;
            overflow: hidden;
            clip: rect(0, 0, 0, 0);
            border: 0;
            white-space: nowrap;
        }
    }

    @media (max-width: 350px) {
        .topbar-brand-button .navbar-logo {
            max-width: 91px;
            height: 21px;
        }
    }

    @supports (zoom: 1) {
        @media (max-width: 1268px) {
            .header {
                zoom: 1 !important;
            }
        }
    }

    @media (prefers-reduced-motion: reduce) {
        .topbar-brand-button,
        .header .welrovel-topbar .topnav-btn.e-btn,
        .topnav-item-icon {
            transition: none;
        }

        .header .route-navigation-progress > span {
            width: 100%;
            animation: none;
            transform: none;
        }

        .windows-update-dialog__icon-ring,
        .windows-update-dialog__progress > span > span {
            animation: none;
        }

        .windows-update-dialog__progress > span {
            transition: none;
        }
    }

    @media (forced-colors: active) {
        .header .welrovel-topbar .topnav-btn.e-btn.is-active,
        .header .welrovel-topbar .topnav-btn--priority.e-btn,
        .topbar-brand-button:focus-visible {
            border: 2px solid CanvasText !important;
        }

        .windows-update-dialog.e-dialog,
        .windows-update-dialog__progress-card,
        .windows-update-dialog__notice,
        .windows-update-dialog__ready-card,
        .windows-update-dialog__manual {
            border: 1px solid CanvasText;
        }

        .windows-update-dialog__icon,
        .windows-update-dialog__ready-icon,
        .windows-update-dialog__steps li.is-complete > span,
        .windows-update-dialog__primary.e-btn {
            background: ButtonFace !important;
            color: ButtonText !important;
        }
    }
""";
    }
}
