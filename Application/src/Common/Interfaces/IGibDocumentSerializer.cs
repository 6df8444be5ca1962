using System.Text;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Turns e-ledger documents into XML bytes that name their view stylesheet, and back.
/// </summary>
public interface IGibDocumentSerializer
{
    byte[] SerializeToByte<T>(T document, string xsltFileName, Encoding? encoding = null, bool indent = true);

    T DeSerialize<T>(byte[] content, Encoding? encoding = null);

    T DeSerialize<T>(string content);
}
