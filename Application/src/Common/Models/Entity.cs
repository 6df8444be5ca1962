using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// The link:schemaRef element: an xlink to the taxonomy schema the document is written against.
/// </summary>
[XmlType("SchemaRef")]
public class SchemaRef
{
    [XmlAttribute("type", Namespace = "http://www.w3.org/1999/xlink")]
    public string type { get; set; }

    [XmlAttribute("href", Namespace = "http://www.w3.org/1999/xlink")]
    public string href { get; set; }
}

/// <summary>
/// The context's entity: the taxpayer identifier and the segment with the stamp facts.
/// </summary>
[XmlType("Entity")]
public class Entity
{
    [XmlElement("identifier", Namespace = "http://www.xbrl.org/2003/instance")]
    public Identifier Identifier { get; set; }

    [XmlElement("segment", Namespace = "http://www.xbrl.org/2003/instance")]
    public Segment Segment { get; set; }
}
