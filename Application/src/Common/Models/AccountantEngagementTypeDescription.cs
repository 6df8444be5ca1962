/*
 * Maps one XML element whose text describes the accountant's engagement type, with a contextRef
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantEngagementTypeDescription")]
public class AccountantEngagementTypeDescription
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
