/*
 * Helpers for e-ledger output. One nets a sub-account's debit and credit lines into a single
 * balance side. The other composes the XML file name for one chunk of a queue and numbers the part
 * when the output is split, follows earlier divisions, or covers only part of the month.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;

namespace Briravan.ELedger.Desktop.Application.Common.Extensions;

public static class ELedgerGeneralExtensions
{
    /// <summary>
    /// Sums the amounts of lines typed exactly "D" and exactly "C"; lines of any other type are
    /// ignored. Only the larger side keeps the difference: debits 300 and credits 120 give (180,
    /// 0), while equal totals or an empty group give (0, 0).
    /// </summary>
    public static (decimal debit, decimal credit) GetDebitCredit(this IGrouping<string, ELedgerBaseLine> subAccount)
    {
        decimal debitTotal = subAccount.Where(x => x.DebitCreditType == "D").Sum(x => x.Amount);
        decimal creditTotal = subAccount.Where(x => x.DebitCreditType == "C").Sum(x => x.Amount);

        decimal debit = 0;
        decimal credit = 0;

        if (debitTotal > creditTotal)
        {
            debit = debitTotal - creditTotal;
            credit = 0;
        }
        else if (debitTotal < creditTotal)
        {
            credit = creditTotal - debitTotal;
            debit = 0;
        }
        else if (creditTotal == debitTotal)
        {
            credit = 0;
            debit = 0;
        }

        return (debit, credit);
    }

    /// <summary>
    /// Name shape: party, year with the period padded to two digits, Y for journal or K otherwise,
    /// a six-digit part, and a four-digit branch suffix only for non-central branches. Example:
    /// period 3, PartNumber 2, existDivisionCount 1 and branch code 7 give "03", "000003" and
    /// "-0007".
    /// </summary>
    public static string GetFileName(this ELedgerQueueDto eLedgerQueueDto, string partyIdentification,
        AccountInformationBranchDto branch, List<ELedgerQueueSplitChunkResponse> chunks, bool isJournal,
        int existDivisionCount, int chunkIndex)
    {
        string name = $"{partyIdentification}-{eLedgerQueueDto.Year}" +
                      $"{eLedgerQueueDto.Period.ToString().PadLeft(2, '0')}-{(isJournal ? "Y" : "K")}-";

        // chunkIndex must be a valid index into chunks, or ArgumentOutOfRangeException is thrown.
        var chunk = chunks[chunkIndex];

        if (existDivisionCount > 0)
        {
            return name + ((chunk.PartNumber + existDivisionCount).ToString().PadLeft(6, '0')) +
                   (branch.IsCentralBranch ? string.Empty : "-" + branch.Code.PadLeft(4, '0')) + ".xml";
        }

        if (chunks.Count > 1)
        {
            return name + ((chunk.PartNumber + existDivisionCount).ToString().PadLeft(6, '0')) +
                   (branch.IsCentralBranch ? string.Empty : "-" + branch.Code.PadLeft(4, '0')) + ".xml";
        }

        // Reached only for a single chunk with no earlier divisions; EndEnteredDate must have a
        // value here, or the Value access throws.
        var endOfMonth =
            new DateTime(eLedgerQueueDto.Year, eLedgerQueueDto.Period, 1).LastDayOfMont().FirstHour();

        // An end date before the month's last day gets a numbered part; a full month in one chunk
        // gets part 000000.
        if (eLedgerQueueDto.EndEnteredDate!.Value.FirstHour() < endOfMonth)
        {
            return name + ((chunk.PartNumber + existDivisionCount).ToString().PadLeft(6, '0')) +
                   (branch.IsCentralBranch ? string.Empty : "-" + branch.Code.PadLeft(4, '0')) + ".xml";
        }

        return name + "000000" + (branch.IsCentralBranch ? string.Empty : "-" + branch.Code.PadLeft(4, '0')) + ".xml";
    }
}
