/*
 * Defines a MediatR request for running a query script against a client database. It carries the
 * provider, connection string and script, plus entry-date bounds, year, period and date and
 * decimal formatting settings. The expected result is a client-database result that wraps a list
 * of ELedgerBaseLine rows.
 */
using MediatR;
using FluentValidation;
using System.Data.Common;
using Briravan.ELedger.Desktop.Domain.Enums;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;

namespace Briravan.ELedger.Desktop.Application.DatabaseConnection.Queries.RunQuery;
public record RunQueryQuery : IRequest<ClientDatabaseResult<List<ELedgerBaseLine>>>
{
    public DatabaseProviderType DatabaseProvider { get; set; }
    public string? ConnectionString { get; set; }
    public string? QueryScript { get; set; }
    public DateTime BeginEnteredDate { get; set; }
    public DateTime EndEnteredDate { get; set; }
    public int Year { get; set; }
    public int Period { get; set; }
    public string? DateFormat { get; set; }
    public string? DecimalSeperator { get; set; }
}

public class RunQueryQueryValidator : AbstractValidator<RunQueryQuery>
{
    public RunQueryQueryValidator()
    {

    }
}
