/*
 * Maps one XML element whose text is the entry number, held as a string, with a contextRef
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EntryNumber")]
public class EntryNumber
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
