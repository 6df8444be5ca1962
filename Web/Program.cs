/*
 * Builds the web host and maps the e-ledger HTTP endpoints onto MediatR requests. Each endpoint
 * binds a command or query from the JSON body, or from the query string for period files. It sends
 * the request through ISender and turns the result into a status code or a body. Middleware added
 * before the endpoints turns validation failures into 400 responses.
 */
using System.Text.Json.Serialization;
using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.DatabaseConnection.Queries.RunQuery;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateBackupQueue;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateELedgerQueue;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.StartELedgerQueueFromCloudSource;
using Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateJournalStamp;
using Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateLedgerStamp;
using Briravan.ELedger.Desktop.Application.ELedgers.Queries.GetAllFilesSelectedPeriod;
using Briravan.ELedger.Desktop.Application.ELedgers.Queries.Preview;
using Briravan.ELedger.Desktop.Web;
using UnhandledExceptionReporting;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddApplicationServices();
builder.Services.AddInfrastructureServices(builder.Configuration);
// Runs UnhandledExceptionLogger's start and stop with the host.
builder.Services.AddHostedService<UnhandledExceptionLogger>();
builder.Services.AddHttpContextAccessor();
// Scoped, so each request reads its own user. AuditableEntityInterceptor stamps with this user's
// id.
builder.Services.AddScoped<IUser, CurrentUser>();
// Enums are read and written as their names, for example DatabaseProviderType as "MSSQL".
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));

var app = builder.Build();

// Sets the request culture that JsonStringLocalizer reads through CurrentUICulture.
app.UseRequestLocalization();

// A ValidationException answers 400 with its errors by property name.
app.Use(async (context, next) =>
{
    try
    {
        // Only ValidationException is caught here. Any other exception passes on.
        await next(context);
    }
    catch (ValidationException exception)
    {
        context.Response.StatusCode = StatusCodes.Status400BadRequest;
        await context.Response.WriteAsJsonAsync(exception.Errors);
    }
});

// Returns 202 only after the command has been handled, because the send is awaited first.
app.MapPost("/api/eledger-queues", async (CreateELedgerQueueCommand command, ISender sender) =>
{
    await sender.Send(command);
    return Results.Accepted();
});

app.MapPost("/api/eledger-queues/from-cloud-source", async (StartELedgerQueueFromCloudSourceCommand command, ISender sender) =>
{
    await sender.Send(command);
    return Results.Accepted();
});

// The handler's result is returned as the response body.
app.MapPost("/api/backup-queues", (CreateBackupQueueCommand command, ISender sender) => sender.Send(command));

app.MapPost("/api/journal-stamps", async (CreateJournalStampCommand command, ISender sender) =>
{
    await sender.Send(command);
    return Results.NoContent();
});

app.MapPost("/api/ledger-stamps", async (CreateLedgerStampCommand command, ISender sender) =>
{
    await sender.Send(command);
    return Results.NoContent();
});

// The query's result is discarded, and the client gets 204.
app.MapPost("/api/preview", async (PreviewQuery query, ISender sender) =>
{
    await sender.Send(query);
    return Results.NoContent();
});

// The handler returns the zip content and its file name, and these are sent as a download.
app.MapGet("/api/period-files", async ([AsParameters] GetAllFilesSelectedPeriodQuery query, ISender sender) =>
{
    var (fileContent, fileName) = await sender.Send(query);
    return Results.File(fileContent, "application/zip", fileName);
});

// The response body carries either the rows or the failure message from the client database.
app.MapPost("/api/run-query", (RunQueryQuery query, ISender sender) => sender.Send(query));

app.Run();

public partial class Program;
