/*
 * Loads the XML with XDocument and goes through every entryHeader at any depth. For each
 * entryDetail that is a direct child of the header, it writes one CSV line. Each line combines the
 * header's fields, the detail's own fields and its account, and the party identifier taken once
 * from the document. All lookups go by local name only, so any namespace prefix is accepted. A
 * missing element gives an empty cell rather than an error.
 */
using System.Text;
using System.Xml.Linq;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

/// <summary>
/// Turns an XBRL-GL journal (yevmiye) file into CSV text whose header is the ELedgerBaseLine
/// columns: one row per entry detail, carrying its entry header's fields.
/// </summary>
public static class XBRLToCSV
{
    /// <summary>
    /// Both the header line and every row are built from this one array, so columns always line up.
    /// Each name must also be a key in the values dictionary below, or values[column] throws
    /// KeyNotFoundException. Right now all 18 properties have keys.
    /// </summary>
    private static readonly string[] Columns = typeof(ELedgerBaseLine).GetProperties().Select(x => x.Name).ToArray();

    public static string Convert(string path)
    {
        var document = XDocument.Load(path);
        // Taken from the first identifier element found under the root and repeated on every row.
        var partyIdentification = Value(document.Root, "identifier");

        var csv = new StringBuilder();
        csv.AppendLine(string.Join(",", Columns));
        foreach (var entryHeader in document.Descendants().Where(x => x.Name.LocalName == "entryHeader"))
        {
            foreach (var entryDetail in entryHeader.Elements().Where(x => x.Name.LocalName == "entryDetail"))
            {
                var account = entryDetail.Elements().FirstOrDefault(x => x.Name.LocalName == "account");
                // account or accountSub may be null when a detail lacks them. Value then returns
                // empty strings for their four cells.
                var accountSub = account?.Elements().FirstOrDefault(x => x.Name.LocalName == "accountSub");
                var values = new Dictionary<string, string>
                {
                    [nameof(ELedgerBaseLine.EnteredBy)] = Value(entryHeader, "enteredBy"),
                    [nameof(ELedgerBaseLine.EnteredDate)] = Value(entryHeader, "enteredDate"),
                    [nameof(ELedgerBaseLine.EntryNumberCounter)] = Value(entryHeader, "entryNumberCounter"),
                    [nameof(ELedgerBaseLine.EntryNumber)] = Value(entryHeader, "entryNumber"),
                    [nameof(ELedgerBaseLine.EntryComment)] = Value(entryHeader, "entryComment"),
                    [nameof(ELedgerBaseLine.MainAccountCode)] = Value(account, "accountMainID"),
                    [nameof(ELedgerBaseLine.MainAccountDescription)] = Value(account, "accountMainDescription"),
                    [nameof(ELedgerBaseLine.SubAccountCode)] = Value(accountSub, "accountSubID"),
                    [nameof(ELedgerBaseLine.SubAccountDescription)] = Value(accountSub, "accountSubDescription"),
                    [nameof(ELedgerBaseLine.Amount)] = Value(entryDetail, "amount"),
                    [nameof(ELedgerBaseLine.DebitCreditType)] = Value(entryDetail, "debitCreditCode"),
                    [nameof(ELedgerBaseLine.DocumentType)] = Value(entryDetail, "documentType"),
                    [nameof(ELedgerBaseLine.DocumentTypeDescription)] = Value(entryDetail, "documentTypeDescription"),
                    [nameof(ELedgerBaseLine.DocumentNumber)] = Value(entryDetail, "documentNumber"),
                    [nameof(ELedgerBaseLine.DocumentDate)] = Value(entryDetail, "documentDate"),
                    [nameof(ELedgerBaseLine.PaymentMethod)] = Value(entryDetail, "paymentMethod"),
                    [nameof(ELedgerBaseLine.DetailComment)] = Value(entryDetail, "detailComment"),
                    [nameof(ELedgerBaseLine.PartyIdentification)] = partyIdentification
                };
                // Every cell is quoted, including empty ones, so commas and line breaks in
                // comments cannot split a row.
                csv.AppendLine(string.Join(",", Columns.Select(column => Quote(values[column]))));
            }
        }

        return csv.ToString();
    }

    /// <summary>
    /// The text of the first descendant with this local name, whatever its namespace; empty when
    /// there is none.
    /// </summary>
    private static string Value(XElement? element, string localName) =>
        element?.Descendants().FirstOrDefault(x => x.Name.LocalName == localName)?.Value.Trim() ?? string.Empty;

    /// <summary>
    /// Doubles inner quotes and wraps the text in quotes, so a"b becomes "a""b".
    /// </summary>
    private static string Quote(string value) => "\"" + value.Replace("\"", "\"\"") + "\"";
}
