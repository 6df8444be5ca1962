/*
 * Maps the children of gl-cor:documentInfo for XmlSerializer, with one property per child element.
 * XmlSerializer writes them in declaration order, so reordering properties changes the output. A
 * property left null is not written. Creator and sourceApplication are in the bus namespace, and
 * the rest are in cor.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// gl-cor:documentInfo: what the document is, for which period, and who made it.
/// </summary>
[XmlType("DocumentInfo")]
public class DocumentInfo
{
    [XmlElement("entriesType", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public EntriesType EntriesType { get; set; }

    [XmlElement("uniqueID", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public UniqueID UniqueID { get; set; }

    [XmlElement("language", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public Language Language { get; set; }

    [XmlElement("creationDate", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public CreationDate CreationDate { get; set; }

    /// <summary>
    /// Uses the bus namespace unlike its cor neighbours. When reading, an element whose namespace
    /// does not match is skipped and the property stays null.
    /// </summary>
    [XmlElement("creator", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public Creator Creator { get; set; }

    [XmlElement("entriesComment", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public EntriesComment EntriesComment { get; set; }

    [XmlElement("periodCoveredStart", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public PeriodCoveredStart PeriodCoveredStart { get; set; }

    [XmlElement("periodCoveredEnd", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public PeriodCoveredEnd PeriodCoveredEnd { get; set; }

    [XmlElement("sourceApplication", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public SourceApplication SourceApplication { get; set; }
}
