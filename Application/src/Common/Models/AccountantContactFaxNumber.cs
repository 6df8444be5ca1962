/*
 * Maps one XML element whose text is the accountant's fax number and whose contextRef is an
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantContactFaxNumber")]
public class AccountantContactFaxNumber
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
