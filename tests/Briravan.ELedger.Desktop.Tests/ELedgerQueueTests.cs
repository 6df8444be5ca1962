/*
 * Drives the program end to end: each test writes a source file or stores one in the cloud API,
 * then posts a queue to the program. It then polls the cloud API for the statuses, journal and
 * ledger divisions and book zips that the program's bus consumers send there. PostQueue expects
 * 202 Accepted because the work continues after the response, so Status, Divisions, WaitFor and
 * WaitForBooks retry until data appears or they time out. Each test uses its own year, month or
 * branch because the cloud API keeps everything posted to it. Two tests publish integration events
 * directly to start the pipeline midway.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;
using MassTransit;
using Microsoft.Extensions.DependencyInjection;
using static Briravan.ELedger.Desktop.Tests.CheckELedgerDataTests;

namespace Briravan.ELedger.Desktop.Tests;

/// <summary>
/// Every class in the "cloud" collection shares one CloudFixture, so the cloud API and the program
/// host start once for all of them.
/// </summary>
[CollectionDefinition("cloud")]
public class CloudCollection : ICollectionFixture<CloudFixture>;

/// <summary>
/// J1 to J3 and J7: queues posted to the program's endpoints, with the cloud stand-in running.
/// Each test works on a month of its own, since the stand-in keeps what the program posts.
/// </summary>
[Collection("cloud")]
public class ELedgerQueueTests
{
    private readonly CloudFixture _cloud;

    public ELedgerQueueTests(CloudFixture cloud)
    {
        _cloud = cloud;
    }

    /// <summary>
    /// A source file as a user exports it: the ELedgerBaseLine header, ISO dates, dot decimals.
    /// </summary>
    internal static async Task<string> WriteCsv(List<ELedgerBaseLine> lines)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "source.csv");
        // The same property list drives the header and every row, so columns line up whatever
        // order it comes in.
        var columns = typeof(ELedgerBaseLine).GetProperties().Where(x => !x.GetMethod.IsStatic).ToList();
        // Dates as yyyy-MM-dd and decimals in invariant culture keep the file independent of the
        // machine's culture; null values become empty cells, and an empty list still writes the
        // header.
        await File.WriteAllLinesAsync(path, lines.Select(line => string.Join(",", columns.Select(c => c.GetValue(line) switch
        {
            DateTime date => date.ToString("yyyy-MM-dd"),
            decimal amount => amount.ToString(System.Globalization.CultureInfo.InvariantCulture),
            var value => value?.ToString()
        }))).Prepend(string.Join(",", columns.Select(x => x.Name))));
        return path;
    }

    /// <summary>
    /// Counters run from firstCounter and entry i gets amount 100 + i. Days cycle from 1 to 28 so
    /// every month is valid: with firstCounter 1, entry 30 lands on day 2 because (30 - 1) % 28 =
    /// 1.
    /// </summary>
    internal static List<ELedgerBaseLine> Month(int period, int entries, int firstCounter = 1, int year = 2024) => Enumerable.Range(firstCounter, entries)
        .SelectMany(i => Entry(i, 100 + i, new DateTime(year, period, 1 + (i - firstCounter) % 28))).ToList();

    /// <summary>
    /// Posts a queue to the program; branch 3333 has no fiscal year of its own, so a test that
    /// needs a clean sequence takes it with a year no other test uses.
    /// </summary>
    internal async Task<Guid> PostQueue(string path, int period, int lastEntryNumberCounter = 0, string route = "/api/eledger-queues", Guid? id = null,
        string sourceType = "Csv", Guid? definitionId = null, int year = 2024, Guid? branch = null, int fromDay = 1, int? toDay = null)
    {
        // Callers supply the id when the cloud must already hold data under it, as J7 does with
        // the stored source.
        var queueId = id ?? Guid.NewGuid();
        // Without toDay the queue ends on the month's last day, which ExtensionsTests shows is
        // what gives a single part the number 000000.
        var response = await _cloud.CreateClient().PostAsJsonAsync(route, new
        {
            Id = queueId,
            AccountInformationId = CloudFixture.Account,
            AccountInformationBranchId = branch ?? CloudFixture.Branch,
            ELedgerQueueSourceType = sourceType,
            SourceDefinationId = definitionId,
            Year = year,
            Period = period,
            BeginEnteredDate = new DateTime(year, period, fromDay),
            EndEnteredDate = toDay is int day ? new DateTime(year, period, day) : new DateTime(year, period, 1).LastDayOfMont(),
            LastEntryNumberCounter = lastEntryNumberCounter,
            SourceDocumentPath = path,
            AccessToken = "test-token"
        });
        // Accepted is asserted because reading and posting happen afterwards on the bus, so
        // results are polled from the cloud API.
        Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
        return queueId;
    }

    /// <summary>
    /// Returns the whole status array once it has at least one entry; callers read element 0.
    /// </summary>
    internal Task<JsonNode> Status(Guid queueId) => _cloud.WaitFor($"/api/ledger-queues/{queueId}/statuses", x => x.AsArray().Count > 0);

    /// <summary>
    /// Waits until the divisions summed across every returned book reach count, so a later division
    /// can be awaited even when earlier ones already exist.
    /// </summary>
    internal Task<JsonNode> Divisions(string kind, int period, int count, int year = 2024, Guid? branch = null) =>
        _cloud.WaitFor($"/api/{kind}?{_cloud.Period(year, period, branch)}", x => x.AsArray().SelectMany(b => b["divisions"].AsArray()).Count() >= count);

    [Fact]
    public async Task J1_CsvQueue_IsReadCheckedAndSplit_AndItsStatusReachesTheCloud()
    {
        // Month(1, 5) gives entries 1 to 5, so the status carries counters 1 and 5.
        var queueId = await PostQueue(await WriteCsv(Month(1, 5)), 1);

        var status = (await Status(queueId))[0];
        Assert.Equal("QueueProcessSuccededAndLedgerIsBeingCreated", (string)status["eLedgerQueueStatus"]);
        Assert.Equal((1, 5), ((int)status["beginEntryNumberCounter"], (int)status["endEntryNumberCounter"]));
    }

    [Fact]
    public async Task J1_ABatchWithMistakes_EndsAsBusinessLogicError_WithItsMessages()
    {
        var lines = Month(2, 3);
        lines[0].EnteredBy = "";
        lines[3].Amount = 1;

        var status = (await Status(await PostQueue(await WriteCsv(lines), 2)))[0];

        Assert.Equal("BusinessLogicError", (string)status["eLedgerQueueStatus"]);
        // The error text is a JSON string inside the status: an array of objects, each holding an
        // Errors array, flattened here in order.
        var errors = JsonNode.Parse((string)status["businessLogicError"]).AsArray().SelectMany(x => x["Errors"].AsArray()).Select(x => (string)x);
        Assert.Equal(["Entry 2: debit total 102 and credit total 1 differ.", "Line 1: entered by is empty."], errors);
        // No journal is posted for a batch that fails its checks.
        Assert.Empty((await _cloud.Get($"/api/journals?{_cloud.Period(2024, 2)}")).AsArray());
    }

    [Fact]
    public async Task J1_AnUnreadableFile_EndsAsDataReadError_WithTheRow()
    {
        var path = await WriteCsv(Month(2, 1));
        // The CSV holds a header and two lines (rows 1 to 3), so the appended row with an
        // unparsable date is row 4.
        await File.AppendAllTextAsync(path, "Ayşe,not-a-date,3,YEV-3,,100,KASA,,,10,D,,,,,,,1234567890\n");

        var status = (await Status(await PostQueue(path, 2)))[0];

        Assert.Equal("DataReadError", (string)status["eLedgerQueueStatus"]);
        Assert.Equal(4, (int)status["errorRowNumberFromDateReadError"]);
        Assert.Contains("not-a-date", (string)status["errorRowFromDateReadError"]);
    }

    [Fact]
    public async Task J2_J3_JournalAndLedgerDivisions_ArePostedNumbered_AndTheirBooksUploadedValid()
    {
        // Entry 3 has three lines, which keep their order in the journal.
        var lines = Month(3, 4, year: 2023);
        lines[5].Amount = 50;
        lines.Insert(6, Line(3, "C", 53, new DateTime(2023, 3, 3)));
        await PostQueue(await WriteCsv(lines), 3, year: 2023, branch: CloudFixture.OtherBranch);

        var journal = (await Divisions("journals", 3, 1, 2023, CloudFixture.OtherBranch))[0]["divisions"][0];
        var ledger = (await Divisions("ledgers", 3, 1, 2023, CloudFixture.OtherBranch))[0]["divisions"][0];

        // Four entries of two lines plus the inserted one give 9 lines, and the debits are 101 +
        // 102 + 103 + 104 = 410. The single part covering the month is numbered 000000.
        Assert.Equal(("1234567890-202303-Y-000000-0007", "YEV202303000001", 1, 9), ((string)journal["bookPackageName"], (string)journal["uniqueId"], (int)journal["beginLineNumber"], (int)journal["endLineNumber"]));
        Assert.Equal((410m, 410m, 4, 9), ((decimal)journal["totalDebit"], (decimal)journal["totalCredit"], (int)journal["entryHeaderCount"], (int)journal["lineCount"]));
        Assert.Equal("1234567890-202303-K-000000-0007", (string)ledger["bookPackageName"]);
        Assert.Equal((410m, 410m), ((decimal)ledger["totalDebit"], (decimal)ledger["totalCredit"]));

        // Two books are expected, the journal and the ledger, told apart by -Y- and -K- in their
        // names.
        var books = await WaitForBooks(3, 2, 2023, CloudFixture.OtherBranch);
        // Element 2 is the third entryHeader, whose amounts must appear in the source order 103,
        // 50, 53.
        var thirdEntry = XDocument.Load(new MemoryStream(books.Single(x => x.Name.Contains("-Y-")).Content)).Descendants().Where(x => x.Name.LocalName == "entryHeader").ElementAt(2);
        Assert.Equal(["103", "50", "53"], thirdEntry.Descendants().Where(x => x.Name.LocalName == "amount").Select(x => x.Value));
        // The program's own XSLT service validates each uploaded book against its schema and
        // schematron, choosing the set by -Y- in the name; the assertion message lists every error
        // found.
        using var scope = _cloud.Services.CreateScope();
        var xsltService = scope.ServiceProvider.GetRequiredService<IXsltService>();
        foreach (var (name, content) in books)
        {
            var result = (await xsltService.ValidateAsync(new ValidationRequest
            {
                Source = content,
                SchematronValidationType = name.Contains("-Y-") ? SchematronValidationType.YEVMIYE : SchematronValidationType.KEBIR
            })).Result;
            Assert.True(result.IsValidSchema && result.IsValidSchematron, name + string.Join("\n", result.SchemaValidationErrors.Concat(result.SchematronValidationErrors)));
        }
    }

    [Fact]
    public async Task J2_J3_ABookFailingItsChecks_MarksTheQueueSchError_AndPostsNothing()
    {
        // Balanced entries pass the check, but the entry header's totals are rounded to two
        // decimals and no longer match the lines' sum of 10.005, which the schematron checks.
        var queueId = await PostQueue(await WriteCsv([.. Entry(1, 10.005m, new DateTime(2021, 1, 5))]), 1, year: 2021, branch: CloudFixture.OtherBranch);

        // Waits for a status of kind journal-status rather than for the first status, since other
        // statuses for the queue are posted too.
        var statuses = await _cloud.WaitFor($"/api/ledger-queues/{queueId}/statuses", x => x.AsArray().Any(s => (string)s["kind"] == "journal-status"));

        var journalStatus = statuses.AsArray().Single(x => (string)x["kind"] == "journal-status");
        Assert.Equal("SchError", (string)journalStatus["queueStatus"]);
        Assert.NotNull((string)journalStatus["schematronError"]);
        // A book that fails validation leaves no journal division posted.
        Assert.Empty((await _cloud.Get($"/api/journals?{_cloud.Period(2021, 1, CloudFixture.OtherBranch)}")).AsArray());
    }

    [Fact]
    public async Task J1_AQueueForABranchTheCloudDoesNotKnow_ReportsAndPostsNothing()
    {
        var queueId = await PostQueue(await WriteCsv(Month(1, 1, year: 2020)), 1, year: 2020, branch: Guid.NewGuid());

        // Absence cannot be awaited, so the test waits a fixed two seconds and then expects no
        // status at all.
        await Task.Delay(2000);
        Assert.Empty((await _cloud.Get($"/api/ledger-queues/{queueId}/statuses")).AsArray());
    }

    /// <summary>
    /// The books of a month in the stand-in's period zip, unpacked.
    /// </summary>
    internal async Task<List<(string Name, byte[] Content)>> WaitForBooks(int period, int count, int year = 2024, Guid? branch = null)
    {
        // Polls up to 300 times, 100 ms apart, unpacking the month's zip each time until it holds
        // at least count books.
        for (var i = 0; i < 300; i++)
        {
            var zip = await _cloud.Cloud.GetByteArrayAsync($"/api/period-files?{_cloud.Period(year, period, branch)}");
            using var archive = new ZipArchive(new MemoryStream(zip));
            var books = archive.Entries.Select(x => (x.Name, x.Open().ReadSingleFileFromZip())).ToList();
            if (books.Count >= count) return books;
            await Task.Delay(100);
        }
        throw new TimeoutException();
    }

    [Fact]
    public async Task J7_AQueueFromTheCloudsStoredSource_GoesOnAsACsvQueue()
    {
        var queueId = Guid.NewGuid();
        // The CSV bytes are stored in the cloud under the queue id first; the queue is then posted
        // with no path, so the program fetches that stored source.
        var source = await File.ReadAllBytesAsync(await WriteCsv(Month(4, 2)));
        (await _cloud.Cloud.PostAsync($"/api/ledger-queues/{queueId}/source", new ByteArrayContent(source))).EnsureSuccessStatusCode();

        await PostQueue(null, 4, route: "/api/eledger-queues/from-cloud-source", id: queueId);

        Assert.Equal("QueueProcessSuccededAndLedgerIsBeingCreated", (string)(await Status(queueId))[0]["eLedgerQueueStatus"]);
        await Divisions("journals", 4, 1);

        // A stored workbook is read as one, by the extension of the queue's source.
        var workbookQueueId = Guid.NewGuid();
        (await _cloud.Cloud.PostAsync($"/api/ledger-queues/{workbookQueueId}/source", new ByteArrayContent(await File.ReadAllBytesAsync(SourcesTests.WriteExcel(Month(6, 2, year: 2022)))))).EnsureSuccessStatusCode();
        // march.xlsx is never written to disk: the bytes posted above under workbookQueueId are
        // what gets read, for a different year and branch from the CSV queue.
        await PostQueue("march.xlsx", 6, route: "/api/eledger-queues/from-cloud-source", id: workbookQueueId, year: 2022, branch: CloudFixture.OtherBranch);
        Assert.Equal("QueueProcessSuccededAndLedgerIsBeingCreated", (string)(await Status(workbookQueueId))[0]["eLedgerQueueStatus"]);
    }

    [Fact]
    public async Task J2_J3_APartWithNoLines_IsPostedAsAnEmptyDivision()
    {
        // An empty list writes a header-only CSV, so the part has no lines. Publishing the
        // read-and-analyzed event directly skips reading and starts at division creation.
        var part = new ELedgerQueueSplitChunkResponse { PartNumber = 1, FilePath = await WriteCsv([]), BeginDate = new DateTime(2024, 11, 1), EndDate = new DateTime(2024, 11, 30) };
        var queue = new ELedgerQueueDto
        {
            Id = Guid.NewGuid(), AccountInformationId = CloudFixture.Account, AccountInformationBranchId = CloudFixture.Branch, Year = 2024, Period = 11,
            BeginEnteredDate = part.BeginDate, EndEnteredDate = part.EndDate, AccessToken = "test-token"
        };
        using var scope = _cloud.Services.CreateScope();

        await scope.ServiceProvider.GetRequiredService<IIntegrationEventPublisher>().Publish(new ELedgerQueueReadedAndAnalyzedIntegrationEvent([part], queue.Id, queue));

        foreach (var kind in new[] { "journals", "ledgers" })
        {
            // November 2024 is used by no other test, so the division found is this one.
            var division = (await Divisions(kind, 11, 1))[0]["divisions"][0];
            Assert.Equal((true, 0, 0, 0), ((bool)division["isEmpty"], (int)division["lineCount"], (int)division["beginEntryNumberCounter"], (int)division["endEntryNumberCounter"]));
        }
    }

    [Fact]
    public async Task J2_J3_ABookThatCannotBeUploaded_FaultsItsMessage()
    {
        var journalFault = new TaskCompletionSource();
        var ledgerFault = new TaskCompletionSource();
        // A temporary receive endpoint subscribes to MassTransit's Fault messages, which the bus
        // publishes when a consumer of the event throws; each handler completes its own signal.
        var endpoint = _cloud.Services.GetRequiredService<IBus>().ConnectReceiveEndpoint("upload-faults", e =>
        {
            e.Handler<Fault<JournalDivisionCreatedIntegrationEvent>>(_ => Task.FromResult(journalFault.TrySetResult()));
            e.Handler<Fault<LedgerDivisionCreatedIntegrationEvent>>(_ => Task.FromResult(ledgerFault.TrySetResult()));
        });
        await endpoint.Ready;
        // The book path points to a location expected not to exist, so each upload consumer fails.
        List<CreateDivisionResponse> divisions = [new() { Id = Guid.NewGuid(), BookLocalLocation = "/nowhere/book.xml", PackageName = "book" }];
        using var scope = _cloud.Services.CreateScope();
        var publisher = scope.ServiceProvider.GetRequiredService<IIntegrationEventPublisher>();

        await publisher.Publish(new JournalDivisionCreatedIntegrationEvent { Divisions = divisions, AccountInformationId = CloudFixture.Account, AccessToken = "test-token" });
        await publisher.Publish(new LedgerDivisionCreatedIntegrationEvent { Divisions = divisions, AccountInformationId = CloudFixture.Account, AccessToken = "test-token" });

        // Fails after 30 seconds if either fault never arrives; the endpoint is stopped afterwards
        // so it does not keep receiving during later tests.
        await Task.WhenAll(journalFault.Task, ledgerFault.Task).WaitAsync(TimeSpan.FromSeconds(30));
        await endpoint.ReceiveEndpoint.Stop();
    }
}
