/*
 * Checks e-ledger XML documents and renders them with Saxon. ValidateAsync runs two independent
 * checks on the same bytes: a Schematron stylesheet chosen by SchematronValidationType, whose
 * output Error elements become messages, and an XSD check chosen by SchemaValidationType that uses
 * the injected reader settings. Each check catches its own failures, so a failure in one leaves
 * the other's result intact. TransformAsync compiles a caller-supplied stylesheet, applies it to a
 * document and returns the output bytes. Nothing runs asynchronously: the Task methods finish
 * before returning, and Validate and Transform unwrap those completed tasks.
 */
using Microsoft.Extensions.Logging;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Saxon.Api;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using ValidationEventHandler = System.Xml.Schema.ValidationEventHandler;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;


public class SaxonXsltService : IXsltService
{
    /// <summary>
    /// Reader settings for the EDEFTER schema type; their Schemas set is also what the loaded
    /// document is validated against.
    /// </summary>
    private readonly XmlReaderSettings _eDefterSchemaValidator;
    /// <summary>
    /// Same role for the EDEFTER_DS schema type.
    /// </summary>
    private readonly XmlReaderSettings _eDefterWithDsSchemaValidator;
    private readonly ILogger<SaxonXsltService> _logger;
    public SaxonXsltService(XmlReaderSettings eDefterSchemaValidator, XmlReaderSettings eDefterWithDsSchemaValidator, ILogger<SaxonXsltService> logger)
    {
        _eDefterSchemaValidator = eDefterSchemaValidator;
        _eDefterWithDsSchemaValidator = eDefterWithDsSchemaValidator;
        _logger = logger;
    }

    #region GIB Service
    public Task<XsltServiceResponse<ValidationResponse>> ValidateAsync(ValidationRequest validationRequest)
    {
        var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // The method is not async, so these argument checks throw directly to the caller instead
        // of faulting a returned task.
        if (validationRequest == null) throw new ArgumentNullException(nameof(validationRequest));
        if (validationRequest.Source is null) throw new ArgumentNullException(nameof(validationRequest.Source));

        var response = new XsltServiceResponse<ValidationResponse>
        {
            Result = new ValidationResponse
            {
                IsValidSchema = false,
                IsValidSchematron = false,
                SchematronValidationErrors = new System.Collections.Generic.List<string>(),
                SchemaValidationErrors = new System.Collections.Generic.List<string>()
            }
        };

        // Two separate streams over the same bytes, so that the transform and the XML reader can
        // each consume their own stream from position zero.
        using var xsltStreamCheck = new MemoryStream(validationRequest.Source);

        using var schemaStreamCheck = new MemoryStream(validationRequest.Source);

        // Check Schematron

        using var resultWriter = new StringWriter();

        // A fresh Processor is created on each call, and the stylesheet is read from disk and
        // compiled again on every validation.
        var processor = new Processor();

        try
        {
            // Each type selects a stylesheet under Assets/ebook/xsl in the application directory,
            // and a _DS type selects the with_ds variant. A type with no case leaves the output
            // empty, so the Schematron result below comes out valid.
            switch (validationRequest.SchematronValidationType)
            {
                case Application.Constants.SchematronValidationType.YEVMIYE:
                    // Load30 gives an XSLT 3.0 transformer; the source stream is parsed as its
                    // input and the result text is written into resultWriter.
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_yevmiye.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.YEVMIYE_DS:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_yevmiye_with_ds.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.KEBIR:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_kebir.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.KEBIR_DS:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_kebir_with_ds.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.BERAT:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_berat.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.BERAT_DS:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_berat_with_ds.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.RAPOR:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_rapor.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;

                case Application.Constants.SchematronValidationType.RAPOR_DS:
                    using (var stylesheet = File.OpenRead(Path.Combine(baseDirectory, "Assets/ebook/xsl/edefter_rapor_with_ds.xsl"))) processor.NewXsltCompiler().Compile(stylesheet).Load30().Transform(xsltStreamCheck, processor.NewSerializer(resultWriter));
                    break;
            }
        }
        catch (Exception ex)
        {
            response.Result.IsValidSchematron = false;
            response.Result.SchematronValidationErrors.Add(ex.Message);
            _logger.LogWarning(ex, "Failed to schematron check for {SchematronValidationType}", validationRequest.SchematronValidationType);
        }

        // Output of a transform that failed partway is not parsed; the failure is already listed.
        if (!response.Result.SchematronValidationErrors.Any() && !string.IsNullOrEmpty(resultWriter.ToString()))
        {
            // Only unqualified elements named Error anywhere below the root count, and the text
            // content of each becomes one message. For example, output with two Error elements
            // yields two messages and sets IsValidSchematron to false.
            var errors = XDocument.Parse(resultWriter.ToString()).Root.Descendants(XName.Get("Error")).Select(x => x.Value).ToList();
            response.Result.SchematronValidationErrors.AddRange(errors);
        }

        response.Result.IsValidSchematron = !response.Result.SchematronValidationErrors.Any();

        // Check Schema

        try
        {
            // A type with no case leaves IsValidSchema at its initial false with no message,
            // unlike the Schematron check above.
            switch (validationRequest.SchemaValidationType)
            {
                case Application.Constants.SchemaValidationType.EDEFTER:
                    // Exceptions while reading or loading, such as malformed XML, go to the catch
                    // below as a single schema error.
                    using (var reader = XmlReader.Create(schemaStreamCheck, _eDefterSchemaValidator))
                    {
                        var document = XDocument.Load(reader, LoadOptions.SetLineInfo);

                        // Maps each namespace prefix declared on the root to its namespace, using
                        // an empty key for the default namespace and keeping the first URI if a
                        // prefix repeats. For example, xmlns:abc="urn:x" yields the pair abc to
                        // urn:x.
                        var nameSpaceList = document.Root.Attributes().Where(a => a.IsNamespaceDeclaration).GroupBy(a => a.Name.Namespace == XNamespace.None ? String.Empty : a.Name.LocalName, a => XNamespace.Get(a.Value)).ToDictionary(g => g.Key, g => g.First()).ToList();

                        // Every validation message is collected instead of stopping at the first.
                        // Within a message each declared URI is replaced by its prefix, so urn:x
                        // reads as abc, while the default namespace is left as written.
                        document.Validate(_eDefterSchemaValidator.Schemas, (a, e) =>
                        {
                            
                            var message = e.Message;
                            nameSpaceList
                                .Where(x => !String.IsNullOrEmpty(x.Key))
                                .ToList()
                                .ForEach(x => message = message.Replace(x.Value.NamespaceName, x.Key));
                            response.Result.SchemaValidationErrors.Add(message);
                        });
                        // Valid only when the callback added no message.
                        response.Result.IsValidSchema = !response.Result.SchemaValidationErrors.Any();
                    }

                    break;
                case Application.Constants.SchemaValidationType.EDEFTER_DS:
                    // Same steps as EDEFTER, but with the settings and schema set for EDEFTER_DS.
                    using (var reader = XmlReader.Create(schemaStreamCheck, _eDefterWithDsSchemaValidator))
                    {
                        var document = XDocument.Load(reader, LoadOptions.SetLineInfo);

                        var nameSpaceList = document.Root.Attributes().Where(a => a.IsNamespaceDeclaration).GroupBy(a => a.Name.Namespace == XNamespace.None ? String.Empty : a.Name.LocalName, a => XNamespace.Get(a.Value)).ToDictionary(g => g.Key, g => g.First()).ToList();

                        document.Validate(_eDefterWithDsSchemaValidator.Schemas, (a, e) =>
                        {

                            var message = e.Message;
                            nameSpaceList
                                .Where(x => !String.IsNullOrEmpty(x.Key))
                                .ToList()
                                .ForEach(x => message = message.Replace(x.Value.NamespaceName, x.Key));
                            response.Result.SchemaValidationErrors.Add(message);
                        });
                        response.Result.IsValidSchema = !response.Result.SchemaValidationErrors.Any();
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            response.Result.IsValidSchema = false;
            response.Result.SchemaValidationErrors.Add(ex.Message);
            _logger.LogWarning(ex, "Failed to scheme check for {SchemaValidationType}", validationRequest.SchemaValidationType);
        }

        return Task.FromResult(response);
    }

    public Task<XsltServiceResponse<TransformResponse>> TransformAsync(TransformRequest transformRequest)
    {
        if (transformRequest == null) throw new ArgumentNullException(nameof(transformRequest));
        if (transformRequest.Document is null) throw new ArgumentNullException(nameof(transformRequest.Document));

        var response = new XsltServiceResponse<TransformResponse>
        {
            Result = new TransformResponse
            {
                DefaultXslUsed = false
            }
        };

        using var documentStream = new MemoryStream(transformRequest.Document);

        var processor = new Processor();
        // The stylesheet bytes are read as UTF-8, and every case-sensitive occurrence of
        // Windows-1254 in the text becomes UTF-8, so that an encoding declaration matches the
        // UTF-8 bytes it is compiled from. A null Transformer throws here.
        var transformerText = Encoding.UTF8.GetString(transformRequest.Transformer);
        transformerText = transformerText.Replace("Windows-1254", "UTF-8");
        var compiler = processor.NewXsltCompiler();

        using var transformerStream = new MemoryStream(Encoding.UTF8.GetBytes(transformerText));
        // Compilation and transform errors are not caught, so they reach the caller rather than
        // the response.
        var transformer = compiler.Compile(transformerStream).Load30();

        using var outputStream = new MemoryStream();
        transformer.Transform(documentStream, new Processor().NewSerializer(outputStream));
        // Whatever the stylesheet serializes is returned as raw bytes, and DefaultXslUsed stays
        // false.
        response.Result.HtmlContent = outputStream.ToArray();

        return Task.FromResult(response);
    }
    #endregion

    /// <summary>
    /// Blocks on a task that is already complete when it is returned, so the call does not wait on
    /// any other thread.
    /// </summary>
    public XsltServiceResponse<ValidationResponse> Validate(ValidationRequest validationRequest) =>
        ValidateAsync(validationRequest).ConfigureAwait(false).GetAwaiter().GetResult();

    public XsltServiceResponse<TransformResponse> Transform(TransformRequest transformRequest) =>
        TransformAsync(transformRequest).ConfigureAwait(false).GetAwaiter().GetResult();
}
