/*
 * Maps one XML element whose text names who entered the entry, with a contextRef attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EnteredBy")]
public class EnteredBy
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
