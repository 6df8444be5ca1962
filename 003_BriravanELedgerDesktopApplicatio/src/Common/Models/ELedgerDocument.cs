using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// A journal (yevmiye) or ledger (kebir) document. It is itself the xbrli:xbrl root, so
/// XmlSerializer reads and writes it directly; Xbrli is the same object, and setting it copies the
/// given root's parts in.
/// </summary>
[XmlType("ELedgerDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerDocument : Xbrli
{
    [XmlIgnore]
    public Xbrli Xbrli
    {
        get => this;
        set => this.CopyFrom(value);
    }
}

/// <summary>
/// The stamp (berat) of a journal or ledger part; same root as ELedgerDocument.
/// </summary>
[XmlType("ELedgerStampDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerStampDocument : Xbrli
{
    [XmlIgnore]
    public Xbrli Xbrli
    {
        get => this;
        set => this.CopyFrom(value);
    }
}

/// <summary>
/// The combined report (defter raporu) of a period's journal stamps; same root as ELedgerDocument.
/// </summary>
[XmlType("ELedgerReportDocument")]
[XmlRoot(ElementName = "xbrl", Namespace = "http://www.xbrl.org/2003/instance")]
public class ELedgerReportDocument : Xbrli
{
    [XmlIgnore]
    public Xbrli Xbrli
    {
        get => this;
        set => this.CopyFrom(value);
    }
}

internal static class XbrliCopy
{
    /// <summary>
    /// Takes the four parts of the given root; a part the source left unset stays unset here.
    /// </summary>
    internal static void CopyFrom(this Xbrli target, Xbrli source)
    {
        if (source.SchemaRef != null) target.SchemaRef = source.SchemaRef;
        if (source.Context != null) target.Context = source.Context;
        if (source.Unit != null) target.Unit = source.Unit;
        if (source.AccountingEntries != null) target.AccountingEntries = source.AccountingEntries;
    }
}
