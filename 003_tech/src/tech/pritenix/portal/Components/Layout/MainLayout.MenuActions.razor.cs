using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.SplitButtons;

namespace tech.pritenix.portal.Components.Layout;

/// <summary>Členy, které volá vykreslení v MainLayout.RenderTree/.MobileMenu a žádný jiný díl je nedefinuje.</summary>
public partial class MainLayout
{
    private readonly HashSet<string> _toggled_Nodes = new();

    private void OpenMobileMenu() => _mobileMenuOpen = true;
    private Task LoginAsync() => LoginWrapper();
    private void Logout() => OpenConfirmationDialog(LogoutWrapper, "Skutečně se chcete odhlásit z aplikace WELROVEL?");

    private bool IsActiveTopMenuLink(string url) => IsActiveUrl(url);
    private static string GetTopMenuLinkRenderIdentity(string url) => $"top-{url}";
    /// <summary>
    /// Unlike the render identity, this string changes whenever the active state or the badge text
    /// changes. Example: url "chat/", active, badge "3" gives "top-chat/-True-3".
    /// </summary>
    private string GetTopMenuLinkStateIdentity(string url) => $"top-{url}-{IsActiveUrl(url)}-{GetTopMenuBadgeText(url)}";
    private string GetTopMenuButtonCssClass(string url) => GetTopNavigationButtonCss(url);
    private static string GetTopMenuMobileCaption(Item_LeftMenu link) => link.Label;
    private Task OpenTopMenuLink(Item_LeftMenu link) => OpenMenuLinkAsync(link);

    private Task OpenCompactTopMenuOverflowLink(MenuEventArgs args)
    {
        // A null args or a null Item compares unequal to every id, so nothing opens. The link is
        // looked up in the list that is visible now, so an entry hidden since the drop-down opened
        // is not opened.
        var link = GetVisibleTopMenuLinks().FirstOrDefault(l => $"top-compact-{l.Thumb}" == args?.Item?.Id);
        return link is null ? Task.CompletedTask : OpenMenuLinkAsync(link);
    }

    private bool IsCustomersLink(Item_LeftMenu link)
        => string.Equals(link.Url, "poweruser/", StringComparison.OrdinalIgnoreCase) && _globalData.IsVisibleForThisUser(link.TargetAudience);

    private bool IsNavigableCommandLink(Item_LeftMenu link)
        => IsLowerSectionItem(link) && !IsCustomersLink(link) && _globalData.IsVisibleForThisUser(link.TargetAudience);

    private Task OpenLinkFromLeftMenu(Item_LeftMenu link) => OpenMenuLinkAsync(link);

    private Task OpenZakazniciFromLeftMenu()
        => _globalData.LEFT_MENU_LINKS.FirstOrDefault(IsCustomersLink) is { } link ? OpenMenuLinkAsync(link) : Task.CompletedTask;

    private Task NavigateToCustomersFromAppBar() => OpenZakazniciFromLeftMenu();

    private Task NavigateToCustomersFromMobileMenu()
        => _globalData.LEFT_MENU_LINKS.FirstOrDefault(IsCustomersLink) is { } link ? OpenMenuLinkAsync(link, closeMobileMenu: true) : CloseMobileMenu();

    private Task ConfirmDataUpdateRestart() => _globalData.MSIX_RestartAppAsync();

    /// <summary>
    /// When there is no current Application, nothing happens.
    /// </summary>
    private void CloseApplicationAfterUpdateReady() => Application.Current?.Quit();
}
