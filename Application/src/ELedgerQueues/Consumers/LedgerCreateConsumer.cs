/*
 * Turns an analyzed queue event whose chunks are CSV files into ledger divisions. For each chunk
 * it reads the lines and groups them by main account code and then by sub account code. It builds
 * one entry header per sub-account group with numbered details, serializes the document with
 * "kebir.xslt", validates schema and schematron, writes the file to disk, and records a division
 * request with totals, line ranges and a compressed stamp document. After the loop the divisions
 * are posted to the cloud API and a LedgerDivisionCreatedIntegrationEvent is published with the
 * returned divisions and the access token. Any exception marks the queue as Error instead of
 * faulting the message.
 */
using MassTransit;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;
using System.Text.Json;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;

public class LedgerCreateConsumer : IConsumer<ELedgerQueueReadedAndAnalyzedIntegrationEvent>
{
    private readonly ICsvOperation _csvOperation;
    private readonly IGibDocumentSerializer _gibDocumentSerializer;
    private readonly IXsltService _xsltService;
    private readonly IIntegrationEventPublisher _integrationEventPublisher;

    public LedgerCreateConsumer(ICsvOperation csvOperation,
        IGibDocumentSerializer gibDocumentSerializer,
        IXsltService xsltService,
        IIntegrationEventPublisher integrationEventPublisher)
    {
        _csvOperation = csvOperation;
        _gibDocumentSerializer = gibDocumentSerializer;
        _xsltService = xsltService;
        _integrationEventPublisher = integrationEventPublisher;
    }

    public async Task Consume(ConsumeContext<ELedgerQueueReadedAndAnalyzedIntegrationEvent> context)
    {
        var message = context.Message;

        using var httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
        httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", message.MessageELedgerQueueDto.AccessToken);
        var client = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);
        try
        {
            // First throws when the queue's account or branch id is absent from the returned
            // lists, which ends in the catch block with an Error status.
            var accountInformations = await client.GetAccountInformationsAsync();
            var account = await client.GetSessionAccountAsync();
            var accountants = await client.GetAccountantsAsync();
            var accountInformation = accountInformations.First(x => x.Id == message.MessageELedgerQueueDto.AccountInformationId);
            var branch = accountInformation.Branches.First(x => x.Id == message.MessageELedgerQueueDto.AccountInformationBranchId);
            var chunks = context.Message.Chunks;
            // The sequence holds the last unique id and last line number already used in the cloud
            // for this year and period, and numbering below continues from both.
            var sequence = await client.GetELedgerLedgerSequenceAsync(message.MessageELedgerQueueDto.AccountInformationId,
                    message.MessageELedgerQueueDto.AccountInformationBranchId,
                    message.MessageELedgerQueueDto.Year,
                    message.MessageELedgerQueueDto.Period
                );
            var accountLastLineNumber = sequence.LastLineNumber;

            // chunks.First() throws on an empty chunk list. The output folder is a sibling of the
            // chunk folder: a chunk at C:\q\chunks\p1.csv gives C:\q\ExportedLedger.
            var di = new DirectoryInfo(Path.GetDirectoryName(chunks.First().FilePath));
            string baseDirectory = Path.Combine(di.Parent.FullName, "ExportedLedger");
            if (!Directory.Exists(baseDirectory))
            {
                Directory.CreateDirectory(baseDirectory);
            }
            var newDivisions = new List<CreateELedgerDivisionRequestBase>();
            // This takes the divisions of the first ledger already stored for the period, or an
            // empty list. Only its count is used, as an input to the file name.
            var cloudDivisions = (await client.GetELedgerLedgersAsync(message.MessageELedgerQueueDto.AccountInformationId, message.MessageELedgerQueueDto.AccountInformationBranchId, message.MessageELedgerQueueDto.Year, message.MessageELedgerQueueDto.Period)).FirstOrDefault()?.Divisions ?? new List<ELedgerDivisionDto>();
            foreach (var item in chunks)
            {
                // The culture is set to en-US before each chunk is read, so culture-sensitive
                // parsing and formatting on this thread use en-US rules.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
                var chunkLines = await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(item.FilePath, null, true);
                // AsOrdered keeps file order, so FirstOrDefault and LastOrDefault below return the
                // first and last rows. The query is re-run on each enumeration (Any, Count,
                // GroupBy).
                var data = chunkLines.AsParallel().AsOrdered();
                var (periodCoveredStart, periodCoveredEnd) = message.MessageELedgerQueueDto.GetPeriod(chunks, chunks.IndexOf(item));

                // For example, with LastUniqueId 40, the chunk at index 2 gets id 43. In uniqueId,
                // month 3 becomes "03" and id 43 becomes "000043".
                var id = sequence.LastUniqueId + chunks.IndexOf(item) + 1;
                var entryHeaderCount = 0;
                // This adds the ChunkSize of chunks with PartNumber below index+1. With
                // LastLineNumber 100 and chunk sizes 500 and 500, the second chunk begins at 601.
                // partLineNumber starts at 600 and is incremented before each detail, so it ends
                // on the chunk's last line number.
                var beginLineNumber = accountLastLineNumber + chunks.Where(x => x.PartNumber < chunks.IndexOf(item) + 1).Sum(x => x.ChunkSize) + 1;
                var partLineNumber = accountLastLineNumber + chunks.Where(x => x.PartNumber < chunks.IndexOf(item) + 1).Sum(x => x.ChunkSize);
                var uniqueId = $"KEB{periodCoveredStart.Year}{periodCoveredStart.Month.ToString().PadLeft(2, '0')}{id.ToString().PadLeft(6, '0')}";
                var ledgerDocument = branch.GetELedgerDocument(contextRef.ledger_context, account, accountants, periodCoveredStart, periodCoveredEnd, uniqueId);
                
                var dataByMainAccount = data.OrderBy(x => x.MainAccountCode).ThenBy(x => x.EntryNumberCounter).GroupBy(x => x.MainAccountCode).ToList();
                decimal totalDebit = 0;
                decimal totalCredit = 0;
                foreach (var mainAccountGroup in dataByMainAccount)
                {
                    // Each sub-account group becomes one entry header carrying that group's debit
                    // and credit. The group's totals are added to the chunk totals and
                    // entryHeaderCount.
                    foreach (var subAccountGroup in mainAccountGroup.ToList().GroupBy(x => x.SubAccountCode))
                    {
                        var headerLine = subAccountGroup.First();
                        var (debit, credit) = subAccountGroup.GetDebitCredit();
                        totalDebit += debit;
                        totalCredit += credit;
                        entryHeaderCount++;
                        EntryHeader ledgerEntryHeader = headerLine.GetLedgerEntryHeader(branch, debit, credit);
                        foreach (var line in subAccountGroup.OrderBy(x => x.EntryNumberCounter))
                        {
                            partLineNumber++;
                            ledgerEntryHeader.EntryDetail.Add(line.GetLedgerEntryDetail(partLineNumber));
                        }

                        ledgerDocument.Xbrli.AccountingEntries.EntryHeader.Add(ledgerEntryHeader);
                    }
                }

                var fileName = $"{baseDirectory}{Path.DirectorySeparatorChar}{message.MessageELedgerQueueDto.GetFileName(accountInformation.PartyIdentification, branch, chunks, false, cloudDivisions.Count, chunks.IndexOf(item))}";
                var uuid = Guid.NewGuid();
                // The stamp below shares this uuid with the division record.
                var content = _gibDocumentSerializer.SerializeToByte(ledgerDocument, "kebir.xslt");

                var stampDocument = ledgerDocument.GetStampFromLedger(account.TaxDetailIncluded, uuid);

                var schemaSchematronCheckResponse = await _xsltService
                  .ValidateAsync(new ValidationRequest
                  {
                        Source = content,
                        SchematronValidationType = SchematronValidationType.EDEFTER_KEBIR,
                    });

                // The file is written before the validation result is checked, so an invalid book
                // is also left on disk.
                await File.WriteAllBytesAsync(fileName, content);

                // At most 10 errors of each kind are stored as JSON, and a kind with no errors is
                // stored as null.
                if (!schemaSchematronCheckResponse.Result.IsValidSchema || !schemaSchematronCheckResponse.Result.IsValidSchematron)
                {
                    await client.SetQueueLedgerStatusAsync(message.ELedgerQueueId, new SetQueueLedgerStatusCommand
                    {
                        Id = message.ELedgerQueueId,
                        SchemaError = schemaSchematronCheckResponse.Result.SchemaValidationErrors.Any() ? JsonSerializer.Serialize(schemaSchematronCheckResponse.Result.SchemaValidationErrors.Take(10)) : null,
                        SchematronError = schemaSchematronCheckResponse.Result.SchematronValidationErrors.Any() ? JsonSerializer.Serialize(schemaSchematronCheckResponse.Result.SchematronValidationErrors.Take(10)) : null,
                        QueueStatus = QueueStatus.SchError,
                    });

                    // Clearing and breaking drops every division of this run, including earlier
                    // valid chunks. The code after the loop still posts and publishes with the
                    // empty list.
                    newDivisions.Clear();
                    break;
                }

                // Totals are rounded to 2 decimals. EndLineNumber is the last number given to a
                // detail, or beginLineNumber-1 when the chunk has no lines.
                newDivisions.Add(new CreateELedgerDivisionRequestBase
                {
                    AccountInformationId = message.MessageELedgerQueueDto.AccountInformationId,
                    AccountInformationBranchId = message.MessageELedgerQueueDto.AccountInformationBranchId,
                    Year = periodCoveredStart.Year,
                    Period = periodCoveredStart.Month,
                    TotalDebit = Math.Round(totalDebit, 2),
                    TotalCredit = Math.Round(totalCredit, 2),
                    Uuid = uuid,
                    BookSize = content.Length,
                    IsEmpty = !data.Any(),
                    LineCount = data.Count(),
                    UniqueId = uniqueId,
                    PeriodCoveredStart = periodCoveredStart,
                    PeriodCoveredEnd = periodCoveredEnd,
                    BeginLineNumber = beginLineNumber,
                    EndLineNumber = partLineNumber,
                    BeginEntryNumberCounter = data.FirstOrDefault()?.EntryNumberCounter ?? 0,
                    EndEntryNumberCounter = data.LastOrDefault()?.EntryNumberCounter ?? 0,
                    EntryHeaderCount = entryHeaderCount,
                    ELedgerQueueId = message.ELedgerQueueId,
                    TaxDetailIncluded = account.TaxDetailIncluded,
                    DivisionDetails = data.GroupBy(x => x.MainAccountCode).Select(x => new DivisionDetail
                    {
                        MainAccountCode = x.Key,
                        MainAccountDescription = x.First().MainAccountDescription,
                        DebitTotal = x.Where(a => a.DebitCreditType == "D").Sum(a => a.Amount),
                        CreditTotal = x.Where(a => a.DebitCreditType == "C").Sum(a => a.Amount),
                        DebitEntryCount = x.Count(a => a.DebitCreditType == "D"),
                        CreditEntryCount = x.Count(a => a.DebitCreditType == "C")
                    }).ToList(),
                    BookPackageName = Path.GetFileNameWithoutExtension(fileName),
                    StampPackageName = Path.GetFileNameWithoutExtension(fileName.Replace("-K-", "-KB-")),
                    BookUnSignedLocalLocation = fileName,
                    StampUnSignedContent = _gibDocumentSerializer.SerializeToByte(stampDocument, "berat.xslt")
                        .CompressFile(Path.GetFileNameWithoutExtension(fileName.Replace("-K-", "-KB-"))+ ".xml"),
                });
            }

            // The published divisions are the ones the cloud returns from the post, not the local
            // requests.
            await _integrationEventPublisher.Publish<LedgerDivisionCreatedIntegrationEvent>(new LedgerDivisionCreatedIntegrationEvent
            {
                Divisions = (await client.PostLedgerDivisionsAsync(new CreateELedgerLedgerDivisionsCommand
                {
                    Divisions = newDivisions,
                })).ToList(),
                AccountInformationBranchId = message.MessageELedgerQueueDto.AccountInformationBranchId,
                AccountInformationId = message.MessageELedgerQueueDto.AccountInformationId,
                AccessToken = message.MessageELedgerQueueDto.AccessToken,
            }, CancellationToken.None);
        }
        catch (Exception ex)
        {
            // The exception is not rethrown, so the message completes once the queue is marked
            // Error with the full exception text. A failure of this call itself does propagate.
            await client.SetQueueLedgerStatusAsync(message.ELedgerQueueId, new SetQueueLedgerStatusCommand
            {
                Id = message.ELedgerQueueId,
                QueueStatus = QueueStatus.Error,
                ExceptionMessage = ex.ToString(),
            });
        }
    }
}
