namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// One accounting line as read from CSV, Excel, XBRL or an ERP database; the properties are the
/// columns of CsvOperation.EXCEL_COLUMN_DEFAULT, in that order.
/// </summary>
public class ELedgerBaseLine
{
    /// <summary>
    /// Texts read as true for a mapped yes/no column. A field, not a property, so that reflection
    /// over the columns does not see it.
    /// </summary>
    public static readonly string[] YesNoPropertyValues = ["Evet", "E", "Yes", "Y", "1"];

    public string EnteredBy { get; set; }
    public DateTime EnteredDate { get; set; }
    public int EntryNumberCounter { get; set; }
    public string EntryNumber { get; set; }
    public string EntryComment { get; set; }
    public string MainAccountCode { get; set; }
    public string MainAccountDescription { get; set; }
    public string SubAccountCode { get; set; }
    public string SubAccountDescription { get; set; }
    public decimal Amount { get; set; }
    public string DebitCreditType { get; set; }
    public string DocumentType { get; set; }
    public string DocumentTypeDescription { get; set; }
    public string DocumentNumber { get; set; }
    public DateTime? DocumentDate { get; set; }
    public string PaymentMethod { get; set; }
    public string DetailComment { get; set; }
    public string PartyIdentification { get; set; }
}
