/*
 * Holds a connection string and returns a new, unopened FbConnection on each Connection() call;
 * the caller owns and disposes each one, and Dispose here does not touch connections already
 * handed out.
 */
using System;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;

public class FirebirdSqlClientDatabase : IClientDatabase
{
    private string _connectionString;

    public FirebirdSqlClientDatabase(string connectionString)
    {
        _connectionString = connectionString;
    }

    public IDbConnection Connection()
    {
        return new FbConnection(_connectionString);
    }

    protected virtual void Dispose(bool disposing)
    {
            
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
