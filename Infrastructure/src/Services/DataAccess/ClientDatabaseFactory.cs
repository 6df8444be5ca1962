/*
 * Maps a DatabaseProviderType to the IClientDatabase that opens connections for it. MSSQL gets an
 * MsSqlClientDatabase and FIREBIRD a FirebirdSqlClientDatabase, each holding the connection string
 * unchanged. Any other value throws ArgumentOutOfRangeException before anything is built.
 */
using System;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;



public class ClientDatabaseFactory : IClientDatabaseFactory
{
    public IClientDatabase Create(DatabaseProviderType type, string connectionString)
    {
        IClientDatabase clientDb;

        switch (type)
        {
            case DatabaseProviderType.MSSQL:
                clientDb = new MsSqlClientDatabase(connectionString);
                break;
            case DatabaseProviderType.FIREBIRD:
                clientDb = new FirebirdSqlClientDatabase(connectionString);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, null);
        }

        return clientDb;
    }
}
