/*
 * Drives the journal and ledger workflow end to end. CSV queues are posted through
 * ELedgerQueueTests, their divisions are signed on the cloud fixture's e-signature route, and the
 * program's stamp, backup, preview and period-file endpoints are called over HTTP. Results are
 * checked both in the program's responses and in the files the cloud stores, which Files and Text
 * unpack by package name. Divisions and stored files are always counted per period, and
 * WithAccount puts changed account settings back after its call.
 */
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static Briravan.ELedger.Desktop.Tests.CheckELedgerDataTests;
using static Briravan.ELedger.Desktop.Tests.ELedgerQueueTests;

namespace Briravan.ELedger.Desktop.Tests;

/// <summary>
/// J9 to J13 through the program's endpoints, on divisions that J2/J3 made from CSV queues and the
/// stand-in's e-signature route signed; each test takes a month of 2024 of its own, from May on.
/// </summary>
[Collection("cloud")]
public class StampBackupPreviewTests
{
    /// <summary>
    /// The XML signature namespace. SignatureValue is looked up in it as a direct child of each
    /// document's root.
    /// </summary>
    private static readonly XNamespace Ds = "http://www.w3.org/2000/09/xmldsig#";
    private readonly CloudFixture _cloud;
    /// <summary>
    /// Built on the same fixture so its queue-posting and waiting helpers can be reused here.
    /// </summary>
    private readonly ELedgerQueueTests _queues;

    public StampBackupPreviewTests(CloudFixture cloud)
    {
        _cloud = cloud;
        _queues = new ELedgerQueueTests(cloud);
    }

    /// <summary>
    /// A queue covering fromDay to toDay, its entries dated on toDay; returns once J2 and J3
    /// have posted its divisions.
    /// </summary>
    private async Task Queue(int period, int firstCounter, int entries, int fromDay, int toDay)
    {
        // Counted before posting, so the waits below can require exactly one division more than
        // there was.
        var before = (await Divisions("journals", period)).Count;
        // Entry i gets amount 100 + i, so counters 1, 2 and 3 carry 101, 102 and 103. These sums
        // reappear in the stamp, report and preview checks.
        var path = await WriteCsv(Enumerable.Range(firstCounter, entries).SelectMany(i => Entry(i, 100 + i, new DateTime(2024, period, toDay))).ToList());
        // Passes the counter just before the queue's first entry.
        await _queues.PostQueue(path, period, firstCounter - 1, fromDay: fromDay, toDay: toDay);
        await _queues.Divisions("journals", period, before + 1);
        await _queues.Divisions("ledgers", period, before + 1);
    }

    /// <summary>
    /// Flattens the divisions of every book returned for the period into one list, in the order the
    /// API gives them.
    /// </summary>
    private async Task<List<JsonNode>> Divisions(string kind, int period) =>
        (await _cloud.Get($"/api/{kind}?{_cloud.Period(2024, period)}")).AsArray().SelectMany(x => x["divisions"].AsArray()).ToList();

    /// <summary>
    /// Posts to the cloud client directly rather than to the program, and throws on any non-success
    /// status.
    /// </summary>
    private async Task Sign(JsonNode division, string signatureValue = "c2lnbmVk") =>
        (await _cloud.Cloud.PostAsJsonAsync($"/api/e-signature/divisions/{division["id"]}", new { signatureValue })).EnsureSuccessStatusCode();

    /// <summary>
    /// The response is returned unchecked, so callers can assert acceptance (204) as well as
    /// refusals (400 with messages).
    /// </summary>
    private Task<HttpResponseMessage> Stamp(string kind, int period, JsonNode division) => _cloud.CreateClient().PostAsJsonAsync($"/api/{kind}-stamps", new
    {
        ELedgerDivisionId = (Guid)division["id"], AccountInformationId = CloudFixture.Account, AccountInformationBranchId = CloudFixture.Branch,
        Year = 2024, Period = period, AccessToken = "test-token"
    });

    /// <summary>The stand-in's stored files of a month by package name, each unpacked.</summary>
    private async Task<Dictionary<string, XDocument>> Files(int period) => (await _queues.WaitForBooks(period, 0))
        .ToDictionary(x => Path.GetFileNameWithoutExtension(x.Name), x => XDocument.Load(new MemoryStream(x.Content)));

    /// <summary>A stored file's text as the program uploaded it.</summary>
    private async Task<string> Text(int period, string name) => Encoding.UTF8.GetString((await _queues.WaitForBooks(period, 0)).Single(x => Path.GetFileNameWithoutExtension(x.Name) == name).Content);

    /// <summary>
    /// Matches on local name only, so prefixed elements are found alike. Values come in document
    /// order.
    /// </summary>
    private static List<string> Values(XDocument document, string name) => document.Descendants().Where(x => x.Name.LocalName == name).Select(x => x.Value).ToList();

    /// <summary>
    /// Parsed with the invariant culture because the amounts use '.' as the decimal point, whatever
    /// the machine's culture.
    /// </summary>
    private static IEnumerable<decimal> Amounts(XDocument document) => Values(document, "amount").Select(x => decimal.Parse(x, CultureInfo.InvariantCulture));

    /// <summary>Changes the session account's settings on the stand-in for the call, then puts them back.</summary>
    private async Task WithAccount(object settings, Func<Task> call)
    {
        // Read before the change so the finally block restores the exact earlier settings even if
        // the call throws. Other tests share the collection's fixture and would otherwise see the
        // changed account.
        var account = await _cloud.Get("/api/session/account");
        (await _cloud.Cloud.PutAsJsonAsync("/api/session/account", settings)).EnsureSuccessStatusCode();
        try
        {
            await call();
        }
        finally
        {
            (await _cloud.Cloud.PutAsJsonAsync("/api/session/account", account)).EnsureSuccessStatusCode();
        }
    }

    /// <summary>
    /// A whole month queued, its journal and ledger divisions signed and stamped, and the period's
    /// zip that the program (J13) gives for it.
    /// </summary>
    private async Task<ZipArchive> StampedMonth(int period)
    {
        // Covers day 1 through the month's last day, which stamps require. Entries 1 and 2 give
        // the month 101 + 102 = 203.
        await Queue(period, 1, 2, 1, DateTime.DaysInMonth(2024, period));
        await _queues.WaitForBooks(period, 2);
        foreach (var kind in new[] { "journal", "ledger" })
        {
            var division = (await Divisions(kind + "s", period)).Single();
            // Signing comes before stamping, because a division still waiting to be signed makes
            // the stamp request fail, as the refusal test shows.
            await Sign(division);
            Assert.Equal(HttpStatusCode.NoContent, (await Stamp(kind, period, division)).StatusCode);
        }
        var response = await _cloud.CreateClient().GetAsync($"/api/period-files?{_cloud.Period(2024, period)}&accessToken=test-token");
        // The period is written with two digits, so period 8 gives a name ending -2024-08.zip.
        Assert.Equal($"1234567890-2024-{period:00}.zip", response.Content.Headers.ContentDisposition.FileName);
        return new ZipArchive(new MemoryStream(await response.Content.ReadAsByteArrayAsync()));
    }

    [Fact]
    public async Task J10_JournalStamps_CarryTheMonthsTaxLinesAndTheSignature_AndTheLastOneUploadsTheReport()
    {
        // Makes two May divisions: entries 1 and 2 over days 1 to 15, and entry 3 over days 16 to
        // 31, the month's last day.
        await Queue(5, 1, 2, 1, 15);
        await Queue(5, 3, 1, 16, 31);
        var divisions = await Divisions("journals", 5);
        // Distinct signature values let the check below show whose signature the stamp carries.
        await Sign(divisions[0], "first");
        await Sign(divisions[1], "second");

        // After the first of the two stamps no -DR- report exists yet; the report appears only
        // once the second division is stamped.
        Assert.Equal(HttpStatusCode.NoContent, (await Stamp("journal", 5, divisions[1])).StatusCode);
        Assert.DoesNotContain((await Files(5)).Keys, x => x.Contains("-DR-"));
        Assert.Equal(HttpStatusCode.NoContent, (await Stamp("journal", 5, divisions[0])).StatusCode);

        var files = await Files(5);
        var stamp = files[(string)divisions[0]["stampPackageName"]];
        // The only non-zero amount, 306, is 101 + 102 + 103. That is the whole month's total, not
        // just one division's entries.
        Assert.Equal([0, 0, 0, 0, 0, 306, 0, 0, 0, 0], Amounts(stamp));
        Assert.Equal(["391", "391", "191", "191", "600", "600", "601", "601", "602", "602"], Values(stamp, "accountMainID"));
        Assert.Equal("first", stamp.Root.Element(Ds + "SignatureValue").Value);
        // The stored text has no line feed, so the stamp was uploaded without line breaks.
        Assert.DoesNotContain("\n", await Text(5, (string)divisions[0]["stampPackageName"]));
        Assert.Equal(["StampCreatedAndWaitingToBeSign", "StampCreatedAndWaitingToBeSign"], (await Divisions("journals", 5)).Select(x => (string)x["eLedgerDivisionStatus"]));

        var report = files.Single(x => x.Key.Contains("-DR-")).Value;
        Assert.Equal(["100", "100", "600", "600"], Values(report, "accountMainID"));
        // Account 100 shows 306 then 0, and account 600 shows 0 then 306: the month's three
        // entries summed on each side.
        Assert.Equal([306, 0, 0, 306], Amounts(report));
        // The report spans the whole month rather than either division's days, and is typed as a
        // trial balance.
        Assert.Equal(["2024-05-01", "2024-05-31", "trialbalance"], [.. Values(report, "periodCoveredStart"), .. Values(report, "periodCoveredEnd"), .. Values(report, "entriesType")]);
        Assert.Null(report.Root.Element(Ds + "SignatureValue"));
    }

    [Fact]
    public async Task J11_LedgerStamp_WithoutTaxDetail_HasNoTaxLines_AndCarriesTheSignature()
    {
        // The setting is restored when Queue returns, before the stamp is made. The stamp is
        // therefore expected to follow the tax-detail choice that was in force while queuing.
        await WithAccount(new { taxDetailIncluded = false }, () => Queue(7, 1, 2, 1, 31));
        var division = (await Divisions("ledgers", 7)).Single();
        await Sign(division, "ledger-signature");

        Assert.Equal(HttpStatusCode.NoContent, (await Stamp("ledger", 7, division)).StatusCode);

        var stamp = (await Files(7))[(string)division["stampPackageName"]];
        // Only two values are expected, so the stamp must have no entryHeader element at all.
        Assert.Equal(["VERGI_DETAYSIZ", "buyukdefter"], [.. Values(stamp, "identifierAuthorityCode"), .. Values(stamp, "entryHeader"), .. Values(stamp, "entriesType")]);
        Assert.Equal("ledger-signature", stamp.Root.Element(Ds + "SignatureValue").Value);
        Assert.DoesNotContain("\n", await Text(7, (string)division["stampPackageName"]));
        Assert.Equal("StampCreatedAndWaitingToBeSign", (string)(await Divisions("ledgers", 7)).Single()["eLedgerDivisionStatus"]);
    }

    [Fact]
    public async Task Stamps_AreRefused_WhileNoDivisionCoversTheMonthsLastDay_OrOneWaitsToBeSigned()
    {
        // Stamps the first listed division of each kind for June and expects a 400 whose JSON
        // lists the message under the given property.
        async Task AssertRefused(string property, string message)
        {
            foreach (var kind in new[] { "journal", "ledger" })
            {
                var response = await Stamp(kind, 6, (await Divisions(kind + "s", 6))[0]);
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                Assert.Equal(message, (string)(await response.Content.ReadFromJsonAsync<JsonNode>())[property][0]);
            }
        }

        // Days 1 to 20 leave June's last day, the 30th, uncovered.
        await Queue(6, 1, 1, 1, 20);
        await AssertRefused("periodCoveredStart", "İlgili dönem içerisinde ayın son gününü kapsayan bir defter yüklenmemiş! Boş bile olsa ayın son gününü de kapsayan defter yüklenmelidir.");

        // Now the month is covered, but only one division of each kind is signed below, so the
        // other still waits to be signed.
        await Queue(6, 2, 1, 21, 30);
        await Sign((await Divisions("journals", 6))[0]);
        await Sign((await Divisions("ledgers", 6))[0]);
        await AssertRefused("eLedgerDivisionStatus", "İmzalanmayı bekleyen kayıtlar varken, berat oluşturulamaz.");
        // Neither refusal leaves a stamp (B-) or report (-DR-) file behind.
        Assert.DoesNotContain((await Files(6)).Keys, x => x.Contains("B-") || x.Contains("-DR-"));
    }

    [Fact]
    public async Task J9_Backup_ZipsAndPostsTheValidSignedFiles_AndReportsAForeignOrInvalidOne()
    {
        using var month = await StampedMonth(8);
        var folder = Directory.CreateTempSubdirectory().FullName;
        var paths = new List<string>();
        foreach (var entry in month.Entries.Where(x => x.Name.EndsWith(".xml")))
        {
            var document = XDocument.Load(entry.Open());
            // The report comes out of the zip unsigned. A SignatureValue is added so every book
            // counts as signed for the backup.
            if (document.Root.Element(Ds + "SignatureValue") == null) document.Root.Add(new XElement(Ds + "SignatureValue", "c2lnbmVk"));
            paths.Add(Path.Combine(folder, entry.Name));
            document.Save(paths[^1]);
        }
        var journal = File.ReadAllText(paths.Single(x => x.Contains("-Y-")));
        // Copies the journal under another party identifier, so it no longer matches the session's
        // party.
        await File.WriteAllTextAsync(Path.Combine(folder, "9999999999-202408-Y-000000.xml"), journal.Replace(">1234567890</xbrli:identifier>", ">9999999999</xbrli:identifier>"));
        // Only the first 101 amount becomes 102, so debits total 102 against credits of 101. The
        // -000001 suffix keeps this copy from overwriting the journal itself.
        await File.WriteAllTextAsync(Path.Combine(folder, "1234567890-202408-Y-000001.xml"), new Regex(">101</gl-cor:amount>").Replace(journal, ">102</gl-cor:amount>", 1));
        // Adds a non-XML file to the folder. The expected count of 7 shows it gets no result
        // entry.
        await File.WriteAllTextAsync(Path.Combine(folder, "notes.txt"), "not a book");

        var response = await _cloud.CreateClient().PostAsJsonAsync("/api/backup-queues", new { AccessToken = "test-token", FilePaths = Directory.GetFiles(folder).Order() });
        var results = (await response.Content.ReadFromJsonAsync<JsonNode>()).AsArray().ToDictionary(x => (string)x["fileName"]);

        // Five books from the zip (journal, ledger, their two stamps and the report) plus the two
        // altered copies make 7.
        Assert.Equal(7, results.Count);
        Assert.Equal("Yüklenen dosyadaki VKN ile oturum VKN eşleşmiyor.", (string)results["9999999999-202408-Y-000000.xml"]["errorDescription"]);
        Assert.Contains("borç toplamı (102) alacak toplamına (101)", (string)results["1234567890-202408-Y-000001.xml"]["schematronErrors"][0]);
        var valid = paths.Select(Path.GetFileName).Order().ToList();
        Assert.Equal(valid, results.Where(x => (bool)x.Value["succeded"]).Select(x => x.Key).Order());

        // The last backup in the list is taken as the one this request just made.
        var backup = (await _cloud.Get("/api/backups")).AsArray().Last();
        using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)backup["content"])));
        Assert.Equal(valid, zip.Entries.Select(x => x.Name).Order());
        // The two rejected files are recorded by name on the backup but are left out of its zip.
        Assert.Equal(["1234567890-202408-Y-000001.xml", "9999999999-202408-Y-000000.xml"], backup["defaultErrorFiles"].AsArray().Select(x => (string)x["fileName"]).Order());
    }

    [Fact]
    public async Task J9_Backup_IsRefused_ForAnAccountNotMarkedBackupOnly()
    {
        // Assigned inside the lambda because WithAccount takes a Func<Task> and hands back no
        // value.
        HttpResponseMessage response = null;
        await WithAccount(new { onlyBackup = false }, async () =>
            response = await _cloud.CreateClient().PostAsJsonAsync("/api/backup-queues", new { AccessToken = "test-token", FilePaths = new[] { "/nowhere.xml" } }));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Hesabınız saklama hizmeti olarak işaretlenmemiş!", (string)(await response.Content.ReadFromJsonAsync<JsonNode>())["onlyBackup"][0]);
    }

    [Fact]
    public async Task J12_Preview_RendersAJournalLedgerStampAndReport_WithTheirViews()
    {
        using var month = await StampedMonth(9);
        var folder = Directory.CreateTempSubdirectory().FullName;
        month.ExtractToDirectory(folder);
        // The zip lays books out under party, fiscal-year range and two-digit period folders.
        var directory = Path.Combine(folder, "1234567890", "01.01.2024-31.12.2024", "09");

        // Pairs each book with its view and a text the HTML must show. The report's 203.00 is 101
        // + 102, and the stamps show the default signature value that StampedMonth signed with.
        foreach (var (kind, view, text) in new[] { ("Y", "yevmiye", "YEV-1"), ("K", "kebir", "SATIŞLAR"), ("YB", "berat", "c2lnbmVk"), ("KB", "berat", "c2lnbmVk"), ("DR", "defterraporu", "203.00") })
        {
            var file = Path.Combine(directory, $"1234567890-202409-{kind}-000000.xml");
            var response = await _cloud.CreateClient().PostAsJsonAsync("/api/preview", new { FilePath = file, XsltFileName = view + ".xslt", DirectoryPath = directory });

            // A 204, with the HTML written next to the book and the .xml extension swapped for
            // .html.
            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            var html = await File.ReadAllTextAsync(file.Replace(".xml", ".html"));
            Assert.StartsWith("<html>", html);
            Assert.Contains(text, html);
        }

        // An upper-case extension is replaced too, and the book stays as it was.
        var upper = Path.Combine(directory, "LEDGER.XML");
        File.Copy(Path.Combine(directory, "1234567890-202409-K-000000.xml"), upper);
        await _cloud.CreateClient().PostAsJsonAsync("/api/preview", new { FilePath = upper, XsltFileName = "kebir.xslt", DirectoryPath = directory });
        Assert.StartsWith("<html>", await File.ReadAllTextAsync(Path.Combine(directory, "LEDGER.html")));
        Assert.Equal("xbrl", XDocument.Load(upper).Root.Name.LocalName);
    }

    [Fact]
    public async Task J13_PeriodFiles_HoldEveryUploadedBookAsXml_UnderPartyFiscalYearAndPeriod_WithTheFourViews()
    {
        using var month = await StampedMonth(10);

        string[] names = ["Y", "YB", "DR", "K", "KB"];
        // Expects exactly five books and four views under the party, fiscal-year and period
        // folders. Ordering both sides makes the comparison ignore entry order in the zip.
        Assert.Equal(names.Select(x => $"1234567890-202410-{x}-000000.xml").Concat(["defterraporu.xslt", "berat.xslt", "kebir.xslt", "yevmiye.xslt"]).Select(x => "1234567890/01.01.2024-31.12.2024/10/" + x).Order(),
            month.Entries.Select(x => x.FullName).Order());
        // Every entry loads as XML: books have an xbrl root, and views a stylesheet root.
        Assert.All(month.Entries, x => Assert.Equal(x.Name.EndsWith(".xml") ? "xbrl" : "stylesheet", XDocument.Load(x.Open()).Root.Name.LocalName));
    }
}
