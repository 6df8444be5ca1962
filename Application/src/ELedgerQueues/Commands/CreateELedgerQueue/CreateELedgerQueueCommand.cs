/*
 * Turns a queue request into an ELedgerQueueCreatedIntegrationEvent and publishes it through the
 * injected integration event publisher, so queue processing happens wherever that event is
 * consumed rather than here. The command, being an ELedgerQueueDto itself, is handed whole to the
 * event constructor, and Handle completes once publishing returns.
 */
using MediatR;
using FluentValidation;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateELedgerQueue;
public record CreateELedgerQueueCommand : ELedgerQueueDto, IRequest;

public class CreateELedgerQueueCommandValidator : AbstractValidator<CreateELedgerQueueCommand>
{
    public CreateELedgerQueueCommandValidator()
    {

    }
}

public class CreateELedgerQueueCommandHandler : IRequestHandler<CreateELedgerQueueCommand>
{
    private readonly IIntegrationEventPublisher _integrationEventPublisher;

    public CreateELedgerQueueCommandHandler(IIntegrationEventPublisher integrationEventPublisher)
    {
        _integrationEventPublisher = integrationEventPublisher;
    }
    public async Task Handle(CreateELedgerQueueCommand request, CancellationToken cancellationToken)
    {
        await _integrationEventPublisher
            .Publish(new ELedgerQueueCreatedIntegrationEvent(request), cancellationToken);
    }
}
