/*
 * Starts a queue whose source file is held in the cloud. The handler downloads the queue's source
 * content using the request's bearer token, extracts the single file from the returned zip, writes
 * it to a temp file and then sends a CreateELedgerQueueCommand through MediatR. That command
 * copies the request's fields one by one, except that SourceDocumentPath points at the local temp
 * copy. Download and write finish before the send, so the bytes are on disk when the new command
 * runs.
 */
using MediatR;
using FluentValidation;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateELedgerQueue;
using CreateELedgerQueueCommand = Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateELedgerQueue.CreateELedgerQueueCommand;
using Briravan.ELedger.Desktop.Application.Common.Extensions;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.StartELedgerQueueFromCloudSource;
public record StartELedgerQueueFromCloudSourceCommand : ELedgerQueueDto, IRequest;

public class StartELedgerQueueFromCloudSourceCommandValidator : AbstractValidator<StartELedgerQueueFromCloudSourceCommand>
{
    public StartELedgerQueueFromCloudSourceCommandValidator()
    {

    }
}

public class StartELedgerQueueFromCloudSourceCommandHandler : IRequestHandler<StartELedgerQueueFromCloudSourceCommand>
{
    private readonly ISender _sender;

    public StartELedgerQueueFromCloudSourceCommandHandler(ISender sender)
    {
        _sender = sender;
    }

    public async Task Handle(StartELedgerQueueFromCloudSourceCommand request, CancellationToken cancellationToken)
    {
        using var httpClient = new HttpClient();
        try
        {
            httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", request.AccessToken);


            var cloudAPIClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);

            // The content is looked up by account, branch and queue id, all taken from the
            // request.
            var fileSourceContent = await cloudAPIClient.GetELedgerQueueSourceContentAsync(
                        request.AccountInformationId, request.AccountInformationBranchId, request.Id, true, cancellationToken);
            // The downloaded stream is treated as a zip holding one file, and only that file's
            // bytes are kept.
            var bytes = fileSourceContent.Stream.ReadSingleFileFromZip();

            // The temp file is created and kept on disk because the created queue refers to it by
            // path after this handler returns. It keeps the source's extension, which picks the reader.
            var tempFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + Path.GetExtension(request.SourceDocumentPath));

            await File.WriteAllBytesAsync(tempFileName, bytes, cancellationToken);

            // A field added to ELedgerQueueDto must also be copied here, or it reaches the created
            // queue with its default value.
            await _sender.Send(new CreateELedgerQueueCommand
            {
                Id = request.Id,
                BeginEntryNumberCounter = request.BeginEntryNumberCounter,
                BeginEnteredDate = request.BeginEnteredDate,
                EndEnteredDate = request.EndEnteredDate,
                LastEntryNumberCounter = request.LastEntryNumberCounter,
                EndEntryNumberCounter = request.EndEntryNumberCounter,
                AccessToken = request.AccessToken,
                SplitPeriodCoveredDates = request.SplitPeriodCoveredDates,
                AccountInformationId = request.AccountInformationId,
                AccountInformationBranchId = request.AccountInformationBranchId,
                Period = request.Period,
                Year = request.Year,
                BaseUri = request.BaseUri,
                SourceDefinationId = request.SourceDefinationId,
                SourceDocumentPath = tempFileName,
                ELedgerQueueSourceType = request.ELedgerQueueSourceType
            }, cancellationToken);
        }
        finally
        {
            httpClient?.Dispose();
        }
    }
}
