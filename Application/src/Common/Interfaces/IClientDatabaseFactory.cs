/*
 * Creates a client database for a provider type and connection string.
 */
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

public interface IClientDatabaseFactory
{
    IClientDatabase Create(DatabaseProviderType type, string connectionString);
}
