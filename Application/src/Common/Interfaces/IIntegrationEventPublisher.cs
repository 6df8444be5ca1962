/*
 * Publishes an integration event; T must be an IIntegrationEvent class.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

public interface IIntegrationEventPublisher
{
    Task Publish<T>(T integrationEvent, CancellationToken cancellationToken = default) where T : class, IIntegrationEvent;
}
