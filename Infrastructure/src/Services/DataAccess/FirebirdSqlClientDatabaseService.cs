/*
 * Runs reads against a Firebird source through Dapper and reports failures as result values rather
 * than exceptions. CheckConnection opens and closes one connection to report whether the source is
 * reachable. ReadDataFromDatabaseAsync wraps the caller's query in an ordered outer select and
 * maps each row to T. Both methods take a fresh connection from the IClientDatabase on every call.
 */
using Dapper;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;

public class FirebirdSqlClientDatabaseService : IClientDatabaseService
{
    private readonly IClientDatabase _clientDatabase;
    /// <summary>
    /// Static, so one read runs at a time across every instance of this service in the process, not
    /// just per object.
    /// </summary>
    private static readonly SemaphoreSlim ReadLock = new(1, 1);

    public FirebirdSqlClientDatabaseService(IClientDatabase clientDatabase)
    {
        _clientDatabase = clientDatabase;
    }
    public Task<ClientDatabaseResult<bool>> CheckConnection()
    {
        try
        {
            using IDbConnection connection = _clientDatabase.Connection();
            connection.Open();
            connection.Close();

            return Task.FromResult(ClientDatabaseResult<bool>.Success(true));
        }
        catch (System.Exception ex)
        {
            return Task.FromResult(ClientDatabaseResult<bool>.Failure(ex.Message));
        }
    }

    public async Task<ClientDatabaseResult<List<T>>> ReadDataFromDatabaseAsync<T>(string queryScript, Dictionary<string, object> parameters, string dateFormat = "dd.MM.yyyy", string decimalSeperator = ",")
    {
        // Dapper type handlers are process-wide, so reads run one at a time, each with its own date
        // and decimal parsing.
        await ReadLock.WaitAsync();
        SqlMapper.RemoveTypeMap(typeof(System.DateTime));
        SqlMapper.AddTypeHandler(new DateTimeHandler(dateFormat));

        SqlMapper.RemoveTypeMap(typeof(System.Decimal));
        SqlMapper.AddTypeHandler(new DecimalHandler(decimalSeperator));

        try
        {
            using IDbConnection connection = _clientDatabase.Connection();

            // The caller's query must return EntryNumberCounter and EnteredDate columns because
            // the outer select sorts by them. Parameters bind by dictionary key name, and Dapper
            // opens the closed connection itself for the read.
            var resultModels = await connection.QueryAsync<T>($@"SELECT * FROM ( {queryScript} ) AS TBL Order By TBL.EntryNumberCounter, TBL.EnteredDate", parameters);
            List<T> resultModelList = resultModels.ToList();

            return ClientDatabaseResult<List<T>>.Success(resultModelList);
        }
        catch (System.Exception ex)
        {
            // ToString keeps the stack trace, whereas CheckConnection reports only the message.
            return ClientDatabaseResult<List<T>>.Failure(ex.ToString());
        }
        finally
        {
            ReadLock.Release();
        }
    }
}
