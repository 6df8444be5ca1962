namespace Briravan.ELedger.Desktop.Domain.ValueObjects;

/// <summary>
/// A document type an entry line may name (XBRL GL documentType values). Converts to its Type text,
/// so it compares with a line's DocumentType string.
/// </summary>
public class ELedgerDocumentType
{
    public string Type { get; }

    private ELedgerDocumentType(string type)
    {
        Type = type;
    }

    public static ELedgerDocumentType Invoice => new("invoice");
    public static ELedgerDocumentType Check => new("check");
    public static ELedgerDocumentType Voucher => new("voucher");
    public static ELedgerDocumentType OrderCustomer => new("order-customer");
    public static ELedgerDocumentType OrderVendor => new("order-vendor");
    public static ELedgerDocumentType Shipment => new("shipment");
    public static ELedgerDocumentType Receipt => new("receipt");
    public static ELedgerDocumentType Other => new("other");

    public static IEnumerable<ELedgerDocumentType> SupportedDocuments =>
        [Invoice, Check, Voucher, OrderCustomer, OrderVendor, Shipment, Receipt, Other];

    public static implicit operator string(ELedgerDocumentType documentType) => documentType.Type;

    public override string ToString() => Type;
}
