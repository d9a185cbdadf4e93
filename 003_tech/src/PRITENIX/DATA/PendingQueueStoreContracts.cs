using System.Collections.Generic;

namespace PRITENIX.DATA;

/// <summary>
/// Jedina polozka odstranena behem uvolneni pameti domaci fronty.
/// Referenci uchovavame pro auditni log, ale nikdy ji nezobrazujeme uzivateli jako interni ID.
/// </summary>
internal sealed record PendingQueueRemovedItem(
    string Reference,
    PendingQueueRemovalReason Reason);

/// <summary>
/// Pouze metadata kvarantenovaneho priloziku. Nezapisuji se do UI a chrani se jimi citlivy
/// obsah poskozeneho pending queue souboru.
/// </summary>
internal sealed record PendingQueueCorruption(
    string QuarantineFileName,
    long SourceBytes,
    string SourceSha256,
    string ErrorType);

/// <summary>
/// Spolecny transakcni vysledek normaliseru a load/save metod. Hlasky bere page vrstva,
/// takze business kod nezavisi na aktualni culture ani na lokalizaci.
/// </summary>
internal sealed record PendingQueueMaintenance(
    IReadOnlyList<PendingQueueRemovedItem> RemovedItems,
    PendingQueueCorruption? Corruption,
    int DeletedOldQuarantineFiles)
{
    /// <summary>
    /// Empty removals, no corruption and zero deleted files mean there is nothing for the page
    /// layer to report.
    /// </summary>
    internal bool HasEvents =>
        RemovedItems.Count > 0 || Corruption != null || DeletedOldQuarantineFiles > 0;
}

/// <summary>
/// Items and Maintenance travel together, so a load hands back its upkeep outcome alongside the
/// data.
/// </summary>
internal sealed record PendingQueueReadResult<T>(
    List<T> Items,
    PendingQueueMaintenance Maintenance)
    where T : class;
