/*
 * Builds the query service for a provider in two steps. It asks the injected
 * IClientDatabaseFactory for the connection source, then wraps that source in the service class
 * for the same provider type, so the connection kind and the query handling stay paired.
 */
using System;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;

public class ClientDatabaseServiceFactory : IClientDatabaseServiceFactory
{
    private readonly IClientDatabaseFactory _clientDatabaseFactory;

    public ClientDatabaseServiceFactory(
        IClientDatabaseFactory clientDatabaseFactory)
    {
        _clientDatabaseFactory = clientDatabaseFactory;
    }
        
    public IClientDatabaseService Create(DatabaseProviderType type, string connectionString)
    {
        // With ClientDatabaseFactory an unknown type already throws here, so the default case
        // below is reached only through a factory that accepts more types than this switch.
        IClientDatabase clientDb = _clientDatabaseFactory.Create(type, connectionString);
        IClientDatabaseService clientDbService;

        switch (type)
        {
            case DatabaseProviderType.MSSQL:
                clientDbService = new MsSqlClientDatabaseService(clientDb);
                break;
            case DatabaseProviderType.FIREBIRD:
                clientDbService = new FirebirdSqlClientDatabaseService(clientDb);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        return clientDbService;
    }
}
