/*
 * Maps one XML element whose text is the entry date, kept as an unparsed string, with a contextRef
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EnteredDate")]
public class EnteredDate
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
