/*
 * Builds the ledger-context header and detail line from an ELedgerBaseLine, with the same field
 * mapping as ELedgerBaseLineJournalExtensions. The only difference is that every element is tagged
 * with contextRef.ledger_context. A mapping change in one class has to be repeated in the other,
 * or journal and ledger output will stop matching. The header gets its debit and credit totals
 * from the caller and starts with an empty EntryDetail list, ready for lines made by
 * GetLedgerEntryDetail.
 */
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

/// <summary>
/// Holds no state; every call returns newly built objects.
/// </summary>
public static class ELedgerBaseLineLedgerExtensions
{
    /// <summary>
    /// resultDebit and resultCredit go into TotalDebit and TotalCredit unchanged and are not
    /// compared or rounded. A non-central branch adds a batch ID, which is the branch code
    /// zero-padded to at least four characters (for example "42" becomes "0042"), and a batch
    /// description made from the branch name plus a fixed suffix. For a central branch both are
    /// null.
    /// </summary>
    public static EntryHeader GetLedgerEntryHeader(this ELedgerBaseLine eLedgerBaseLine, AccountInformationBranchDto branch, decimal resultDebit, decimal resultCredit)
    {
        // EntryComment, EnteredBy and EntryNumber are always written, even when their values are
        // null. EntryDetail is an empty list, not null, so callers can add lines without creating
        // it first.
        EntryHeader entryHeader = new()
        {
            EnteredBy = new EnteredBy()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EnteredBy
            },
            EnteredDate = new EnteredDate()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EnteredDate.ConvertToYearMonthDay("-")
            },
            EntryNumber = new EntryNumber()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EntryNumber
            },
            EntryComment = new EntryComment()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EntryComment
            },
            EntryNumberCounter = new EntryNumberCounter()
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF, 
                unitRef = unitRef.countable,
                Value = eLedgerBaseLine.EntryNumberCounter.ToString()
            },
            TotalCredit = new TotalCredit()
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = resultCredit
            },
            TotalDebit = new TotalDebit()
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = resultDebit
            },
            BatchID = branch.IsCentralBranch ? null : new BatchID()
            {
				contextRef = contextRef.ledger_context,
				Value = branch.Code.PadLeft(4, '0')
			},
            BatchDescription = branch.IsCentralBranch ? null : new BatchDescription()
            {
				contextRef = contextRef.ledger_context,
				Value = branch.Name + " Şubesi"
			},
            EntryDetail = new List<EntryDetail>()
        };

        return entryHeader;
    }

    /// <summary>
    /// Optional parts (sub-account, document type, its description, document number, document date
    /// and payment method) stay null when their source is null or empty, so they are left out
    /// rather than written blank. Only the exact value "D" gives a debit side; null, "d" or any
    /// other value gives C. DocumentDate.Value is read only after the null test, so a missing date
    /// cannot throw here.
    /// </summary>
    public static EntryDetail GetLedgerEntryDetail(this ELedgerBaseLine eLedgerBaseLine, int partLineNumber)
    {
        // The document reference repeats the entry number, and the posting date is taken from
        // EnteredDate, not from DocumentDate. LineNumberCounter carries the entry counter, while
        // LineNumber is partLineNumber as text.
        EntryDetail entryDetail = new()
        {
            LineNumber = new LineNumber()
            {
                contextRef = contextRef.ledger_context,
                Value = $"{partLineNumber}"
            },

            LineNumberCounter = new LineNumberCounter()
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF,
                unitRef = unitRef.countable,
                Value = eLedgerBaseLine.EntryNumberCounter.ToString()
            },

            Account = new Account()
            {
                AccountMainID = new AccountMainID()
                {
                    contextRef = contextRef.ledger_context,
                    Value = eLedgerBaseLine.MainAccountCode
                },
                AccountMainDescription = new AccountMainDescription()
                {
                    contextRef = contextRef.ledger_context,
                    Value = eLedgerBaseLine.MainAccountDescription
                },
                AccountSub = string.IsNullOrEmpty(eLedgerBaseLine.SubAccountCode) ? null : new AccountSub
                {
                    AccountSubID = new AccountSubID()
                    {
                        contextRef = contextRef.ledger_context,
                        Value = eLedgerBaseLine.SubAccountCode
                    },
                    AccountSubDescription = new AccountSubDescription()
                    {
                        contextRef = contextRef.ledger_context,
                        Value = eLedgerBaseLine.SubAccountDescription
                    }
                }
			},

            Amount = new Amount()
            {
                contextRef = contextRef.ledger_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = eLedgerBaseLine.Amount
            },

            DebitCreditCode = new DebitCreditCode()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DebitCreditType == "D" ? debitCreditCode.D : debitCreditCode.C
            },

            DocumentReference = new DocumentReference()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EntryNumber
            },

            DocumentType = string.IsNullOrEmpty(eLedgerBaseLine.DocumentType) ? null : new DocumentType()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DocumentType
            },

            DocumentTypeDescription = string.IsNullOrEmpty(eLedgerBaseLine.DocumentTypeDescription) ? null : new DocumentTypeDescription()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DocumentTypeDescription
            },

            DocumentNumber = string.IsNullOrEmpty(eLedgerBaseLine.DocumentNumber) ? null : new DocumentNumber()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DocumentNumber
            },

            DocumentDate = eLedgerBaseLine.DocumentDate == null ? null : new DocumentDate()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DocumentDate.Value.ConvertToYearMonthDay("-")
            },

            PostingDate = new PostingDate()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.EnteredDate.ConvertToYearMonthDay("-")
            },

            PaymentMethod = string.IsNullOrEmpty(eLedgerBaseLine.PaymentMethod) ? null : new PaymentMethod()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.PaymentMethod
            },

            DetailComment = new DetailComment()
            {
                contextRef = contextRef.ledger_context,
                Value = eLedgerBaseLine.DetailComment
            }
        };

        return entryDetail;
    }
}
