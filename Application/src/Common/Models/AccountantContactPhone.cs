/*
 * Groups a phone number with its description, both written as child elements in the XBRL GL bus
 * namespace. Each setter turns null into a fresh empty instance, so a property reads non-null once
 * assigned. A property that was never assigned still reads null.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantContactPhone")]
public class AccountantContactPhone
{
    private AccountantContactPhoneNumberDescription _accountantContactPhoneNumberDescription;
    private AccountantContactPhoneNumber _accountantContactPhoneNumber;

    [XmlElement("accountantContactPhoneNumberDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual AccountantContactPhoneNumberDescription AccountantContactPhoneNumberDescription
    {
        get => _accountantContactPhoneNumberDescription;
        // Assigning null does not clear the description. It yields an empty object whose Value and
        // contextRef are left unset.
        set
        {
            if (value is not null)
                _accountantContactPhoneNumberDescription = value;
            else
                _accountantContactPhoneNumberDescription = new AccountantContactPhoneNumberDescription();
        }
    }

    [XmlElement("accountantContactPhoneNumber", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual AccountantContactPhoneNumber AccountantContactPhoneNumber
    {
        get => _accountantContactPhoneNumber;
        set
        {
            if (value is not null)
                _accountantContactPhoneNumber = value;
            else
                _accountantContactPhoneNumber = new AccountantContactPhoneNumber();
        }
    }
}
