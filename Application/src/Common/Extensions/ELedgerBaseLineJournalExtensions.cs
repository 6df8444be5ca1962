/*
 * Maps one ELedgerBaseLine onto the CloudAPI entry objects for the journal context: a header that
 * carries the entry's identity, its totals and its branch batch data, and a detail line that
 * carries the account, amount, side and document data. Every element is tagged with
 * contextRef.journal_context. Amounts use decimals.INF with unitRef.@try, and counters use
 * unitRef.countable; the @ only escapes the C# keyword so the enum member can be named try. The
 * header's totals come from arguments rather than from the line. Its EntryDetail list starts
 * empty, so detail lines built by GetJournalEntryDetail can be appended to it.
 */
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

/// <summary>
/// Stateless extension methods: each call builds new objects from its arguments, and nothing is
/// kept between calls.
/// </summary>
public static class ELedgerBaseLineJournalExtensions
{
    /// <summary>
    /// The totals are written as given and are never checked against each other or against any
    /// detail lines, so unequal debit and credit arguments give an unbalanced header. For a
    /// non-central branch the batch ID is the branch code left-padded with zeros to four
    /// characters, so "7" becomes "0007", while "12345" stays as it is because PadLeft never
    /// truncates. The batch description is the branch name with a fixed suffix appended. A central
    /// branch gets neither element, and both are left null.
    /// </summary>
    public static EntryHeader GetJournalEntryHeader(this ELedgerBaseLine ebookBaseLine, AccountInformationBranchDto branch, decimal totalDebit, decimal totalCredit)
    {
        // EntryComment is always created, even when its source value is null, unlike the optional
        // parts of a detail line. EntryDetail is a new empty list rather than null, so lines can
        // be added to it right away.
        EntryHeader entryHeader = new()
        {
            EnteredBy = new EnteredBy()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EnteredBy
            },
            EnteredDate = new EnteredDate()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EnteredDate.ConvertToYearMonthDay("-")
            },
            EntryNumber = new EntryNumber()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EntryNumber
            },
            EntryComment = new EntryComment()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EntryComment
            },
            EntryNumberCounter = new EntryNumberCounter()
            {
                contextRef = contextRef.journal_context,
                decimals = decimals.INF, 
                unitRef = unitRef.countable,
                Value = ebookBaseLine.EntryNumberCounter.ToString()
            },
            TotalCredit = new TotalCredit()
            {
                contextRef = contextRef.journal_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = totalCredit
            },
            TotalDebit = new TotalDebit()
            {
                contextRef = contextRef.journal_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = totalDebit
            },
            BatchID = branch.IsCentralBranch ? null : new BatchID()
            {
				contextRef = contextRef.journal_context,
				Value = branch.Code.PadLeft(4, '0')
			},
			BatchDescription = branch.IsCentralBranch ? null : new BatchDescription()
			{
				contextRef = contextRef.journal_context,
				Value = branch.Name + " Şubesi"
			},
			EntryDetail = new List<EntryDetail>()
        };
        
        return entryHeader;
    }

    /// <summary>
    /// partLineNumber becomes the line number text, so 3 gives "3". LineNumberCounter reuses the
    /// entry's EntryNumberCounter rather than partLineNumber. The sub-account test looks only at
    /// SubAccountCode: with a code but no description, an AccountSubDescription holding a null
    /// value is still written. DetailComment and the main account elements are always created,
    /// whatever their values.
    /// </summary>
    public static EntryDetail GetJournalEntryDetail(this ELedgerBaseLine ebookBaseLine, int partLineNumber)
    {
        // Optional parts (sub-account, document type, description, number, date, payment method)
        // are left null when their source is null or empty, so they are omitted rather than
        // written blank. Any DebitCreditType other than exactly "D", including null or lowercase
        // "d", is written as side C. The document reference is always the entry number, and the
        // posting date always equals the entry date.
        EntryDetail entryDetail = new()
        {
            LineNumber = new LineNumber()
            {
                contextRef = contextRef.journal_context,
                Value = $"{partLineNumber}"
            },

            LineNumberCounter = new LineNumberCounter()
            {
                contextRef = contextRef.journal_context,
                decimals = decimals.INF,
                unitRef = unitRef.countable,
                Value = ebookBaseLine.EntryNumberCounter.ToString()
            },

            Account = new Account()
            {
                AccountMainID = new AccountMainID()
                {
                    contextRef = contextRef.journal_context,
                    Value = ebookBaseLine.MainAccountCode
                },
                AccountMainDescription = new AccountMainDescription()
                {
                    contextRef = contextRef.journal_context,
                    Value = ebookBaseLine.MainAccountDescription
                },
                AccountSub = string.IsNullOrEmpty(ebookBaseLine.SubAccountCode) ? null : new AccountSub  
                {
                    AccountSubID = new AccountSubID()
                    {
                        contextRef = contextRef.journal_context,
                        Value = ebookBaseLine.SubAccountCode
                    },
                    AccountSubDescription = new AccountSubDescription()
                    {
                        contextRef = contextRef.journal_context,
                        Value = ebookBaseLine.SubAccountDescription
                    }
                }
            },

            Amount = new Amount()
            {
                contextRef = contextRef.journal_context,
                decimals = decimals.INF,
                unitRef = unitRef.@try,
                Value = ebookBaseLine.Amount
            },

            DebitCreditCode = new DebitCreditCode()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DebitCreditType == "D" ? debitCreditCode.D : debitCreditCode.C
            },

            DocumentReference = new DocumentReference()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EntryNumber
            },

            DocumentType = string.IsNullOrEmpty(ebookBaseLine.DocumentType) ? null : new DocumentType()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DocumentType
            },

            DocumentTypeDescription = string.IsNullOrEmpty(ebookBaseLine.DocumentTypeDescription) ? null : new DocumentTypeDescription()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DocumentTypeDescription
            },

            DocumentNumber = string.IsNullOrEmpty(ebookBaseLine.DocumentNumber) ? null : new DocumentNumber()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DocumentNumber
            },

            DocumentDate = ebookBaseLine.DocumentDate == null ? null : new DocumentDate()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DocumentDate.Value.ConvertToYearMonthDay("-")
            },

            PostingDate = new PostingDate()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.EnteredDate.ConvertToYearMonthDay("-")
            },

            PaymentMethod = string.IsNullOrEmpty(ebookBaseLine.PaymentMethod) ? null : new PaymentMethod()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.PaymentMethod
            },

            DetailComment = new DetailComment()
            {
                contextRef = contextRef.journal_context,
                Value = ebookBaseLine.DetailComment
            }
        };

        return entryDetail;
    }
}
