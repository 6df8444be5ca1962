// Stand-in for the company's cloud service, which can't be had here: the routes that
// ELedgerCloudAPIClient calls, answered from CloudStore's in-memory state, plus routes of its own
// (a queue's source upload, a queue's posted statuses, the posted backups, the account's settings
// as the user changes them on the cloud's site, and the user's e-signature tool).
// Start (dotnet run works in the project folder, so the data path is absolute):
// dotnet run --project stubs/CloudApi -- --urls http://127.0.0.1:5080 --data "$PWD/stubs/CloudApi/sample-data.json"
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var store = new CloudStore(JsonNode.Parse(File.ReadAllText(app.Configuration["data"])).AsObject());

// Every call must carry a bearer token, as the program sends the user's access token.
app.Use(async (context, next) =>
{
    var authorization = context.Request.Headers.Authorization.ToString();
    if (!authorization.StartsWith("Bearer ") || authorization.Trim().Length == "Bearer".Length)
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }
    await next();
});

app.MapGet("/api/account-informations", () => store.Data["accountInformations"]);
app.MapGet("/api/session/account", () => store.Data["account"]);
app.MapGet("/api/session/accountants", () => store.Data["accountants"]);
app.MapGet("/api/csv-definations/{id:guid}", (Guid id) => Found(store.Definition("csvDefinations", id)));
app.MapGet("/api/erp-definations/{id:guid}", (Guid id) => Found(store.Definition("erpDefinations", id)));

foreach (var kind in new[] { "status", "journal-status", "ledger-status" })
{
    app.MapPut($"/api/ledger-queues/{{id:guid}}/{kind}", (Guid id, JsonObject body) => store.AddQueueStatus(id, kind, body));
}
app.MapGet("/api/ledger-queues/{id:guid}/statuses", (Guid id) => store.QueueStatuses(id));
app.MapPost("/api/ledger-queues/{id:guid}/source", async (Guid id, HttpRequest request) =>
{
    using var content = new MemoryStream();
    await request.Body.CopyToAsync(content);
    store.SetQueueSource(id, content.ToArray());
});
app.MapGet("/api/ledger-queues/{id:guid}/source", (Guid id, bool zip) => FileResult(store.QueueSource(id), zip, id.ToString()));

foreach (var kind in new[] { "journals", "ledgers" })
{
    app.MapGet($"/api/{kind}", (Guid accountInformationId, Guid accountInformationBranchId, int year, int period) =>
        store.Books(kind, accountInformationId, accountInformationBranchId, year, period));
    app.MapGet($"/api/{kind}/sequence", (Guid accountInformationId, Guid accountInformationBranchId, int year, int period) =>
        store.Sequence(kind, accountInformationId, accountInformationBranchId, year, period));
    app.MapPost($"/api/{kind}/divisions", (JsonObject body) => store.AddDivisions(kind, body["divisions"]?.AsArray() ?? new JsonArray()));
    app.MapPost($"/api/{kind}/divisions/unsigned-book", (JsonObject body) => Found(store.SetBook(kind, body)));
    app.MapPut($"/api/{kind}/divisions/status", (JsonObject body) => Found(store.SetStatus(kind, body)));
    app.MapGet($"/api/{kind}/divisions/{{id:guid}}/stamp-content", (Guid id, bool zip) => FileResult(store.UnsignedStamp(kind, id), zip, "stamp.xml"));
}
app.MapPost("/api/journals/report", (JsonObject body) => Found(store.SetReport(body)));
app.MapGet("/api/period-files", (Guid accountInformationId, Guid accountInformationBranchId, int year, int period) =>
    Results.File(store.PeriodFiles(accountInformationId, accountInformationBranchId, year, period), "application/zip"));
app.MapPost("/api/backups", (JsonObject body) => store.AddBackup(body));
app.MapGet("/api/backups", () => store.Backups());
app.MapPut("/api/session/account", (JsonObject body) => store.SetAccount(body));
app.MapPost("/api/e-signature/divisions/{id:guid}", (Guid id, JsonObject body) => Found(store.Sign(id, (string)body["signatureValue"])));

app.Run();

static IResult Found(object value) => value == null ? Results.NotFound() : Results.Json(value);

// zip=true packs the stored bytes as a one-entry zip; zip=false gives them as they were posted.
static IResult FileResult(byte[] content, bool zip, string entryName) => content == null
    ? Results.NotFound()
    : Results.File(zip ? CloudStore.Zip(new[] { (entryName, content) }) : content, "application/octet-stream");
