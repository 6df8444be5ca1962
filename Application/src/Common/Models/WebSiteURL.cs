/*
 * Maps one XML element whose text is the web site URL and whose contextRef is an attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("WebSiteURL")]
public class WebSiteURL
{
    [XmlText]
    public string Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
