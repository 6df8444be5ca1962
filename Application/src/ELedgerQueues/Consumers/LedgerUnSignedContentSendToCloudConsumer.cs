/*
 * Handles LedgerDivisionCreatedIntegrationEvent by uploading each division's unsigned book to the
 * cloud service, authenticated with the access token the event carries. Each book is read from its
 * local path and compressed into a zip entry named after the division's package name, then sent
 * with the account, branch and division ids.
 */
using MassTransit;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;

public class LedgerUnSignedContentSendToCloudConsumer : IConsumer<LedgerDivisionCreatedIntegrationEvent>
{
    public async Task Consume(ConsumeContext<LedgerDivisionCreatedIntegrationEvent> context)
    {
        var message = context.Message;
        using var httpClient = new HttpClient();
        try
        {
            httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", message.AccessToken);

            var cloudAPIClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);
            var failures = new List<Exception>();

            foreach (var item in message.Divisions)
            {
                // Each division is uploaded independently; an exception for one division is kept
                // so the remaining divisions are still attempted, and thrown after them.
                try
                {
                    // For a package named "P1" the zip entry is "P1.xml", whatever the local file
                    // is called.
                    await cloudAPIClient.UploadLedgerUnSignedBookAsync(new UploadLedgerUnSignedContentCommand
                    {
                        AccountInformationId = message.AccountInformationId,
                        AccountInformationBranchId = message.AccountInformationBranchId,
                        ELedgerDivisionId = item.Id,
                        Content = (await File.ReadAllBytesAsync(item.BookLocalLocation)).CompressFile($"{item.PackageName}.xml")
                    });
                }
                catch (Exception exception)
                {
                    failures.Add(exception);
                }
            }
            // The exception leaves Consume, so the message counts as failed even if only one
            // division failed, and uploads that already succeeded are not undone.
            if (failures.Any()) throw new AggregateException(failures);
        }
        finally
        {
            httpClient?.Dispose();
        }
    }
}
