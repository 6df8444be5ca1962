/*
 * Maps one XML element whose text is the organization's postal code and whose contextRef is an
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("OrganizationAddressZipOrPostalCode")]
public class OrganizationAddressZipOrPostalCode
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
