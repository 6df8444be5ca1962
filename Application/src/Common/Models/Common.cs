/*
 * Defines the XML-serializable parts of a ledger entry as small classes. In each, the value is the
 * element's text and contextRef is an attribute; numeric items such as Amount also carry decimals
 * and unitRef. XmlSerializer uses the attributes to choose element and attribute names. The two
 * container classes, XbrlInfo and AccountSub, route values through backing fields whose setters
 * handle null. ELedgerQueueError pairs a column name with its error messages.
 */
using Briravan.ELedger.CloudAPI;
using System.Numerics;
using System.Text.Json;
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models
{
    [XmlType("XbrlInfo")]
    public class XbrlInfo
    {
        private XbrlInclude _xbrlInclude;

        /// <summary>
        /// Written as xbrlInclude in the XBRL GL cor namespace, not in the namespace of the
        /// enclosing element.
        /// </summary>
        [XmlElement("xbrlInclude", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
        public virtual XbrlInclude XbrlInclude
        {
            get
            {
                return this._xbrlInclude;
            }
            // A null assignment is ignored and the previous value stays. The field starts null, so
            // the getter returns null until a non-null value is set.
            set
            {
                if ((value != null))
                {
                    this._xbrlInclude = value;
                }
            }
        }
    }

    [XmlType("XbrlInclude")]
    public class XbrlInclude
    {
        /// <summary>
        /// XmlText makes Value the element's inner text rather than a child element.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }

    }

    [XmlType("LineNumber")]
    public class LineNumber
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentApplyToNumber")]
    public class DocumentApplyToNumber
    {
        /// <summary>
        /// The text is read as an int, so text that is not an integer fails deserialization.
        /// </summary>
        [XmlText()]
        public int Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("LineNumberCounter")]
    public class LineNumberCounter
    {
        /// <summary>
        /// The counter is kept as a string, even though it carries decimals and unitRef like
        /// Amount, so its text is written exactly as given.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }

        [XmlAttribute("decimals")]
        public decimals decimals { get; set; }

        [XmlAttribute("unitRef")]
        public unitRef unitRef { get; set; }
    }

    [XmlType("AccountMainID")]
    public class AccountMainID
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("AccountMainDescription")]
    public class AccountMainDescription
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("AccountSub")]
    public class AccountSub
    {
        /// <summary>
        /// Both backing fields start null and stay null until their setters run.
        /// </summary>
        private AccountSubDescription _accountSubDescription;

        private AccountSubID _accountSubID;

        [XmlElement("accountSubDescription", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
        public virtual AccountSubDescription AccountSubDescription
        {
            get
            {
                return this._accountSubDescription;
            }
            set
            {
                // Null is replaced by a new empty description. After any assignment the getter
                // never returns null, though it still can before the first one.
                if ((value != null))
                {
                    this._accountSubDescription = value;
                    return;
                }
                this._accountSubDescription = new AccountSubDescription();
            }
        }

        [XmlElement("accountSubID", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
        public virtual AccountSubID AccountSubID
        {
            get
            {
                return this._accountSubID;
            }
            set
            {
                // Same rule as above: a null ID becomes a new empty AccountSubID.
                if ((value != null))
                {
                    this._accountSubID = value;
                    return;
                }
                this._accountSubID = new AccountSubID();
            }
        }
    }

    [XmlType("AccountSubDescription")]
    public class AccountSubDescription
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("AccountSubID")]
    public class AccountSubID
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("Amount")]
    public class Amount
    {
        /// <summary>
        /// XmlSerializer writes a decimal culture-invariantly, so 1234.5 is written as 1234.5 in
        /// any locale. The decimals attribute is written beside it and does not round Value.
        /// </summary>
        [XmlText()]
        public decimal Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }

        [XmlAttribute("decimals")]
        public decimals decimals { get; set; }

        [XmlAttribute("unitRef")]
        public unitRef unitRef { get; set; }
    }

    [XmlType("DebitCreditCode")]
    public class DebitCreditCode
    {
        /// <summary>
        /// The text is read and written through the debitCreditCode type, not as a free string.
        /// </summary>
        [XmlText()]
        public debitCreditCode Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("PostingDate")]
    public class PostingDate
    {
        /// <summary>
        /// Dates are kept as strings, so no date parsing or format conversion happens here.
        /// </summary>
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentType")]
    public class DocumentType
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentTypeDescription")]
    public class DocumentTypeDescription
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentNumber")]
    public class DocumentNumber
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentReference")]
    public class DocumentReference
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DocumentDate")]
    public class DocumentDate
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("PaymentMethod")]
    public class PaymentMethod
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    [XmlType("DetailComment")]
    public class DetailComment
    {
        [XmlText()]
        public string Value { get; set; }

        [XmlAttribute("contextRef")]
        public contextRef contextRef { get; set; }
    }

    /// <summary>
    /// Groups the messages raised for one column. Errors is not initialized, so it is null until
    /// assigned.
    /// </summary>
    public class ELedgerQueueError
    {
        public string ColumnName { get; set; }
        public List<string> Errors { get; set; }
    }
}
