using System.ComponentModel.DataAnnotations.Schema;
using MediatR;

namespace Briravan.ELedger.Desktop.Domain.Entities;

/// <summary>
/// An entity that raises domain events; DispatchDomainEventsInterceptor publishes them on save.
/// </summary>
public abstract class BaseEntity
{
    private readonly List<INotification> _domainEvents = new();

    [NotMapped]
    public IReadOnlyCollection<INotification> DomainEvents => _domainEvents.AsReadOnly();

    public void ClearDomainEvents() => _domainEvents.Clear();
}

/// <summary>
/// An entity whose creation and last change AuditableEntityInterceptor stamps.
/// </summary>
public abstract class BaseAuditableEntity : BaseEntity
{
    public DateTimeOffset Created { get; set; }
    public string? CreatedBy { get; set; }
    public DateTimeOffset LastModified { get; set; }
    public string? LastModifiedBy { get; set; }
}
