/*
 * Wraps the cloud service's REST routes in typed async methods that share a single base URL and
 * HttpClient and keep no other state. Each public method builds its route, adding query strings
 * through Branch or Period, and hands it to one of two helpers. SendAsync handles JSON calls: it
 * writes any body as JSON, sends it, and parses the reply with the same settings. GetFileAsync
 * handles downloads and buffers the whole reply into memory. Methods that return a plain Task call
 * SendAsync with object as the type, so any reply body is parsed and then dropped.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Briravan.ELedger.CloudAPI;

/// <summary>
/// Calls the company's cloud service over plain REST routes (the ones the stand-in in
/// stubs/CloudApi serves). The bearer token is taken from the given HttpClient; a non-success
/// status code throws HttpRequestException.
/// </summary>
public class ELedgerCloudAPIClient
{
    /// <summary>
    /// Used both to write request bodies and to read replies, so both sides agree on names.
    /// Properties go out camelCase, for example LastLineNumber becomes "lastLineNumber". Enums go
    /// out as their member names, unchanged, for example ELedgerQueueStatus.DataReadError becomes
    /// "DataReadError" and not a number.
    /// </summary>
    public static readonly JsonSerializerSettings JsonSettings = new()
    {
        ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
        Converters = { new StringEnumConverter() }
    };

    private readonly string _baseUrl;
    private readonly HttpClient _httpClient;

    public ELedgerCloudAPIClient(string baseUrl, HttpClient httpClient)
    {
        // Every route starts with '/', so a trailing slash is cut from the base to avoid a double
        // slash when the two are joined. For example, "base/" plus "/api/journals" becomes
        // "base/api/journals".
        _baseUrl = baseUrl.TrimEnd('/');
        _httpClient = httpClient;
    }

    public Task<ICollection<AccountInformationDto>> GetAccountInformationsAsync(CancellationToken cancellationToken = default)
        => SendAsync<ICollection<AccountInformationDto>>(HttpMethod.Get, "/api/account-informations", null, cancellationToken);

    public Task<AccountDto> GetSessionAccountAsync(CancellationToken cancellationToken = default)
        => SendAsync<AccountDto>(HttpMethod.Get, "/api/session/account", null, cancellationToken);

    public Task<ICollection<AccountAccountantDto>> GetAccountantsAsync(CancellationToken cancellationToken = default)
        => SendAsync<ICollection<AccountAccountantDto>>(HttpMethod.Get, "/api/session/accountants", null, cancellationToken);

    public Task<AccountCsvDefinationDto> GetCsvByIdAsync(Guid id, CancellationToken cancellationToken = default)
        => SendAsync<AccountCsvDefinationDto>(HttpMethod.Get, $"/api/csv-definations/{id}", null, cancellationToken);

    public Task<AccountErpDefinationDto> GetErpByIdAsync(Guid id, CancellationToken cancellationToken = default)
        => SendAsync<AccountErpDefinationDto>(HttpMethod.Get, $"/api/erp-definations/{id}", null, cancellationToken);

    /// <summary>
    /// The queue id goes into the path only; the id inside the body is sent as it stands and is not
    /// compared with it.
    /// </summary>
    public Task UpdateELedgerQueueStatusAsync(Guid id, SetQueueStatusCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Put, $"/api/ledger-queues/{id}/status", body, cancellationToken);

    public Task SetQueueJournalStatusAsync(Guid id, SetQueueJournalStatusCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Put, $"/api/ledger-queues/{id}/journal-status", body, cancellationToken);

    public Task SetQueueLedgerStatusAsync(Guid id, SetQueueLedgerStatusCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Put, $"/api/ledger-queues/{id}/ledger-status", body, cancellationToken);

    /// <summary>
    /// The id goes in the path, and the branch pair and zip flag go in the query. A bool
    /// interpolates as "True" or "False", so zip=true is sent as "&amp;zip=True".
    /// </summary>
    public Task<FileResponse> GetELedgerQueueSourceContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default)
        => GetFileAsync($"/api/ledger-queues/{id}/source?{Branch(accountInformationId, accountInformationBranchId)}&zip={zip}", cancellationToken);

    /// <summary>
    /// Period adds year and period after the branch pair, so the list is narrowed to one branch of
    /// one account for the given year and period numbers.
    /// </summary>
    public Task<ICollection<ELedgerDto>> GetELedgerJournalsAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default)
        => SendAsync<ICollection<ELedgerDto>>(HttpMethod.Get, $"/api/journals?{Period(accountInformationId, accountInformationBranchId, year, period)}", null, cancellationToken);

    /// <summary>
    /// Returns the last line number and last unique id already stored. The caller continues its
    /// numbering from these.
    /// </summary>
    public Task<ELedgerSequenceDto> GetELedgerJournalSequenceAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default)
        => SendAsync<ELedgerSequenceDto>(HttpMethod.Get, $"/api/journals/sequence?{Period(accountInformationId, accountInformationBranchId, year, period)}", null, cancellationToken);

    /// <summary>
    /// The body is sent as JSON, and the reply list is returned as deserialized, with no count or
    /// order check against the body.
    /// </summary>
    public Task<ICollection<CreateDivisionResponse>> PostJournalDivisionsAsync(CreateELedgerJournalDivisionsCommand body, CancellationToken cancellationToken = default)
        => SendAsync<ICollection<CreateDivisionResponse>>(HttpMethod.Post, "/api/journals/divisions", body, cancellationToken);

    public Task UploadJournalUnSignedBookAsync(UploadJournalUnSignedContentCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Post, "/api/journals/divisions/unsigned-book", body, cancellationToken);

    /// <summary>
    /// PUT, not POST. The body carries the new division status along with the zipped stamp and its
    /// uuid.
    /// </summary>
    public Task UpdateJournalStatusAsync(UploadJournalDivisionStatusCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Put, "/api/journals/divisions/status", body, cancellationToken);

    public Task<FileResponse> GetJournalStampContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default)
        => GetFileAsync($"/api/journals/divisions/{id}/stamp-content?{Branch(accountInformationId, accountInformationBranchId)}&zip={zip}", cancellationToken);

    public Task UploadUnSignedJournalReportDocumentAsync(UploadReportContent body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Post, "/api/journals/report", body, cancellationToken);

    public Task<ICollection<ELedgerDto>> GetELedgerLedgersAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default)
        => SendAsync<ICollection<ELedgerDto>>(HttpMethod.Get, $"/api/ledgers?{Period(accountInformationId, accountInformationBranchId, year, period)}", null, cancellationToken);

    public Task<ELedgerSequenceDto> GetELedgerLedgerSequenceAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default)
        => SendAsync<ELedgerSequenceDto>(HttpMethod.Get, $"/api/ledgers/sequence?{Period(accountInformationId, accountInformationBranchId, year, period)}", null, cancellationToken);

    public Task<ICollection<CreateDivisionResponse>> PostLedgerDivisionsAsync(CreateELedgerLedgerDivisionsCommand body, CancellationToken cancellationToken = default)
        => SendAsync<ICollection<CreateDivisionResponse>>(HttpMethod.Post, "/api/ledgers/divisions", body, cancellationToken);

    public Task UploadLedgerUnSignedBookAsync(UploadLedgerUnSignedContentCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Post, "/api/ledgers/divisions/unsigned-book", body, cancellationToken);

    public Task UpdateLedgerStatusAsync(UploadLedgerDivisionStatusCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Put, "/api/ledgers/divisions/status", body, cancellationToken);

    public Task<FileResponse> GetLedgerStampContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default)
        => GetFileAsync($"/api/ledgers/divisions/{id}/stamp-content?{Branch(accountInformationId, accountInformationBranchId)}&zip={zip}", cancellationToken);

    /// <summary>
    /// Downloads every file of the chosen period for one branch as a single body, buffered whole in
    /// memory by GetFileAsync.
    /// </summary>
    public Task<FileResponse> GetAllFilesSelectedPeriodAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default)
        => GetFileAsync($"/api/period-files?{Period(accountInformationId, accountInformationBranchId, year, period)}", cancellationToken);

    public Task PostBackupAsync(CreateBackupQueueCommand body, CancellationToken cancellationToken = default)
        => SendAsync<object>(HttpMethod.Post, "/api/backups", body, cancellationToken);

    /// <summary>
    /// Builds the query pair shared by the download routes and by Period. Guids interpolate in
    /// their hyphenated form and ints as digits, and both are URL-safe, so no escaping is applied.
    /// </summary>
    private static string Branch(Guid accountInformationId, Guid accountInformationBranchId)
        => $"accountInformationId={accountInformationId}&accountInformationBranchId={accountInformationBranchId}";

    private static string Period(Guid accountInformationId, Guid accountInformationBranchId, int year, int period)
        => $"{Branch(accountInformationId, accountInformationBranchId)}&year={year}&period={period}";

    /// <summary>
    /// Serves every JSON route, whatever the method. A null body means the request carries no
    /// content, which is how all the GET routes call it.
    /// </summary>
    private async Task<T> SendAsync<T>(HttpMethod method, string route, object body, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, _baseUrl + route);
        if (body != null)
        {
            // The JSON text is sent as UTF-8 with an application/json content type.
            request.Content = new StringContent(JsonConvert.SerializeObject(body, JsonSettings), Encoding.UTF8, "application/json");
        }

        // Both the request and the response are disposed when the method returns. That is safe
        // here because the body has been fully read as a string before then.
        using var response = await _httpClient.SendAsync(request, cancellationToken);
        response.EnsureSuccessStatusCode();
        var json = await response.Content.ReadAsStringAsync(cancellationToken);
        // The whole reply text is parsed with the shared settings into T.
        return JsonConvert.DeserializeObject<T>(json, JsonSettings);
    }

    /// <summary>
    /// GET only. The reply is read into a byte array and wrapped in a new MemoryStream at position
    /// 0, so the returned stream stays readable after the response is disposed. The caller owns
    /// that stream.
    /// </summary>
    private async Task<FileResponse> GetFileAsync(string route, CancellationToken cancellationToken)
    {
        using var response = await _httpClient.GetAsync(_baseUrl + route, cancellationToken);
        response.EnsureSuccessStatusCode();
        return new FileResponse(new MemoryStream(await response.Content.ReadAsByteArrayAsync(cancellationToken)));
    }
}
