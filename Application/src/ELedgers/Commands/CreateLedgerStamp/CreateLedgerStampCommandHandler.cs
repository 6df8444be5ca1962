/*
 * Builds the stamp (berat) XML for one ledger division and uploads it. It reads the period's
 * ledger through the cloud API and refuses to continue unless the latest division covers the
 * month's last day and no division is waiting to be signed. It then sums debits and credits per
 * main account across all divisions and downloads the stamp template. It fills the template with
 * optional tax lines, the book size and a fresh UUID, and appends the division's signature value.
 * Last, it sends the compressed XML back with a new division status.
 */
using FluentValidation;
using FluentValidation.Results;
using MediatR;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using System.Net.Http.Headers;
using System.Xml;
using ValidationException = Briravan.ELedger.Desktop.Application.Common.Exceptions.ValidationException;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateLedgerStamp;

public class CreateLedgerStampCommandHandler : IRequestHandler<CreateLedgerStampCommand>
{
    /// <summary>
    /// Reads the downloaded template into the model and writes the finished model back to XML
    /// bytes.
    /// </summary>
    private readonly IGibDocumentSerializer _gibDocumentSerializer;

    public CreateLedgerStampCommandHandler(IGibDocumentSerializer gibDocumentSerializer)
    {
        _gibDocumentSerializer = gibDocumentSerializer;
    }

    public async Task Handle(CreateLedgerStampCommand request, CancellationToken cancellationToken)
    {
        using HttpClient httpClient = new HttpClient();

        // The HttpClient is created per call and disposed when Handle returns; the base address
        // and bearer token are set before the API client that uses it is built.
        httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", request.AccessToken);
        ELedgerCloudAPIClient eLedgerCloudApiClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);

        // First() throws InvalidOperationException if the API returns no ledger for the period;
        // any further ledgers are ignored.
        ELedgerDto eLedger = (await eLedgerCloudApiClient.GetELedgerLedgersAsync(request.AccountInformationId, request.AccountInformationBranchId, request.Year,request.Period, cancellationToken)).First();

        // Period is used as the month, so a value outside 1–12 makes the DateTime constructor
        // throw ArgumentOutOfRangeException before any check runs.
        var monthLastDay = new DateTime(request.Year, request.Period, 1).LastDayOfMont().FirstHour();

        //sonraki aya damgalama çekilirken bir onceki ayda beratta kapsanmayan son gün için defter yükleniyor olup olmadığının kontrolü yapılır
        if (eLedger.Divisions.OrderByDescending(x => x.PeriodCoveredEnd).First().PeriodCoveredEnd.Date.FirstHour() != monthLastDay)
        {
            // Both sides are reduced with Date and FirstHour so only the day is compared; an empty
            // Divisions list makes First() throw instead of producing this error.
            throw new ValidationException(new List<ValidationFailure> {
            new ValidationFailure()
            {
                PropertyName= "periodCoveredStart",
                ErrorCode ="400-01",
                ErrorMessage ="İlgili dönem içerisinde ayın son gününü kapsayan bir defter yüklenmemiş! Boş bile olsa ayın son gününü de kapsayan defter yüklenmelidir."
            } });
        }

        // The status of every division in the ledger is checked, not just the requested one.
        if (eLedger.Divisions.Any(x => x.ELedgerDivisionStatus == ELedgerDivisionStatus.WaitingToBeSigned ))
        {
            throw new ValidationException(new List<ValidationFailure> {
            new ValidationFailure()
            {
                PropertyName= "eLedgerDivisionStatus",
                ErrorCode ="400-02",
                ErrorMessage ="İmzalanmayı bekleyen kayıtlar varken, berat oluşturulamaz."
            } });
        }

        // Throws InvalidOperationException if the requested division id is not among the ledger's
        // divisions; this runs only after both validations have passed.
        ELedgerDivisionDto activeDivision = eLedger.Divisions.First(x => x.Id == request.ELedgerDivisionId);

        // Details from every division are pooled, so the tax line amounts reflect the whole ledger
        // rather than the active division alone.
        List<ELedgerDivisionDetailDto> allAccounts = eLedger.Divisions.SelectMany(x => x.DivisionDetails).ToList();

        // Example: two details with code "600" and debits 100 and 50 collapse into one row with
        // debit 150.
        var groupedTotals = allAccounts
            .GroupBy(account => account.MainAccountCode)
            .Select(group => new ELedgerDivisionDetailDto
        {
            MainAccountCode = group.Key,
            DebitTotal = group.Sum(account => account.DebitTotal),
            CreditTotal = group.Sum(account => account.CreditTotal)
        }).ToList();

        // The response stream is a zip archive; the single file inside it is deserialized as the
        // stamp document on the next line.
        FileResponse result = await eLedgerCloudApiClient.GetLedgerStampContentAsync(request.AccountInformationId, request.AccountInformationBranchId, activeDivision.Id, false,cancellationToken);

        ELedgerStampDocument eledgerDocument = _gibDocumentSerializer.DeSerialize<ELedgerStampDocument>(result.Stream.ReadSingleFileFromZip());


        // With tax detail, any existing headers are replaced by one "standard" header holding ten
        // lines: a debit and a credit line for 391, 191, 600, 601 and 602, numbered 1 to 10;
        // without it, the header list is set to null.
        if (activeDivision.TaxDetailIncluded)
        {
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader = new List<EntryHeader>();

            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.Add(new EntryHeader()
            {
                QualifierEntry = new QualifierEntry
                {
                    contextRef = contextRef.ledger_context,
                    Value = "standard"
                },
                EntryDetail = new List<EntryDetail>()
            });

            // FirstOrDefault here returns the header added just above, so every line lands in that
            // one header.
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(1, "391", "Hesaplanan KDV", groupedTotals, debitCreditCode.D));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(2, "391", "Hesaplanan KDV", groupedTotals, debitCreditCode.C));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(3, "191", "İndirilecek KDV", groupedTotals, debitCreditCode.D));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(4, "191", "İndirilecek KDV", groupedTotals, debitCreditCode.C));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(5, "600", "Yurt İçi Satışlar", groupedTotals, debitCreditCode.D));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(6, "600", "Yurt İçi Satışlar", groupedTotals, debitCreditCode.C));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(7, "601", "Yurt Dışı Satışlar", groupedTotals, debitCreditCode.D));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(8, "601", "Yurt Dışı Satışlar", groupedTotals, debitCreditCode.C));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(9, "602", "Diğer Gelirler Hesabı", groupedTotals, debitCreditCode.D));
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(this.GetTaxEntryDetail(10, "602", "Diğer Gelirler Hesabı", groupedTotals, debitCreditCode.C));
        }
        else
        {
            eledgerDocument.Xbrli.AccountingEntries.EntryHeader = null;
        }

        // BookSize is divided by 1024 twice and rounded to two decimals; for example, 1,572,864
        // becomes 1.5.
        eledgerDocument.Xbrli.Context.Entity.Segment.MeasurableQuantity = new MeasurableQuantity 
        {
            contextRef = contextRef.ledger_context,
            unitRef = unitRef.countable,
            Value = Math.Round(activeDivision.BookSize / 1024m / 1024m, 2)
        };

        // The same UUID goes into the document and into the status update, linking the uploaded
        // content to this document.
        Guid uuid = Guid.NewGuid();
        eledgerDocument.Xbrli.Context.Entity.Segment.UniqueID.Value = uuid.ToString();

        byte[] originalDocument = _gibDocumentSerializer.SerializeToByte<ELedgerStampDocument>(eledgerDocument,"berat.xslt");

        string dsigNamespace = "http://www.w3.org/2000/09/xmldsig#";

        XmlDocument doc = new XmlDocument();
        using (MemoryStream stampMemoryStream = new MemoryStream(originalDocument))
        {
            doc.Load(stampMemoryStream);

            // The ds:SignatureValue element is appended as the last child of the root after
            // serialization, so the model itself never holds the signature.
            XmlElement signatureElement = doc.CreateElement("ds", "SignatureValue", dsigNamespace);
            signatureElement.InnerText = activeDivision.SignatureValue;
            doc.DocumentElement.AppendChild(signatureElement);

            // No indentation and no newline changes, so the saved bytes add no whitespace to the
            // loaded document.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.NewLineHandling = NewLineHandling.None;

            using (MemoryStream stampMemoryStreamContent = new MemoryStream())
            {
                // The writer is disposed before ToArray is called, so all output has been flushed
                // into the stream.
                using (var writer = XmlWriter.Create(stampMemoryStreamContent, settings)) doc.Save(writer);

                // Uploads the XML zipped under StampPackageName plus ".xml" and moves the division
                // to StampCreatedAndWaitingToBeSign.
                await eLedgerCloudApiClient.UpdateLedgerStatusAsync(new UploadLedgerDivisionStatusCommand
                {
                    AccountInformationId = request.AccountInformationId,
                    AccountInformationBranchId = request.AccountInformationBranchId,
                    ELedgerDivisionId = activeDivision.Id,
                    ELedgerDivisionStatus = ELedgerDivisionStatus.StampCreatedAndWaitingToBeSign,
                    Uuid = uuid,
                    Content = stampMemoryStreamContent.ToArray().CompressFile(activeDivision.StampPackageName+".xml")
                },cancellationToken);
            }
        }
    }

    private ELedger.Desktop.Application.Common.Models.EntryDetail GetTaxEntryDetail(int lineNumber, string mainAccountCode, string mainAccountDesc, List<ELedgerDivisionDetailDto> data ,debitCreditCode debitCreditCode)
    {
        return new ELedger.Desktop.Application.Common.Models.EntryDetail()
        {
            LineNumber = new LineNumber
            {
                contextRef = contextRef.ledger_context,
                Value = lineNumber.ToString()
            },
            Account = new Common.Models.Account
            {
                AccountMainID = new AccountMainID
                {
                    contextRef = contextRef.ledger_context,
                    Value = mainAccountCode
                },
                AccountMainDescription = new AccountMainDescription
                {
                    contextRef = contextRef.ledger_context,
                    Value = mainAccountDesc
                },
                AccountSub = null
            },
            Amount = new Amount
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = debitCreditCode == debitCreditCode.D ? (data.FirstOrDefault(x => x.MainAccountCode== mainAccountCode)?.DebitTotal ?? 0) : (data.FirstOrDefault(x => x.MainAccountCode == mainAccountCode) ?.CreditTotal ?? 0)
            },
            DebitCreditCode = new DebitCreditCode
            {
                contextRef = contextRef.ledger_context,
                Value = debitCreditCode
            },
            XbrlInfo = new XbrlInfo
            {
                XbrlInclude = new XbrlInclude
                {
                    contextRef = contextRef.ledger_context,
                    Value = "period_change"
                }
            }
        };
    }
}
