/*
 * Handles a queued ledger import. For each ELedgerQueueCreatedIntegrationEvent it builds a cloud
 * API client with the message's bearer token and looks up the account and branch. It then reads
 * rows from an ERP database, a CSV or Excel file, or an XBRL document, and sends them through a
 * validation query. Valid data is split into chunks, the queue status is set to success and a
 * follow-up event is published; invalid data gets a business-logic error status instead.
 * ReadDataAsync uses the client field that Consume assigns, so it can only run after that
 * assignment.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using MassTransit;
using MediatR;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.CheckELedgerData;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;
using Briravan.ELedger.Desktop.Domain.Enums;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;

public class ELedgerQueueConsumer:IConsumer<ELedgerQueueCreatedIntegrationEvent>
{
    private readonly ICsvOperation _csvOperation;
    private readonly ISender _sender;
    private readonly IIntegrationEventPublisher _integrationEventPublisher;
    /// <summary>
    /// Not readonly: Consume replaces it on every message, because each message brings its own
    /// access token, and ReadDataAsync reads it from here.
    /// </summary>
    private ELedgerCloudAPIClient _eLedgerCloudApiClient;
    private readonly IClientDatabaseServiceFactory _clientDatabaseServiceFactory;

    public ELedgerQueueConsumer(ICsvOperation csvOperation, ISender sender, IIntegrationEventPublisher integrationEventPublisher, IClientDatabaseServiceFactory clientDatabaseServiceFactory)
    {
        _csvOperation = csvOperation;
        _sender = sender;
        _integrationEventPublisher = integrationEventPublisher;
        _clientDatabaseServiceFactory = clientDatabaseServiceFactory;
    }

    public async Task Consume(ConsumeContext<ELedgerQueueCreatedIntegrationEvent> context)
    {
        var messageELedgerQueueDto = context.Message.ELedgerQueueDto;
        // The HttpClient is disposed when Consume returns, so the API client built on it serves
        // only this message.
        using var httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", messageELedgerQueueDto.AccessToken);
        _eLedgerCloudApiClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);
        var accountInformations = await _eLedgerCloudApiClient.GetAccountInformationsAsync();
        // These lookups sit outside the try, so an unknown account or branch id makes First throw
        // out of Consume without any queue status update.
        var accountInformation = accountInformations.First(x=>x.Id==messageELedgerQueueDto.AccountInformationId);
        var branch = accountInformation.Branches
            .First(x => x.Id == messageELedgerQueueDto.AccountInformationBranchId);
        try
        {
            var data = await ReadDataAsync(messageELedgerQueueDto);

            // When the branch has no fiscal year, the message's calendar year is used: for Year Y,
            // January 1 through December 31 of Y.
            var checkELedgerDataQueryResponse = await _sender.Send(new CheckELedgerDataQuery
            {
                Data = data,
                FiscalYearStart = branch.FiscalYearStart?.DateTime
                                  ?? new DateTime(messageELedgerQueueDto.Year, 1, 1),
                FiscalYearEnd = branch.FiscalYearEnd?.DateTime
                                ?? new DateTime(messageELedgerQueueDto.Year, 12, 31),
                SplitPeriodCoveredDates = messageELedgerQueueDto.SplitPeriodCoveredDates,
                BeginEnteredDate = messageELedgerQueueDto.BeginEnteredDate,
                EndEnteredDate = messageELedgerQueueDto.EndEnteredDate,
                LastEntryNumberCounter = messageELedgerQueueDto.LastEntryNumberCounter,
                PartyIdentification = accountInformation.PartyIdentification
            });
            if (checkELedgerDataQueryResponse.IsValidDocument)
            {
                var chunks = await _sender.Send(new ELedgerQueueSplitChunkQuery
                {
                    GroupedData = checkELedgerDataQueryResponse.Data,
                    Id = messageELedgerQueueDto.Id
                });

                // The status is updated before the event is published; if publishing throws, the
                // general catch below overwrites it with Exception. The begin and end counters
                // come from the first and last rows in read order, not from a minimum or maximum,
                // and an empty data list makes First throw, which also ends in the Exception
                // status.
                await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(
                    messageELedgerQueueDto.Id,
                    new SetQueueStatusCommand()
                    {
                        Id = messageELedgerQueueDto.Id,
                        ELedgerQueueStatus = ELedgerQueueStatus.QueueProcessSuccededAndLedgerIsBeingCreated,
                        BeginEntryNumberCounter = data.First().EntryNumberCounter,
                        EndEntryNumberCounter = data.Last().EntryNumberCounter
                    });
                await _integrationEventPublisher.Publish(new ELedgerQueueReadedAndAnalyzedIntegrationEvent(chunks,messageELedgerQueueDto.Id,messageELedgerQueueDto));
            }
            else
            {
                // The validation error list is stored as one JSON string in the status record.
                await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(
                    messageELedgerQueueDto.Id,
                    new SetQueueStatusCommand
                    {
                        Id = messageELedgerQueueDto.Id,
                        ELedgerQueueStatus = ELedgerQueueStatus.BusinessLogicError,
                        BusinessLogicError = JsonSerializer.Serialize(checkELedgerDataQueryResponse.ErrorList),
                        BeginEntryNumberCounter = data.First().EntryNumberCounter,
                        EndEntryNumberCounter = data.Last().EntryNumberCounter
                    });
            }
        }
        catch (QueueErrorException)
        {
            
        }
        catch (Exception exception)
        {
            // Other failures, such as an unknown source type, an enum parse error or a publish
            // error, are recorded as Exception with the full exception text. A QueueErrorException
            // lands in the empty catch above instead, because ReadDataAsync has already written a
            // more specific status before throwing it.
            await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(
                messageELedgerQueueDto.Id,
                new SetQueueStatusCommand()
                {
                    Id = messageELedgerQueueDto.Id,
                    ELedgerQueueStatus = ELedgerQueueStatus.Exception,
                    ExceptionMessage = exception.ToString()
                });
        }

        
    }
    
    
    /// <summary>
    /// Returns the rows for the message's source type. For failures it can classify, it writes the
    /// queue status itself and then throws QueueErrorException, so Consume leaves that status in
    /// place.
    /// </summary>
    private async Task<List<ELedgerBaseLine>> ReadDataAsync(ELedgerQueueDto messageELedgerQueueDto)
    {
        switch (messageELedgerQueueDto.ELedgerQueueSourceType)
        {
            case ELedgerQueueSourceType.Erp:
                
                // An Erp source needs SourceDefinationId; if it is null, reading Value throws
                // here.
                var accountErpDefinationDto=await _eLedgerCloudApiClient.GetErpByIdAsync(messageELedgerQueueDto.SourceDefinationId!.Value);
                // The API's provider value is mapped to DatabaseProviderType by member name, so
                // the two enums need matching names or Enum.Parse throws.
                var clientDatabaseService =
                    _clientDatabaseServiceFactory.Create(
                        Enum.Parse<DatabaseProviderType>(accountErpDefinationDto.DatabaseProvider.ToString()),
                        accountErpDefinationDto.ConnectionString);
                // EndDate can be null, since EndEnteredDate is nullable.
                var parameters = new Dictionary<string, object>
                {
                    { "BeginDate", messageELedgerQueueDto.BeginEnteredDate },
                    { "EndDate", messageELedgerQueueDto.EndEnteredDate },
                    { "Year", messageELedgerQueueDto.Year },
                    { "Period", messageELedgerQueueDto.Period }
                };
                var result = await clientDatabaseService.ReadDataFromDatabaseAsync<ELedgerBaseLine>(accountErpDefinationDto.QueryScript,parameters, accountErpDefinationDto.DateFormat,accountErpDefinationDto.DecimalSeperator);
                if (!result.Succeeded)
                {
                    // A failed read is recorded as DataReadError with the service's message,
                    // instead of the generic Exception status.
                    await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(messageELedgerQueueDto.Id,
                        new SetQueueStatusCommand
                        {
                            Id = messageELedgerQueueDto.Id,
                            ELedgerQueueStatus = ELedgerQueueStatus.DataReadError,
                            ExceptionMessage = result.Message
                        });
                    throw new QueueErrorException();
                }
                return result.Data;
            case ELedgerQueueSourceType.Csv:
                
                // Without a definition id the reader gets defaults: date format yyyy-MM-dd,
                // decimal separator ".", no column mapping, no delimiter and a header row assumed.
                AccountCsvDefinationDto csvDefinationDto = null;
                if (messageELedgerQueueDto.SourceDefinationId.HasValue)
                {
                    csvDefinationDto = await _eLedgerCloudApiClient.GetCsvByIdAsync(
                        messageELedgerQueueDto.SourceDefinationId.Value);
                }
                List<ELedgerBaseLine> data;
                try
                {
                    
                    // The file's extension, in any case, picks the reader.
                    if (Path.GetExtension(messageELedgerQueueDto.SourceDocumentPath).ToLowerInvariant() is ".xlsx" or ".xls")
                    {
                        data = await _csvOperation.ReadFromExcel<ELedgerBaseLine>(
                            messageELedgerQueueDto.SourceDocumentPath, csvDefinationDto?.GetColumnMapping(),
                            csvDefinationDto != null ? csvDefinationDto.DateFormat : "yyyy-MM-dd",
                            csvDefinationDto != null ? csvDefinationDto.DecimalSeperator : ".");
                    }
                    else
                    {
                        
                        data = await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(
                            messageELedgerQueueDto.SourceDocumentPath, csvDefinationDto?.GetColumnMapping(),
                            csvDefinationDto != null ? csvDefinationDto.DateFormat : "yyyy-MM-dd",
                            csvDefinationDto != null ? csvDefinationDto.DecimalSeperator : ".",
                            csvDefinationDto?.DelimiterChar,csvDefinationDto?.HasHeaderRecord ?? true);
                    }
                }
                catch (CsvParseException cpe)
                {
                    // A parse error keeps the raw row text and its row number, so the failing line
                    // can be found in the source file.
                    await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(messageELedgerQueueDto.Id,
                        new SetQueueStatusCommand
                        {
                            Id = messageELedgerQueueDto.Id,
                            ELedgerQueueStatus = ELedgerQueueStatus.DataReadError,
                            ExceptionMessage = cpe.Message,
                            ErrorRowFromDateReadError = cpe.RawRecord,
                            ErrorRowNumberFromDateReadError = cpe.Row
                        });
                    throw new QueueErrorException();
                }
                catch (Exception e)
                {
                    // Any other read failure is recorded as Exception and then rethrown as
                    // QueueErrorException, like the parse case.
                    await _eLedgerCloudApiClient.UpdateELedgerQueueStatusAsync(messageELedgerQueueDto.Id,
                        new SetQueueStatusCommand
                        {
                            Id = messageELedgerQueueDto.Id,
                            ELedgerQueueStatus = ELedgerQueueStatus.Exception,
                            ExceptionMessage = e.ToString()
                        });
                    throw new QueueErrorException();
                  
                }

                return data;
            case ELedgerQueueSourceType.Xbrl:
                // XBRL has no catch of its own, so conversion or read errors reach the general
                // catch in Consume and are recorded as Exception.
                var csv = XBRLToCSV.Convert(messageELedgerQueueDto.SourceDocumentPath);
                
                
                // The converted CSV text is handed to the reader as UTF-8 bytes rather than as a
                // file path.
                return await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(
                    Encoding.UTF8.GetBytes(csv), null, true);
            default:
                // An unlisted source type throws here, and Consume records it as Exception.
                throw new ArgumentOutOfRangeException();
        }
    }
}
