/*
 * Routes the /objednavky address to this Blazor component and declares the state its order grid,
 * search box, Czech confirmation texts and comment dialogs work with.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;

namespace tech.pritenix.portal.Components.Pages;

[Route("/objednavky")]
public partial class Page_T09_ObjednavkyPrehled : ProductFunctionsComponent_v2, IDisposable
{
    private const string DismissedInfoPreferenceKey = "welrovel.objednavky.dismissed-info-signature";
    SfGrid<ObjednavkaItem> GRID_List;
    IPage_Objednavky_State _PageState;
    DATA_Page_default_info_State _infoState;
    private SfTextBox? searchBoxRef;
    /// <summary>
    /// Nullable, so it stays null until a source is assigned; a source lets a pending operation be
    /// cancelled through its token.
    /// </summary>
    private CancellationTokenSource? _infoUpdateDebounceCancellation;
    private bool _isRefreshing = false;
    private bool _disposed = false;
    /// <summary>
    /// Czech text saying that a copy of the selected order will be created.
    /// </summary>
    private const string csKopieObjednavky = "Vytvoří se kopie vybrané objednávky.";
    /// <summary>
    /// Asks whether to start editing the order and warns that sending the edited version
    /// invalidates the original order.
    /// </summary>
    private const string csOZ_MODIFIKACE_START = "Chcete zahájit úpravu objednávky? Odesláním upravené verze bude původní objednávka zneplatněna. Pokračovat?";
    private bool _focusSearchRequested;
    private CancellationTokenSource? _filterCts;
    /// <summary>
    /// Each approval flag is paired with a visibility flag for a comment dialog, and all four start
    /// false.
    /// </summary>
    private bool bOBJEDNAVKA_OZ_SCHVALENA;
    private bool IsOZCommentDialogVisible;
    private bool bOBJEDNAVKA_LOGISTIK_SCHVALENA;
    private bool IsLOGISTIKCommentDialogVisible;
}
