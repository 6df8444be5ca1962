/*
 * Published by ELedgerQueueConsumer after a queue item's data passes validation. It carries the
 * split chunks, the queue id and the item's full original DTO, so the next step receives the
 * chunks together with the item's settings and access token.
 */
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

public class ELedgerQueueReadedAndAnalyzedIntegrationEvent:IIntegrationEvent
{
    public List<ELedgerQueueSplitChunkResponse> Chunks { get; set; }
    public Guid ELedgerQueueId { get; set; }
    public ELedgerQueueDto MessageELedgerQueueDto { get; set; }

    public ELedgerQueueReadedAndAnalyzedIntegrationEvent(List<ELedgerQueueSplitChunkResponse> chunks, Guid eLedgerQueueId, ELedgerQueueDto messageELedgerQueueDto)
    {
        Chunks = chunks;
        ELedgerQueueId = eLedgerQueueId;
        MessageELedgerQueueDto = messageELedgerQueueDto;
    }
}
