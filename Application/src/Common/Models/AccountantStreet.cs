/*
 * Maps one XML element whose text is the accountant's street and whose contextRef is an attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantStreet")]
public class AccountantStreet
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
