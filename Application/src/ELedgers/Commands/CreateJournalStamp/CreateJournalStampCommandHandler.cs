/*
 * Builds the stamp document for one division of an e-ledger journal. When every other division
 * already has a stamp, it also builds an unsigned combined report. Handle fetches the journal over
 * the cloud API with the request's bearer token and validates its divisions. It then fills the
 * downloaded stamp template with tax lines, book size and a fresh unique ID, appends the stored
 * signature value, and uploads the zipped result with a new status. GetTaxEntryDetail turns
 * per-account totals summed across all divisions into single tax lines. One HttpClient, created
 * and disposed inside Handle, serves every API call.
 */
using System.Xml;
using System.Xml.Serialization;
using MediatR;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using FluentValidation.Results;
using Briravan.ELedger.Desktop.Application.Constants;

using System.Text;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateJournalStamp;

public class CreateJournalStampCommandHandler : IRequestHandler<CreateJournalStampCommand>
{
    private readonly IGibDocumentSerializer _gibDocumentSerializer;

    public CreateJournalStampCommandHandler(IGibDocumentSerializer gibDocumentSerializer)
    {
        _gibDocumentSerializer = gibDocumentSerializer;
    }

    /// <summary>
    /// Both validation checks throw before anything is uploaded. The later check for the combined
    /// report reads the statuses of the journal fetched at the start, not the server's state after
    /// the status update.
    /// </summary>
    public async Task Handle(CreateJournalStampCommand request, CancellationToken cancellationToken)
    {
        using HttpClient httpClient = new HttpClient();
        httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
        httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", request.AccessToken);
        ELedgerCloudAPIClient eLedgerCloudApiClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);

        var filteredELedgerJournals = await eLedgerCloudApiClient.GetELedgerJournalsAsync(request.AccountInformationId, request.AccountInformationBranchId, request.Year, request.Period, cancellationToken);

        // Only the first returned journal is used; an empty result makes First throw
        // InvalidOperationException before any validation.
        var eLedgerJournal = filteredELedgerJournals.First();
        // Period outside 1–12 makes the DateTime constructor throw. For example, Year 2024 and
        // Period 2 start from 1 Feb 2024, and LastDayOfMont().FirstHour() derives the value that
        // the latest division end must match.
        var monthLastDay = new DateTime(request.Year, request.Period, 1).LastDayOfMont().FirstHour();

        // The division with the greatest PeriodCoveredEnd, normalised with FirstHour, must equal
        // that value, or ValidationException 400-01 is thrown. Empty Divisions makes First throw.
        if (eLedgerJournal.Divisions.OrderByDescending(x => x.PeriodCoveredEnd).First().PeriodCoveredEnd.Date.FirstHour() != monthLastDay)
        {
            throw new ValidationException(
            [
           new ValidationFailure()
           {
               PropertyName = "periodCoveredStart",
               ErrorCode = "400-01",
               ErrorMessage = "İlgili dönem içerisinde ayın son gününü kapsayan bir defter yüklenmemiş! Boş bile olsa ayın son gününü de kapsayan defter yüklenmelidir."
           }
            ]);
        }

        // A single division still waiting to be signed is enough to block the stamp with code
        // 400-02.
        if (eLedgerJournal.Divisions.Any(x => x.ELedgerDivisionStatus == ELedgerDivisionStatus.WaitingToBeSigned))
        {
            throw new ValidationException(
            [
           new ValidationFailure()
           {
                  PropertyName = "eLedgerDivisionStatus",
                ErrorCode = "400-02",
                ErrorMessage = "İmzalanmayı bekleyen kayıtlar varken, berat oluşturulamaz."
           }
            ]);
        }

        // First throws if the requested division id is not among this journal's divisions.
        var activeDivision = eLedgerJournal.Divisions.First(x => x.Id == request.ELedgerDivisionId);
        // Totals cover details of every division in the journal, not only the active one. For
        // example, debits of 100 and 50 on code 600 in two divisions become one row with
        // DebitTotal 150.
        var divisionDetails = eLedgerJournal.Divisions.SelectMany(x => x.DivisionDetails).ToList();
        var groupedTotals = divisionDetails
             .GroupBy(account => account.MainAccountCode)
             .Select(group => new ELedgerDivisionDetailDto
             {
                 MainAccountCode = group.Key,
                 DebitTotal = group.Sum(account => account.DebitTotal),
                 CreditTotal = group.Sum(account => account.CreditTotal)
             }).ToList();

        var stampContentResponse = await eLedgerCloudApiClient.GetJournalStampContentAsync(request.AccountInformationId, request.AccountInformationBranchId, activeDivision.Id, false, cancellationToken);
        // The stamp content arrives as a zipped stream; its single file is read and deserialized
        // into the template that the steps below fill in.
        var stampData = _gibDocumentSerializer.DeSerialize<ELedgerStampDocument>(stampContentResponse.Stream.ReadSingleFileFromZip());

        // With TaxDetailIncluded, the header becomes one standard header with ten lines numbered 1
        // to 10, each listed account code once as debit and once as credit; otherwise the header
        // is set to null.
        if (activeDivision.TaxDetailIncluded)
        {
            stampData.Xbrli.AccountingEntries.EntryHeader = new List<EntryHeader>();
            stampData.Xbrli.AccountingEntries.EntryHeader.Add(new EntryHeader()
            {
                QualifierEntry = new QualifierEntry() { contextRef = contextRef.journal_context, Value = "standard" },
                EntryDetail = new List<EntryDetail>()
            });
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(1, "391", "Hesaplanan KDV", groupedTotals, debitCreditCode.D));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(2, "391", "Hesaplanan KDV", groupedTotals, debitCreditCode.C));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(3, "191", "İndirilecek KDV", groupedTotals, debitCreditCode.D));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(4, "191", "İndirilecek KDV", groupedTotals, debitCreditCode.C));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(5, "600", "Yurt İçi Satışlar", groupedTotals, debitCreditCode.D));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(6, "600", "Yurt İçi Satışlar", groupedTotals, debitCreditCode.C));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(7, "601", "Yurt Dışı Satışlar", groupedTotals, debitCreditCode.D));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(8, "601", "Yurt Dışı Satışlar", groupedTotals, debitCreditCode.C));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(9, "602", "Diğer Gelirler Hesabı", groupedTotals, debitCreditCode.D));
            stampData.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(GetTaxEntryDetail(10, "602", "Diğer Gelirler Hesabı", groupedTotals, debitCreditCode.C));
        }
        else
        {
            stampData.Xbrli.AccountingEntries.EntryHeader = null;
        }

        // Book size is divided by 1024 twice and rounded to two decimals; for example, 1,000,000
        // gives 0.95 and 3,145,728 gives 3.
        stampData.Xbrli.Context.Entity.Segment.MeasurableQuantity = new MeasurableQuantity()
        {
            contextRef = contextRef.journal_context,
            unitRef = unitRef.countable,
            Value = Math.Round(activeDivision.BookSize / 1024m / 1024m, 2)
        };

        // One new GUID becomes both the document's UniqueID and the Uuid sent with the status
        // update, linking the uploaded content to that status record.
        var stampIdAsGuid = Guid.NewGuid();
        stampData.Xbrli.Context.Entity.Segment.UniqueID.Value = stampIdAsGuid.ToString();

        var stampContent = _gibDocumentSerializer.SerializeToByte(stampData, "berat.xslt", null, false);

        #region Signer
        var xml = new XmlDocument();

        #region InsertSignature
        var digitalSignatureNamespace = "http://www.w3.org/2000/09/xmldsig#";
        using (MemoryStream stampMemoryStream = new MemoryStream(stampContent))
        {
            // The serialized stamp is reloaded as XML so that a ds:SignatureValue element in the
            // XML-DSig namespace, holding the division's stored signature value, can be appended
            // as the root's last child.
            xml.Load(stampMemoryStream);

            var signatureValue = xml.CreateElement("ds", "SignatureValue", digitalSignatureNamespace);
            signatureValue.InnerText = activeDivision.SignatureValue;
            xml.DocumentElement.AppendChild(signatureValue);

            // With indentation off and NewLineHandling.None, the writer adds no whitespace and
            // leaves line breaks unchanged when the signed document is saved.
            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = false;
            writerSettings.NewLineHandling = NewLineHandling.None;

            using (MemoryStream stampMemoryStreamContent = new MemoryStream())
            {
                // Disposing the writer right after Save flushes all output into the stream before
                // ToArray reads it.
                using (var writer = XmlWriter.Create(stampMemoryStreamContent, writerSettings)) xml.Save(writer);

                // The saved XML is compressed under StampPackageName plus .xml, and the active
                // division moves to StampCreatedAndWaitingToBeSign.
                await eLedgerCloudApiClient.UpdateJournalStatusAsync(new UploadJournalDivisionStatusCommand()
                {
                    AccountInformationId = request.AccountInformationId,
                    AccountInformationBranchId = request.AccountInformationBranchId,
                    ELedgerDivisionId = activeDivision.Id,
                    ELedgerDivisionStatus = ELedgerDivisionStatus.StampCreatedAndWaitingToBeSign,
                    Uuid = stampIdAsGuid,
                    Content = stampMemoryStreamContent.ToArray().CompressFile(activeDivision.StampPackageName + ".xml"),
                }, cancellationToken);

                // The active division is left out because its status in the fetched journal
                // predates the update above. With only one division the set is empty, so All
                // returns true and the report is built.
                if (eLedgerJournal.Divisions.Where(x => x.Id != activeDivision.Id).All(x => x.ELedgerDivisionStatus == ELedgerDivisionStatus.StampCreatedAndWaitingToBeSign))
                {
                    stampMemoryStreamContent.Position = 0;

                    // The report starts from stampContent, the bytes serialized before the
                    // signature was added. Every journal_context contextRef is rewritten to now by
                    // plain text replacement before deserializing again.
                    var stampXml = Encoding.UTF8.GetString(stampContent);
                    var nowContextStampXml = stampXml.Replace("contextRef=\"journal_context\"", "contextRef=\"now\"");

                    var eledgerStampDocument = _gibDocumentSerializer.DeSerialize<ELedgerStampDocument>(nowContextStampXml);

                    var sortedJournalDivisions = eLedgerJournal.Divisions.OrderBy(x => x.PeriodCoveredStart).ToList();
                    
                    // After sorting by start, the report spans from the earliest
                    // PeriodCoveredStart to the PeriodCoveredEnd of the division that starts last.
                    var combinedStampData = eledgerStampDocument.GetReportDocumentFromJournal(sortedJournalDivisions.First().PeriodCoveredStart.DateTime, sortedJournalDivisions.Last().PeriodCoveredEnd.DateTime, eLedgerJournal);
                    // The report is serialized with defterraporu.xslt, compressed under
                    // ReportDocumentPackageName plus .xml, and uploaded unsigned against the
                    // journal id.
                    var resultContent = _gibDocumentSerializer.SerializeToByte(combinedStampData,"defterraporu.xslt", null, false).CompressFile(eLedgerJournal.ReportDocumentPackageName + ".xml");
                    using (MemoryStream unSignedCombinedStampContent = new MemoryStream(resultContent))
                    {

                        await eLedgerCloudApiClient.UploadUnSignedJournalReportDocumentAsync(new UploadReportContent()
                        {
                            AccountInformationId = request.AccountInformationId,
                            AccountInformationBranchId = request.AccountInformationBranchId,
                            Content = resultContent,
                            ELedgerJournalId = eLedgerJournal.Id
                        }, cancellationToken);
                    }
                }
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Every element of the line is tagged journal_context. The amount is CreditTotal for C and
    /// DebitTotal otherwise, from the first grouped row matching the code, or 0 when none matches;
    /// for example, code 601 absent from the details yields 0 on both its lines.
    /// </summary>
    private EntryDetail GetTaxEntryDetail(int lineNumber, string mainAccountCode, string mainAccountDesc, List<ELedgerDivisionDetailDto> data, debitCreditCode debitCreditCode)
    {
        var entryDetail = new EntryDetail()
        {
            LineNumber = new LineNumber() { contextRef = contextRef.journal_context, Value = lineNumber.ToString() },
            Account = new Account()
            {
                AccountMainID = new AccountMainID() { contextRef = contextRef.journal_context, Value = mainAccountCode },
                AccountMainDescription = new AccountMainDescription() { contextRef = contextRef.journal_context, Value = mainAccountDesc },
                AccountSub = null
            },
            Amount = new Amount { contextRef = contextRef.journal_context, decimals = decimals.INF, unitRef = unitRef.@try, Value = debitCreditCode == debitCreditCode.C ? data.FirstOrDefault(x => x.MainAccountCode == mainAccountCode)?.CreditTotal ?? 0m : data.FirstOrDefault(x => x.MainAccountCode == mainAccountCode)?.DebitTotal ?? 0m },
            DebitCreditCode = new DebitCreditCode() { contextRef = contextRef.journal_context, Value = debitCreditCode },
            XbrlInfo = new XbrlInfo() { XbrlInclude = new XbrlInclude() { contextRef = contextRef.journal_context, Value = "period_change" } }
        };
        return entryDetail;
    }

}
