/*
 * MediatR request and response for checking ledger lines against fiscal-year bounds, an
 * entered-date range, an entry counter and a party identification. The response carries a validity
 * flag, the lines grouped by an int key, and errors.
 */
using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.CheckELedgerData;

public record CheckELedgerDataQuery : IRequest<CheckELedgerDataQueryResponse>
{
    public List<ELedgerBaseLine> Data { get; set; }
    public DateTime FiscalYearStart { get; set; }
    public DateTime FiscalYearEnd { get; set; }
    public bool SplitPeriodCoveredDates { get; set; }
    public DateTime BeginEnteredDate { get; set; }
    public DateTime? EndEnteredDate { get; set; }
    public int LastEntryNumberCounter { get; set; }
    public string PartyIdentification { get; set; }
}

public record CheckELedgerDataQueryResponse
{
    public bool IsValidDocument { get; set; }
    /// <summary>
    /// Same grouped shape that ELedgerQueueSplitChunkQuery accepts as GroupedData.
    /// </summary>
    public List<IGrouping<int, ELedgerBaseLine>> Data { get; set; }
    public List<ELedgerQueueError> ErrorList { get; set; }
}
