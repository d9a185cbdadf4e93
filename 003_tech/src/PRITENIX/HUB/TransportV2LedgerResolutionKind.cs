/*
 * Internal enum with three outcomes for resolving a ledger entry: New, Existing or Conflict.
 */
namespace PRITENIX.HUB
{
    internal enum TransportV2LedgerResolutionKind
    {
        New,
        Existing,
        Conflict
    }
}
