/*
 * Maps one XML element whose text is the accountant's name and whose contextRef is an attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantName")]
public class AccountantName
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
