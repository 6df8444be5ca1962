/*
 * Checks that XBRLToCSV.Convert turns a journal XML file into CSV text that CsvOperation reads
 * back as ELedgerBaseLine rows, one per entry detail. Journal holds a single entry header with two
 * details: a debit detail with sub-account and document fields, and a credit detail without them.
 * The test therefore covers both filled and missing values.
 */
using System.Text;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Infrastructure.Services;

namespace Briravan.ELedger.Desktop.Tests;

public class XBRLToCSVTests
{
    /// <summary>
    /// Header-level values such as the enterer, entry number, counter and a comment containing a
    /// comma and quotes appear once per entryHeader. Accounts and amounts sit in each entryDetail,
    /// and the party identifier appears only in the context's entity.
    /// </summary>
    internal const string Journal = """
        <?xml version="1.0" encoding="UTF-8"?>
        <edefter:defter xmlns:edefter="http://www.edefter.gov.tr" xmlns:xbrli="http://www.xbrl.org/2003/instance"
            xmlns:gl-cor="http://www.xbrl.org/int/gl/cor/2006-10-25" xmlns:gl-bus="http://www.xbrl.org/int/gl/bus/2006-10-25">
          <xbrli:xbrl>
            <xbrli:context id="journal_context">
              <xbrli:entity><xbrli:identifier scheme="http://www.gib.gov.tr">1234567890</xbrli:identifier></xbrli:entity>
            </xbrli:context>
            <gl-cor:accountingEntries>
              <gl-cor:entryHeader>
                <gl-cor:enteredBy contextRef="journal_context">Ayşe</gl-cor:enteredBy>
                <gl-cor:enteredDate contextRef="journal_context">2024-03-05</gl-cor:enteredDate>
                <gl-cor:entryNumber contextRef="journal_context">YEV-7</gl-cor:entryNumber>
                <gl-cor:entryComment contextRef="journal_context">Sale, "cash"</gl-cor:entryComment>
                <gl-bus:entryNumberCounter contextRef="journal_context">7</gl-bus:entryNumberCounter>
                <gl-cor:entryDetail>
                  <gl-cor:account>
                    <gl-cor:accountMainID contextRef="journal_context">100</gl-cor:accountMainID>
                    <gl-cor:accountMainDescription contextRef="journal_context">KASA</gl-cor:accountMainDescription>
                    <gl-cor:accountSub>
                      <gl-cor:accountSubDescription contextRef="journal_context">TL Kasa</gl-cor:accountSubDescription>
                      <gl-cor:accountSubID contextRef="journal_context">100.01</gl-cor:accountSubID>
                    </gl-cor:accountSub>
                  </gl-cor:account>
                  <gl-cor:amount contextRef="journal_context" unitRef="try" decimals="INF">1180.50</gl-cor:amount>
                  <gl-cor:debitCreditCode contextRef="journal_context">D</gl-cor:debitCreditCode>
                  <gl-cor:documentType contextRef="journal_context">invoice</gl-cor:documentType>
                  <gl-cor:documentNumber contextRef="journal_context">A-1</gl-cor:documentNumber>
                  <gl-cor:documentDate contextRef="journal_context">2024-03-04</gl-cor:documentDate>
                </gl-cor:entryDetail>
                <gl-cor:entryDetail>
                  <gl-cor:account>
                    <gl-cor:accountMainID contextRef="journal_context">600</gl-cor:accountMainID>
                    <gl-cor:accountMainDescription contextRef="journal_context">SATIŞLAR</gl-cor:accountMainDescription>
                  </gl-cor:account>
                  <gl-cor:amount contextRef="journal_context" unitRef="try" decimals="INF">1180.50</gl-cor:amount>
                  <gl-cor:debitCreditCode contextRef="journal_context">C</gl-cor:debitCreditCode>
                </gl-cor:entryDetail>
              </gl-cor:entryHeader>
            </gl-cor:accountingEntries>
          </xbrli:xbrl>
        </edefter:defter>
        """;

    [Fact]
    public async Task Convert_GivesOneCsvRowPerEntryDetail_ThatTheQueueReadsBack()
    {
        // Convert takes a file path, so the XML is written to a temporary file first.
        var path = Path.GetTempFileName();
        await File.WriteAllTextAsync(path, Journal);

        var csv = XBRLToCSV.Convert(path);
        // Reads the CSV's UTF-8 bytes with no column definitions and the last flag true. The
        // CsvOperation here is made directly, not taken from a service provider.
        var lines = await new CsvOperation().ReadFromCsvAsync<ELedgerBaseLine>(Encoding.UTF8.GetBytes(csv), null, true);

        // There are two rows for the two entryDetail elements, and the header's values are
        // repeated on each.
        Assert.Equal(2, lines.Count);
        var debit = lines[0];
        // The comment comes back with its comma and quotes intact, so quoting survives the trip
        // through CSV.
        Assert.Equal(("Ayşe", new DateTime(2024, 3, 5), 7, "YEV-7", "Sale, \"cash\""), (debit.EnteredBy, debit.EnteredDate, debit.EntryNumberCounter, debit.EntryNumber, debit.EntryComment));
        Assert.Equal(("100", "KASA", "100.01", "TL Kasa", 1180.50m, "D"), (debit.MainAccountCode, debit.MainAccountDescription, debit.SubAccountCode, debit.SubAccountDescription, debit.Amount, debit.DebitCreditType));
        // PartyIdentification is taken from the context identifier, not from the entry itself.
        Assert.Equal(("invoice", "A-1", new DateTime(2024, 3, 4), "1234567890"), (debit.DocumentType, debit.DocumentNumber, debit.DocumentDate, debit.PartyIdentification));
        var credit = lines[1];
        // The missing sub account becomes an empty string and the missing document date null.
        // Header values such as counter 7 still fill the credit row.
        Assert.Equal(("600", "", "C", null, 7), (credit.MainAccountCode, credit.SubAccountCode, credit.DebitCreditType, credit.DocumentDate, credit.EntryNumberCounter));
    }
}
