/*
 * Maps one XML element whose text is the building number string and whose contextRef is an
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantBuildingNumber")]
public class AccountantBuildingNumber
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
