namespace Briravan.ELedger.Desktop.Application.Common.Models;

/// <summary>
/// Context ids of the documents: the journal, the ledger, and "now" for the combined report. The
/// member name is the serialized text, both as context id and as contextRef attribute.
/// </summary>
public enum contextRef
{
    journal_context,
    ledger_context,
    now
}

/// <summary>
/// Unit ids declared by the document's unit elements: "try" (iso4217:TRY) and "countable"
/// (xbrli:pure).
/// </summary>
public enum unitRef
{
    @try,
    countable
}

/// <summary>
/// Precision of numeric facts; INF means the value is exact.
/// </summary>
public enum decimals
{
    INF
}

/// <summary>
/// Side of an entry line: D debit, C credit.
/// </summary>
public enum debitCreditCode
{
    D,
    C
}

/// <summary>
/// Kind of document: journal (yevmiyedefter), ledger (buyukdefter) or the report (trialbalance).
/// </summary>
public enum entriesType
{
    yevmiyedefter,
    buyukdefter,
    trialbalance
}
