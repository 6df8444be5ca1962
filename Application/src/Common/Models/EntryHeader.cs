/*
 * Models an entry header as a set of XML child elements. It holds single-valued fields, namely
 * qualifier, entered-by, entry date, entry number, comment, batch ID and description, debit and
 * credit totals, and a counter. It also holds the list of entry details. Elements come from two
 * XBRL GL namespaces, cor and bus. The single-valued setters ignore null, while the detail list
 * setter swaps null for an empty list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

[XmlType("EntryHeader")]
public class EntryHeader
{
    private QualifierEntry _qualifierEntry;
    private EnteredBy _enteredBy;
    private EnteredDate _enteredDate;
    private EntryNumber _entryNumber;
    private EntryComment _entryComment;
    private BatchID _batcId;
    private BatchDescription _batcDescription;
    private TotalDebit _totalDebit;
    private TotalCredit _totalCredit;
    private EntryNumberCounter _entryNumberCounter;
    /// <summary>
    /// Stays null until EntryDetail is assigned, because nothing creates the list up front. Code
    /// that adds items must assign a list first, or Add will throw.
    /// </summary>
    private List<EntryDetail> _entryDetail;

    [XmlElement("qualifierEntry", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual QualifierEntry QualifierEntry
    {
        get => _qualifierEntry;
        // Assigning null is ignored and the previous value is kept, so this property cannot be
        // cleared by setting null. The same holds for every single-valued property below.
        set { if (value is not null) _qualifierEntry = value; }
    }

    [XmlElement("enteredBy", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual EnteredBy EnteredBy
    {
        get => _enteredBy;
        set { if (value is not null) _enteredBy = value; }
    }

    [XmlElement("enteredDate", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual EnteredDate EnteredDate
    {
        get => _enteredDate;
        set { if (value is not null) _enteredDate = value; }
    }

    [XmlElement("entryNumber", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual EntryNumber EntryNumber
    {
        get => _entryNumber;
        set { if (value is not null) _entryNumber = value; }
    }

    [XmlElement("entryComment", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual EntryComment EntryComment
    {
        get => _entryComment;
        set { if (value is not null) _entryComment = value; }
    }

    /// <summary>
    /// The batch and total elements, from here through totalCredit, use the bus namespace, unlike
    /// the cor elements around them.
    /// </summary>
    [XmlElement("batchID", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual BatchID BatchID
    {
        get => _batcId;
        set { if (value is not null) _batcId = value; }
    }

    [XmlElement("batchDescription", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual BatchDescription BatchDescription
    {
        get => _batcDescription;
        set { if (value is not null) _batcDescription = value; }
    }

    [XmlElement("totalDebit", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual TotalDebit TotalDebit
    {
        get => _totalDebit;
        set { if (value is not null) _totalDebit = value; }
    }

    [XmlElement("totalCredit", Namespace = "http://www.xbrl.org/int/gl/bus/2006-10-25")]
    public virtual TotalCredit TotalCredit
    {
        get => _totalCredit;
        set { if (value is not null) _totalCredit = value; }
    }

    [XmlElement("entryNumberCounter", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual EntryNumberCounter EntryNumberCounter
    {
        get => _entryNumberCounter;
        set { if (value is not null) _entryNumberCounter = value; }
    }

    /// <summary>
    /// Because XmlElement is on a list, each item is written as its own repeated entryDetail
    /// element, with no wrapping element.
    /// </summary>
    [XmlElement("entryDetail", Namespace = "http://www.xbrl.org/int/gl/cor/2006-10-25")]
    public virtual List<EntryDetail> EntryDetail
    {
        get => _entryDetail;
        // Unlike the single-valued setters, null here resets to an empty list, so the header then
        // reads zero details instead of keeping the old ones.
        set
        {
            if (value is not null)
                _entryDetail = value;
            else
                _entryDetail = new List<EntryDetail>();
        }
    }
}
