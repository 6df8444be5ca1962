/*
 * Carries one queue item from the creating event to the consumer: which account and branch it
 * belongs to, where its data comes from, the year, period and date range to read, the entry-number
 * counters, and the access token used for cloud API calls. EndEnteredDate may be null.
 */
using Briravan.ELedger.Desktop.Domain.Entities;
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;

public record ELedgerQueueDto
{
    public Guid Id { get; set; }
    public Guid AccountInformationId { get; set; }
    public Guid AccountInformationBranchId { get; set; }
    public ELedgerQueueSourceType ELedgerQueueSourceType { get; set; }
    public Guid? SourceDefinationId { get; set; }
    public int Year { get;  set; }
    public int Period { get;  set; }
    public DateTime BeginEnteredDate { get; set; }
    public DateTime? EndEnteredDate { get; set; }
    public int BeginEntryNumberCounter { get; set; }
    public int EndEntryNumberCounter { get; set; }
    public string SourceDocumentPath { get;  set; }
    public string AccessToken { get; set; }
    public string BaseUri { get; set; }
    public bool SplitPeriodCoveredDates { get; set; }
    public int LastEntryNumberCounter { get; set; }
}
