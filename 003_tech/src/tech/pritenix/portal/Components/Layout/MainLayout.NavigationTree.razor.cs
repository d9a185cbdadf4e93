/*
 * Builds and drives the main layout's left navigation tree from the global list of left-menu
 * links. BuildMenuTrees keeps the links visible to the current user and turns top-level items and
 * their sub-items, linked through "bit" and "parent" URL parameters, into a flat NavNode list. It
 * then indexes parent to children, selects and expands the nodes matching the current URL, and
 * stores a stamp of the link set. Tree event handlers wrap their state changes in
 * _suspendTreeEvents so that events raised by those changes are ignored, and they navigate through
 * GlobalData. Icon and CSS helpers and a to-do badge count that sums per-company counters by user
 * mode complete the file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Navigations;

namespace tech.pritenix.portal.Components.Layout;

public partial class MainLayout : LayoutComponentBase
{
    // ========== MAUI startup injection ==========
    [Inject] MainPage StartupPage { get; set; } = default!;
    [Inject] PRITENIX.Service.ICloudRefreshBackgroundService CloudRefreshBackgroundService { get; set; } = default!;
    // ========== Service Injection ==========
    [Inject] private PRITENIX.Service.ILinkOpener _linkOpener { get; set; } = default!;
    [Inject] private PRITENIX.MSIX.IMSIXService _MSIXService { get; set; } = default!;
    [Inject] private PRITENIX.Service.IDeactivationService _deactivationService { get; set; } = default!;
    [Inject] private IJSRuntime _JSRuntime { get; set; } = default!;
    [Inject] private PRITENIX.DATA.IPage_ObjednavkaPoptavkaNabidka_State _Page_ObjednavkaPoptavkaNabidka_State { get; set; } = default!;
    [Inject] private PRITENIX.Service.ToastService _toastService { get; set; } = default!;
    [Inject] private PRITENIX.DATA.StoreDataService _storeDataService { get; set; } = default!;
    [Inject] private PRITENIX.DATA.GlobalData _globalData { get; set; } = default!;

    [Inject] private Microsoft.AspNetCore.Components.NavigationManager _navigationManager { get; set; } = default!;
    [Inject] private PRITENIX.Service.FileViewerService FileViewer { get; set; } = default!;
    // ========== Local State ==========
    string confirmationMessage = string.Empty;
    private readonly object _toastSync = new();
    private readonly List<PendingToast> _pendingToasts = [];
    /// <summary>
    /// Keys are compared ordinally, so texts that differ only in letter case count as different
    /// entries.
    /// </summary>
    private readonly Dictionary<string, DateTimeOffset> _recentToasts = new(StringComparer.Ordinal);
    private readonly System.Threading.CancellationTokenSource _toastPumpCancellation = new();

    private static readonly TimeSpan InfoToastMaxAge = TimeSpan.FromSeconds(10);
    private static readonly TimeSpan InfoToastDuplicateWindow = TimeSpan.FromSeconds(8);
    private static readonly TimeSpan ImportantToastDuplicateWindow = TimeSpan.FromSeconds(3);
    private static readonly TimeSpan DeveloperMenuTapWindow = TimeSpan.FromSeconds(5);

    // ========== Tree menu state ==========
    public class NavNode
    {
        public string Id { get; set; } = "";
        public string? ParentId { get; set; }
        public string Text { get; set; } = "";
        public bool HasChildren { get; set; }
        public string? NavNode_Url { get; set; }
        public string? PathLower { get; set; }   // for matching current URL
        public string? CatLower { get; set; }    // optional category (e.g., "import")
        public short? Bit { get; set; }                  // BitMask identifier from UrlParams
        public short? ParentBit { get; set; }            // parent BitMask identifier for children
        
    }

    /// <summary>
    /// Replaced as a whole by BuildMenuTrees; children point to their parent only through ParentId,
    /// so _childrenByParent must be rebuilt whenever this list changes.
    /// </summary>
    List<NavNode> _treeNodes = new();          // flat list with ParentId

    // O(1) children lookup
    private Dictionary<string, List<string>> _childrenByParent = new();

    /// <summary>
    /// Appends UrlParams as a query string, e.g. Url "/x" with bit=3 and parent=1 gives
    /// "/x?bit=3&amp;parent=1"; with no parameters the Url is returned unchanged.
    /// </summary>
    private string GetUrl(Item_LeftMenu item)
    {
        if (item.UrlParams is { Count: > 0 })
        {
            return QueryHelpers.AddQueryString(item.Url, item.UrlParams.ToDictionary(kv => kv.Key, kv => kv.Value!));
        }
        return item.Url;

    }
	
    private DateTime _lastNav = DateTime.MinValue;

    /// <summary>
    /// Flattens each visible link's text, URL, bit and parent into one string joined by "###", e.g.
    /// "A||/a||bit:1||p:", so a changed menu shows up as a different stamp. Returns "" when the
    /// list is null.
    /// </summary>
    private string ComputeLeftLinksStamp()
    {
        if (_globalData?.LEFT_MENU_LINKS is null) return "";

        var flat = _globalData.LEFT_MENU_LINKS
            .Where(l => _globalData.IsVisibleForThisUser(l.TargetAudience))
            .Select(l => {
                // Side effect: a null UrlParams is replaced by an empty dictionary on the shared
                // link object itself.
                l.UrlParams ??= new();
                l.UrlParams.TryGetValue("bit", out var mb);
                l.UrlParams.TryGetValue("parent", out var pb);
                return $"{l.Text}||{l.Url}||bit:{mb}||p:{pb}";
            });

        return string.Join("###", flat);
    }

    private void BuildMenuTrees()
    {
        var nodes = new List<NavNode>();

        if (_globalData?.LEFT_MENU_LINKS is not null)
        {
            var items = _globalData.LEFT_MENU_LINKS
                .Where(l => _globalData.IsVisibleForThisUser(l.TargetAudience))
                .ToList();

            // Build from main MenuOnHome items (Parent=null). HasChildren is true if any child depends on its BitMask.
            foreach (var main in items.Where(l => !IsSubItem(l) && !IsLowerSectionItem(l)))
            {
                // A link with no bit becomes bit 0, so every such main item gets Id "b_0" and
                // collects the children whose parent is 0.
                var mainBit = GetBit(main) ?? (short)0;
                // A sub-item is shown only under the main item whose bit equals its parent value;
                // if no main item has that bit, the sub-item is left out of the tree.
                var children = items.Where(s => IsSubItem(s) && GetParentBit(s) == mainBit).ToList();
                var hasChildren = children.Any();

                // The URL is resolved against BaseUri and reduced to its path, without a trailing
                // slash and in lower case, e.g. "Akce/" becomes "/akce". This is the form
                // UpdateTreeSelections compares against. An absolute URL keeps its own path.
                var mainPathUri = new Uri(new Uri(_navigationManager.BaseUri), main.Url);
                var mainPath = mainPathUri.AbsolutePath.TrimEnd('/').ToLowerInvariant();

                // Ids come from bits alone, so a main item and a sub-item with the same bit get
                // the same Id.
                var mainId = $"b_{mainBit}";
                nodes.Add(new NavNode
                {
                    Id = mainId,
                    Text = main.Text,
                    HasChildren = hasChildren,
                    NavNode_Url = GetUrl(main),
                    PathLower = mainPath,
                    Bit = mainBit,
                    ParentBit = null
                });

                foreach (var s in children)
                {
                    var subBit = GetBit(s) ?? (short)0;
                    var subPathUri = new Uri(new Uri(_navigationManager.BaseUri), s.Url);
                    var subPath = subPathUri.AbsolutePath.TrimEnd('/').ToLowerInvariant();

                    var subId = $"b_{subBit}";
                    nodes.Add(new NavNode
                    {
                        Id = subId,
                        ParentId = mainId,
                        Text = s.Text,
                        HasChildren = false,
                        NavNode_Url = GetUrl(s),
                        PathLower = subPath,
                        Bit = subBit,
                        ParentBit = mainBit
                    });
                }
            }
        }

        // The new list must be in place before indexing and selection, because both read
        // _treeNodes.
        _treeNodes = nodes;

        // Build parent→children index after building nodes
        IndexTree();

        UpdateTreeSelections();
        // The stamp is taken after the rebuild, so it describes the menu that is now shown.
        _lastLinksStamp = ComputeLeftLinksStamp();
    }

    /// <summary>
    /// Groups non-root nodes by ParentId into lists of child Ids; root nodes get no entry as
    /// children.
    /// </summary>
    private void IndexTree()
    {
        _childrenByParent = _treeNodes
            .Where(n => !string.IsNullOrEmpty(n.ParentId))
            .GroupBy(n => n.ParentId!)
            .ToDictionary(g => g.Key, g => g.Select(x => x.Id).ToList());
    }

    /// <summary>
    /// Iterative depth-first walk over _childrenByParent. set.Add stops any node from being pushed
    /// twice, so a loop in the index still ends. The starting Id is removed in case it was reached
    /// again. A leaf or an unknown Id gives an empty set.
    /// </summary>
    private HashSet<string> GetDescendants(string id)
    {
        var set = new HashSet<string>();
        var stack = new Stack<string>();
        stack.Push(id);
        while (stack.Count > 0)
        {
            var cur = stack.Pop();
            if (_childrenByParent.TryGetValue(cur, out var kids))
            {
                foreach (var k in kids)
                    if (set.Add(k)) stack.Push(k);
            }
        }
        set.Remove(id);
        return set;
    }

    /// <summary>
    /// Follows ParentId upward with a linear search per step and reverses the result, so the root
    /// comes first, e.g. sub b_5 under b_1 gives ["b_1","b_5"]. An unknown Id gives an empty list.
    /// </summary>
    private IEnumerable<string> GetAncestorsAndSelf(string id)
    {
        var ancestors = new List<string>();
        var cur = _treeNodes.FirstOrDefault(n => n.Id == id);
        while (cur is not null)
        {
            ancestors.Add(cur.Id);
            if (string.IsNullOrEmpty(cur.ParentId)) break;
            cur = _treeNodes.FirstOrDefault(n => n.Id == cur.ParentId);
        }
        ancestors.Reverse();
        return ancestors;
    }

    /// <summary>
    /// Derives the highlighted and expanded Ids from the current URL; at most one node ends up
    /// selected and at most one expanded.
    /// </summary>
    private void UpdateTreeSelections()
    {
        var selectedIds = new List<string>();
        var expanded = new List<string>();

        var navUri = new Uri(_navigationManager.Uri);
        var curPath = navUri.AbsolutePath.TrimEnd('/').ToLowerInvariant();
        var curParams = QueryHelpers.ParseQuery(navUri.Query);

        short? curBit = null;
        // A missing, non-numeric or out-of-range "bit" leaves curBit null, so only the fallback
        // below can match.
        if (curParams.TryGetValue("bit", out var bitValStr) && short.TryParse(bitValStr.ToString(), out var bitVal))
        {
            curBit = bitVal;
        }

        // The exact match needs both path and bit, e.g. "/akce?bit=5" picks a childless node with
        // PathLower "/akce" and Bit 5. Childless top-level nodes qualify here too.
        var best = _treeNodes.FirstOrDefault(n => !n.HasChildren && n.PathLower == curPath && n.Bit.HasValue && curBit.HasValue && n.Bit.Value == curBit.Value);

        if (best is not null)
        {
            selectedIds.Add(best.Id);

            // expand parent for highlighting only
            if (!string.IsNullOrEmpty(best.ParentId))
            {
                expanded.Add(best.ParentId!);
            }
        }
        else
        {
            // No match with BitMask. Select the parent if it matches close enough
            var bestParentMatch = _treeNodes.FirstOrDefault(n => n.ParentId == null && n.PathLower == curPath && (!curBit.HasValue || (n.Bit.HasValue && n.Bit.Value == curBit.Value)));
            if (bestParentMatch != null)
            {
                selectedIds.Add(bestParentMatch.Id);
                if (bestParentMatch.HasChildren) expanded.Add(bestParentMatch.Id);
            }
        }

        _selectedLeft = selectedIds.ToArray();
        _expandedLeft = expanded.Distinct().ToArray();
    }



    // ========== Tree events ==========
    private void Left_NodeExpanding(NodeExpandEventArgs args)
    {
        // Only user clicks count, and not while a handler is already changing tree state.
        // Expanding replaces the expanded set with this single node, so opening one parent
        // collapses the others.
        if (_suspendTreeEvents) return;
        if (!args.IsInteracted) return;
        var id = args.NodeData?.Id?.ToString();
        if (string.IsNullOrWhiteSpace(id)) return;

        // The flag is set while the bound array changes so that events raised by that change
        // return early.
        _suspendTreeEvents = true;
        try
        {
            _expandedLeft = new[] { id };
        }
        finally
        {
            _suspendTreeEvents = false;
        }
    }

    private void Left_NodeCollapsing(NodeExpandEventArgs args)
    {
        if (_suspendTreeEvents) return;
        if (!args.IsInteracted) return;
        // Collapsing a parent by the user is cancelled, so it closes only when another parent is
        // expanded.
        if (args.NodeData?.HasChildren == true) args.Cancel = true; // keep parent open
    }
	
    private Task Left_NodeSelected(NodeSelectEventArgs args)
    {
        return HandleLeftNodeSelectedAsync(args, closeMobileMenu: false);
    }

    /// <summary>
    /// The mobile tree uses the same logic but routes navigation through
    /// NavigateFromMobileMenuAsync, which also handles closing the mobile menu.
    /// </summary>
    private Task MobileLeft_NodeSelected(NodeSelectEventArgs args)
    {
        return HandleLeftNodeSelectedAsync(args, closeMobileMenu: true);
    }

    /// <summary>
    /// Updates selection and expansion first, then navigates. A sub-item keeps its parent open; a
    /// top-level node opens itself if it has children and otherwise collapses all.
    /// </summary>
    private async Task HandleLeftNodeSelectedAsync(NodeSelectEventArgs args, bool closeMobileMenu)
    {
        if (_suspendTreeEvents) return;
        if (!args.IsInteracted) return;

        var id = args.NodeData?.Id?.ToString();
        if (string.IsNullOrWhiteSpace(id))
        {
            return;
        }

        var node = _treeNodes.FirstOrDefault(x => x.Id == id);
        if (node is null)
        {
            return;
        }

        _suspendTreeEvents = true;
        try
        {
            _selectedLeft = new[] { id };

            if (!string.IsNullOrEmpty(node.ParentId))
            {
                _expandedLeft = new[] { node.ParentId! };
            }
            else
            {
                _expandedLeft = node.HasChildren ? new[] { node.Id } : Array.Empty<string>();
            }
        }
        finally
        {
            _suspendTreeEvents = false;
        }

        // A node without a URL only changes the highlight.
        if (string.IsNullOrWhiteSpace(node.NavNode_Url)) return;

        if (closeMobileMenu)
        {
            await NavigateFromMobileMenuAsync(node.NavNode_Url);
            return;
        }

        // On desktop, navigation is skipped when the target is already the current page.
        NavigateIfChanged(node.NavNode_Url);
    }

    /// <summary>
    /// Compares "/" plus the base-relative path, including the query, with the target, ignoring
    /// case; e.g. current page "objednavka/" equals "/objednavka/", so no navigation happens.
    /// </summary>
    private void NavigateIfChanged(string url)
    {
        if (string.Equals("/" + _navigationManager.ToBaseRelativePath(_navigationManager.Uri),
                            url,
                            StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        _globalData.NavigateToUrl(url);
    }


    // ========== BitMask Helpers ==========
    private static short? GetBit(Item_LeftMenu l)
    {
        // The "bit" URL parameter wins. Otherwise the index of the first true flag in
        // BitMaskUnlimited is used, e.g. [false,false,true] gives 2. Null when neither yields a
        // value.
        if (l.UrlParams is not null && 
            l.UrlParams.TryGetValue("bit", out var val) && 
            short.TryParse(val, out var bit))
        {
            return bit;
        }

        if (l.BitMaskUnlimited != null)
        {
            for (int i = 0; i < l.BitMaskUnlimited.Length; i++)
            {
                if (l.BitMaskUnlimited[i])
                {
                    return (short)i;
                }
            }
        }
        return null;
    }
    private static short? GetParentBit(Item_LeftMenu l)
    {
        // Reads only the "parent" parameter; a missing or unparsable value returns null, which
        // makes the item top-level.
        if (l.UrlParams is not null && 
            l.UrlParams.TryGetValue("parent", out var val) && 
            short.TryParse(val, out var bit))
        {
            return bit;
        }
        return null;
    }
    private static bool IsSubItem(Item_LeftMenu l) => GetParentBit(l) is not null;

    /// <summary>
    /// External URLs go to the link opener and internal ones to GlobalData navigation. Any
    /// exception is sent to Sentry and shown as a toast instead of being rethrown to the caller.
    /// </summary>
    private async Task OnNodeLinkClick(NavNode n)
    {
        if (string.IsNullOrWhiteSpace(n.NavNode_Url)) return;
        
        try
        {
            if (IsExternalUrl(n.NavNode_Url))
            {
                await _linkOpener.OpenAsync(n.NavNode_Url);
            }
            else
            {
                _globalData.NavigateToUrl(n.NavNode_Url);
            }
        }catch (Exception ex)
        {
            Sentry.SentrySdk.CaptureException(ex);
            ShowToast("Chyba", "Nelze otevřít odkaz: " + ex.Message);
        }
    }

    /// <summary>
    /// An unknown Id or a node without a URL does nothing. Unlike NavigateIfChanged, this does not
    /// check whether the page is already current.
    /// </summary>
    private void NavigateFromNodeIdIfHasUrl(string id)
    {
        var node = _treeNodes.FirstOrDefault(x => x.Id == id);
        if (node is null || string.IsNullOrWhiteSpace(node.NavNode_Url)) return;
        _globalData.NavigateToUrl(node.NavNode_Url);
    }



    private string GetLeftStaticButtonCss(string url)
    {
        // The query is cut off and the URL counts as active when the path ends with it, ignoring
        // case, e.g. ".../Poweruser/" matches "poweruser/".
        var isActive = _navigationManager.Uri.Split('?')[0].EndsWith(url, StringComparison.OrdinalIgnoreCase);
        return "e-inherit ralign left-static-btn" + (isActive ? " is-active" : "");
    }

    private static string GetNavigationIconCss(string url)
    {
        // Exact matches are checked before substrings, so the order decides the icon; e.g.
        // "zalvovikgold/" gets the star, while another URL containing "gold" gets the award.
        if (string.IsNullOrWhiteSpace(url)) return "fas fa-compass";
        if (string.Equals(url, "poweruser/", StringComparison.OrdinalIgnoreCase)) return "fas fa-users";
        if (string.Equals(url, "/aktualne", StringComparison.OrdinalIgnoreCase)) return "fas fa-newspaper";
        if (string.Equals(url, "/objednavky/", StringComparison.OrdinalIgnoreCase)) return "fas fa-file-alt";
        if (string.Equals(url, "/poptavky/", StringComparison.OrdinalIgnoreCase)) return "fas fa-clipboard-list";
        if (string.Equals(url, "/faktury/", StringComparison.OrdinalIgnoreCase)) return "fas fa-file-invoice-dollar";
        if (string.Equals(url, "company-info/", StringComparison.OrdinalIgnoreCase)) return "fas fa-address-card";
        if (string.Equals(url, "zalvovik-chat/", StringComparison.OrdinalIgnoreCase)) return "fas fa-comments";
        if (string.Equals(url, "ai-poradna/", StringComparison.OrdinalIgnoreCase)) return "fas fa-robot";
        if (string.Equals(url, "https://www.vendor-site.example", StringComparison.OrdinalIgnoreCase)) return "fas fa-globe";
        if (string.Equals(url, "/objednavka/", StringComparison.OrdinalIgnoreCase)) return "fas fa-shopping-basket";
        if (string.Equals(url, "zalvovikgold/", StringComparison.OrdinalIgnoreCase)) return "fas fa-star";
        if (string.Equals(url, "akce/", StringComparison.OrdinalIgnoreCase)) return "fas fa-tags";
        if (string.Equals(url, "admin/", StringComparison.OrdinalIgnoreCase)) return "fas fa-user-shield";
        if (string.Equals(url, "devel/", StringComparison.OrdinalIgnoreCase)) return "fas fa-flask";

        // Substring tests run in order, so a URL containing both "web" and "gold" gets the globe.
        var loweredUrl = url.ToLowerInvariant();
        if (loweredUrl.Contains("novink")) return "fas fa-newspaper";
        if (loweredUrl.Contains("doporuc")) return "fas fa-thumbs-up";
        if (loweredUrl.Contains("web")) return "fas fa-globe";
        if (loweredUrl.Contains("gold")) return "fas fa-award";

        return "fas fa-compass";
    }

    /// <summary>
    /// These exact URLs never become main tree nodes. A variant such as "/poweruser/" does not
    /// match and is treated as an ordinary item.
    /// </summary>
    static bool IsLowerSectionItem(Item_LeftMenu l)
        => string.Equals(l.Url, "poweruser/", StringComparison.OrdinalIgnoreCase)
           || string.Equals(l.Url, "/objednavky/", StringComparison.OrdinalIgnoreCase)
           || string.Equals(l.Url, "/poptavky/", StringComparison.OrdinalIgnoreCase)
           || string.Equals(l.Url, "/faktury/", StringComparison.OrdinalIgnoreCase)
           || string.Equals(l.Url, "company-info/", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Returns 0 for a missing or empty company list and for an unknown or null user mode.
    /// Otherwise it sums per-company counters chosen by mode.
    /// </summary>
    private int GetZakazniciTodoBadgeCount()
    {
        var companies = _globalData?.COMPANIES_LIST;
        if (companies == null || companies.Count == 0)
        {
            return 0;
        }

        return _globalData?.MOD_APLIKACE__AppUserMode switch
        {
            PRITENIX.HUB.AppUserMode.power_user => companies.Sum(GetActualPowerUserTodoForCompany),
            PRITENIX.HUB.AppUserMode.admin_user => companies.Sum(GetAdminTodoForCompany),
            PRITENIX.HUB.AppUserMode.public_user or PRITENIX.HUB.AppUserMode.basic_user => companies.Sum(c => c?.OUTPUT_POHODA_POP_ZAKAZNIK_TODO ?? 0),
            _ => 0
        };
    }

    /// <summary>
    /// Adds the counters of every role flag the active power user holds, so a user who is both OZ
    /// and Logistik_A gets all three counters summed. Returns 0 without an active power user.
    /// </summary>
    private int GetActualPowerUserTodoForCompany(PRITENIX.DATA.CompanyItem? c)
    {
        if (c == null)
        {
            return 0;
        }

        var pu = _globalData?.ACTIVE_PowerUserItem;
        if (pu == null)
        {
            return 0;
        }

        var count = 0;

        if (pu.IsOZ)
        {
            count += c.OBJ_OZ_TODO;
            count += c.OUTPUT_POHODA_POP_OZ_TODO;
        }

        if (pu.IsLogistik_A)
        {
            count += c.OUTPUT_POHODA_OBJ_LOGA_TODO;
        }

        if (pu.IsLogistik_B)
        {
            count += c.OUTPUT_POHODA_OBJ_LOGB_TODO;
        }

        if (pu.IsLogistik_C)
        {
            count += c.OUTPUT_POHODA_OBJ_LOGC_TODO;
        }

        return count;
    }

    /// <summary>
    /// An admin sees all six to-do counters of a company added together.
    /// </summary>
    private static int GetAdminTodoForCompany(PRITENIX.DATA.CompanyItem? c)
    {
        if (c == null)
        {
            return 0;
        }

        return c.OBJ_OZ_TODO +
               c.OUTPUT_POHODA_OBJ_LOGA_TODO +
               c.OUTPUT_POHODA_OBJ_LOGB_TODO +
               c.OUTPUT_POHODA_OBJ_LOGC_TODO +
               c.OUTPUT_POHODA_POP_OZ_TODO +
               c.OUTPUT_POHODA_POP_ZAKAZNIK_TODO;
    }
}
