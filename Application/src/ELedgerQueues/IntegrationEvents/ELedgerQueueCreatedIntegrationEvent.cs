/*
 * Message that starts processing of one queue item; ELedgerQueueConsumer consumes it and works
 * only from the DTO it carries.
 */
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

public class ELedgerQueueCreatedIntegrationEvent:IIntegrationEvent
{
    public ELedgerQueueDto ELedgerQueueDto { get; set; }
    public ELedgerQueueCreatedIntegrationEvent(ELedgerQueueDto eLedgerQueueDto)
    {
        ELedgerQueueDto = eLedgerQueueDto;
    }
}
