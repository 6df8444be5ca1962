/*
 * Maps one XML element whose text describes the accountant's phone number and whose contextRef is
 * an attribute.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("AccountantContactPhoneNumberDescription")]
public class AccountantContactPhoneNumberDescription
{
    [XmlText]
    public string? Value { get; set; }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }
}
