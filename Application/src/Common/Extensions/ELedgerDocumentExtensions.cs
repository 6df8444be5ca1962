/*
 * Builds derived XBRL e-ledger documents from existing ones. GetStampFromJournal and
 * GetStampFromLedger turn a journal or ledger document into a stamp document: it reuses the
 * source's header, entity, period, schema and unit data, sets a caller-supplied unique id and an
 * optional tax-detail marker, and rewrites the entries comment. GetReportDocumentFromJournal takes
 * a stamp document, the period bounds and an ELedgerDto, and builds a trial-balance report. Its
 * lines are debit and credit totals per main account, summed over all divisions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

public static class ELedgerDocumentExtensions
{
    /// <summary>
    /// Needs non-null Xbrli, Context, Entity and AccountingEntries, a non-null EntryHeader (Count()
    /// throws ArgumentNullException on null) and an existing EntriesComment.
    /// </summary>
    public static ELedgerStampDocument GetStampFromJournal(this ELedgerDocument eLedgerDocument, bool taxDetailInclude,
        Guid uniqueId)
    {
        // The stamp carries no entry headers of its own; only their count survives, in
        // NumberOfEntries. When taxDetailInclude is true, IdentifierAuthorityCode stays null; when
        // it is false, it carries the VERGI_DETAYSIZ marker.
        ELedgerStampDocument result = new ELedgerStampDocument
        {
            Xbrli = new Xbrli
            {
                AccountingEntries = new AccountingEntries
                {
                    DocumentInfo = eLedgerDocument.Xbrli.AccountingEntries.DocumentInfo,
                    EntityInformation = eLedgerDocument.Xbrli.AccountingEntries.EntityInformation,
                    EntryHeader = null
                },
                Context = new Context
                {
                    id = eLedgerDocument.Xbrli.Context.id,
                    Entity = new Entity
                    {
                        Identifier = eLedgerDocument.Xbrli.Context.Entity.Identifier,
                        Segment = new Segment
                        {
                            IdentifierAuthorityCode = taxDetailInclude
                                ? null
                                : new IdentifierAuthorityCode
                                {
                                    contextRef = contextRef.journal_context,
                                    Value = "VERGI_DETAYSIZ"
                                },
                            NumberOfEntries = new NumberOfEntries
                            {
                                contextRef = contextRef.journal_context,
                                unitRef = unitRef.countable,
                                Value = eLedgerDocument.Xbrli.AccountingEntries.EntryHeader.Count()
                            },
                            UniqueID = new UniqueID()
                            {
                                contextRef = contextRef.journal_context,
                                Value = uniqueId.ToString()
                            }
                        }
                    },
                    Period = eLedgerDocument.Xbrli.Context.Period
                },
                SchemaRef = eLedgerDocument.Xbrli.SchemaRef,
                Unit = eLedgerDocument.Xbrli.Unit
            }
        };
        // The comment object is replaced rather than edited, moving it to journal_context. Every
        // "defteri." in the text becomes "defteri beratı.", so a comment ending "... defteri." now
        // ends "... defteri beratı.". Text without that substring is kept as is.
        result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment = new EntriesComment
        {
            contextRef = contextRef.journal_context,
            Value = result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value.Replace("defteri.",
                "defteri beratı.")
        };
        return result;
    }

    public static ELedgerReportDocument GetReportDocumentFromJournal(this ELedgerStampDocument stampDocument,
        DateTime periodCoveredStart, DateTime periodCoveredEnd, ELedgerDto eLedgerDto)
    {
        // All elements use the now context. The segment UniqueID is a fresh random GUID on each
        // call, so two calls on the same input give different segment ids; the document-level
        // UniqueID set further down comes from ReportDocumentUniqueId instead.
        ELedgerReportDocument result = new ELedgerReportDocument()
        {
            Xbrli = new Xbrli
            {
                Context = new Context
                {
                    id = contextRef.now,
                    Entity = new Entity
                    {
                        Identifier = stampDocument.Xbrli.Context.Entity.Identifier,
                        Segment = new Segment
                        {
                            UniqueID = new UniqueID()
                            {
                                contextRef = contextRef.now,
                                Value = Guid.NewGuid().ToString()
                            }
                        }
                    },
                    Period = stampDocument.Xbrli.Context.Period
                },
                Unit = stampDocument.Xbrli.Unit,
                AccountingEntries = new AccountingEntries
                {
                    DocumentInfo = stampDocument.Xbrli.AccountingEntries.DocumentInfo,
                    EntityInformation = stampDocument.Xbrli.AccountingEntries.EntityInformation
                },
                SchemaRef = stampDocument.Xbrli.SchemaRef
            }
        };

        // The caller's period bounds replace the period fields on the stamp's DocumentInfo and are
        // formatted by ConvertToYearMonthDay with "-" as the separator.
        result.Xbrli.AccountingEntries.DocumentInfo.PeriodCoveredStart = new PeriodCoveredStart
        {
            contextRef = contextRef.now,
            Value = periodCoveredStart.ConvertToYearMonthDay("-")
        };

        result.Xbrli.AccountingEntries.DocumentInfo.PeriodCoveredEnd = new PeriodCoveredEnd
        {
            contextRef = contextRef.now,
            Value = periodCoveredEnd.ConvertToYearMonthDay("-")
        };

        // Starts from an empty comment under now, so that one of the two branch texts below can
        // simply be assigned to its Value.
        result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment = new EntriesComment
        {
            contextRef = contextRef.now,
            Value = string.Empty
        };

        // Only the first organization identifier is used; First() throws InvalidOperationException
        // when the list is empty.
        var partyIdentification = stampDocument.Xbrli.AccountingEntries.EntityInformation.OrganizationIdentifiers
            .First().OrganizationIdentifier.Value;


        // The month name comes from periodCoveredStart in the tr-TR culture and is reused for the
        // end date, so a period ending in a later month still shows the start month's name.
        var monthName = periodCoveredStart.ToString("MMMM",
            CultureInfo.CreateSpecificCulture("tr-TR"));

        // Shape: start day, month name and start year, a dash, end day, the same month name and
        // end year, then "arası". For days 1 and 31 of one month this gives "1 <month> <year> - 31
        // <month> <year> arası".
        var dateBetween =
            $"{periodCoveredStart.Day} {monthName} {periodCoveredStart.Year} - {periodCoveredEnd.Day} {monthName} {periodCoveredEnd.Year} arası";

        // A central branch gets the short text ending "'ye ait Berat (Defter Raporu)."; any other
        // branch also gets its Name, placed before "şubesine ait".
        if (eLedgerDto.AccountInformationBranch.IsCentralBranch)
        {
            var comment = dateBetween + " " + partyIdentification + "'ye ait Berat (Defter Raporu).";
            result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value = comment;
        }
        else
        {
            var comment =
                $"{dateBetween} {partyIdentification}'nin {eLedgerDto.AccountInformationBranch.Name} şubesine ait Berat (Defter Raporu).";
            result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value = comment;
        }

        // Marks the report as a trial balance; the lines built below are per-account totals, not
        // individual entries.
        result.Xbrli.AccountingEntries.DocumentInfo.EntriesType = new EntriesType
        {
            contextRef = contextRef.now,
            Value = entriesType.trialbalance
        };
        result.Xbrli.AccountingEntries.DocumentInfo.UniqueID = new UniqueID
        {
            contextRef = contextRef.now,
            Value = eLedgerDto.ReportDocumentUniqueId
        };

        // One header qualified as "standard" holds every detail line; its EntryDetail list starts
        // empty and is filled by the loop below.
        result.Xbrli.AccountingEntries.EntryHeader = new List<EntryHeader>
        {
            new EntryHeader
            {
                QualifierEntry = new QualifierEntry
                {
                    contextRef = contextRef.now,
                    Value = "standard"
                },
                EntryDetail = new List<EntryDetail>()
            }
        };

        // Flattens the details of all divisions and merges rows that share a MainAccountCode.
        // Debit and credit totals and entry counts are summed, the first row's description is
        // kept, and rows are ordered by code. Example: code 100 with debit totals 50 and 70 and
        // debit counts 2 and 3 becomes one row with DebitTotal 120 and DebitEntryCount 5.
        var divisions = eLedgerDto.Divisions
            .SelectMany(x => x.DivisionDetails)
            .ToList()
            .GroupBy(account => account.MainAccountCode)
            .Select(group => new ELedgerDivisionDetailDto
            {
                MainAccountDescription = group.First().MainAccountDescription,
                MainAccountCode = group.Key,
                DebitTotal = group.Sum(account => account.DebitTotal),
                CreditTotal = group.Sum(account => account.CreditTotal),
                DebitEntryCount = group.Sum(x => x.DebitEntryCount),
                CreditEntryCount = group.Sum(x => x.CreditEntryCount)
            }).OrderBy(x => x.MainAccountCode).ToList();

        foreach (var division in divisions)
        {
            int index = divisions.IndexOf(division) + 1;

            // Debit line: the DebitTotal in the try unit, with the debit entry count in
            // DocumentApplyToNumber. It is added even when the total is zero.
            result.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(
                new EntryDetail
                {
                    LineNumber = new LineNumber
                    {
                        contextRef = contextRef.now,
                        Value = (index * 2 - 1).ToString()
                    },
                    Account = new Account
                    {
                        AccountMainID = new AccountMainID
                        {
                            contextRef = contextRef.now,
                            Value = division.MainAccountCode
                        },
                        AccountMainDescription = new AccountMainDescription
                        {
                            contextRef = contextRef.now,
                            Value = division.MainAccountDescription
                        }
                    },
                    Amount = new Amount
                    {
                        contextRef = contextRef.now,
                        unitRef = unitRef.@try,
                        Value = division.DebitTotal
                    },
                    DebitCreditCode = new DebitCreditCode
                    {
                        contextRef = contextRef.now,
                        Value = debitCreditCode.D
                    },
                    DocumentApplyToNumber = new DocumentApplyToNumber
                    {
                        contextRef = contextRef.now,
                        Value = division.DebitEntryCount
                    },
                    XbrlInfo = new XbrlInfo
                    {
                        XbrlInclude = new XbrlInclude
                        {
                            contextRef = contextRef.now,
                            Value = "period_change"
                        }
                    }
                }
            );
            // Credit line for the same account, matching the debit line but with CreditTotal, code
            // C and the credit entry count.
            result.Xbrli.AccountingEntries.EntryHeader.FirstOrDefault().EntryDetail.Add(
                new EntryDetail
                {
                    LineNumber = new LineNumber
                    {
                        contextRef = contextRef.now,
                        Value = (index * 2).ToString()
                    },
                    Account = new Account
                    {
                        AccountMainID = new AccountMainID
                        {
                            contextRef = contextRef.now,
                            Value = division.MainAccountCode
                        },
                        AccountMainDescription = new AccountMainDescription
                        {
                            contextRef = contextRef.now,
                            Value = division.MainAccountDescription
                        }
                    },
                    Amount = new Amount
                    {
                        contextRef = contextRef.now,
                        unitRef = unitRef.@try,
                        Value = division.CreditTotal
                    },
                    DebitCreditCode = new DebitCreditCode
                    {
                        contextRef = contextRef.now,
                        Value = debitCreditCode.C
                    },
                    DocumentApplyToNumber = new DocumentApplyToNumber
                    {
                        contextRef = contextRef.now,
                        Value = division.CreditEntryCount
                    },
                    XbrlInfo = new XbrlInfo
                    {
                        XbrlInclude = new XbrlInclude
                        {
                            contextRef = contextRef.now,
                            Value = "period_change"
                        }
                    }
                }
            );
        }

        return result;
    }

    /// <summary>
    /// Built like GetStampFromJournal, but everything uses ledger_context. NumberOfEntries is null,
    /// so no entry count is recorded, and EntryHeader is not set in the initializer.
    /// </summary>
    public static ELedgerStampDocument GetStampFromLedger(this ELedgerDocument eLedgerDocument, bool taxDetailInclude,
        Guid uniqueId)
    {
        ELedgerStampDocument result = new ELedgerStampDocument
        {
            Xbrli = new Xbrli
            {
                AccountingEntries = new AccountingEntries
                {
                    DocumentInfo = eLedgerDocument.Xbrli.AccountingEntries.DocumentInfo,
                    EntityInformation = eLedgerDocument.Xbrli.AccountingEntries.EntityInformation
                },
                Context = new Context
                {
                    id = eLedgerDocument.Xbrli.Context.id,
                    Entity = new Entity
                    {
                        Identifier = eLedgerDocument.Xbrli.Context.Entity.Identifier,
                        Segment = new Segment
                        {
                            IdentifierAuthorityCode = taxDetailInclude
                                ? null
                                : new IdentifierAuthorityCode
                                {
                                    contextRef = contextRef.ledger_context,
                                    Value = "VERGI_DETAYSIZ"
                                },
                            NumberOfEntries = null,
                            UniqueID = new UniqueID()
                            {
                                contextRef = contextRef.ledger_context,
                                Value = uniqueId.ToString()
                            }
                        }
                    },
                    Period = eLedgerDocument.Xbrli.Context.Period
                },
                SchemaRef = eLedgerDocument.Xbrli.SchemaRef,
                Unit = eLedgerDocument.Xbrli.Unit
            }
        };
        // As in the journal variant, the comment object is replaced and every "büyük defter."
        // becomes "büyük defter beratı."; the existing EntriesComment must be non-null.
        result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment = new EntriesComment
        {
            contextRef = contextRef.ledger_context,
            Value = result.Xbrli.AccountingEntries.DocumentInfo.EntriesComment.Value.Replace("büyük defter.",
                "büyük defter beratı.")
        };
        return result;
    }
}
