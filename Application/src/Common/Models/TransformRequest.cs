/*
 * Carries a document and a transformer, both as raw bytes.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class TransformRequest
{
    public byte[] Document;
    public byte[] Transformer;
}
