namespace Briravan.ELedger.Desktop.Domain.Enums;

/// <summary>
/// Where a queue reads its lines from.
/// </summary>
public enum ELedgerQueueSourceType
{
    Csv,
    Erp,
    Xbrl
}
