/*
 * Builds MainLayout's mobile navigation menu by hand with a RenderTreeBuilder rather than Razor
 * markup. BuildMobileMenuShell is the entry point. It stacks a header, a scrolling body and a
 * footer, and each of these comes from its own method inside a region, so every helper numbers its
 * frames from zero. The body holds the product tree, the information links and, when visible, a
 * documents-and-customers block. The footer summarises the totals in
 * _Page_ObjednavkaPoptavkaNabidka_State and shows company, user, login or logout, and the version.
 * Every link button closes the menu before it awaits navigation.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using PRITENIX.DATA;
using PRITENIX.HUB;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Navigations;

namespace tech.pritenix.portal.Components.Layout;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Added as a bare attribute to each element and written into every raw markup string, so that
    /// the layout's scoped CSS selectors, which require this attribute, also match the elements
    /// built here.
    /// </summary>
    private const string CssScope = "b-nqn5nn99g0";

    /// <summary>
    /// Shown as text in the footer version button and also placed in that button's aria-label.
    /// </summary>
    private const string AppVersionText = "1.1.232";

    /// <summary>
    /// Returns the raw HTML of a section heading. The text is inserted into the markup as is, and
    /// every caller here passes a fixed literal.
    /// </summary>
    private static string SectionChip(string text) =>
        $"<div class=\"mobile-section-chip\" {CssScope}>{text}</div>\n";

    /// <summary>
    /// Built once because it is static. Both footer price sections reuse it whenever their price is
    /// flagged as incomplete.
    /// </summary>
    private static readonly string ZeroPriceWarningMarkup =
        $"<div class=\"lf-info-row lf-warning\" {CssScope}><span {CssScope}>Upozornění:</span>\n" +
        $"<strong {CssScope}>neúplná cena</strong></div>";

    /// <summary>
    /// The outer element uses sequences 0–2. The three parts sit at 3, 5 and 7 with newline markup
    /// at 4 and 6, and each part opens its own region at the number it is given.
    /// </summary>
    private void BuildMobileMenuShell(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-menu-shell");
        builder.AddAttribute(2, CssScope);

        BuildMobileMenuHeader(builder, 3);
        builder.AddMarkupContent(4, "\n");
        BuildMobileMenuScroll(builder, 5);
        builder.AddMarkupContent(6, "\n");
        BuildMobileMenuFooter(builder, 7);

        builder.CloseElement();
    }

    private void BuildMobileMenuHeader(RenderTreeBuilder builder, int sequence)
    {
        // A region gives this method a private sequence scope, so its frames can start again at 0
        // without clashing with the caller's numbers.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-menu-header");
        // An empty handler combined with stopPropagation stops clicks anywhere in the header from
        // bubbling to ancestor elements. Only the brand button and the close button do anything.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
        builder.AddEventStopPropagationAttribute(3, "onclick", true);
        builder.AddAttribute(4, CssScope);

        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "type", "button");
        builder.AddAttribute(7, "class", "mobile-menu-brand");
        builder.AddAttribute(8, "title", "Zavřít menu");
        builder.AddAttribute(9, "aria-label", "Zavřít hlavní menu");
        // The brand button also closes the menu, so tapping the logo area works the same as
        // pressing the close button.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenuFromUi));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12,
            $"<span class=\"mobile-menu-brand__icon\" aria-hidden=\"true\" {CssScope}><i class=\"fas fa-bars\" {CssScope}></i></span>\n");
        builder.AddMarkupContent(13,
            $"<span class=\"mobile-menu-brand__copy\" {CssScope}><img src=\"/images/logo_green.svg\" class=\"mobile-menu-brand__logo\" alt aria-hidden=\"true\" {CssScope}>\n" +
            $"<small {CssScope}>Navigace aplikace</small></span>");
        builder.CloseElement();

        builder.AddMarkupContent(14, "\n");

        // A Syncfusion button that gives a second, labelled close control with the same handler as
        // the brand button.
        builder.OpenComponent<SfButton>(15);
        builder.AddComponentParameter(16, "CssClass", "e-inherit mobile-close-btn");
        builder.AddComponentParameter(17, "IconCss", "e-icons e-close");
        builder.AddComponentParameter(18, "Content", "Zavřít");
        builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseMobileMenuFromUi));
        builder.CloseComponent();

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void BuildMobileMenuScroll(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-menu-scroll");
        builder.AddAttribute(2, CssScope);

        // SEKCE: Zboží – strom
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "mobile-section");
        builder.AddAttribute(5, CssScope);
        builder.AddMarkupContent(6, SectionChip("Zboží"));
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mobile-tree-wrapper");
        builder.AddAttribute(9, CssScope);
        // Single-selection tree that expands a node when it is clicked. The selected and expanded
        // node collections are the same fields the caller passes in, so this tree and any other
        // user of those fields share one selection state.
        builder.OpenComponent<SfTreeView<NavNode>>(10);
        builder.AddComponentParameter(11, "AllowMultiSelection", false);
        builder.AddComponentParameter(12, "FullRowSelect", true);
        builder.AddComponentParameter(13, "ExpandOn", ExpandAction.Click);
        builder.AddComponentParameter(14, "SelectedNodes", _selectedLeft);
        builder.AddComponentParameter(15, "ExpandedNodes", _expandedLeft);
        // The field mapping is supplied as child content through a method group cast to
        // RenderFragment.
        builder.AddAttribute(16, "ChildContent", (RenderFragment)BuildTreeViewFields);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(17, "\n");

        // SEKCE: Informace (odkazy -> navigace)
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "mobile-section");
        builder.AddAttribute(20, CssScope);
        builder.AddMarkupContent(21, SectionChip("Informace"));
        builder.OpenElement(22, "nav");
        builder.AddAttribute(23, "class", "mobile-menu-items");
        builder.AddAttribute(24, CssScope);

        // Which links are visible is decided by GetVisibleTopMenuLinks(true). Repeating sequence
        // 25 for each loop pass is the normal loop pattern, and AddMenuLinkButton wraps each
        // button in its own region.
        if (_globalData?.TopMenuLinks != null)
        {
            foreach (var link in GetVisibleTopMenuLinks(true))
            {
                // Here the CSS string is passed under the SfButton parameter name "CssClass".
                AddMenuLinkButton(builder, 25, "CssClass", link);
            }
        }

        // The update button appears only when _globalData reports that an MSIX update is ready.
        if (_globalData?.MSIX_UpdateReady == true)
        {
            builder.OpenComponent<SfButton>(26);
            builder.AddComponentParameter(27, "CssClass", "e-danger mobile-menu-link");
            builder.AddComponentParameter(28, "Content", "AKTUALIZOVAT");
            // The task from InstallUpdate is discarded, so the click handler returns without
            // awaiting it.
            builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _ = InstallUpdate(); }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        // SEKCE: Doklady a zákazníci
        if (HasVisibleDocumentsAndCustomersSection())
        {
            BuildDocumentsAndCustomersSection(builder, 30);
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Maps NavNode property names onto the tree's fields. NavigateUrl is bound to "Url", so each
    /// node with a Url renders as a link to it, and "Selectable" controls which nodes can be
    /// selected.
    /// </summary>
    private void BuildTreeViewFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TreeViewFieldsSettings<NavNode>>(0);
        builder.AddComponentParameter(1, "Child", "Children");
        builder.AddComponentParameter(2, "HasChildren", "HasChildren");
        builder.AddComponentParameter(3, "Id", "Id");
        builder.AddComponentParameter(4, "DataSource", _treeNodes);
        builder.AddComponentParameter(5, "IconCss", "IconCss");
        builder.AddComponentParameter(6, "Text", "Text");
        builder.AddComponentParameter(7, "Selectable", "Selectable");
        builder.AddComponentParameter(8, "NavigateUrl", "Url");
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a customers button followed by the links whose Url contains "nova-". Both are taken
    /// from LEFT_MENU_LINKS, so a null list leaves only the section heading and the empty nav.
    /// </summary>
    private void BuildDocumentsAndCustomersSection(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-section");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, SectionChip("Doklady a zákazníci"));
        builder.OpenElement(4, "nav");
        builder.AddAttribute(5, "class", "mobile-menu-items");
        builder.AddAttribute(6, CssScope);

        if (_globalData?.LEFT_MENU_LINKS is not null)
        {
            var links = _globalData.LEFT_MENU_LINKS;

            // Only the first link whose Url contains "zakaznici", ignoring case, becomes the
            // customers button. Links with a null Url are skipped instead of throwing.
            var zakaznici = links
                .FirstOrDefault(l => l.Url != null && l.Url.Contains("zakaznici", StringComparison.OrdinalIgnoreCase));

            if (zakaznici is not null)
            {
                // The badge count is read once per render and captured by the child-content lambda
                // below.
                var zakazniciTodo = GetZakazniciTodoBadgeCount();

                builder.OpenComponent<SfButton>(7);
                builder.AddComponentParameter(8, "CssClass", GetLeftStaticButtonCss(zakaznici.Url));
                // The menu is closed first, and only then is navigation to the captured customers
                // Url awaited.
                builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
                {
                    CloseMobileMenuFromUi();
                    await NavigateFromMobileMenuAsync(zakaznici.Url);
                }));
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(0, "Zákazníci\n");
                    // A count of zero or less shows the plain label with no badge. For example, a
                    // count of 3 renders a blinking badge with the text 3 and a tooltip that
                    // includes 3.
                    if (zakazniciTodo > 0)
                    {
                        content.OpenElement(1, "span");
                        content.AddAttribute(2, "class", "left-static-badge blink");
                        content.AddAttribute(3, "title", $"Klidový zákaznický sklad: {zakazniciTodo}");
                        content.AddAttribute(4, CssScope);
                        content.AddContent(5, zakazniciTodo);
                        content.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }

            // Materialised with ToList so that Any and the foreach below enumerate the filtered
            // list only once.
            var documentAndCompanyLinks = links
                .Where(l => l.Url != null && l.Url.Contains("nova-", StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (documentAndCompanyLinks.Any())
            {
                // The separator is drawn only when a customers button precedes the links, so the
                // list never starts with a divider.
                if (zakaznici is not null)
                {
                    builder.AddMarkupContent(11, $"<div class=\"left-static-separator\" {CssScope}></div>");
                }

                foreach (var link in documentAndCompanyLinks)
                {
                    // Here the CSS string is passed under the name "class" rather than "CssClass".
                    AddMenuLinkButton(builder, 12, "class", link);
                }
            }
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Renders one SfButton for a menu item. The CSS value from GetLeftStaticButtonCss is written
    /// under whichever parameter name the caller chooses. The lambda captures this call's link, so
    /// each button navigates to its own Url even when the method is called in a loop.
    /// </summary>
    private void AddMenuLinkButton(RenderTreeBuilder builder, int sequence, string cssParameterName, Item_LeftMenu link)
    {
        builder.OpenRegion(sequence);

        builder.OpenComponent<SfButton>(0);
        builder.AddComponentParameter(1, cssParameterName, GetLeftStaticButtonCss(link.Url));
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
        {
            CloseMobileMenuFromUi();
            await NavigateFromMobileMenuAsync(link.Url);
        }));
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, link.Text)));
        builder.CloseComponent();

        builder.CloseRegion();
    }

    private void BuildMobileMenuFooter(RenderTreeBuilder builder, int sequence)
    {
        // The state is read into a local once, so every check below in this render uses the same
        // object.
        var state = _Page_ObjednavkaPoptavkaNabidka_State;

        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mobile-menu-footer");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "left-footer-panel neselect");
        builder.AddAttribute(5, CssScope);

        // INVOICE / ORDERS / BALANCE
        if (state.NABIDKA_CountNakup > 0)
        {
            // Shown only when the offer has at least one item. The second price row appears only
            // when the offer total differs from the plain total.
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "lf-section");
            builder.AddAttribute(8, CssScope);
            builder.AddMarkupContent(9, $"<div class=\"lf-section-title\" {CssScope}>Komodity (prodej)</div>");
            if (state.NABIDKA_nulova_cena)
            {
                builder.AddMarkupContent(10, ZeroPriceWarningMarkup);
            }

            AddInfoRow(builder, 11, "Cena:", state.NABIDKA_TotalPriceNakup);

            if (state.NABIDKA_TotalPriceNakup != state.NABIDKA_TotalPriceNakup_offer)
            {
                AddInfoRow(builder, 12, "Nabídka:", state.NABIDKA_TotalPriceNakup_offer);
            }
            builder.CloseElement();
        }

        if (state.OBJEDNAVKAPOPTAVKA_Count > 0)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "lf-section");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            // When the offer section is also present, the purchase title gets text-danger.
            // Otherwise the extra class is an empty string, which leaves a trailing space in the
            // class value.
            builder.AddAttribute(17, "class", "lf-section-title " + (state.NABIDKA_CountNakup > 0 ? "text-danger" : ""));
            builder.AddAttribute(18, CssScope);
            builder.AddMarkupContent(19, "\nNákup\n");
            builder.CloseElement();
            if (state.OBJEDNAVKAPOPTAVKA_nulova_cena)
            {
                builder.AddMarkupContent(20, ZeroPriceWarningMarkup);
            }

            AddInfoRow(builder, 21, "Cena:", state.OBJEDNAVKAPOPTAVKA_TotalPrice);

            // A zero discount hides the row. Negative or positive discounts are both shown.
            if (state.OBJEDNAVKAPOPTAVKA_Total_Discount != 0)
            {
                AddInfoRow(builder, 22, "Sleva:", state.OBJEDNAVKAPOPTAVKA_Total_Discount);
            }

            // The demand total is listed only when it differs from the order price.
            if (state.OBJEDNAVKAPOPTAVKA_TotalPrice_demand != state.OBJEDNAVKAPOPTAVKA_TotalPrice)
            {
                AddInfoRow(builder, 23, "Poptávka:", state.OBJEDNAVKAPOPTAVKA_TotalPrice_demand);
            }
            builder.CloseElement();
        }

        if (state.OBJEDNAVKAPOPTAVKA_Count > 0 && state.NABIDKA_CountNakup > 0)
        {
            // The balance is the offer total minus the demand total. For example, 1500.00 minus
            // 1200.50 gives 299.50, and GetBalanceClass then picks the CSS class that matches that
            // value.
            var balance = state.NABIDKA_TotalPriceNakup_offer - state.OBJEDNAVKAPOPTAVKA_TotalPrice_demand;

            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "lf-section");
            builder.AddAttribute(26, CssScope);
            builder.AddMarkupContent(27, $"<div class=\"lf-section-title\" {CssScope}>Bilance</div>\n");
            AddInfoRow(builder, 28, "", balance, GetBalanceClass(balance));
            builder.CloseElement();
        }

        // The divider is always rendered, whether or not any price section came before it.
        builder.AddMarkupContent(29, $"<div class=\"lf-divider\" {CssScope}></div>");

        // COMPANY
        if (_globalData?.MOD_APLIKACE__AppUserMode != AppUserMode.public_user)
        {
            // Any mode other than public_user shows the active company. A null _globalData passes
            // the outer test, but the inner null check then skips the row.
            if (_globalData?.ACTIVE_CompanyItem is not null)
            {
                AddIconRow(builder, 30, "lf-row lf-company", "fas fa-industry lf-icon", _globalData.ACTIVE_CompanyItem.Firma);
            }
        }

        // USER
        if (_globalData?.MOD_APLIKACE__AppUserMode == AppUserMode.basic_user
            || _globalData?.MOD_APLIKACE__AppUserMode == AppUserMode.power_user
            || _globalData?.MOD_APLIKACE__AppUserMode == AppUserMode.admin_user)
        {
            // Basic users are shown by their email. Power and admin users are shown by the
            // power-user name, falling back to the user email when that name is null.
            var userName = _globalData.MOD_APLIKACE__AppUserMode is AppUserMode.basic_user
                ? _globalData.ACTIVE_UserItem?.Email
                : _globalData.ACTIVE_PowerUserItem?.Name ?? _globalData.ACTIVE_UserItem?.Email;

            AddIconRow(builder, 31, "lf-row lf-user", "fas fa-user lf-icon", userName);
        }
        else
        {
            // For every other mode, and when _globalData is null, a fixed muted row for an
            // unsigned user is shown.
            builder.AddMarkupContent(32,
                $"<div class=\"lf-row lf-user lf-muted\" {CssScope}><i class=\"fas fa-user lf-icon\" {CssScope}></i>\n" +
                $"<span class=\"lf-text\" {CssScope}><span class=\"lf-value\" {CssScope}>Nepřihlášený uživatel</span></span></div>");
        }

        // AUTH BUTTON
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "lf-row lf-auth");
        builder.AddAttribute(35, CssScope);
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "lf-auth-inner");
        builder.AddAttribute(38, CssScope);

        // Public users get the login button. Every other case, including a null _globalData, gets
        // the logout button.
        if (_globalData?.MOD_APLIKACE__AppUserMode == AppUserMode.public_user)
        {
            builder.OpenComponent<SfButton>(39);
            builder.AddComponentParameter(40, "CssClass", "e-link e-small lf-link-btn lf-link-btn--login");
            builder.AddComponentParameter(41, "IconCss", "fas fa-sign-in-alt");
            builder.AddComponentParameter(42, "Content", "Přihlásit");
            builder.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoginFromMobileMenuAsync));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SfButton>(44);
            builder.AddComponentParameter(45, "CssClass", "e-link e-small lf-link-btn lf-link-btn--logout");
            builder.AddComponentParameter(46, "IconCss", "fas fa-sign-out-alt");
            builder.AddComponentParameter(47, "Content", "Odhlásit se");
            // Logout runs only after the menu has been closed.
            builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                CloseMobileMenuFromUi();
                Logout();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(49, "\n");

        // VERSION
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "lf-meta");
        builder.AddAttribute(52, CssScope);
        builder.OpenElement(53, "button");
        builder.AddAttribute(54, "type", "button");
        builder.AddAttribute(55, "class", "lf-version lf-version-button");
        builder.AddAttribute(56, "aria-label", "Verze aplikace " + AppVersionText);
        // Stops the tap from bubbling. The handling itself is left to HandleVersionTap.
        builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleVersionTap));
        builder.AddEventStopPropagationAttribute(58, "onclick", true);
        builder.AddAttribute(59, CssScope);
        builder.AddMarkupContent(60, "\nver ");
        builder.AddContent(61, AppVersionText);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a label, then the amount as bold text followed by the currency suffix. The optional
    /// CSS class goes only on the amount, and a null class adds no class attribute.
    /// </summary>
    private static void AddInfoRow(RenderTreeBuilder builder, int sequence, string label, decimal amount, string? amountCss = null)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "lf-info-row");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<span {CssScope}>{label}</span>\n");
        builder.OpenElement(4, "strong");
        if (amountCss is not null)
        {
            builder.AddAttribute(5, "class", amountCss);
        }
        builder.AddAttribute(6, CssScope);
        // Formats with two decimals in Czech culture, which uses space grouping and a decimal
        // comma. For example, 1234.5 becomes 1 234,50, and the following markup appends " Kč".
        builder.AddContent(7, amount.ToString("N2", new CultureInfo("cs-CZ")));
        builder.AddMarkupContent(8, " Kč\n");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Renders an icon followed by a value nested inside two spans. The row and icon classes come
    /// from the caller, so the same helper serves both the company row and the user row.
    /// </summary>
    private static void AddIconRow(RenderTreeBuilder builder, int sequence, string rowCss, string iconCss, string? value)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", rowCss);
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<i class=\"{iconCss}\" {CssScope}></i>\n");
        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "lf-text");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "lf-value");
        builder.AddAttribute(9, CssScope);
        builder.AddContent(10, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }
}
