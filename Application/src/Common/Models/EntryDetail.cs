/*
 * An XmlSerializer model of one XBRL GL entry line and of its account. Each property's XmlElement
 * attribute gives the element name and its namespace. Most children are in the cor namespace. Only
 * lineNumberCounter and paymentMethod are in the bus namespace. XmlSerializer writes the
 * properties in the order they are declared, so moving a property moves its element in the written
 * document.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// gl-cor:entryDetail: one line of an entry. A child left null is not written.
/// </summary>
[XmlType("EntryDetail")]
public class EntryDetail
{
    /// <summary>
    /// This element and the 14 after it share one namespace string that is not a constant. Changing
    /// one of them renames only that element's namespace on write and on read.
    /// </summary>
    [XmlElement("lineNumber", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public LineNumber LineNumber { get; set; }

    /// <summary>
    /// The bus namespace, not cor. A lineNumberCounter written or read in cor would not bind to
    /// this property.
    /// </summary>
    [XmlElement("lineNumberCounter", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public LineNumberCounter LineNumberCounter { get; set; }

    [XmlElement("account", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public Account Account { get; set; }

    [XmlElement("amount", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public Amount Amount { get; set; }

    [XmlElement("debitCreditCode", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DebitCreditCode DebitCreditCode { get; set; }

    [XmlElement("postingDate", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public PostingDate PostingDate { get; set; }

    [XmlElement("documentType", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentType DocumentType { get; set; }

    [XmlElement("documentTypeDescription", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentTypeDescription DocumentTypeDescription { get; set; }

    [XmlElement("documentNumber", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentNumber DocumentNumber { get; set; }

    [XmlElement("documentReference", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentReference DocumentReference { get; set; }

    [XmlElement("documentDate", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentDate DocumentDate { get; set; }

    /// <summary>
    /// The other child in the bus namespace. It sits between documentDate and detailComment, so the
    /// bus element comes out in the middle of the cor elements.
    /// </summary>
    [XmlElement("paymentMethod", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public PaymentMethod PaymentMethod { get; set; }

    [XmlElement("detailComment", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DetailComment DetailComment { get; set; }

    [XmlElement("documentApplyToNumber", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public DocumentApplyToNumber DocumentApplyToNumber { get; set; }

    /// <summary>
    /// This is the last child of the line, so xbrlInfo is written after every other child.
    /// </summary>
    [XmlElement("xbrlInfo", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public XbrlInfo XbrlInfo { get; set; }
}

/// <summary>
/// gl-cor:account: the main account and, when there is one, the sub account.
/// </summary>
[XmlType("Account")]
public class Account
{
    /// <summary>
    /// The Account children are written in their declared order: the main ID, then its description,
    /// then the sub account.
    /// </summary>
    [XmlElement("accountMainID", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public AccountMainID AccountMainID { get; set; }

    [XmlElement("accountMainDescription", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public AccountMainDescription AccountMainDescription { get; set; }

    /// <summary>
    /// The sub account is optional. When it is null, the account holds only the main ID and
    /// description.
    /// </summary>
    [XmlElement("accountSub", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public AccountSub AccountSub { get; set; }
}
