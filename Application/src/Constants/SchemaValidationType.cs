namespace Briravan.ELedger.Desktop.Application.Constants;

/// <summary>
/// Which XSD set a document is checked against: plain, or with the ds:Signature of a signed file.
/// </summary>
public enum SchemaValidationType
{
    EDEFTER,
    EDEFTER_DS,
    EDEFTER_DEFTER_RAPOR_BERAT_WITH_DS = EDEFTER_DS
}
