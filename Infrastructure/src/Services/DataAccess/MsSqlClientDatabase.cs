/*
 * Same shape as the Firebird variant but for SQL Server: each Connection() call returns a new,
 * unopened SqlConnection built from the stored string, and the caller must dispose it.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;

public class MsSqlClientDatabase : IClientDatabase
{
    private string _connectionString;

    public MsSqlClientDatabase(string connectionString)
    {
        _connectionString = connectionString;
    }

    public IDbConnection Connection()
    {
        return new SqlConnection(_connectionString);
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
