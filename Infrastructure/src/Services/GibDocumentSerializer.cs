using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Infrastructure.Services;

/// <summary>
/// XmlSerializer over the e-ledger documents. Serialized documents start with an xml-stylesheet
/// instruction naming their view, so a browser renders them with it.
/// </summary>
public class GibDocumentSerializer : IGibDocumentSerializer
{
    public byte[] SerializeToByte<T>(T document, string xsltFileName, Encoding? encoding = null, bool indent = true)
    {
        using var stream = new MemoryStream();
        using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding ?? new UTF8Encoding(false), Indent = indent }))
        {
            writer.WriteStartDocument();
            writer.WriteProcessingInstruction("xml-stylesheet", $"type=\"text/xsl\" href=\"{xsltFileName}\"");
            new XmlSerializer(typeof(T)).Serialize(writer, document);
        }

        return stream.ToArray();
    }

    /// <summary>
    /// Without an encoding, the reader takes it from the byte order mark or the XML declaration.
    /// </summary>
    public T DeSerialize<T>(byte[] content, Encoding? encoding = null)
    {
        using var stream = new MemoryStream(content);
        using var reader = encoding == null ? XmlReader.Create(stream) : XmlReader.Create(new StreamReader(stream, encoding));
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader)!;
    }

    public T DeSerialize<T>(string content)
    {
        using var reader = new StringReader(content);
        return (T)new XmlSerializer(typeof(T)).Deserialize(reader)!;
    }
}
