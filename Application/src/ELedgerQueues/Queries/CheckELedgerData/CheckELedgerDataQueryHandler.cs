/*
 * Checks a batch of e-ledger lines against the period, counter and party values carried by the
 * query, and reports every rule the batch breaks. Each rule is a separate pass over the same
 * ordered list, and each pass appends one ELedgerQueueError tagged with the column it concerns.
 * Most passes keep only the first ten failing rows and refer to them by 1-based row number. All
 * messages come from the localizer under one key prefix. At the end, empty error entries are
 * dropped, the batch is valid only when none remain, and the lines are returned grouped by entry
 * number counter.
 */
using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.CheckELedgerData;
using Briravan.ELedger.Desktop.Domain.Entities;
using Briravan.ELedger.Desktop.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.CheckELedgerData
{
    /// <summary>
    /// MediatR handler for CheckELedgerDataQuery. The work is synchronous and the result is wrapped
    /// in a completed task.
    /// </summary>
    public class CheckELedgerDataQueryHandler : IRequestHandler<CheckELedgerDataQuery, CheckELedgerDataQueryResponse>
    {
        #region Constructor

        /// <summary>
        /// Turns message keys and their arguments into the text of every message placed in the
        /// response.
        /// </summary>
        private readonly ILocalizer _localizer;

        public CheckELedgerDataQueryHandler(ILocalizer localizer)
        {
            _localizer = localizer;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// request.Data must hold at least one line, because the party and first-counter checks
        /// call First(), which throws on an empty list. Checks do not stop at the first failure, so
        /// one call reports every broken rule.
        /// </summary>
        public Task<CheckELedgerDataQueryResponse> Handle(CheckELedgerDataQuery request, CancellationToken cancellationToken)
        {
            // Each message key is this prefix plus a rule-specific suffix such as
            // ".amount.greater_than_zero".
            string localizerPrefix = "application.eledger_queues.queries.check_eledger_data.business_logics";

            List<ELedgerBaseLine> data = request.Data;
            List<ELedgerQueueError> errorList = [];

            // AsOrdered keeps the parallel query in list order. First() is therefore the first
            // line of the batch, and Take(10) yields the first ten failures by position rather
            // than by whichever thread finishes first.
            var parallelData = data.AsParallel().AsOrdered();

            // Row numbers in messages are found by looking each failing line up in this list and
            // adding one, so the first line is row 1.
            List<ELedgerBaseLine> source = data;

            #region PartyIdentification
            // Only the first line's party is compared with the one in the query; later lines are
            // not checked against it.
            if (request.PartyIdentification != data.First().PartyIdentification)
            {
                var partyIdentificationError = new ELedgerQueueError()
                {
                    ColumnName = nameof(ELedgerBaseLine.PartyIdentification),
                    Errors = new List<string>()
                    {
                        _localizer.Localize(localizerPrefix + ".party_identification.not_equal", [data.First().PartyIdentification, request.PartyIdentification])
                    },
                };

                errorList.Add(partyIdentificationError);
            }
            #endregion

            #region EntryNumberCounter

            // When the fiscal year start and the batch's begin date match after FirstHour(), the
            // batch opens the year, so its first counter must be 1.
            if (request.FiscalYearStart.FirstHour() == request.BeginEnteredDate.FirstHour() && parallelData.First().EntryNumberCounter != 1)
            {
                var entryNumberError = new ELedgerQueueError()
                {
                    ColumnName = nameof(ELedgerBaseLine.EntryNumberCounter),
                    Errors = new List<string>()
                    {
                        _localizer.Localize(
                            localizerPrefix + ".entry_number_counter.not_equal_one_on_this_fiscal_period",
                            [parallelData.First().EntryNumberCounter])
                    },
                };

                errorList.Add(entryNumberError);
            }

            // Separately from the rule above, the first counter must continue the previous batch.
            // With LastEntryNumberCounter 41 it must be 42, and a first line of 45 gives a message
            // carrying 45, 41 and 42. Both rules can fire for the same line.
            if ((request.LastEntryNumberCounter + 1) != parallelData.First().EntryNumberCounter)
            {
                var entryNumberError = new ELedgerQueueError()
                {
                    ColumnName = nameof(ELedgerBaseLine.EntryNumberCounter),
                    Errors = new List<string>()
                    {
                        _localizer.Localize(
                            localizerPrefix + ".entry_number_counter.last_entry_number_counter",
                             [parallelData.First().EntryNumberCounter, request.LastEntryNumberCounter, request.LastEntryNumberCounter + 1])
                    },
                };

                errorList.Add(entryNumberError);
            }
            #endregion

            #region DateValues
            // Only when the period is split are lines also held to the BeginEnteredDate to
            // EndEnteredDate window. The fiscal year bounds further down apply in every case.
            if (request.SplitPeriodCoveredDates)
            {
                // EndEnteredDate is nullable. If it is null, the lifted comparison is false for
                // every line, so the list stays empty and the .Value in the message is never
                // reached.
                var enteredDateGraterErrorList = parallelData.Where(x => x.EnteredDate > request.EndEnteredDate).Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.EnteredDate }).ToList();

                if (enteredDateGraterErrorList.Any())
                {
                    errorList.Add(new()
                    {
                        ColumnName = nameof(ELedgerBaseLine.EnteredDate),
                        Errors = enteredDateGraterErrorList.Select(x => _localizer.Localize(localizerPrefix + ".entered_date.graterThanPeriodCoveredEnd", [x.Index, x.EnteredDate.ConvertToYearMonthDay("-"), request.EndEnteredDate.Value.ConvertToYearMonthDay("-")])).ToList()
                    });
                }

                // Same pattern for dates before the window start. A date equal to the start itself
                // passes, because the comparison is strict.
                var enteredDateLessErrorList = parallelData.Where(x => x.EnteredDate < request.BeginEnteredDate).Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.EnteredDate }).ToList();

                if (enteredDateLessErrorList.Any())
                {
                    errorList.Add(new()
                    {
                        ColumnName = nameof(ELedgerBaseLine.EnteredDate),
                        Errors = enteredDateLessErrorList.Select(x => _localizer.Localize(localizerPrefix + ".entered_date.lessThanPeriodCoveredEnd", [x.Index, x.EnteredDate.ConvertToYearMonthDay("-"), request.BeginEnteredDate.ConvertToYearMonthDay("-")])).ToList()
                    });
                }
            }

            // Dates equal to the fiscal year start pass; only strictly earlier ones fail.
            var fiscalYearStartErrors = parallelData.Where(x => x.EnteredDate < request.FiscalYearStart).Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.EnteredDate }).ToList();

            if (fiscalYearStartErrors.Any())
            {
                errorList.Add(new()
                {
                    ColumnName = nameof(ELedgerBaseLine.EnteredDate),
                    Errors = fiscalYearStartErrors.Select(x => _localizer.Localize(localizerPrefix + ".fiscal_year_start.less_than_fiscal_year_start", [x.Index, x.EnteredDate.ConvertToYearMonthDay("-"), request.FiscalYearStart.ConvertToYearMonthDay("-")])).ToList()
                });
            }

            // Only dates strictly after FiscalYearEnd fail. Each message carries the row, the
            // line's date and the year end.
            var fiscalYearEndErrors = parallelData.Where(x => x.EnteredDate > request.FiscalYearEnd).Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.EnteredDate }).ToList();

            if (fiscalYearEndErrors.Any())
            {
                errorList.Add(new()
                {
                    ColumnName = nameof(ELedgerBaseLine.EnteredDate),
                    Errors = fiscalYearEndErrors.Select(x => _localizer.Localize(localizerPrefix + ".fiscal_year_end.greater_than_fiscal_year_end", [x.Index, x.EnteredDate.ConvertToYearMonthDay("-"), request.FiscalYearEnd.ConvertToYearMonthDay("-")])).ToList()
                });
            }
            #endregion

            #region EntryNumberCounter
            // Collects lines that share a counter even when they are not adjacent. This unsorted
            // grouping is what the response returns as Data; the sorted copy below serves only the
            // counter rules.
            var entryNumberGrouped = parallelData.GroupBy(x => x.EntryNumberCounter).ToList();

            // Sorting by counter lets each key be compared with its neighbour in the gap check.
            var entryNumberGroupedList = entryNumberGrouped.OrderBy(x => x.Key).ToList();

            // Keeps every key whose successor in sorted order is not key + 1. The last key has no
            // successor and is excluded by the index bound. For example, keys 1, 2 and 5 give [2].
            List<int> notEntryNumberConsecutive = entryNumberGroupedList.Select(x => x.Key).Where((entryNumberCounter, index) =>
            {
                return index < entryNumberGroupedList.Count - 1 && entryNumberCounter + 1 != entryNumberGroupedList[index + 1].Key;
            }).ToList();

            var entryNumberCounterErrors = new ELedgerQueueError()
            {
                ColumnName = nameof(ELedgerBaseLine.EntryNumberCounter),
                Errors = [],
            };

            // Every entry must have at least two lines, so a counter used by a single line is
            // reported. These counter messages have no ten-row cap.
            var notMinTwoEntryNumberGrouped = entryNumberGroupedList.Where(x => x.Count() < 2).Select(item => item.Key).ToList();
            entryNumberCounterErrors.Errors.AddRange(notMinTwoEntryNumberGrouped.Select(x => _localizer.Localize(localizerPrefix + ".entry_number_counter.not_min_two_entry", [x])).ToList());

            entryNumberCounterErrors.Errors.AddRange(notEntryNumberConsecutive.Select(x =>
            {
                // Looks up the group that follows x to report the counter actually found. For keys
                // 1, 2 and 5, the message carries 2, the expected 3, and the found 5.
                return _localizer.Localize(localizerPrefix + ".entry_number_counter.non_consecutive", [x, x + 1, entryNumberGroupedList[entryNumberGroupedList.IndexOf(entryNumberGroupedList.First(a => a.Key == x)) + 1].Key]);
            }).ToList());

            // Sums amounts by side within each entry. Lines whose type is neither "D" nor "C"
            // count toward neither total. For example, D 100 and C 60 under counter 7 give a
            // message with 7, 100 and 60.
            var unbalancedEntries = entryNumberGroupedList.ToList().Where(x => x.Sum(a => a.DebitCreditType == "D" ? a.Amount : 0) != x.Sum(a => a.DebitCreditType == "C" ? a.Amount : 0))
                .Select(x => new { EntryNumberCounter = x.Key, DebitTotal = x.Sum(a => a.DebitCreditType == "D" ? a.Amount : 0), CreditTotal = x.Sum(a => a.DebitCreditType == "C" ? a.Amount : 0) }).ToList();

            entryNumberCounterErrors.Errors.AddRange(unbalancedEntries.Select(x => _localizer.Localize(localizerPrefix + ".entry_number_counter.not_equal_debit_credit_totals", [x.EntryNumberCounter, x.DebitTotal, x.CreditTotal])));

            // Added even when it holds no messages, as is every entry below. Empty entries are
            // removed before the response is built.
            errorList.Add(entryNumberCounterErrors);

            #endregion

            #region EnteredBy
            // Null, empty or whitespace-only names fail, the same test used for the other required
            // text columns below.
            var enteredByErrorRecords = parallelData.Where(x => string.IsNullOrWhiteSpace(x.EnteredBy)).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.EnteredBy),
                Errors = enteredByErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".entered_by.not_empty", [x])).ToList()
            });
            #endregion

            #region EnteredDate
            // An entered date left at DateTime.MinValue, the default for DateTime, counts as
            // missing.
            var enteredDateErrorRecords = parallelData.Where(x => x.EnteredDate == DateTime.MinValue).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.EnteredDate),
                Errors = enteredDateErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".entered_date.not_empty", [x])).ToList()
            });
            #endregion

            #region EntryNumber
            var entryNumberErrorRecords = parallelData.Where(x => string.IsNullOrWhiteSpace(x.EntryNumber)).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.EntryNumber),
                Errors = entryNumberErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".entry_number.not_empty", [x])).ToList()
            });
            #endregion

            #region MainAccountCode

            // The code must be exactly three characters long. "10" and "1000" therefore fail along
            // with a blank code, all under the same not_empty message.
            var mainAccountCodeErrorRecords = parallelData.Where(x => string.IsNullOrWhiteSpace(x.MainAccountCode) || x.MainAccountCode.Length != 3).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.MainAccountCode),
                Errors = mainAccountCodeErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".main_account_code.not_empty", [x])).ToList()
            });
            #endregion

            #region MainAccountDescription
            var mainAccountDescriptionErrorRecords = parallelData.Where(x => string.IsNullOrWhiteSpace(x.MainAccountDescription)).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.MainAccountDescription),
                Errors = mainAccountDescriptionErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".main_account_description.not_empty", [x])).ToList()
            });
            #endregion

            #region DebitCreditType
            // Only an exact uppercase "D" or "C" passes. "d" or " D" fail, because string equality
            // here is ordinal.
            var debitCreditTypeErrorRecords = parallelData.Where(x => string.IsNullOrWhiteSpace(x.DebitCreditType) || (x.DebitCreditType != "D" && x.DebitCreditType != "C")).Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.DebitCreditType),
                Errors = debitCreditTypeErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".debit_credit_type.invalid", [x])).ToList()
            });
            #endregion

            #region DocumentType

            // A blank document type is allowed. A non-blank one must equal the Type of one of the
            // SupportedDocuments, and the message repeats the rejected value.
            var documentTypeErrorRecords = parallelData.Where(x => !string.IsNullOrWhiteSpace(x.DocumentType) && !ELedgerDocumentType.SupportedDocuments.Select(c => c.Type).Contains(x.DocumentType))
               .Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.DocumentType }).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.DocumentType),
                Errors = documentTypeErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".document_type.invalid", [x.Index, x.DocumentType])).ToList()
            });
            #endregion

            #region SubAccountCode & SubAccountDescription
            // A description is required only when a sub-account code is given.
            var subAccountDescriptionErrorRecords = parallelData.Where(x => !string.IsNullOrWhiteSpace(x.SubAccountCode) && string.IsNullOrWhiteSpace(x.SubAccountDescription))
               .Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.SubAccountDescription),
                Errors = subAccountDescriptionErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".sub_account_description.invalid", [x])).ToList()
            });

            // A sub-account code must begin with its main account code, for example main "100"
            // with sub "100.01". The comparison is ordinal. A missing main code is reported by the
            // main account code check above.
            var subAccountCodeErrorRecords = parallelData.Where(x => !string.IsNullOrWhiteSpace(x.SubAccountCode) && !x.SubAccountCode.StartsWith(x.MainAccountCode ?? ""))
             .Take(10).Select(x => new { Index = source.IndexOf(x) + 1, x.MainAccountCode, x.SubAccountCode }).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.SubAccountCode),
                Errors = subAccountCodeErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".sub_account_code.not_equal_main_account_code", [x.Index, x.MainAccountCode, x.SubAccountCode])).ToList()
            });
            #endregion

            #region DocumentDate && DocumentNumber && DocumentTypeDescription

            // Lines with an unsupported or blank type are filtered out first, so only the document
            // type check reports them. Of the remaining lines, those matching Check, Other or
            // Invoice need a document date.
            var invoiceDocumentDateErrorRecords = parallelData.Where(x => ELedgerDocumentType.SupportedDocuments.Select(c => c.Type).Contains(x.DocumentType))
                .Where(x => (x.DocumentType == ELedgerDocumentType.Check || x.DocumentType == ELedgerDocumentType.Other || x.DocumentType == ELedgerDocumentType.Invoice) && x.DocumentDate == null)
                .Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.DocumentDate),
                Errors = invoiceDocumentDateErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".document_date.not_empty", [x])).ToList()
            });

            // The same three types also need a non-blank document number.
            var invoiceDocumentNumberErrorRecords = parallelData.Where(x => ELedgerDocumentType.SupportedDocuments.Select(c => c.Type).Contains(x.DocumentType))
           .Where(x => (x.DocumentType == ELedgerDocumentType.Check || x.DocumentType == ELedgerDocumentType.Other || x.DocumentType == ELedgerDocumentType.Invoice) && string.IsNullOrWhiteSpace(x.DocumentNumber))
           .Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.DocumentNumber),
                Errors = invoiceDocumentNumberErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".document_number.not_empty", [x])).ToList()
            });

            // Only the Other type needs a free-text description of the document.
            var documentTypeDescriptionErrorRecords = parallelData.Where(x => ELedgerDocumentType.SupportedDocuments.Select(c => c.Type).Contains(x.DocumentType))
         .Where(x => x.DocumentType == ELedgerDocumentType.Other.Type && string.IsNullOrWhiteSpace(x.DocumentTypeDescription))
         .Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.DocumentTypeDescription),
                Errors = documentTypeDescriptionErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".document_type_description.not_empty", [x])).ToList()
            });
            #endregion

            #region Amount
            // Zero is rejected along with negatives. The side of a line comes from
            // DebitCreditType, as the balance sums above show, not from the sign of the amount.
            var amountErrorRecords = parallelData.Where(x => x.Amount <= 0)
             .Take(10).Select(x => source.IndexOf(x) + 1).ToList();

            errorList.Add(new()
            {
                ColumnName = nameof(ELedgerBaseLine.Amount),
                Errors = amountErrorRecords.Select(x => _localizer.Localize(localizerPrefix + ".amount.greater_than_zero", [x])).ToList()
            });
            #endregion

            // A column counts as wrong only if at least one message was produced for it.
            var wrongRecords = errorList.Where(x => x.Errors.Any()).ToList();

            // IsValidDocument is true exactly when no messages remain. The grouped lines are
            // returned whether or not the batch is valid.
            var response = new CheckELedgerDataQueryResponse()
            {
                IsValidDocument = !wrongRecords.Any(),
                Data = entryNumberGrouped,
                ErrorList = wrongRecords
            };

            // Returned as a completed task because nothing in the method awaits.
            return Task.FromResult(response);
        }
        #endregion

    }
}
