using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.DatabaseConnection.Queries.RunQuery;

/// <summary>
/// Runs the query script on the client database with the same named parameters an ERP queue
/// passes (@BeginDate, @EndDate, @Year, @Period) and returns the rows, or the failure message.
/// </summary>
public class RunQueryQueryHandler : IRequestHandler<RunQueryQuery, ClientDatabaseResult<List<ELedgerBaseLine>>>
{
    private readonly IClientDatabaseServiceFactory _clientDatabaseServiceFactory;

    public RunQueryQueryHandler(IClientDatabaseServiceFactory clientDatabaseServiceFactory)
    {
        _clientDatabaseServiceFactory = clientDatabaseServiceFactory;
    }

    public Task<ClientDatabaseResult<List<ELedgerBaseLine>>> Handle(RunQueryQuery request, CancellationToken cancellationToken)
    {
        var clientDatabaseService = _clientDatabaseServiceFactory.Create(request.DatabaseProvider, request.ConnectionString);
        var parameters = new Dictionary<string, object>
        {
            { "BeginDate", request.BeginEnteredDate },
            { "EndDate", request.EndEnteredDate },
            { "Year", request.Year },
            { "Period", request.Period }
        };

        return clientDatabaseService.ReadDataFromDatabaseAsync<ELedgerBaseLine>(request.QueryScript, parameters, request.DateFormat, request.DecimalSeperator);
    }
}
