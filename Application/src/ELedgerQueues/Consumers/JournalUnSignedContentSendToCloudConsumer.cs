/*
 * Uploads each division's unsigned book named in a JournalDivisionCreatedIntegrationEvent to the
 * cloud API. Every division's local file is read, compressed under "<PackageName>.xml" and sent
 * with the message's account and branch ids. One HttpClient per message carries the base address
 * and the message's bearer token for all uploads.
 */
using MassTransit;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;

public class JournalUnSignedContentSendToCloudConsumer : IConsumer<JournalDivisionCreatedIntegrationEvent>
{
    public async Task Consume(ConsumeContext<JournalDivisionCreatedIntegrationEvent> context)
    {
        var message = context.Message;

        using var httpClient = new HttpClient();
        try
        {
            httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", message.AccessToken);
            // The API client wraps the HttpClient configured above, so every upload it makes
            // carries the bearer token from the message.
            var client = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);
            var failures = new List<Exception>();
            foreach (var item in message.Divisions)
            {
                try
                {
                    await client.UploadJournalUnSignedBookAsync(new UploadJournalUnSignedContentCommand
                    {
                        AccountInformationId = message.AccountInformationId,
                        AccountInformationBranchId = message.AccountInformationBranchId,
                        ELedgerDivisionId = item.Id,
                        Content = (await File.ReadAllBytesAsync(item.BookLocalLocation))
                                .CompressFile($"{item.PackageName}.xml"),
                    });
                }
                catch (Exception exception)
                {
                    // A failed division is skipped so the rest are still uploaded; the failures are
                    // thrown together afterwards, so the message ends as a fault.
                    failures.Add(exception);
                    continue;
                }
            }
            // This runs only after every division has been tried; for example, if 2 of 5 uploads
            // fail, the AggregateException holds those 2 inner exceptions.
            if (failures.Any()) throw new AggregateException(failures);
        }
        finally
        {
            httpClient?.Dispose();
        }
    }
}
