// Part of the cloud service stand-in (see Program.cs): the in-memory state. It keeps what the
// program posts (queue statuses, journal and ledger divisions with their unsigned stamps, uploaded
// books, stamps and reports, backups) and answers from it; accounts, branches, accountants and
// source definitions come from the JSON data file. JSON names are the client's camelCase ones.
using System.IO.Compression;
using System.Text.Json.Nodes;

public class CloudStore
{
    private readonly object _gate = new();
    private readonly List<Book> _books = new();
    private readonly Dictionary<Guid, JsonArray> _queueStatuses = new();
    private readonly Dictionary<Guid, byte[]> _queueSources = new();
    private readonly List<JsonObject> _backups = new();

    public CloudStore(JsonObject data) => Data = data;

    public JsonObject Data { get; }

    public JsonNode Definition(string list, Guid id) => Data[list]?.AsArray().FirstOrDefault(x => (Guid)x["id"] == id);

    public void AddQueueStatus(Guid id, string kind, JsonObject body)
    {
        lock (_gate)
        {
            body["kind"] = kind;
            if (!_queueStatuses.TryGetValue(id, out var statuses))
            {
                _queueStatuses[id] = statuses = new JsonArray();
            }
            statuses.Add(body);
        }
    }

    public JsonNode QueueStatuses(Guid id)
    {
        lock (_gate) return _queueStatuses.GetValueOrDefault(id)?.DeepClone() ?? new JsonArray();
    }

    public void SetQueueSource(Guid id, byte[] content)
    {
        lock (_gate) _queueSources[id] = content;
    }

    public byte[] QueueSource(Guid id)
    {
        lock (_gate) return _queueSources.GetValueOrDefault(id);
    }

    /// <summary>The journals or ledgers of a branch and month, each with its divisions.</summary>
    public JsonArray Books(string kind, Guid accountInformationId, Guid branchId, int year, int period)
    {
        var branch = Data["accountInformations"].AsArray().Where(x => (Guid)x["id"] == accountInformationId)
            .SelectMany(x => x["branches"].AsArray()).FirstOrDefault(x => (Guid)x["id"] == branchId);
        lock (_gate)
        {
            return new JsonArray(_books.Where(x => x.Is(kind, accountInformationId, branchId, year) && x.Period == period)
                .Select(book => (JsonNode)new JsonObject
                {
                    ["id"] = book.Id,
                    ["reportDocumentPackageName"] = book.ReportPackageName,
                    ["reportDocumentUniqueId"] = book.ReportUniqueId,
                    ["accountInformationBranch"] = branch?.DeepClone(),
                    ["divisions"] = new JsonArray(book.Divisions.Select(x => x.Dto.DeepClone()).ToArray())
                }).ToArray());
        }
    }

    /// <summary>
    /// The last line number and unique id number stored for the fiscal year up to this month; the
    /// number is the six digits after the prefix and yyyyMM of a unique id such as YEV202403000042.
    /// </summary>
    public JsonObject Sequence(string kind, Guid accountInformationId, Guid branchId, int year, int period)
    {
        lock (_gate)
        {
            var divisions = _books.Where(x => x.Is(kind, accountInformationId, branchId, year) && x.Period <= period)
                .SelectMany(x => x.Divisions).Select(x => x.Dto).ToList();
            return new JsonObject
            {
                ["lastLineNumber"] = divisions.Select(x => (int)x["endLineNumber"]).DefaultIfEmpty().Max(),
                ["lastUniqueId"] = divisions.Select(x => int.Parse(((string)x["uniqueId"])[9..])).DefaultIfEmpty().Max()
            };
        }
    }

    /// <summary>Stores posted divisions, waiting to be signed, under the book of their month.</summary>
    public JsonArray AddDivisions(string kind, JsonArray divisions)
    {
        var result = new JsonArray();
        lock (_gate)
        {
            foreach (var dto in divisions.Select(x => x.DeepClone().AsObject()))
            {
                var (accountInformationId, branchId) = ((Guid)dto["accountInformationId"], (Guid)dto["accountInformationBranchId"]);
                var book = _books.FirstOrDefault(x => x.Is(kind, accountInformationId, branchId, (int)dto["year"]) && x.Period == (int)dto["period"]);
                if (book == null)
                {
                    book = new Book
                    {
                        Kind = kind,
                        AccountInformationId = accountInformationId,
                        BranchId = branchId,
                        Year = (int)dto["year"],
                        Period = (int)dto["period"],
                        ReportPackageName = ((string)dto["bookPackageName"])?.Replace("-Y-", "-DR-"),
                        ReportUniqueId = "DR" + ((string)dto["uniqueId"])?[3..]
                    };
                    _books.Add(book);
                }

                var division = new Division { Dto = dto, UnsignedStamp = Bytes(dto["stampUnSignedContent"]) };
                dto.Remove("stampUnSignedContent");
                dto["id"] = Guid.NewGuid();
                dto["eLedgerDivisionStatus"] = "WaitingToBeSigned";
                book.Divisions.Add(division);
                result.Add(new JsonObject
                {
                    ["id"] = dto["id"].DeepClone(),
                    ["bookLocalLocation"] = (string)dto["bookUnSignedLocalLocation"],
                    ["packageName"] = (string)dto["bookPackageName"]
                });
            }
        }
        return result;
    }

    public JsonNode SetBook(string kind, JsonObject body) => Change(kind, (Guid)body["eLedgerDivisionId"], x => x.Book = Bytes(body["content"]));

    /// <summary>A new division status with its stamp, as the stamp commands upload it.</summary>
    public JsonNode SetStatus(string kind, JsonObject body) => Change(kind, (Guid)body["eLedgerDivisionId"], x =>
    {
        x.Dto["eLedgerDivisionStatus"] = (string)body["eLedgerDivisionStatus"];
        x.Dto["stampUuid"] = body["uuid"]?.DeepClone();
        x.Stamp = Bytes(body["content"]);
    });

    /// <summary>The user's e-signature tool signing a division's book.</summary>
    public JsonNode Sign(Guid id, string signatureValue) => Change(null, id, x =>
    {
        x.Dto["signatureValue"] = signatureValue;
        x.Dto["eLedgerDivisionStatus"] = "Signed";
    });

    public byte[] UnsignedStamp(string kind, Guid id)
    {
        lock (_gate) return Find(kind, id)?.UnsignedStamp;
    }

    public JsonNode SetReport(JsonObject body)
    {
        lock (_gate)
        {
            var book = _books.FirstOrDefault(x => x.Kind == "journals" && x.Id == (Guid)body["eLedgerJournalId"]);
            if (book == null) return null;
            book.Report = Bytes(body["content"]);
            return book.Id;
        }
    }

    /// <summary>Every stored zip of the month (books, stamps, journal reports), one entry each.</summary>
    public byte[] PeriodFiles(Guid accountInformationId, Guid branchId, int year, int period)
    {
        lock (_gate)
        {
            var books = _books.Where(x => x.Is(x.Kind, accountInformationId, branchId, year) && x.Period == period).ToList();
            return Zip(books.SelectMany(book => book.Divisions
                    .SelectMany(x => new[] { ((string)x.Dto["bookPackageName"], x.Book), ((string)x.Dto["stampPackageName"], x.Stamp) })
                    .Append((book.ReportPackageName, book.Report)))
                .Where(x => x.Item2 != null).Select(x => (x.Item1 + ".zip", x.Item2)));
        }
    }

    public JsonNode AddBackup(JsonObject body)
    {
        lock (_gate)
        {
            _backups.Add(body);
            return _backups.Count;
        }
    }

    public JsonArray Backups()
    {
        lock (_gate) return new JsonArray(_backups.Select(x => x.DeepClone()).ToArray());
    }

    /// <summary>Changes the given settings of the session account (e.g. onlyBackup).</summary>
    public JsonNode SetAccount(JsonObject settings)
    {
        lock (_gate)
        {
            foreach (var (name, value) in settings)
            {
                Data["account"][name] = value?.DeepClone();
            }
            return Data["account"].DeepClone();
        }
    }

    public static byte[] Zip(IEnumerable<(string Name, byte[] Content)> entries)
    {
        using var stream = new MemoryStream();
        using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (var (name, content) in entries)
            {
                using var entry = archive.CreateEntry(name).Open();
                entry.Write(content);
            }
        }
        return stream.ToArray();
    }

    private static byte[] Bytes(JsonNode base64) => base64 == null ? null : Convert.FromBase64String((string)base64);

    private Division Find(string kind, Guid id) => _books.Where(x => kind == null || x.Kind == kind)
        .SelectMany(x => x.Divisions).FirstOrDefault(x => (Guid)x.Dto["id"] == id);

    private JsonNode Change(string kind, Guid id, Action<Division> change)
    {
        lock (_gate)
        {
            var division = Find(kind, id);
            if (division == null) return null;
            change(division);
            return division.Dto.DeepClone();
        }
    }

    private class Book
    {
        public string Kind;
        public Guid Id = Guid.NewGuid();
        public Guid AccountInformationId;
        public Guid BranchId;
        public int Year;
        public int Period;
        public string ReportPackageName;
        public string ReportUniqueId;
        public byte[] Report;
        public List<Division> Divisions = new();

        public bool Is(string kind, Guid accountInformationId, Guid branchId, int year) =>
            Kind == kind && AccountInformationId == accountInformationId && BranchId == branchId && Year == year;
    }

    private class Division
    {
        public JsonObject Dto;
        public byte[] UnsignedStamp;
        public byte[] Book;
        public byte[] Stamp;
    }
}
