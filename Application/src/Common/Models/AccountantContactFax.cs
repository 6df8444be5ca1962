/*
 * Wraps one fax number child element, serialized in the XBRL GL bus namespace.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantContactFax")]
public class AccountantContactFax
{
    private AccountantContactFaxNumber _accountantContactFaxNumber;

    [XmlElement("accountantContactFaxNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual AccountantContactFaxNumber AccountantContactFaxNumber
    {
        get => _accountantContactFaxNumber;
        // Null becomes a new empty fax number, so the getter is non-null after any assignment; if
        // never assigned, it stays null.
        set
        {
            if (value is not null)
                _accountantContactFaxNumber = value;
            else
                _accountantContactFaxNumber = new AccountantContactFaxNumber();
        }
    }
}
