/*
 * Maps a counter element whose text stays an unparsed string, with no numeric check. It carries
 * contextRef, decimals and unitRef as attributes.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EntryNumberCounter")]
public class EntryNumberCounter
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }

    [XmlAttribute("decimals")]
    public decimals decimals { get; set; }

    [XmlAttribute("unitRef")]
    public unitRef unitRef { get; set; }
}
