using System;
using System.Collections;
using System.Collections.Generic;
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.Service;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Grids;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace tech.pritenix.portal.Components.Pages;

public partial class Page_T02_PowerUser : ProductFunctionsComponent, IDisposable
{
    // === Services ===
   
    [Inject] private SignalRService _signalRService { get; set; } = default!;
    [Inject] private ToastService _toastService { get; set; } = default!;
    [Inject] private GlobalData _globalData { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;

    private bool IsLoading { get; set; } = true;
    private string InternalNoteText { get; set; } = string.Empty;
    private string _initialInternalNoteText = string.Empty;
    private string _bp = "Large";
    private string _gridKey = "bp_Desktop";

    private IEnumerable<object> GetPoptavkaLines(PoptavkaItem item) =>
        GetObjectLines(item, "Polozky", "Items", "Lines", "Radky");

    private async Task OpenObjednavkaCommentDialogAsync(ObjednavkaItem item)
    {
    }

    private async Task OpenPoptavkaCommentDialogAsync(PoptavkaItem item)
    {
    }

    private void CloseDocumentCommentDialog()
    {
    }

    private async Task SendDocumentCommentAsync()
    {
    }

    private async Task ApproveObjednavkaAsync(ObjednavkaItem item)
    {
    }

    private async Task RejectObjednavkaAsync(ObjednavkaItem item)
    {
    }

    private async Task ApprovePoptavkaAsync(PoptavkaItem item)
    {
    }

    private async Task RejectPoptavkaAsync(PoptavkaItem item)
    {
    }

    // === Kontextové akce v gridu ===
    private async Task QueueOpenObjednavkaInTargetPageAsync(CompanyItem company, ObjednavkaItem item)
    {
        await QueueSwitchAsync(company, "/objednavky/");
    }

    private async Task QueueOpenPoptavkaInTargetPageAsync(CompanyItem company, PoptavkaItem item)
    {
        await QueueSwitchAsync(company, "/poptavky/");
    }

    private bool CanUseDocumentChat
    {
        get
        {
            // A null _globalData gives a null mode, which matches neither pattern, so chat stays
            // off. Only super_user and developer get true.
            if (_globalData?.MOD_APLIKACE__AppUserMode is
                AppUserMode.super_user or AppUserMode.developer)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// The action column is widened when the chat button is shown next to the other actions.
    /// </summary>
    private string DocumentActionColumnWidth => CanUseDocumentChat ? "96" : "68";

    private static string GetCompanyGridKey(CompanyItem company)
    {
        // A blank or whitespace-only COMPANY_KEY falls back to the customer id as text, so each
        // company still gets a grid key.
        if (string.IsNullOrWhiteSpace(company.COMPANY_KEY))
        {
            return $"{company.POHODA_CUSTOMER_ID}";
        }

        return company.COMPANY_KEY;
    }

    private async Task OnObjednavkaRecordClick(CompanyItem company, RecordClickEventArgs<ObjednavkaItem> args)
    {
    }

    private async Task OnPoptavkaRecordClick(CompanyItem company, RecordClickEventArgs<PoptavkaItem> args)
    {
    }




    // === Ikona/stav pro objednávku (+ barvy) ===
    private ObjednavkaStateView GetObjednavkaStateView(ObjednavkaItem item)
    {
        // A null item gets the same unknown view as an unsupported state instead of throwing.
        if (item == null)
            return new ObjednavkaStateView("state-neznamy", "far fa-question-circle", "Neznámý");

        // Processing is checked before roles: it gets no icon and the spinner flag set, and no
        // role can change this.
        if (item.StavObjednavky_GLOBAL == StavObjednavky_GLOBAL.processing)
            return new ObjednavkaStateView("state-processing", string.Empty, "Zpracovává se", true);

        var currentUser = GetCurrentPowerUser();

        // With no current power user both role flags are false, so the waiting states show as
        // without a statement.
        bool isOZ = currentUser?.IsOZ ?? false;
        // Any one of the three logistics roles is enough to count as the logistics approver.
        bool isLA = currentUser?.IsLogistik_A == true
                 || currentUser?.IsLogistik_B == true
                 || currentUser?.IsLogistik_C == true;

        // The two flags above change the result only in this branch. In the other branch both
        // waiting states always map to the hourglass view.
        bool isClient = _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.super_user
                     || _globalData.MOD_APLIKACE__AppUserMode == AppUserMode.developer;

        // A waiting state reads as awaiting statement only when the user holds the role for that
        // step. For example, a user with IsLogistik_B sees the logistics-waiting order as awaiting
        // statement but the OZ-waiting order as without a statement.
        if (isClient)
        {
            // Varianta pro klienta
            return item.StavObjednavky_GLOBAL switch
            {
                StavObjednavky_GLOBAL.nepodporovany =>
                    new ObjednavkaStateView("state-neznamy", "far fa-question-circle", "Neznámý"),

                StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ =>
                    isOZ ? new ObjednavkaStateView("state-kvyjadreni", "far fa-edit", "K vyjádření")
                         : new ObjednavkaStateView("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

                StavObjednavky_GLOBAL.OZ_Odmitnuta =>
                    new ObjednavkaStateView("state-odmitnuto", "far fa-thumbs-down", "Odmítnuto"),

                StavObjednavky_GLOBAL.OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA =>
                    isLA ? new ObjednavkaStateView("state-kvyjadreni", "far fa-edit", "K vyjádření")
                         : new ObjednavkaStateView("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

                StavObjednavky_GLOBAL.LOGISTIK_Odmitnuta =>
                    new ObjednavkaStateView("state-odmitnuto", "far fa-times-circle", "Odmítnuto"),

                StavObjednavky_GLOBAL.LOGISTIK_Potrzena =>
                    new ObjednavkaStateView("state-objednano", "far fa-check-circle", "Potvrzeno"),

                StavObjednavky_GLOBAL.POHODA_Pripraveno =>
                    new ObjednavkaStateView("state-objednano", "far fa-check-circle", "Připraveno"),

                StavObjednavky_GLOBAL.POHODA_Odeslano =>
                    new ObjednavkaStateView("state-odeslano", "far fa-paper-plane", "Odesláno"),

                _ =>
                    new ObjednavkaStateView("state-neznamy", "far fa-question-circle", "Neznámý")
            };
        }

        // Ostatní uživatelé
        return item.StavObjednavky_GLOBAL switch
        {
            StavObjednavky_GLOBAL.nepodporovany =>
                new ObjednavkaStateView("state-neznamy", "far fa-question-circle", "Neznámý"),

            StavObjednavky_GLOBAL.OZ_Ceka_na_vyjadreni_Od_OZ =>
                new ObjednavkaStateView("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

            StavObjednavky_GLOBAL.OZ_Odmitnuta =>
                new ObjednavkaStateView("state-odmitnuto", "far fa-thumbs-down", "Odmítnuto"),

            StavObjednavky_GLOBAL.OZ_Potvrzena_CekaNaVyjadreniLOGISTIKA =>
                new ObjednavkaStateView("state-bezvyjadreni", "far fa-hourglass-half", "Bez vyjádření"),

            StavObjednavky_GLOBAL.LOGISTIK_Odmitnuta =>
                new ObjednavkaStateView("state-odmitnuto", "far fa-times-circle", "Odmítnuto"),

            StavObjednavky_GLOBAL.LOGISTIK_Potrzena =>
                new ObjednavkaStateView("state-objednano", "far fa-check-circle", "Potvrzeno"),

            StavObjednavky_GLOBAL.POHODA_Pripraveno =>
                new ObjednavkaStateView("state-objednano", "far fa-check-circle", "Připraveno"),

            StavObjednavky_GLOBAL.POHODA_Odeslano =>
                new ObjednavkaStateView("state-odeslano", "far fa-paper-plane", "Odesláno"),

            _ =>
                new ObjednavkaStateView("state-neznamy", "far fa-question-circle", "Neznámý")
        };
    }


    // === ObjednavkaRadekItem — ComputeObjednavkaLineInfos (std) ===
    private IDictionary<string, bool> ComputeObjednavkaLineInfos(IEnumerable<ObjednavkaRadekItem> items)
    {
        // Each tuple pairs the key used in the result with a getter that turns that line field
        // into text. The generic scan below then decides whether the field is filled.
        return ComputeFieldInfosNON_UNIFORM(items,
            ("Polozka_Poznamka_Zakaznik", x => x.Polozka_Poznamka_Zakaznik),
            ("Polozka_Pozadovana_Cena", x => x.Polozka_Pozadovana_Cena.ToString()),
            ("Polozka_Pozadovana_Sleva_Procenta", x => x.Polozka_Pozadovana_Sleva_Procenta.ToString())
        );
    }
    /// <summary>
    /// Returns one flag per field name, initially false. A flag becomes true once any item yields
    /// non-blank text for it. Duplicate names make ToDictionary throw. A null items sequence
    /// returns all-false. The getters passed here dereference the item, so null elements are not
    /// handled.
    /// </summary>
    private IDictionary<string, bool> ComputeFieldInfosNON_UNIFORM(
    IEnumerable<ObjednavkaRadekItem> items,
    params (string name, Func<ObjednavkaRadekItem, string> get)[] fields)
    {
        var result = fields.ToDictionary(f => f.name, f => false);

        if (items == null)
            return result;

        foreach (var item in items)
        {
            foreach (var (name, get) in fields)
            {
                // Fields already found are skipped so their getter is not called again for later
                // items.
                if (result[name]) continue; // už je true (zapamatujeme si)
                var val = get(item);
                // Trimming before the emptiness check makes null, empty and whitespace-only values
                // count as missing. For example, note "  " on line A and "x" on line B sets the
                // note flag at B.
                if (!string.IsNullOrEmpty(val?.Trim()))
                    result[name] = true;
            }

            // Pokud všechno je true, konec hned
            if (result.Values.All(v => v)) break;
        }

        return result;
    }




    // === PoptavkaRadekItem — ComputePoptavkaLineInfos (std) ===
    private IDictionary<string, bool> ComputePoptavkaLineInfos(IEnumerable<PoptavkaRadekItem> items)
    {
        // Same result shape as the order version, but hand-written: the text field must be
        // non-whitespace and the two numbers must be non-zero. For example, price 0 and discount
        // 10 give price false and discount true.
        var result = new Dictionary<string, bool>
        {
            ["Polozka_Poznamka_Zakaznik"] = false,
            ["Polozka_Pozadovana_Cena"] = false,
            ["Polozka_Pozadovana_Sleva_Procenta"] = false
        };

        // Null elements are tolerated here: each check guards the item before reading it.
        if (items == null) return result;

        foreach (var item in items)
        {
            if (!result["Polozka_Poznamka_Zakaznik"]
                && !string.IsNullOrWhiteSpace(item?.Polozka_Poznamka_Zakaznik))
                result["Polozka_Poznamka_Zakaznik"] = true;

            if (!result["Polozka_Pozadovana_Cena"] && item is not null
                && item.Polozka_Pozadovana_Cena != 0m)
                result["Polozka_Pozadovana_Cena"] = true;

            if (!result["Polozka_Pozadovana_Sleva_Procenta"] && item is not null
                && item.Polozka_Pozadovana_Sleva_Procenta != 0m)
                result["Polozka_Pozadovana_Sleva_Procenta"] = true;

            // Stops scanning once every column is known to have data, since no later line can
            // change the result.
            if (result.Values.All(v => v)) break;
        }

        return result;
    }

    private async Task OpenObjednavkaChatAsync(CompanyItem company, ObjednavkaItem item)
    {
        // Silently does nothing for modes without chat, so the action is harmless if invoked
        // anyway.
        if (!CanUseDocumentChat)
            return;

        _globalData.OpenOrCreateObjednavkaChat(company, item);
        // Runs after OpenOrCreateObjednavkaChat so it reads whatever current chat id that call
        // leaves in CHAT_State, before navigation leaves the page.
        await ReopenCurrentChatForUserAsync();
        _globalData.NavigateToUrl("zalvovik-chat/");
    }

    private async Task OpenPoptavkaChatAsync(CompanyItem company, PoptavkaItem item)
    {
        // Same gate and order as the order chat: open or create in global state, reopen the thread
        // for this user, then navigate.
        if (!CanUseDocumentChat)
            return;

        _globalData.OpenOrCreatePoptavkaChat(company, item);
        await ReopenCurrentChatForUserAsync();
        _globalData.NavigateToUrl("zalvovik-chat/");
    }

    private async Task ReopenCurrentChatForUserAsync()
    {
        var chatId = _globalData.CHAT_State.CurrentChatId;
        // With no current chat there is nothing to reopen, so no SignalR call is made.
        if (string.IsNullOrWhiteSpace(chatId))
        {
            return;
        }

        // Passes false as the closed flag for this chat id and the user id from GetChatUserId.
        await _signalRService.SetChatThreadClosedAsync(chatId, GetChatUserId(), false);
    }

    private string GetChatUserId()
    {
        // Falls back in order: the power user's POHODA id, then its key, then the active GUID,
        // then the installation GUID, and finally an empty string. A GUID is used only when it is
        // non-empty and is written in "N" format as 32 hex digits without hyphens.
        return _globalData?.ACTIVE_PowerUserItem?.POHODA_PowerUserID
               ?? _globalData?.ACTIVE_PowerUserItem?.PowerUserKey
               ?? (_globalData?.ActiveGuid != Guid.Empty ? _globalData!.ActiveGuid.ToString("N") : null)
               ?? (_globalData?.InstallationId != Guid.Empty ? _globalData!.InstallationId.ToString("N") : null)
               ?? string.Empty;
    }

    private readonly struct RoleVisibility
    {
        public RoleVisibility(bool showZAK, bool showOZ, bool showLA, bool showLB, bool showLC, bool aggregateOBJToZAK)
        {
            ShowZAK = showZAK;
            ShowOZ = showOZ;
            ShowLA = showLA;
            ShowLB = showLB;
            ShowLC = showLC;
            AggregateOBJToZAK = aggregateOBJToZAK;
        }


        public bool ShowZAK { get; }
        public bool ShowOZ { get; }
        public bool ShowLA { get; }
        public bool ShowLB { get; }
        public bool ShowLC { get; }
        public bool AggregateOBJToZAK { get; }
    }

    /// <summary>
    /// Matches an email-like substring anywhere in the text: a local part, @, a domain containing a
    /// dot and a final label of two or more letters. IgnoreCase lets the uppercase classes match
    /// lowercase input.
    /// </summary>
    private static readonly Regex EmailRx = new(
    @"[A-Z0-9._%+\-]+@[A-Z0-9.\-]+\.[A-Z]{2,}",
    RegexOptions.IgnoreCase);

    /// <summary>
    /// Porovná dvě firmy tak, aby se vysílaly nejstarší Todo dřív (POP dle POP_ZAK_FIRST; není-li, jiné TODO dle globálního min).
    /// Pokud je v jedné firmě středa a ve druhé pátek, je dřív ta se středou. Ignoruje čas (jen datum).
    /// </summary>
  
    private sealed class RoleAwareTodoComparer : IComparer<object>
    {
        /// <summary>
        /// Both providers are invoked on each comparison, so a sort always uses the current
        /// visibility and mode, not values captured at construction.
        /// </summary>
        private readonly Func<RoleVisibility> _visProvider;
        private readonly Func<AppUserMode> _modeProvider;

        public RoleAwareTodoComparer(Func<RoleVisibility> visProvider, Func<AppUserMode> modeProvider)
        {
            _visProvider = visProvider;
            _modeProvider = modeProvider;
        }

        public int Compare(object x, object y)
        {
            // Anything that is not a CompanyItem compares equal and keeps no defined position
            // relative to others.
            if (x is not CompanyItem ax || y is not CompanyItem ay)
                return 0;

            var mode = _modeProvider();
            // Basic users and guests get a fixed customer-first ordering. Other modes sort
            // ascending by the earliest date visible to their roles, and equal dates return 0.
            if (mode == AppUserMode.basic_user || mode == AppUserMode.guest)
                return CompareForBasic(ax, ay);

            var vis = _visProvider();
            var aMin = GetMinVisibleDate(ax, vis);
            var bMin = GetMinVisibleDate(ay, vis);
            return aMin.CompareTo(bMin);
        }

        private static int CompareForBasic(CompanyItem a, CompanyItem b)
        {
            var aHas = a.OUTPUT_POHODA_POP_ZAKAZNIK_TODO > 0;
            var bHas = b.OUTPUT_POHODA_POP_ZAKAZNIK_TODO > 0;
            if (aHas != bHas)
                return aHas ? -1 : 1;

            // A missing first date becomes DateTime.MaxValue, which would place it last among
            // companies that have one.
            var aPop = a.OUTPUT_POHODA_POP_ZAK_FIRST ?? DateTime.MaxValue;
            var bPop = b.OUTPUT_POHODA_POP_ZAK_FIRST ?? DateTime.MaxValue;

            if (aHas && bHas)
            {
                var byDay = aPop.Date.CompareTo(bPop.Date);
                if (byDay != 0) return byDay;
            }

            var aMin = MinNonNullDate(
                a.OUTPUT_POHODA_POP_OZ_FIRST,
                a.OUTPUT_POHODA_OBJ_OZ_FIRST,
                a.OUTPUT_POHODA_OBJ_LA_FIRST,
                a.OUTPUT_POHODA_OBJ_LB_FIRST,
                a.OUTPUT_POHODA_OBJ_LC_FIRST);

            var bMin = MinNonNullDate(
                b.OUTPUT_POHODA_POP_OZ_FIRST,
                b.OUTPUT_POHODA_OBJ_OZ_FIRST,
                b.OUTPUT_POHODA_OBJ_LA_FIRST,
                b.OUTPUT_POHODA_OBJ_LB_FIRST,
                b.OUTPUT_POHODA_OBJ_LC_FIRST);

            var fallback = aMin.CompareTo(bMin);
            if (fallback != 0)
                return fallback;

            // The last tie-break is the company name with diacritics removed, compared ordinally
            // ignoring case, with a null name treated as empty.
            var aFirma = PRITENIX.U.RemoveDiacritics(a.Firma ?? string.Empty);
            var bFirma = PRITENIX.U.RemoveDiacritics(b.Firma ?? string.Empty);
            return string.Compare(aFirma, bFirma, StringComparison.OrdinalIgnoreCase);
        }

        private static DateTime MinNonNullDate(params DateTime?[] dates)
        {
            // Uses only the date part. If every input is null, the result is
            // DateTime.MaxValue.Date, which sorts after any real date.
            return dates
                .Where(d => d.HasValue)
                .Select(d => d!.Value.Date)
                .DefaultIfEmpty(DateTime.MaxValue.Date)
                .Min();
        }
        private static DateTime GetMinVisibleDate(CompanyItem it, RoleVisibility vis)
        {
            // OBJ část
            IEnumerable<DateTime?> objCandidates;
            // When aggregating, the OZ and all three logistics order dates count whatever the
            // individual Show flags say.
            if (vis.AggregateOBJToZAK)
            {
                // bez logistiky nebo OZ → počítej s OBJ_OZ + všemi OBJ_L*
                objCandidates = new DateTime?[]
                {
                  it.OUTPUT_POHODA_OBJ_OZ_FIRST,
                  it.OUTPUT_POHODA_OBJ_LA_FIRST,
                  it.OUTPUT_POHODA_OBJ_LB_FIRST,
                  it.OUTPUT_POHODA_OBJ_LC_FIRST
                };
            }
            else
            {
                // Otherwise each order date counts only when its role is visible. A hidden role
                // contributes null, which the final filter drops.
                objCandidates = new DateTime?[]
                {
                vis.ShowOZ ? it.OUTPUT_POHODA_OBJ_OZ_FIRST : null,
                vis.ShowLA ? it.OUTPUT_POHODA_OBJ_LA_FIRST : null,
                vis.ShowLB ? it.OUTPUT_POHODA_OBJ_LB_FIRST : null,
                vis.ShowLC ? it.OUTPUT_POHODA_OBJ_LC_FIRST : null
                };
            }

            // POP část je vždy relevantní (POP_OZ a POP_ZAK)
            var popCandidates = new DateTime?[]
            {
            vis.ShowOZ  ? it.OUTPUT_POHODA_POP_OZ_FIRST  : null,
            vis.ShowZAK ? it.OUTPUT_POHODA_POP_ZAK_FIRST : null
            };

            // Takes the earliest day across the order and inquiry candidates. With nothing visible
            // it yields MaxValue.Date, which puts that company last.
            return objCandidates.Concat(popCandidates)
                                .Where(d => d.HasValue)
                                .Select(d => d!.Value.Date)
                                .DefaultIfEmpty(DateTime.MaxValue.Date)
                                .Min();
        }
    }


    /// <summary>
    /// Record holding the view for one order state. ShowSpinner defaults to false, and only the
    /// processing state sets it.
    /// </summary>
    private sealed record ObjednavkaStateView(string CssClass, string IconCss, string Text, bool ShowSpinner = false);

    /// <summary>
    /// The Czech culture is fixed for date formatting. FormatDate writes day and month without
    /// leading zeros, separated by ". ", for example day 7 of month 1 gives "7. 1." followed by the
    /// year, and null gives an empty string. FormatDayTooltip builds "label: count" and appends " |
    /// první: " with that date only when a date exists, so label "OZ", count 3 and no date give
    /// "OZ: 3".
    /// </summary>
    private static readonly CultureInfo Cs = CultureInfo.GetCultureInfo("cs-CZ");
    // === datum: udělej z něj normální text ve stejném modelu jako řádky (stejný formát „d. M. yyyy“)
    internal static string FormatDate(DateTime? dt) =>
        dt.HasValue ? dt.Value.ToString("d. M. yyyy", Cs) : string.Empty;
    // === pomocný řetězec pro tooltip per-den
    internal static string FormatDayTooltip(string label, int count, DateTime? dt) =>
        $"{label}: {count}" + (dt.HasValue ? $" | první: {FormatDate(dt)}" : "");


}
