/*
 * Validates local ledger XML files and uploads the ones that pass to the cloud service as one
 * zipped backup. The handler first fetches the session account with the caller's bearer token and
 * rejects the whole request unless the account is marked backup-only. Each .xml path is then read,
 * deserialized according to a marker in its file name to get its identifier, compared with the
 * session's party identification, and run through schema and schematron validation. Every
 * processed file yields one CreateBackupQueueResponse entry. When at least one file passed, the
 * failed entries are sent alongside the zip as error files.
 */
using MediatR;
using FluentValidation;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using System.Globalization;
using System.Text.Json;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Commands.CreateBackupQueue;
public record CreateBackupQueueCommand : IRequest<List<CreateBackupQueueResponse>>
{
    public string? AccessToken { get; set; }
    public List<string>? FilePaths { get; set; }
}

public class CreateBackupQueueCommandValidator : AbstractValidator<CreateBackupQueueCommand>
{
    public CreateBackupQueueCommandValidator()
    {

    }
}

/// <summary>
/// Shape of each error file's JSON message. The handler fills it from a failed response and
/// serializes it with camelCase names, so the two error lists end up nested as JSON strings rather
/// than as arrays.
/// </summary>
internal class ErrorFileMessageModel
{
    public string? Message { get; set; }

    public string? SchemaErrors { get; set; }

    public string? SchematronErrors { get; set; }
}

public class CreateBackupQueueCommandHandler : IRequestHandler<CreateBackupQueueCommand, List<CreateBackupQueueResponse>>
{
    private readonly IGibDocumentSerializer _gibDocumentSerializer;
    private readonly IXsltService _xsltService;

    public CreateBackupQueueCommandHandler(IGibDocumentSerializer gibDocumentSerializer, IXsltService xsltService)
    {
        _gibDocumentSerializer = gibDocumentSerializer;
        _xsltService = xsltService;
    }

    public async Task<List<CreateBackupQueueResponse>> Handle(CreateBackupQueueCommand request, CancellationToken cancellationToken)
    {
        // Sets the process-wide default thread culture to en-US, which affects culture-sensitive
        // formatting on threads that have not set their own culture.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
        using var httpClient = new HttpClient();
        try
        {
            httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", request.AccessToken);

            var cloudAPIClient = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);
            // The session account drives two checks: the backup-only flag just below and the party
            // identification compared for each file.
            var sessionAccount = await cloudAPIClient.GetSessionAccountAsync(cancellationToken);

            // This check throws before any file is read, so the caller gets an exception instead
            // of a response list.
            if (!sessionAccount.OnlyBackup)
            {
                throw new Common.Exceptions.ValidationException(new[]
                { 
                    new FluentValidation.Results.ValidationFailure()
                    {
                        PropertyName = "onlyBackup",
                        ErrorCode= "400-01",
                        ErrorMessage="Hesabınız saklama hizmeti olarak işaretlenmemiş!"
                    }
                });
            }

            var response = new List<CreateBackupQueueResponse>();
            var zipFiles = new List<ZipInfo>();
            // Only paths whose extension equals ".xml" exactly are processed, and the comparison
            // is case-sensitive, so "a.XML" is skipped. Skipped paths get no response entry.
            foreach (var filePath in request.FilePaths.Where(x => Path.GetExtension(x) == ".xml"))
            {
                var fileName = Path.GetFileName(filePath);

                // The read happens outside the inner try, so a file that cannot be read throws out
                // of the handler instead of becoming a failed entry.
                var content = await File.ReadAllBytesAsync(filePath, cancellationToken);
                try
                {
                    // Every branch below overwrites both starting values.
                    var schematronType = SchematronValidationType.EDEFTER_YEVMIYE_DS;
                    var identifier = string.Empty;
                    // The file name selects both the schematron rule set and the type to
                    // deserialize: "-Y-" and "-K-" read an ELedgerDocument, "-DR-" reads an
                    // ELedgerReportDocument, and any other name is read as a stamp document.
                    // Branch order decides overlaps, so a name containing both "-Y-" and "-DR-"
                    // takes the first branch.
                    if (fileName.Contains("-Y-"))
                    {
                        schematronType = SchematronValidationType.EDEFTER_YEVMIYE_DS;
                        identifier = _gibDocumentSerializer.DeSerialize<ELedgerDocument>(content, null).Xbrli.Context.Entity.Identifier.Value;
                    }
                    else if (fileName.Contains("-K-"))
                    {
                        schematronType = SchematronValidationType.EDEFTER_KEBIR_DS;
                        identifier = _gibDocumentSerializer.DeSerialize<ELedgerDocument>(content, null).Xbrli.Context.Entity.Identifier.Value;
                    }
                    else if (fileName.Contains("-DR-"))
                    {
                        schematronType = SchematronValidationType.EDEFTER_RAPOR_DS;
                        identifier = _gibDocumentSerializer.DeSerialize<ELedgerReportDocument>(content, null).Xbrli.Context.Entity.Identifier.Value;
                    }
                    else
                    {
                        schematronType = SchematronValidationType.EDEFTER_BERAT_DS;
                        identifier = _gibDocumentSerializer.DeSerialize<ELedgerStampDocument>(content, null).Xbrli.Context.Entity.Identifier.Value;
                    }


                    // A file whose identifier differs from the session's party identification is
                    // recorded as failed and skipped, with no validation and no zip entry.
                    if (sessionAccount.PartyIdentification != identifier)
                    {
                        response.Add(new CreateBackupQueueResponse()
                        {
                            Succeded = false,
                            FilePath = filePath,
                            FileName = fileName,
                            ErrorDescription = "Yüklenen dosyadaki VKN ile oturum VKN eşleşmiyor."
                        });

                        continue;
                    }

                    // The schema validation type is the same for all four document kinds; only the
                    // schematron type varies.
                    var res = await _xsltService.ValidateAsync(new ValidationRequest
                    {
                        Source = content,
                        SchematronValidationType = schematronType,
                        SchemaValidationType = SchemaValidationType.EDEFTER_DEFTER_RAPOR_BERAT_WITH_DS
                    });

                    // A file is added to the zip only when both validations pass. It goes in as
                    // its raw bytes under its original file name.
                    if (res.Result is not null && res.Result.IsValidSchematron && res.Result.IsValidSchema)
                    {
                        response.Add(new CreateBackupQueueResponse()
                        {
                            Succeded = true,
                            FilePath = filePath,
                            FileName = fileName
                        });

                        zipFiles.Add(new ZipInfo { ByteArray = content, EntryName = fileName });
                    }
                    else
                    {
                        // On a validation failure the error lists are copied into the response and
                        // later into the error-file message, and ErrorDescription stays empty.
                        response.Add(new CreateBackupQueueResponse
                        {
                            Succeded = false,
                            FilePath = filePath,
                            FileName = fileName,
                            SchemaErrors = res.Result.SchemaValidationErrors,
                            SchematronErrors = res.Result.SchematronValidationErrors,
                            ErrorDescription = string.Empty
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any deserialization or validation exception becomes a failed entry holding
                    // the full exception text, so one bad file does not stop the rest.
                    response.Add(new CreateBackupQueueResponse
                    {
                        Succeded = false,
                        FilePath = filePath,
                        FileName = fileName,
                        ErrorDescription = ex.ToString()
                    });
                }
            }

            // When no file passed, nothing is uploaded, not even the error files, but the response
            // list is still returned.
            if (zipFiles.Any())
            {
                // The content is the zip built from the valid files, and DefaultErrorFiles holds
                // one entry per failed response. For example, 3 valid and 2 failed files upload a
                // 3-entry zip with 2 error files.
                await cloudAPIClient.PostBackupAsync(new CloudAPI.CreateBackupQueueCommand
                {
                    Content = zipFiles.CompressFile(true),
                    DefaultErrorFiles = response.Where(x => !x.Succeded).Select(a => new ErrorFile
                    {
                        FileName = a.FileName,
                        Message = JsonSerializer.Serialize(new ErrorFileMessageModel
                        {
                            Message = a.ErrorDescription,
                            SchemaErrors = JsonSerializer.Serialize(a.SchemaErrors, new JsonSerializerOptions
                            {
                                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                            }),
                            SchematronErrors = JsonSerializer.Serialize(a.SchematronErrors, new JsonSerializerOptions
                            {
                                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                            })
                        }, new JsonSerializerOptions
                        {
                            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                        })
                    }).ToList()
                }, cancellationToken);
            }

            // Entries follow the order of the filtered input paths.
            return response;
        }
        finally
        {
            httpClient?.Dispose();
        }
    }
}

/// <summary>
/// Per-file outcome returned to the caller. The error lists are filled only for validation
/// failures, and ErrorDescription carries text only for identifier mismatches and exceptions.
/// </summary>
public class CreateBackupQueueResponse
{
    public bool Succeded { get; set; }
    public string? FilePath { get; set; }
    public string? FileName { get; set; }
    public string? ErrorDescription { get; set; }
    public List<string>? SchematronErrors { get; set; }
    public List<string>? SchemaErrors { get; set; }
}
