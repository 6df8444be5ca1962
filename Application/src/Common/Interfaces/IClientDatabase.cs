using System.Data;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Hands out connections to a client's own database.
/// </summary>
public interface IClientDatabase : IDisposable
{
    IDbConnection Connection();
}
