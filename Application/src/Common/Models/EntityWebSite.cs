/*
 * Wraps the web site URL as one child element in the XBRL GL bus namespace.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EntityWebSite")]
public class EntityWebSite
{
    private WebSiteURL _webSiteURL;

    [XmlElement("webSiteURL", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual WebSiteURL WebSiteURL
    {
        get => _webSiteURL;
        // Null becomes a new empty URL object rather than clearing the property.
        set
        {
            if (value is not null)
                _webSiteURL = value;
            else
                _webSiteURL = new WebSiteURL();
        }
    }
}
