using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;

/// <summary>
/// SQL Server runs the same connection check and the same wrapped query as Firebird; only the
/// connection it is given (MsSqlClientDatabase) differs.
/// </summary>
public class MsSqlClientDatabaseService : FirebirdSqlClientDatabaseService
{
    public MsSqlClientDatabaseService(IClientDatabase clientDatabase) : base(clientDatabase)
    {
    }
}
