/*
 * Maps one XML element whose text is the fiscal year end, kept as a string, with a contextRef
 * attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("FiscalYearEnd")]
public class FiscalYearEnd
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
