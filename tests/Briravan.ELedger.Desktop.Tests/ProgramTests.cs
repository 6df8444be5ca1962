/*
 * Checks the program built by ProgramFactory. A malformed JSON body sent to a real endpoint
 * returns 400, showing that the host started and routes requests. The hosted
 * UnhandledExceptionLogger logs invoked exceptions to unhandle.log beside its assembly and
 * unsubscribes when stopped; its handlers are reached by reflection on AppContext's private
 * UnhandledException field. The assembly attribute runs no tests in parallel, so the process-wide
 * handlers, files and environment variables are never touched by two tests at once.
 */
using System.Net;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UnhandledExceptionReporting;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Briravan.ELedger.Desktop.Tests;

public class ProgramTests : IClassFixture<ProgramFactory>
{
    private readonly ProgramFactory _program;

    public ProgramTests(ProgramFactory program)
    {
        _program = program;
    }

    [Fact]
    public async Task TheProgramStarts_WithItsSchemasCompiled_AndAnswersARequest()
    {
        var response = await _program.CreateClient().PostAsync("/api/journal-stamps", new StringContent("{", System.Text.Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    /// <summary>
    /// What AppDomain.UnhandledException calls: the handlers subscribed to it.
    /// </summary>
    private static UnhandledExceptionEventHandler Handler() =>
        (UnhandledExceptionEventHandler)typeof(AppContext).GetField("UnhandledException", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);

    /// <summary>
    /// Counts only the delegates whose method is OnUnhandledException, and gives 0 when nothing is
    /// subscribed.
    /// </summary>
    private static int Subscribed() =>
        Handler()?.GetInvocationList().Count(x => x.Method.Name == nameof(UnhandledExceptionLogger.OnUnhandledException)) ?? 0;

    [Fact]
    public async Task J15_TheHostedLogger_WritesUnhandledExceptionsBesideTheAssembly_UntilItStops()
    {
        var logger = _program.Services.GetServices<IHostedService>().OfType<UnhandledExceptionLogger>().Single();
        var subscribed = Subscribed();
        Assert.True(subscribed > 0);

        var marker = Guid.NewGuid().ToString();
        // Invoking the delegate directly with isTerminating false exercises the logger without
        // throwing anything in the process.
        Handler()!(this, new UnhandledExceptionEventArgs(new InvalidOperationException(marker), false));

        var log = await File.ReadAllTextAsync(Path.Combine(Path.GetDirectoryName(typeof(UnhandledExceptionLogger).Assembly.Location)!, "unhandle.log"));
        Assert.Contains($"Exception object: System.InvalidOperationException: {marker}", log);
        Assert.Contains("IsTerminating: False", log);

        await logger.StopAsync(CancellationToken.None);
        // Stopping the logger removes exactly one subscription.
        Assert.Equal(subscribed - 1, Subscribed());
    }
}
