/*
 * Maps one XML element whose text is the organization's city and whose contextRef is an attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("OrganizationAddressCity")]
public class OrganizationAddressCity
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
