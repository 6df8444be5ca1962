/*
 * Wraps one email address child element, serialized in the XBRL GL bus namespace.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantContactEmail")]
public class AccountantContactEmail
{
    private AccountantContactEmailAddress _accountantContactEmailAddress;

    [XmlElement("accountantContactEmailAddress", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual AccountantContactEmailAddress AccountantContactEmailAddress
    {
        get => _accountantContactEmailAddress;
        // Null becomes a new empty address, so the getter is non-null after any assignment; if
        // never assigned, it stays null.
        set
        {
            if (value is not null)
                _accountantContactEmailAddress = value;
            else
                _accountantContactEmailAddress = new AccountantContactEmailAddress();
        }
    }
}
