using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// An e-ledger document that is itself the xbrli:xbrl root, so XmlSerializer reads and writes it
/// directly; Xbrli is the same object, and setting it takes the given root's parts (a part the
/// given root left unset stays as it is).
/// </summary>
public abstract class XbrliDocument : Xbrli
{
    [XmlIgnore]
    public Xbrli Xbrli
    {
        get => this;
        set
        {
            if (value.SchemaRef != null) SchemaRef = value.SchemaRef;
            if (value.Context != null) Context = value.Context;
            if (value.Unit != null) Unit = value.Unit;
            if (value.AccountingEntries != null) AccountingEntries = value.AccountingEntries;
        }
    }
}

/// <summary>
/// A journal (yevmiye) or ledger (kebir) document.
/// </summary>
[XmlType("ELedgerDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerDocument : XbrliDocument;

/// <summary>
/// The stamp (berat) of a journal or ledger part.
/// </summary>
[XmlType("ELedgerStampDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerStampDocument : XbrliDocument;

/// <summary>
/// The combined report (defter raporu) of a period's journal stamps.
/// </summary>
[XmlType("ELedgerReportDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerReportDocument : XbrliDocument;
