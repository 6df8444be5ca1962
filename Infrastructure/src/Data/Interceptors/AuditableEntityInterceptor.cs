/*
 * Sets the audit fields on BaseAuditableEntity before EF Core writes them, on both the sync and
 * the async save path. Added entities get a creation stamp and a last-change stamp. Modified
 * entities get only the last-change stamp. The user id comes from IUser, which CurrentUser reads
 * from the current HTTP request.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Domain.Entities;

namespace Briravan.ELedger.Desktop.Infrastructure.Data.Interceptors;

/// <summary>
/// Before a save, stamps added entities with their creation and every added or modified entity
/// with its last change: the time from TimeProvider and the request's user id.
/// </summary>
public class AuditableEntityInterceptor : SaveChangesInterceptor
{
    private readonly IUser _user;
    private readonly TimeProvider _dateTime;

    public AuditableEntityInterceptor(IUser user, TimeProvider dateTime)
    {
        _user = user;
        _dateTime = dateTime;
    }

    public override InterceptionResult<int> SavingChanges(DbContextEventData eventData, InterceptionResult<int> result)
    {
        // Runs before the base call, so the stamped values are part of the same save.
        UpdateEntities(eventData.Context);
        return base.SavingChanges(eventData, result);
    }

    public override ValueTask<InterceptionResult<int>> SavingChangesAsync(DbContextEventData eventData, InterceptionResult<int> result, CancellationToken cancellationToken = default)
    {
        UpdateEntities(eventData.Context);
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }

    private void UpdateEntities(DbContext? context)
    {
        // With no context there is nothing to stamp, and the save goes on.
        if (context == null) return;

        foreach (var entry in context.ChangeTracker.Entries<BaseAuditableEntity>())
        {
            // Unchanged and Deleted entries keep their stamps.
            if (entry.State is not (EntityState.Added or EntityState.Modified)) continue;

            // The time is read once for each entry, so an added entity gets Created equal to
            // LastModified. Two entries in one save may get slightly different times.
            var utcNow = _dateTime.GetUtcNow();
            if (entry.State == EntityState.Added)
            {
                // Outside an HTTP request CurrentUser.Id is null, so CreatedBy is stored as null.
                entry.Entity.CreatedBy = _user.Id;
                entry.Entity.Created = utcNow;
            }
            entry.Entity.LastModifiedBy = _user.Id;
            entry.Entity.LastModified = utcNow;
        }
    }
}
