/*
 * Feeds the program queues whose sources are an Excel workbook, an XBRL journal and a Firebird ERP
 * database, and runs ad-hoc queries on that database through /api/run-query. It borrows the
 * posting and polling helpers of ELedgerQueueTests on the same CloudFixture, and every queue goes
 * to OtherBranch. The ERP tests first write their own rows to LEDGER_LINES for one month. They
 * then either queue a source definition held by the cloud data or post a query directly, and read
 * the results back as journal divisions or query rows.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using ClosedXML.Excel;
using FirebirdSql.Data.FirebirdClient;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Tests;

/// <summary>
/// J4 to J6 and J8: queues from Excel, XBRL and a Firebird ERP database (the server .ci/firebird
/// starts), and a query run on it. Branch 3333 has no fiscal year of its own, so each test takes a
/// month of 2022 that no other test uses.
/// </summary>
[Collection("cloud")]
public class SourcesTests
{
    /// <summary>
    /// Points at a Firebird server on local port 3050, which the ERP tests need running.
    /// </summary>
    private const string ConnectionString = "DataSource=127.0.0.1;Port=3050;Database=/var/lib/firebird/3.0/data/eledger.fdb;User=ELEDGER;Password=eledger";
    /// <summary>
    /// Source definitions looked up by id in the cloud data; the broken one's query fails on
    /// NO_SUCH_TABLE, as the last test asserts.
    /// </summary>
    private static readonly Guid ErpDefinition = Guid.Parse("55555555-5555-5555-5555-555555555555");
    private static readonly Guid BrokenErpDefinition = Guid.Parse("66666666-6666-6666-6666-666666666666");

    private readonly CloudFixture _cloud;
    private readonly ELedgerQueueTests _queues;

    public SourcesTests(CloudFixture cloud)
    {
        _cloud = cloud;
        // Builds ELedgerQueueTests on the same fixture only to reuse its helpers; none of its
        // tests run from here.
        _queues = new ELedgerQueueTests(cloud);
    }

    private async Task<JsonNode> Journal(Guid queueId, int period, int year = 2022)
    {
        // Asserts that the queue succeeded before waiting, so a failed read shows its status
        // instead of a timeout.
        Assert.Equal("QueueProcessSuccededAndLedgerIsBeingCreated", (string)(await _queues.Status(queueId))[0]["eLedgerQueueStatus"]);
        return (await _queues.Divisions("journals", period, 1, year, CloudFixture.OtherBranch))[0]["divisions"][0];
    }

    /// <summary>
    /// A workbook of the lines in the default column order; entry 2's dates are written as text.
    /// </summary>
    internal static string WriteExcel(List<ELedgerBaseLine> lines)
    {
        // Row 1 holds the property names and data starts at row 2, in the same column order that
        // WriteCsv uses.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "january.xlsx");
        using (var workbook = new XLWorkbook())
        {
            var sheet = workbook.AddWorksheet("Yevmiye");
            var columns = typeof(ELedgerBaseLine).GetProperties().Where(x => !x.GetMethod.IsStatic).ToList();
            columns.ForEach(x => sheet.Cell(1, columns.IndexOf(x) + 1).Value = x.Name);
            var row = 2;
            foreach (var line in lines)
            {
                foreach (var column in columns)
                {
                    var value = column.GetValue(line);
                    // Entry 2's dates are written as yyyy-MM-dd strings and every other date as a
                    // date cell, so one file tests both readings; decimals and ints stay numeric.
                    sheet.Cell(row, columns.IndexOf(column) + 1).Value = value switch
                    {
                        DateTime date when line.EntryNumberCounter == 2 => date.ToString("yyyy-MM-dd"),
                        DateTime date => date,
                        decimal amount => amount,
                        int number => number,
                        _ => (string)value
                    };
                }
                row++;
            }
            workbook.SaveAs(path);
        }
        return path;
    }

    [Fact]
    public async Task J4_AnExcelQueue_ReadsDateCellsAndTextDates_IntoDivisions()
    {
        // Month(1, 2) gives two entries of two lines: 4 lines and debits of 101 + 102 = 203, with
        // entry 2's text dates read alongside entry 1's date cells.
        var journal = await Journal(await _queues.PostQueue(WriteExcel(ELedgerQueueTests.Month(1, 2, year: 2022)), 1, year: 2022, branch: CloudFixture.OtherBranch), 1);

        Assert.Equal((4, 203m, new DateTimeOffset(2022, 1, 1, 0, 0, 0, TimeSpan.Zero)), ((int)journal["lineCount"], (decimal)journal["totalDebit"], (DateTimeOffset)journal["periodCoveredStart"]));
    }

    [Fact]
    public async Task J5_AnXbrlJournalQueue_IsConvertedAndGoesOnAsACsvQueue()
    {
        // The XBRL journal text comes from XBRLToCSVTests.
        var path = Path.GetTempFileName();
        await File.WriteAllTextAsync(path, XBRLToCSVTests.Journal);

        // A lastEntryNumberCounter of 6 makes the converted entry's counter 7, which both the
        // begin and end counters show.
        var queueId = await _queues.PostQueue(path, 3, 6, sourceType: "Xbrl", year: 2024, branch: CloudFixture.OtherBranch);

        var journal = await Journal(queueId, 3, 2024);
        Assert.Equal((2, 1180.50m, 7, 7), ((int)journal["lineCount"], (decimal)journal["totalDebit"], (int)journal["beginEntryNumberCounter"], (int)journal["endEntryNumberCounter"]));
    }

    private static async Task InsertErpLines(int period)
    {
        // Deleting the month's rows first keeps reruns against the same database from doubling the
        // lines.
        await using var connection = new FbConnection(ConnectionString);
        await connection.OpenAsync();
        await using (var delete = new FbCommand("DELETE FROM LEDGER_LINES WHERE BOOKED_ON = @BookedOn", connection))
        {
            delete.Parameters.AddWithValue("BookedOn", new DateTime(2022, period, 5));
            await delete.ExecuteNonQueryAsync();
        }
        // Two balanced entries with comma-decimal text amounts; for period 3 the dates go in as
        // 05.03.2022.
        foreach (var (counter, side, amount) in new[] { (1, "D", "100,50"), (1, "C", "100,50"), (2, "D", "200,25"), (2, "C", "200,25") })
        {
            // The values are positional, so their order must follow the column order of
            // LEDGER_LINES.
            await using var command = new FbCommand("INSERT INTO LEDGER_LINES VALUES (@BookedOn, 'Ayşe', @EnteredDate, @Counter, @Number, @Code, 'HESAP', @Amount, @Side, '1234567890')", connection);
            command.Parameters.AddWithValue("BookedOn", new DateTime(2022, period, 5));
            command.Parameters.AddWithValue("EnteredDate", $"05.{period:00}.2022");
            command.Parameters.AddWithValue("Counter", counter);
            command.Parameters.AddWithValue("Number", $"YEV-{counter}");
            command.Parameters.AddWithValue("Code", side == "D" ? "100" : "600");
            command.Parameters.AddWithValue("Amount", amount);
            command.Parameters.AddWithValue("Side", side);
            await command.ExecuteNonQueryAsync();
        }
    }

    [Fact]
    public async Task J6_AnErpQueue_ReadsTheDefinitionsQueryWithTextDatesAndCommaDecimals()
    {
        await InsertErpLines(3);

        var journal = await Journal(await _queues.PostQueue(null, 3, sourceType: "Erp", definitionId: ErpDefinition, year: 2022, branch: CloudFixture.OtherBranch), 3);

        // Two entries of two lines; the debits 100,50 + 200,25 are read as 300.75.
        Assert.Equal((4, 300.75m, 2), ((int)journal["lineCount"], (decimal)journal["totalDebit"], (int)journal["entryHeaderCount"]));
    }

    [Fact]
    public async Task J8_RunQuery_ReturnsTheRows_WhileAnotherReadWithOtherFormatsRuns()
    {
        // April 2022 rows keep this test apart from J6's March rows.
        await InsertErpLines(4);

        // The @Year and @Period in the script are expected to be filled from the request's Year
        // 2022 and Period 4.
        async Task<JsonNode> Run(string enteredDate, string amount, string dateFormat, string decimalSeperator) => await (await _cloud.CreateClient().PostAsJsonAsync("/api/run-query", new
        {
            DatabaseProvider = "FIREBIRD",
            ConnectionString,
            QueryScript = $"SELECT {enteredDate} AS EnteredDate, ENTRY_NUMBER_COUNTER AS EntryNumberCounter, {amount} AS Amount FROM LEDGER_LINES WHERE EXTRACT(YEAR FROM BOOKED_ON) = @Year AND EXTRACT(MONTH FROM BOOKED_ON) = @Period",
            BeginEnteredDate = new DateTime(2022, 4, 1),
            EndEnteredDate = new DateTime(2022, 4, 30),
            Year = 2022,
            Period = 4,
            DateFormat = dateFormat,
            DecimalSeperator = decimalSeperator
        })).Content.ReadFromJsonAsync<JsonNode>();

        // The two reads run at once with opposite formats. One reads raw dd.MM.yyyy text with
        // comma decimals; the other casts BOOKED_ON to ISO text and replaces commas with dots.
        // Both must parse to the same four rows.
        var results = await Task.WhenAll(Run("ENTERED_DATE", "AMOUNT", "dd.MM.yyyy", ","), Run("CAST(BOOKED_ON AS VARCHAR(10))", "REPLACE(AMOUNT, ',', '.')", "yyyy-MM-dd", "."));

        Assert.All(results, result =>
        {
            Assert.True((bool)result["succeeded"], (string)result["message"]);
            Assert.Equal([("2022-04-05T00:00:00", 1, 100.50m), ("2022-04-05T00:00:00", 1, 100.50m), ("2022-04-05T00:00:00", 2, 200.25m), ("2022-04-05T00:00:00", 2, 200.25m)],
                result["data"].AsArray().Select(x => ((string)x["enteredDate"], (int)x["entryNumberCounter"], (decimal)x["amount"])));
        });
    }

    [Fact]
    public async Task ABadQuery_IsAFailureWithItsMessage_AndADataReadErrorOnTheQueuePath()
    {
        var result = await (await _cloud.CreateClient().PostAsJsonAsync("/api/run-query", new
        {
            DatabaseProvider = "FIREBIRD",
            ConnectionString,
            QueryScript = "SELECT * FROM NO_SUCH_TABLE",
            DateFormat = "dd.MM.yyyy",
            DecimalSeperator = ","
        })).Content.ReadFromJsonAsync<JsonNode>();
        // A query that fails is reported in the body with succeeded false and a message naming the
        // table.
        Assert.False((bool)result["succeeded"]);
        Assert.Contains("NO_SUCH_TABLE", (string)result["message"]);

        // The same failure through a queue with the broken definition ends as DataReadError
        // carrying the message.
        var status = (await _queues.Status(await _queues.PostQueue(null, 5, sourceType: "Erp", definitionId: BrokenErpDefinition, year: 2022, branch: CloudFixture.OtherBranch)))[0];
        Assert.Equal("DataReadError", (string)status["eLedgerQueueStatus"]);
        Assert.Contains("NO_SUCH_TABLE", (string)status["exceptionMessage"]);
    }
}
