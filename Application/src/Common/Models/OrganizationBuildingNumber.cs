/*
 * Maps one XML element whose text is the organization's building number and whose contextRef is an
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("OrganizationBuildingNumber")]
public class OrganizationBuildingNumber
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
