using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Runs queries on a client's database; failures come back in the result, not as exceptions.
/// </summary>
public interface IClientDatabaseService
{
    Task<ClientDatabaseResult<bool>> CheckConnection();

    Task<ClientDatabaseResult<List<T>>> ReadDataFromDatabaseAsync<T>(string queryScript, Dictionary<string, object> parameters, string dateFormat = "dd.MM.yyyy", string decimalSeperator = ",");
}
