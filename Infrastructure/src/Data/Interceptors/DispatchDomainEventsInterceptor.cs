/*
 * Publishes the domain events of tracked entities through MediatR before EF Core writes the
 * changes. Handlers therefore run before the save and see the unsaved state. Events stay published
 * even if the save then fails.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Briravan.ELedger.Desktop.Domain.Entities;

namespace Briravan.ELedger.Desktop.Infrastructure.Data.Interceptors;

/// <summary>
/// Before a save, publishes the domain events the tracked entities raised, then clears them.
/// </summary>
public class DispatchDomainEventsInterceptor : SaveChangesInterceptor
{
    private readonly IPublisher _mediator;

    public DispatchDomainEventsInterceptor(IPublisher mediator)
    {
        _mediator = mediator;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        // The sync save blocks on the async publish.
        DispatchDomainEvents(eventData.Context).GetAwaiter().GetResult();
        return base.SavingChanges(eventData, result);
    }

    public override async ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        // Publishing is awaited before the base save runs.
        await DispatchDomainEvents(eventData.Context);
        return await base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private async Task DispatchDomainEvents(DbContext? context)
    {
        if (context == null) return;

        var entities = context.ChangeTracker.Entries<BaseEntity>()
            .Select(e => e.Entity)
            .Where(e => e.DomainEvents.Any())
            .ToList();

        // The events are copied first. DomainEvents is a read-only view of the list that
        // ClearDomainEvents empties, so clearing first would lose them.
        var domainEvents = entities.SelectMany(e => e.DomainEvents).ToList();
        // Events that handlers raise during the publishing below stay on the entities until the
        // next save.
        entities.ForEach(e => e.ClearDomainEvents());

        foreach (var domainEvent in domainEvents)
            await _mediator.Publish(domainEvent);
    }
}
