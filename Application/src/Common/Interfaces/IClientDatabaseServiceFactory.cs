/*
 * Creates a query service for a client database provider and connection string.
 */
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

public interface IClientDatabaseServiceFactory
{
    IClientDatabaseService Create(DatabaseProviderType type, string connectionString);
}
