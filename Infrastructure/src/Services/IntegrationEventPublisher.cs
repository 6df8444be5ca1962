using MassTransit;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

/// <summary>
/// Publishes integration events on the MassTransit bus, where the registered consumers take them.
/// </summary>
public class IntegrationEventPublisher : IIntegrationEventPublisher
{
    private readonly IPublishEndpoint _publishEndpoint;

    public IntegrationEventPublisher(IPublishEndpoint publishEndpoint)
    {
        _publishEndpoint = publishEndpoint;
    }

    public Task Publish<T>(T integrationEvent, CancellationToken cancellationToken = default) where T : class, IIntegrationEvent
    {
        return _publishEndpoint.Publish(integrationEvent, cancellationToken);
    }
}
