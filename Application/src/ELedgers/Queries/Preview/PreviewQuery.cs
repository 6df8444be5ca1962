/*
 * Renders an XML file to HTML. The handler reads the document at FilePath and the stylesheet named
 * XsltFileName in DirectoryPath, transforms them through the injected XSLT service, and writes the
 * HTML next to the source file.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using MediatR;
using FluentValidation;
using System.IO.Compression;
using IResult = Briravan.ELedger.Desktop.Application.Common.Models.IResult;
using Newtonsoft.Json;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Globalization;
using Briravan.ELedger.Desktop.Application.Constants;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Queries.Preview;
public record PreviewQuery : IRequest
{
    public string FilePath { get; set; }
    public string XsltFileName { get; set; }
    public string DirectoryPath { get; set; }
}
public class PreviewQueryValidator : AbstractValidator<PreviewQuery>
{
    public PreviewQueryValidator()
    {
    }
}
public class PreviewQueryHandler : IRequestHandler<PreviewQuery>
{
    private readonly IXsltService _xsltService;
    public PreviewQueryHandler(IXsltService xsltService)
    {
        _xsltService = xsltService;
    }
    public Task Handle(PreviewQuery request, CancellationToken cancellationToken)
    { 

        // The culture is set on the calling thread before the transform, so any culture-sensitive
        // formatting on this thread uses en-US conventions. The setting stays on the thread after
        // the handler returns.
        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("en-US");
        Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en-US");

        var result = _xsltService.Transform(new TransformRequest
        {
            Document = File.ReadAllBytes(request.FilePath),
            Transformer = File.ReadAllBytes(Path.Combine(request.DirectoryPath, request.XsltFileName))
        });
        // The output replaces the source extension with .html, so "C:/books/yevmiye.xml" becomes
        // "C:/books/yevmiye.html", and any existing file there is overwritten.
        File.WriteAllBytes(Path.ChangeExtension(request.FilePath, ".html"), result.Result.HtmlContent);
        // All the work above runs synchronously, so the handler returns an already completed task.
        return Task.CompletedTask;
    }
}
