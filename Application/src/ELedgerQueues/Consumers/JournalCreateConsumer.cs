/*
 * Handles the event raised once a ledger queue file has been read and split into CSV chunks, and
 * turns each chunk into a journal XML book plus a compressed stamp document. It pulls the account,
 * branch, accountant and current journal sequence from the cloud API, then walks the chunks in
 * list order. Each chunk's line and unique-ID numbering continues from the sequence and from the
 * sizes of earlier chunks. Each book is written to disk and validated, and the built divisions are
 * posted in one call before a division-created event is published. Any failure is reported back to
 * the queue as a status instead of being rethrown.
 */
using MassTransit;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;
using System.Globalization;
using System.Net.Http.Headers;
using static Briravan.ELedger.Desktop.Application.Constants.EnvironmentVariables;
using static Briravan.ELedger.Desktop.Application.Constants.SchematronValidationType;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;

/// <summary>
/// Consumer for the analyzed-queue event; its collaborators are injected through the constructor
/// and shared by every chunk processed in one Consume call.
/// </summary>
public class JournalCreateConsumer : IConsumer<ELedgerQueueReadedAndAnalyzedIntegrationEvent>
{
    private readonly ICsvOperation _csvOperation;
    private readonly IGibDocumentSerializer _gibDocumentSerializer;
    private readonly IXsltService _xsltService;
    private readonly IIntegrationEventPublisher _integrationEventPublisher;

    public JournalCreateConsumer(ICsvOperation csvOperation, IGibDocumentSerializer gibDocumentSerializer, IXsltService xsltService, IIntegrationEventPublisher integrationEventPublisher)
    {
        _csvOperation = csvOperation;
        _gibDocumentSerializer = gibDocumentSerializer;
        _xsltService = xsltService;
        _integrationEventPublisher = integrationEventPublisher;
    }

    public async Task Consume(ConsumeContext<ELedgerQueueReadedAndAnalyzedIntegrationEvent> context)
    {
        var message = context.Message;
        // Forces en-US number and date conventions, so CSV parsing and XML serialization use a dot
        // decimal separator regardless of the machine's culture.
        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");

        using (var httpClient = new HttpClient())
        {
            try
            {
                httpClient.BaseAddress = new Uri(GET_BASE_URI);
                // Every cloud call in this method authenticates with the access token carried in
                // the queue message, not with a token owned by this service.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", message.MessageELedgerQueueDto.AccessToken);

                ELedgerCloudAPIClient eLedgerCloudAPIClient = new ELedgerCloudAPIClient(GET_BASE_URI, httpClient);
                // Any exception from here on, including First() finding no matching account
                // information or branch, is caught below and reported as an Error status.
                try
                {
                    var accountInformations = await eLedgerCloudAPIClient.GetAccountInformationsAsync();
                    var account = await eLedgerCloudAPIClient.GetSessionAccountAsync();
                    var accountants = await eLedgerCloudAPIClient.GetAccountantsAsync();
                    var accountInformation = accountInformations.First(x => x.Id == message.MessageELedgerQueueDto.AccountInformationId);
                    var branch = accountInformation.Branches.First(x => x.Id == message.MessageELedgerQueueDto.AccountInformationBranchId);

                    var chunks = context.Message.Chunks;

                    var sequence = await eLedgerCloudAPIClient.GetELedgerJournalSequenceAsync(message.MessageELedgerQueueDto.AccountInformationId, message.MessageELedgerQueueDto.AccountInformationBranchId, message.MessageELedgerQueueDto.Year, message.MessageELedgerQueueDto.Period);
                    // Running line-number base for this period; every chunk's numbering is offset
                    // from it.
                    int accountLastLineNumber = sequence.LastLineNumber;
                    // Exported books go in an "ExportedJournal" folder next to the chunk folder.
                    // For chunks in .../job/chunks/, files go to .../job/ExportedJournal. An empty
                    // chunk list throws here and ends in the Error status.
                    var sourceDirectoryInfo = new DirectoryInfo(Path.GetDirectoryName(chunks.First().FilePath));
                    var baseDirectory = Path.Combine(sourceDirectoryInfo.Parent.FullName, "ExportedJournal");
                    if (!Directory.Exists(baseDirectory))
                    {
                        Directory.CreateDirectory(baseDirectory);
                    }

                    var newDivisions = new List<CreateELedgerDivisionRequestBase>();
                    // Existing divisions come from the first journal the cloud returns, or an
                    // empty list when there is none; their count feeds the file-name numbering.
                    var cloudDivisions = (await eLedgerCloudAPIClient.GetELedgerJournalsAsync(message.MessageELedgerQueueDto.AccountInformationId, message.MessageELedgerQueueDto.AccountInformationBranchId, message.MessageELedgerQueueDto.Year, message.MessageELedgerQueueDto.Period))?.FirstOrDefault()?.Divisions ?? new List<ELedgerDivisionDto>();

                    foreach (var chunk in chunks)
                    {
                        // The culture is reapplied at the start of each chunk, so every chunk is
                        // processed under en-US as well.
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
                        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");

                        var chunkIndex = chunks.IndexOf(chunk);

                        var itemData = await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(chunk.FilePath);
                        // AsOrdered keeps the CSV row order, which FirstOrDefault/LastOrDefault
                        // rely on below to read the first and last entry counters.
                        var data = itemData.AsParallel().AsOrdered();

                        var (periodCoveredStart, periodCoveredEnd) = message.MessageELedgerQueueDto.GetPeriod(chunks, chunkIndex);
                        // With LastUniqueId 10, chunk index 0 gets 11 and index 2 gets 13.
                        var uniqueId = sequence.LastUniqueId + chunkIndex + 1; //server bu operasyon sırasında değiştiği için queueden aktarılan son uniqueId'si güncelleniyor.
                        var beginLineNumber = accountLastLineNumber + chunks.Where(x => x.PartNumber < (chunkIndex + 1)).Sum(x => x.ChunkSize) + 1;
                        // Starts one below beginLineNumber because it is incremented before each
                        // line is numbered. After the loop it holds the chunk's last line number,
                        // which is used as EndLineNumber.
                        var partLineNumber = accountLastLineNumber + chunks.Where(x => x.PartNumber < (chunkIndex + 1)).Sum(x => x.ChunkSize);

                        // Lines are grouped into journal entries by counter and sorted by counter,
                        // so entries appear in ascending order even if the file is not.
                        var entryNumberGrouped = data.GroupBy(x => x.EntryNumberCounter).ToList().OrderBy(x => x.Key).ToList();
                        // Month 3 and uniqueId 42 give "YEV" + year + "03" + "000042". The month
                        // is padded to two digits and the ID to six.
                        var uniqueIdStr = $"YEV{periodCoveredStart.Year}{(periodCoveredStart.Month).ToString().PadLeft(2, '0')}{uniqueId.ToString().PadLeft(6, '0')}";

                        var journalDocument = branch.GetELedgerDocument(contextRef.journal_context, account, accountants, periodCoveredStart, periodCoveredEnd, uniqueIdStr);

                        foreach (var entryLines in entryNumberGrouped)
                        {
                            // The entry header's fields are taken from the first line of the
                            // entry.
                            var headerLine = entryLines.First();
                            // Entry totals are rounded to two decimals. The division totals
                            // further down are summed unrounded.
                            var totalDebit = Math.Round(entryLines.Where(x => x.DebitCreditType == "D").Sum(x => x.Amount), 2);
                            var totalCredit = Math.Round(entryLines.Where(x => x.DebitCreditType == "C").Sum(x => x.Amount), 2);
                            var entryHeader = headerLine.GetJournalEntryHeader(branch, totalDebit, totalCredit);
                            foreach (var item in entryLines)
                            {
                                partLineNumber++;
                                entryHeader.EntryDetail.Add(item.GetJournalEntryDetail(partLineNumber));
                            }
                            journalDocument.Xbrli.AccountingEntries.EntryHeader.Add(entryHeader);
                        }

                        var fileName = $"{baseDirectory}{Path.DirectorySeparatorChar}" + message.MessageELedgerQueueDto.GetFileName(accountInformation.PartyIdentification, branch, chunks, true, cloudDivisions.Count, chunkIndex);
                        var uuid = Guid.NewGuid();
                        // Serializes the whole chunk document with the journal stylesheet. These
                        // bytes are validated, written to disk and measured for BookSize.
                        var content = _gibDocumentSerializer.SerializeToByte(journalDocument, "yevmiye.xslt");
                        // The stamp shares this uuid with the division record, which links the
                        // book and its stamp.
                        var stampDocument = journalDocument.GetStampFromJournal(account.TaxDetailIncluded, uuid);
                        var schemaSchematronCheckResponse = await _xsltService.ValidateAsync(new ValidationRequest()
                        {
                            Source = content,
                            SchematronValidationType = EDEFTER_YEVMIYE
                        });
                        // The book is written before the result is checked, so a file that fails
                        // validation is still left on disk.
                        await File.WriteAllBytesAsync(fileName, content);
                        // A schema or schematron failure marks the queue SchError, clears the
                        // divisions built so far and stops processing later chunks.
                        if (!schemaSchematronCheckResponse.Result.IsValidSchema || !schemaSchematronCheckResponse.Result.IsValidSchematron)
                        {
                            await eLedgerCloudAPIClient.SetQueueJournalStatusAsync(message.ELedgerQueueId, new SetQueueJournalStatusCommand()
                            {
                                Id = message.ELedgerQueueId,
                                SchemaError = schemaSchematronCheckResponse.Result.SchemaValidationErrors.Any() ? System.Text.Json.JsonSerializer.Serialize(schemaSchematronCheckResponse.Result.SchemaValidationErrors.Take(10)) : null,
                                SchematronError = schemaSchematronCheckResponse.Result.SchematronValidationErrors.Any() ? System.Text.Json.JsonSerializer.Serialize(schemaSchematronCheckResponse.Result.SchematronValidationErrors.Take(10)) : null,
                                QueueStatus = QueueStatus.SchError
                            });
                            newDivisions.Clear();
                            break;
                        }
                        // Chunk totals, counts and the first and last entry counters are computed
                        // over the chunk's lines. An empty chunk yields zero totals, counter 0 and
                        // IsEmpty true.
                        newDivisions.Add(new CreateELedgerDivisionRequestBase()
                        {
                            AccountInformationId = message.MessageELedgerQueueDto.AccountInformationId,
                            AccountInformationBranchId = message.MessageELedgerQueueDto.AccountInformationBranchId,
                            Year = periodCoveredStart.Year,
                            Period = periodCoveredStart.Month,
                            TotalDebit = data.Where(x => x.DebitCreditType == "D").Sum(x => x.Amount),
                            TotalCredit = data.Where(x => x.DebitCreditType == "C").Sum(x => x.Amount),
                            Uuid = uuid,
                            BookSize = content.Length,
                            IsEmpty = !data.Any(),
                            LineCount = data.Count(),
                            UniqueId = uniqueIdStr,
                            PeriodCoveredStart = periodCoveredStart,
                            PeriodCoveredEnd = periodCoveredEnd,
                            BeginLineNumber = beginLineNumber,
                            EndLineNumber = partLineNumber,
                            BeginEntryNumberCounter = data.FirstOrDefault()?.EntryNumberCounter ?? 0,
                            EndEntryNumberCounter = data.LastOrDefault()?.EntryNumberCounter ?? 0,
                            EntryHeaderCount = entryNumberGrouped.Count,
                            ELedgerQueueId = message.ELedgerQueueId,
                            TaxDetailIncluded = account.TaxDetailIncluded,
                            DivisionDetails = data.GroupBy(x => x.MainAccountCode).Select(x => new DivisionDetail()
                            {
                                MainAccountCode = x.Key,
                                MainAccountDescription = x.First().MainAccountDescription,
                                DebitTotal = x.Where(a => a.DebitCreditType == "D").Sum(a => a.Amount),
                                CreditTotal = x.Where(a => a.DebitCreditType == "C").Sum(a => a.Amount),
                                DebitEntryCount = x.Count(a => a.DebitCreditType == "D"),
                                CreditEntryCount = x.Count(a => a.DebitCreditType == "C"),
                            }).ToList(),
                            BookPackageName = Path.GetFileNameWithoutExtension(fileName),
                            StampPackageName = Path.GetFileNameWithoutExtension(fileName.Replace("-Y-", "-YB-")),
                            BookUnSignedLocalLocation = fileName,
                            StampUnSignedContent = _gibDocumentSerializer.SerializeToByte(stampDocument, "berat.xslt").CompressFile(Path.GetFileNameWithoutExtension(fileName.Replace("-Y-", "-YB-")) + ".xml"),
                        });
                    }

                    // All chunk divisions are posted in a single request only after the loop ends.
                    var response = await eLedgerCloudAPIClient.PostJournalDivisionsAsync(new CreateELedgerJournalDivisionsCommand()
                    {
                        Divisions = newDivisions
                    });

                    // The divisions returned by the cloud are forwarded with the ids and access
                    // token, so the next consumer can continue with the same credentials.
                    await _integrationEventPublisher.Publish(new JournalDivisionCreatedIntegrationEvent()
                    {
                        Divisions = response.ToList(),
                        AccountInformationBranchId = message.MessageELedgerQueueDto.AccountInformationBranchId,
                        AccountInformationId = message.MessageELedgerQueueDto.AccountInformationId,
                        AccessToken = message.MessageELedgerQueueDto.AccessToken
                    }, CancellationToken.None);
                }
                catch (Exception ex)
                {
                    // The full exception text is stored on the queue. The exception is not
                    // rethrown, so Consume completes normally; only a failure of this status call
                    // itself escapes.
                    await eLedgerCloudAPIClient.SetQueueJournalStatusAsync(message.ELedgerQueueId, new SetQueueJournalStatusCommand()
                    {
                        Id = message.ELedgerQueueId,
                        QueueStatus = QueueStatus.Error,
                        ExceptionMessage = ex.ToString()
                    });
                }

            }
            finally
            {
                // Runs even when the status call in the catch throws.
                httpClient.Dispose();
            }
        }
    }
}
