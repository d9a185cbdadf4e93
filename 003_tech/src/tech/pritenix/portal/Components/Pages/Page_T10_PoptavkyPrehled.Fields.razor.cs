/*
 * Holds the state of a Blazor page component routed at /poptavky, split across partial class
 * files: Syncfusion grid and text box references, page and info state objects, cancellation
 * sources, a counter, flags and fixed Czech prompt strings.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using PRITENIX.DATA;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Notifications;
using System.Text.Json;
using System.Collections.Concurrent;

namespace tech.pritenix.portal.Components.Pages
{
    [Route("/poptavky")]
    public partial class Page_T10_PoptavkyPrehled : ProductFunctionsComponent_v2, IDisposable
    {
        private SfGrid<PoptavkaItem>? GRID_ListPoptavka;
        /// <summary>
        /// Set to null! only to silence nullable warnings, so both state objects hold null until
        /// assigned and must not be read before then.
        /// </summary>
        private IPage_Poptavky_State _PageState = null!;
        private DATA_Page_default_info_State _infoState = null!;
        private CancellationTokenSource? _searchCts;
        private CancellationTokenSource? _infoUpdateDebounceCancellation;
        private SfTextBox? searchBoxRef;
        private int _searchSeq = 0;
        private const string DismissedInfoPreferenceKey = "welrovel.poptavky.dismissed-info-signature";
        private const int WasmChunkSize = 400;

        /// <summary>
        /// Czech confirmation prompts for copying the selected request, starting an edit that voids
        /// the original once sent, rejecting an offer, and approving it as a binding order.
        /// </summary>
        private const string csKopiePoptavky = "Vytvoří se kopie vybrané poptávky.";
        private const string csOZ_MODIFIKACE_POPTAVKA_START = "Chcete zahájit úpravu poptávky? Odesláním upravené verze bude původní poptávka zneplatněna. Pokračovat?";
        private const string csOdmitnutinabidky = "Opravdu si přejete tuto nabídku odmítnout?";
        private const string csCUSTOMER_OdmitnutiNabidky = "Opravdu si přejete nabídku odmítnout?";
        private const string csCUSTOMER_PrijetiNabidky = "Chcete nabídku schválit a závazně objednat zboží?";

        private bool _isRefreshing = false;
        private bool _disposed = false;
        private bool bPOPTAVKA_OZ_SCHVALENA = false;

        private bool IsOZCommentDialogVisible = false;
        private bool _focusSearchRequested = false;
    }
}
