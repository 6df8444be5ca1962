/*
 * Runs the cloud API assembly in-process on a free loopback port and sets ELEDGER_CLOUD_BASE_URI
 * so the program under test calls it. It also keeps a client with a bearer token for reading data
 * back. The constructor polls a session endpoint up to 100 times, 100 ms apart, before any test
 * uses the fixture. WaitFor repeats Get because the program's consumers post to the API after the
 * HTTP request has returned, and Period builds the month query string both use.
 */
extern alias cloud;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;

namespace Briravan.ELedger.Desktop.Tests;

/// <summary>
/// The cloud stand-in (stubs/CloudApi) started on 127.0.0.1 with the sample data, and the program
/// pointed at it through ELEDGER_CLOUD_BASE_URI.
/// </summary>
public class CloudFixture : ProgramFactory
{
    public static readonly Guid Account = Guid.Parse("11111111-1111-1111-1111-111111111111");
    public static readonly Guid Branch = Guid.Parse("22222222-2222-2222-2222-222222222222");
    public static readonly Guid OtherBranch = Guid.Parse("33333333-3333-3333-3333-333333333333");

    public HttpClient Cloud { get; }

    public CloudFixture()
    {
        // Port 0 makes the OS pick a free port; the listener is stopped right away so the API can
        // bind that number through --urls.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();

        string[] args = ["--urls", url, "--data", Path.Combine(AppContext.BaseDirectory, "cloud-data.json")];
        // A background thread does not keep the test process alive once the tests end.
        new Thread(() => typeof(cloud::CloudStore).Assembly.EntryPoint!.Invoke(null, [args])) { IsBackground = true }.Start();

        Environment.SetEnvironmentVariable("ELEDGER_CLOUD_BASE_URI", url);
        Cloud = new HttpClient { BaseAddress = new Uri(url) };
        Cloud.DefaultRequestHeaders.Authorization = new("Bearer", "test-token");
        for (var i = 0; i < 100 && !Cloud.GetAsync("/api/session/account").ContinueWith(t => t.IsCompletedSuccessfully).Result; i++)
        {
            Thread.Sleep(100);
        }
    }

    public async Task<JsonNode> Get(string path) => await Cloud.GetFromJsonAsync<JsonNode>(path);

    /// <summary>
    /// Asks the stand-in until the answer satisfies the condition (the consumers run on the bus,
    /// after the request has returned).
    /// </summary>
    public async Task<JsonNode> WaitFor(string path, Func<JsonNode, bool> condition)
    {
        for (var i = 0; i < 300; i++)
        {
            var node = await Get(path);
            if (condition(node)) return node;
            await Task.Delay(100);
        }
        throw new TimeoutException(path);
    }

    public string Period(int year, int period, Guid? branch = null) =>
        $"accountInformationId={Account}&accountInformationBranchId={branch ?? Branch}&year={year}&period={period}";
}
