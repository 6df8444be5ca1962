/*
 * Builds a downloadable zip for one account branch and period. It calls the cloud API for that
 * period's files and for the account list, then uses the matching branch's fiscal-year dates to
 * build a folder path. Each downloaded entry is repacked as an XML file under that path, and four
 * XSLT stylesheets from embedded resources are added beside them. The new archive is built in
 * memory and returned as bytes with a file name made from the party identification, year and
 * zero-padded period.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using MediatR;
using FluentValidation;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Constants;
using IResult = Briravan.ELedger.Desktop.Application.Common.Models.IResult;
using Newtonsoft.Json.Linq;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Queries.GetAllFilesSelectedPeriod;
public record GetAllFilesSelectedPeriodQuery : IRequest<(byte[] FileContent, string FileName)>
{
    public Guid AccountInformationId { get; set; }
    public Guid AccountInformationBranchId { get; set; }
    public int Year { get; set; }
    public int Period { get; set; }
    public string AccessToken { get; set; }
}
public class GetAllFilesSelectedPeriodQueryValidator : AbstractValidator<GetAllFilesSelectedPeriodQuery>
{
    public GetAllFilesSelectedPeriodQueryValidator()
    {
    }
}
public class GetAllFilesSelectedPeriodQueryHandler : IRequestHandler<GetAllFilesSelectedPeriodQuery, (byte[] FileContent, string FileName)>
{
    /// <summary>
    /// Loads an embedded resource from the executing assembly by its manifest name, which is the
    /// full dotted name, such as
    /// "Briravan.ELedger.Desktop.Application.Assets.ebook.xslt.kebir.xslt".
    /// </summary>
    public static byte[] GetEmbeddedResourceAsBytes(string resourceName)
    {
        using Stream stream = Assembly.GetExecutingAssembly()
            .GetManifestResourceStream(resourceName);

        // GetManifestResourceStream returns null for an unknown name, so a wrong resource name
        // fails here rather than later as a null reference.
        if (stream == null)
            throw new FileNotFoundException("Kaynak bulunamadı", resourceName);

        // The buffer is sized from stream.Length, so this relies on the resource stream being
        // seekable.
        var data = new byte[stream.Length];
        stream.Read(data, 0, data.Length);
        return data;
    }

    public async Task<(byte[] FileContent, string FileName)> Handle(GetAllFilesSelectedPeriodQuery request, CancellationToken cancellationToken)
    {
        using HttpClient httpClient = new HttpClient();
        // The same base URI is given to the HttpClient and to the API client, and the bearer token
        // from the request goes on every call made through this HttpClient.
        httpClient.BaseAddress = new Uri(EnvironmentVariables.GET_BASE_URI);
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", request.AccessToken);


        var client = new ELedgerCloudAPIClient(EnvironmentVariables.GET_BASE_URI, httpClient);

        var zipContent = await client.GetAllFilesSelectedPeriodAsync(request.AccountInformationId, request.AccountInformationBranchId, request.Year, request.Period, cancellationToken);
        var accountInformations = await client.GetAccountInformationsAsync(cancellationToken);
        // First throws InvalidOperationException if no account matches the requested id, and the
        // same holds for the branch lookup below.
        var accountInformation = accountInformations.First(x => x.Id ==  request.AccountInformationId);
        
        var branch = accountInformation.Branches.First( x => x.Id == request.AccountInformationBranchId);

        // A branch without fiscal dates gets the calendar year of the request, e.g.
        // 01.01.2024-31.12.2024.
        var fiscalYearStartFormat = branch.FiscalYearStart?.DateTime.ConvertToDayMonthYear(".") ?? new DateTime(request.Year, 1, 1).ConvertToDayMonthYear(".");
        var fiscalYearEndFormat = branch.FiscalYearEnd?.DateTime.ConvertToDayMonthYear(".") ?? new DateTime(request.Year, 12, 31).ConvertToDayMonthYear(".");

        // For example, party "1234567890", fiscal year 01.01.2024-31.12.2024 and period 3 give
        // "1234567890/01.01.2024-31.12.2024/03/". Every entry added below goes under this prefix.
        var folderPrefix = $"{accountInformation.PartyIdentification}/{fiscalYearStartFormat}-{fiscalYearEndFormat}/{request.Period.ToString().PadLeft(2, '0')}/";

        using var memoryStream = new MemoryStream();
        // leaveOpen is true because disposing the archive writes the zip's central directory into
        // memoryStream, and the stream must still be usable afterwards to read the finished bytes.
        using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
        {
            // With leaveOpen left at its default of false, disposing this reader also disposes the
            // downloaded response stream.
            using (var downloadedZipFile = new ZipArchive(zipContent.Stream, ZipArchiveMode.Read))
            {
                foreach (var entry in downloadedZipFile.Entries)
                {
                    // Each entry is first copied fully into memory, then rewound so
                    // ReadSingleFileFromZip reads it from the start.
                    using var entryMs = new MemoryStream();
                    using (var entryStream = entry.Open())
                    {
                        await entryStream.CopyToAsync(entryMs, cancellationToken);
                    }
                    entryMs.Position = 0;

                    // The entry keeps its base name but always gets a .xml extension, so
                    // "ledger.zip" becomes "{folderPrefix}ledger.xml".
                    using var entryBinaryWriter = new BinaryWriter(archive.CreateEntry($"{folderPrefix}{Path.GetFileNameWithoutExtension(entry.Name)}.xml").Open());
                    entryBinaryWriter.Write(entryMs.ReadSingleFileFromZip());
                }
            }

            // The stylesheets sit in the same folder as the XML files, so the two can be used
            // together after extraction.
            using (var defterraporuBinaryWriter = new BinaryWriter(archive.CreateEntry($"{folderPrefix}defterraporu.xslt").Open()))
            {
                defterraporuBinaryWriter.Write(GetEmbeddedResourceAsBytes("Briravan.ELedger.Desktop.Application.Assets.ebook.xslt.defterraporu.xslt"));
            }

            using (var beratBinaryWriter = new BinaryWriter(archive.CreateEntry($"{folderPrefix}berat.xslt").Open()))
            {
                beratBinaryWriter.Write(GetEmbeddedResourceAsBytes("Briravan.ELedger.Desktop.Application.Assets.ebook.xslt.berat.xslt"));
            }

            using (var kebirBinaryWriter = new BinaryWriter(archive.CreateEntry($"{folderPrefix}kebir.xslt").Open()))
            {
                kebirBinaryWriter.Write(GetEmbeddedResourceAsBytes("Briravan.ELedger.Desktop.Application.Assets.ebook.xslt.kebir.xslt"));
            }

            using (var yevmiyeBinaryWriter = new BinaryWriter(archive.CreateEntry($"{folderPrefix}yevmiye.xslt").Open()))
            {
                yevmiyeBinaryWriter.Write(GetEmbeddedResourceAsBytes("Briravan.ELedger.Desktop.Application.Assets.ebook.xslt.yevmiye.xslt"));
            }
        }

        memoryStream.Position = 0;

        // ToArray copies the whole buffer whatever the current position is. It has to run after
        // the archive block closes, or the zip would lack its central directory.
        var resultContent = memoryStream.ToArray();

        // For example, party "1234567890", year 2024 and period 3 give "1234567890-2024-03.zip".
        return (resultContent, $"{accountInformation.PartyIdentification}-{request.Year}-{request.Period.ToString().PadLeft(2, '0')}.zip");
    }


}
