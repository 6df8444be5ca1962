/*
 * Unit tests for the queue extension methods: splitting a month's dates across parts, naming book
 * files, netting a sub-account's debits and credits, and zipping or unzipping books. They use a
 * March 2024 queue and chunks built on known dates, so each expected value can be traced by hand.
 */
using System.IO.Compression;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Dtos;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.ELedgerQueueSplitChunk;

namespace Briravan.ELedger.Desktop.Tests;

public class ExtensionsTests
{
    private static readonly ELedgerQueueDto March = new()
    {
        Year = 2024,
        Period = 3,
        BeginEnteredDate = new DateTime(2024, 3, 1),
        EndEnteredDate = new DateTime(2024, 3, 31)
    };

    /// <summary>
    /// Part i spans day 10i to 10i + 5, so part 1 runs from the 10th to the 15th and part 2 from
    /// the 20th to the 25th.
    /// </summary>
    private static List<ELedgerQueueSplitChunkResponse> Chunks(int count) => Enumerable.Range(1, count)
        .Select(i => new ELedgerQueueSplitChunkResponse { PartNumber = i, BeginDate = new DateTime(2024, 3, i * 10), EndDate = new DateTime(2024, 3, i * 10 + 5) })
        .ToList();

    [Fact]
    public void GetPeriod_UsesQueueDatesForOneChunk_AndChunkBoundsOtherwise()
    {
        // With one chunk, the queue's own dates win over the chunk's 10th to 15th.
        Assert.Equal((March.BeginEnteredDate, March.EndEnteredDate!.Value), March.GetPeriod(Chunks(1), 0));

        var chunks = Chunks(2);
        // With two chunks, the first part starts at the queue's begin date but ends at its chunk's
        // 15th, while later parts take their chunk's bounds.
        Assert.Equal((March.BeginEnteredDate, new DateTime(2024, 3, 15)), March.GetPeriod(chunks, 0));
        Assert.Equal((new DateTime(2024, 3, 20), new DateTime(2024, 3, 25)), March.GetPeriod(chunks, 1));
    }

    [Fact]
    public void GetFileName_NumbersParts_AndGivesZeroToOnePartCoveringTheMonth()
    {
        var central = new AccountInformationBranchDto { IsCentralBranch = true, Code = "1" };
        var branch = new AccountInformationBranchDto { IsCentralBranch = false, Code = "12" };

        // A single chunk over the whole month is numbered 000000; a non-central branch adds its
        // code padded to four digits, so "12" becomes 0012.
        Assert.Equal("1234567890-202403-Y-000000.xml", March.GetFileName("1234567890", central, Chunks(1), true, 0, 0));
        Assert.Equal("1234567890-202403-K-000000-0012.xml", March.GetFileName("1234567890", branch, Chunks(1), false, 0, 0));
        // Otherwise the number is offset + index + 1: 0 + 1 + 1 = 2 and 3 + 1 + 1 = 5.
        Assert.Equal("1234567890-202403-Y-000002.xml", March.GetFileName("1234567890", central, Chunks(2), true, 0, 1));
        Assert.Equal("1234567890-202403-Y-000005.xml", March.GetFileName("1234567890", central, Chunks(2), true, 3, 1));

        var partOfMonth = March with { EndEnteredDate = new DateTime(2024, 3, 15) };
        // One chunk that ends before the month does is numbered 000001, not 000000.
        Assert.Equal("1234567890-202403-Y-000001.xml", partOfMonth.GetFileName("1234567890", central, Chunks(1), true, 0, 0));
    }

    [Theory]
    [InlineData(100, 30, 70, 0)]
    [InlineData(30, 100, 0, 70)]
    [InlineData(50, 50, 0, 0)]
    public void GetDebitCredit_NetsASubAccountToOneSide(decimal debit, decimal credit, decimal expectedDebit, decimal expectedCredit)
    {
        var lines = new[]
        {
            new ELedgerBaseLine { SubAccountCode = "100.01", DebitCreditType = "D", Amount = debit },
            new ELedgerBaseLine { SubAccountCode = "100.01", DebitCreditType = "C", Amount = credit },
            new ELedgerBaseLine { SubAccountCode = "100.01", DebitCreditType = "X", Amount = 1000 }
        };

        // The X line's 1000 leaves the result unchanged, so 100 debit against 30 credit nets to 70
        // on the debit side, and equal sides net to zero on both.
        Assert.Equal((expectedDebit, expectedCredit), lines.GroupBy(x => x.SubAccountCode).Single().GetDebitCredit());
    }

    [Fact]
    public void CompressFile_RenamesRepeatedNames_AndReadSingleFileFromZipReadsOneEntryBack()
    {
        // Repeated names get " (n)" before the extension, numbered from 1.
        var zip = new List<ZipInfo> { new("a.xml", [1]), new("a.xml", [2]), new("a.xml", [3]) }.CompressFile();
        using (var archive = new ZipArchive(new MemoryStream(zip)))
        {
            Assert.Equal(["a.xml", "a (1).xml", "a (2).xml"], archive.Entries.Select(x => x.FullName));
        }

        Assert.Equal(new byte[] { 7, 8, 9 }, new MemoryStream(new byte[] { 7, 8, 9 }.CompressFile("b.xml")).ReadSingleFileFromZip());
        // Reading a single file from a zip with more than one entry throws.
        Assert.Throws<InvalidOperationException>(() => new MemoryStream(zip).ReadSingleFileFromZip());
    }
}
