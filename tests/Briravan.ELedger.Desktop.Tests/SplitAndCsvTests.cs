/*
 * Checks, against the program's services from ProgramFactory, how ELedgerQueueSplitChunkQuery cuts
 * grouped entry lines into CSV parts and how ICsvOperation reads CSV files back into
 * ELedgerBaseLine. The split test sends the query through the program, then reads one written part
 * back with the same ICsvOperation, so both services are checked together. The read tests write
 * their own temporary files first.
 */
using System.Globalization;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;
using Briravan.ELedger.Desktop.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using static Briravan.ELedger.Desktop.Tests.CheckELedgerDataTests;

namespace Briravan.ELedger.Desktop.Tests;

public class SplitAndCsvTests : IClassFixture<ProgramFactory>
{
    private readonly ProgramFactory _program;
    private readonly ICsvOperation _csvOperation;

    public SplitAndCsvTests(ProgramFactory program)
    {
        _program = program;
        // Resolved once from the fixture's service provider and shared by every test in the class.
        _csvOperation = program.Services.GetRequiredService<ICsvOperation>();
    }

    [Fact]
    public async Task Split_CutsPartsOfAtMost25000LinesBetweenEntries_AndClosesDateGaps()
    {
        // All 12500 entries are numbered 2. The expected counts take each Entry as two lines, so
        // together they form one group of 25000 lines, exactly the part limit.
        var big = Enumerable.Range(0, 12500).SelectMany(_ => Entry(2, 10, new DateTime(2024, 3, 5)));
        List<ELedgerBaseLine> lines = [.. Entry(1, 10, new DateTime(2024, 3, 1)), .. big, .. Entry(3, 10, new DateTime(2024, 3, 20)), Line(3, "C", 0, new DateTime(2024, 3, 20))];

        // The groups go in reversed (3, 2, 1), and the expected part numbers show them coming back
        // in counter order.
        var parts = await _program.Send(new ELedgerQueueSplitChunkQuery { Id = Guid.NewGuid(), GroupedData = lines.GroupBy(x => x.EntryNumberCounter).Reverse().ToList() });

        // Entry 1's two lines cannot join the 25000-line group without passing the limit, so they
        // make a part of their own. The last part is entry 3's two lines plus the extra Line,
        // giving 3.
        Assert.Equal([(1, 2), (2, 25000), (3, 3)], parts.Select(x => (x.PartNumber, x.ChunkSize)));
        // Each part begins the day after the previous part ends: day 1 alone, then day 2 to the
        // entries' day 5, then day 6 to day 20. No day between parts is left uncovered.
        Assert.Equal(
        [
            (new DateTime(2024, 3, 1), new DateTime(2024, 3, 1)),
            (new DateTime(2024, 3, 2), new DateTime(2024, 3, 5)),
            (new DateTime(2024, 3, 6), new DateTime(2024, 3, 20))
        ], parts.Select(x => (x.BeginDate, x.EndDate)));
        Assert.Equal(25000, (await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(parts[1].FilePath)).Count(x => x.EntryNumberCounter == 2));
    }

    /// <summary>
    /// Maps each instance property to column 17 minus its position. The first property is therefore
    /// read from the last of the 18 columns, and the last property from the first.
    /// </summary>
    private static readonly Dictionary<string, int> Reversed = typeof(ELedgerBaseLine).GetProperties().Where(x => !x.GetMethod.IsStatic)
        .Select((x, i) => (x.Name, i)).ToDictionary(x => x.Name, x => 17 - x.i);

    private static async Task<string> Write(params string[] rows)
    {
        var path = Path.GetTempFileName();
        await File.WriteAllLinesAsync(path, rows);
        return path;
    }

    [Fact]
    public async Task ReadFromCsv_FollowsTheDefinitionsMappingDateFormatDecimalSeparatorAndDelimiter()
    {
        // The first line starts with '#', and Single() below allows only one record, so that line
        // must yield none. The data row holds the fields from the last property to the first, as
        // Reversed maps them.
        var path = await Write(
            "# exported by the ERP",
            "1234567890;;;04.03.2024;A-1;;invoice;D;1234,56;TL Kasa;100.01;KASA;100;Satış;YEV-7;7;05.03.2024;Ayşe");
        // Captured before the read so the final assertion can check, by reference, that reading
        // leaves the thread's culture unchanged.
        var culture = CultureInfo.CurrentCulture;

        // Uses the definitions, a day-first date format, a comma decimal separator and a semicolon
        // delimiter. The last argument is false, and the file has no header row.
        var line = (await _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(path, Reversed, "dd.MM.yyyy", ",", ";", false)).Single();

        Assert.Equal(("Ayşe", new DateTime(2024, 3, 5), 7, "YEV-7", "Satış"), (line.EnteredBy, line.EnteredDate, line.EntryNumberCounter, line.EntryNumber, line.EntryComment));
        Assert.Equal(("100", "KASA", "100.01", "TL Kasa", 1234.56m, "D"), (line.MainAccountCode, line.MainAccountDescription, line.SubAccountCode, line.SubAccountDescription, line.Amount, line.DebitCreditType));
        Assert.Equal(("invoice", "A-1", new DateTime(2024, 3, 4), "1234567890"), (line.DocumentType, line.DocumentNumber, line.DocumentDate, line.PartyIdentification));
        // The decimal comma is the reader's own: neither the CSV reader nor the database reads' decimal
        // handler leaves it on the thread.
        Assert.Equal((1234.56m, 100.5m), (new DecimalHandler(",").Parse("1234,56"), new DecimalHandler(",").Parse(100.5d)));
        Assert.Same(culture, CultureInfo.CurrentCulture);
    }

    [Fact]
    public async Task ReadFromCsv_ABadRow_ThrowsCsvParseExceptionWithTheRowAndItsText()
    {
        var path = await Write(
            "EnteredBy|EnteredDate|EntryNumberCounter|Amount",
            "Ayşe|2024-03-05|1|10",
            "Ayşe|05/03/2024|1|10");

        // The second data row's date does not match yyyy-MM-dd, so parsing fails on that row.
        var exception = await Assert.ThrowsAsync<CsvParseException>(() => _csvOperation.ReadFromCsvAsync<ELedgerBaseLine>(path, null, "yyyy-MM-dd", ".", "|"));

        // Row counts file lines from 1 with the header included, so the bad row is 3.
        Assert.Equal(3, exception.Row);
        Assert.Equal("Ayşe|05/03/2024|1|10", exception.RawRecord.TrimEnd());
    }
}
