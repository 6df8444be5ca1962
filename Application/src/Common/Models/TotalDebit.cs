/*
 * Holds a debit total as a decimal. It is written through a text proxy, with contextRef, decimals
 * and unitRef attributes.
 */
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("TotalDebit")]
public class TotalDebit
{
    [XmlIgnore]
    public decimal Value { get; set; }

    /// <summary>
    /// The serializer skips Value, so this proxy carries it as text in the current culture. A Value
    /// of 10 is written as 10.00, and non-numeric text throws when read.
    /// </summary>
    [XmlText]
    public string ValueText
    {
        get => Value.ToString("0.00");
        set => Value = decimal.Parse(value);
    }

    [XmlAttribute("contextRef")]
    public contextRef contextRef { get; set; }

    [XmlAttribute("decimals")]
    public decimals decimals { get; set; }

    [XmlAttribute("unitRef")]
    public unitRef unitRef { get; set; }
}
