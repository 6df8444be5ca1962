using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Queries.CheckELedgerData;

namespace Briravan.ELedger.Desktop.Tests;

public class CheckELedgerDataTests : IClassFixture<ProgramFactory>
{
    private readonly ProgramFactory _program;

    public CheckELedgerDataTests(ProgramFactory program)
    {
        _program = program;
    }

    /// <summary>
    /// The defaults match Query below: party 1234567890, and 2024-03-05 lies inside both March 2024
    /// and fiscal year 2024. Only the fields a test changes should fail.
    /// </summary>
    internal static ELedgerBaseLine Line(int counter, string side, decimal amount, DateTime? date = null) => new()
    {
        EnteredBy = "Ayşe",
        EnteredDate = date ?? new DateTime(2024, 3, 5),
        EntryNumberCounter = counter,
        EntryNumber = $"YEV-{counter}",
        MainAccountCode = side == "D" ? "100" : "600",
        MainAccountDescription = side == "D" ? "KASA" : "SATIŞLAR",
        Amount = amount,
        DebitCreditType = side,
        PartyIdentification = "1234567890"
    };

    /// <summary>
    /// Gives a debit and a credit line of the same amount, so each entry has two lines and
    /// balances.
    /// </summary>
    internal static List<ELedgerBaseLine> Entry(int counter, decimal amount = 100, DateTime? date = null) =>
        [Line(counter, "D", amount, date), Line(counter, "C", amount, date)];

    /// <summary>
    /// The period is March 2024 inside fiscal year 2024. LastEntryNumberCounter keeps its default
    /// unless a test sets it with "with".
    /// </summary>
    private static CheckELedgerDataQuery Query(List<ELedgerBaseLine> data) => new()
    {
        Data = data,
        FiscalYearStart = new DateTime(2024, 1, 1),
        FiscalYearEnd = new DateTime(2024, 12, 31),
        BeginEnteredDate = new DateTime(2024, 3, 1),
        EndEnteredDate = new DateTime(2024, 3, 31),
        PartyIdentification = "1234567890"
    };

    private async Task<List<(string Column, string Message)>> Errors(CheckELedgerDataQuery query, string culture = "en-US")
    {
        var response = await _program.Send(query, culture);
        // On every call, IsValidDocument must be true exactly when the error list is empty.
        Assert.Equal(!response.ErrorList.Any(), response.IsValidDocument);
        // Gives one (column, message) pair per error, in the order the response returns them.
        return response.ErrorList.SelectMany(x => x.Errors.Select(e => (x.ColumnName, e))).ToList();
    }

    [Fact]
    public async Task AGoodBatch_IsValid_AndComesBackGroupedByEntry()
    {
        var response = await _program.Send(Query([.. Entry(1), .. Entry(2)]));

        Assert.True(response.IsValidDocument);
        Assert.Equal([1, 2], response.Data.Select(x => x.Key).Order());
    }

    [Theory]
    [InlineData("en-US", "The party identification in the file (999) does not match the account's (1234567890).",
        "The period starts the fiscal year, so the first entry number counter must be 1, not 5.",
        "The first entry number counter is 5; the last one sent was 3, so 4 is expected.")]
    [InlineData("tr-TR", "Dosyadaki VKN/TCKN (999) hesabın VKN/TCKN'si (1234567890) ile eşleşmiyor.",
        "Dönem mali yılın başı olduğundan ilk yevmiye sıra numarası 1 olmalı, 5 değil.",
        "İlk yevmiye sıra numarası 5; son gönderilen 3 olduğundan 4 bekleniyor.")]
    public async Task PartyAndNumbering_AreCheckedAgainstTheRequest_InTheUICulture(string culture, string party, string one, string last)
    {
        var data = Entry(5);
        data[0].PartyIdentification = "999";
        // Starting the period at the fiscal year start requires counter 1. LastEntryNumberCounter
        // 3 requires 4. Entry(5) breaks both rules, and the changed party adds a third error.
        var query = Query(data) with { BeginEnteredDate = new DateTime(2024, 1, 1), LastEntryNumberCounter = 3 };

        Assert.Equal([("PartyIdentification", party), ("EntryNumberCounter", one), ("EntryNumberCounter", last)], await Errors(query, culture));
    }

    [Fact]
    public async Task Dates_OutsideThePeriodOrFiscalYear_AreReportedWithTheirLine()
    {
        var data = Entry(1, date: new DateTime(2024, 4, 2));
        data.AddRange(Entry(2, date: new DateTime(2023, 12, 31)));
        data.AddRange(Entry(3, date: new DateTime(2025, 1, 2)));

        // With SplitPeriodCoveredDates the period bounds apply as well as the fiscal year. Each
        // date error is reported once per line, so each entry gives two. Both sides are ordered,
        // so report order does not matter here.
        var errors = await Errors(Query(data) with { SplitPeriodCoveredDates = true });
        Assert.Equal(new[]
        {
            ("EnteredDate", "Line 1: entered date 2024-04-02 is after the period end 2024-03-31."),
            ("EnteredDate", "Line 2: entered date 2024-04-02 is after the period end 2024-03-31."),
            ("EnteredDate", "Line 5: entered date 2025-01-02 is after the period end 2024-03-31."),
            ("EnteredDate", "Line 6: entered date 2025-01-02 is after the period end 2024-03-31."),
            ("EnteredDate", "Line 3: entered date 2023-12-31 is before the period start 2024-03-01."),
            ("EnteredDate", "Line 4: entered date 2023-12-31 is before the period start 2024-03-01."),
            ("EnteredDate", "Line 3: entered date 2023-12-31 is before the fiscal year start 2024-01-01."),
            ("EnteredDate", "Line 4: entered date 2023-12-31 is before the fiscal year start 2024-01-01."),
            ("EnteredDate", "Line 5: entered date 2025-01-02 is after the fiscal year end 2024-12-31."),
            ("EnteredDate", "Line 6: entered date 2025-01-02 is after the fiscal year end 2024-12-31.")
        }.Order(), errors.Order());

        // Without split period dates only the fiscal year bounds apply.
        Assert.Equal(4, (await Errors(Query(data))).Count);
    }

    [Theory]
    [InlineData("en-US", "Entry 2 has fewer than two lines.", "Entry numbers are not consecutive: after 2 comes 4, 3 is expected.",
        "Entry 2: debit total 100 and credit total 0 differ.", "Entry 4: debit total 100 and credit total 90 differ.")]
    [InlineData("tr-TR", "2 numaralı yevmiye kaydında ikiden az satır var.", "Yevmiye numaraları ardışık değil: 2 numarasından sonra 4 geliyor, 3 bekleniyor.",
        "2 numaralı kayıt: borç toplamı 100 ile alacak toplamı 0 eşit değil.", "4 numaralı kayıt: borç toplamı 100 ile alacak toplamı 90 eşit değil.")]
    public async Task Entries_MustHaveTwoLines_FollowEachOther_AndBalance(string culture, string oneLine, string gap, string unbalanced2, string unbalanced4)
    {
        // Entry 2 has a single debit line, so it is short a line and unbalanced (100 against 0).
        // The counters jump from 2 to 4. Entry 4 credits 90 against 100. The errors are expected
        // in exactly this order.
        List<ELedgerBaseLine> data = [.. Entry(1), Line(2, "D", 100), Line(4, "D", 100), Line(4, "C", 90)];

        Assert.Equal(
            [("EntryNumberCounter", oneLine), ("EntryNumberCounter", gap), ("EntryNumberCounter", unbalanced2), ("EntryNumberCounter", unbalanced4)],
            await Errors(Query(data), culture));
    }

    [Fact]
    public async Task ASubAccountWithoutAMainAccount_IsReportedByTheMainAccountCheck()
    {
        var data = Entry(1);
        // Only the main account error is expected, so a missing main code does not also raise a
        // sub account prefix error.
        data[0].MainAccountCode = null;
        data[0].SubAccountCode = "100.01";
        data[0].SubAccountDescription = "TL Kasa";

        Assert.Equal([("MainAccountCode", "Line 1: the main account code must be three characters.")], await Errors(Query(data)));
    }

    [Theory]
    [InlineData("en-US")]
    [InlineData("tr-TR")]
    public async Task LineFields_AreCheckedOneRuleAColumn(string culture)
    {
        var data = Enumerable.Range(1, 12).SelectMany(i => Entry(i)).ToList();
        data[0].EnteredBy = " ";
        // MinValue counts as an empty date and also falls before the fiscal year start, so it
        // gives two EnteredDate errors.
        data[2].EnteredDate = DateTime.MinValue;
        data[4].EntryNumber = "";
        data[6].MainAccountCode = "10";
        data[8].MainAccountDescription = null;
        // Lowercase "d" counts as neither side, so entry 6 reports debit 0 against credit 100.
        data[10].DebitCreditType = "d";
        data[12].DocumentType = "letter";
        data[14].SubAccountCode = "100.01";
        data[16].SubAccountCode = "120.01";
        data[16].SubAccountDescription = "Alıcı";
        // An invoice with neither date nor number gives both a DocumentDate and a DocumentNumber
        // error.
        data[18].DocumentType = "invoice";
        data[20].DocumentType = "other";
        data[20].DocumentNumber = "1";
        data[20].DocumentDate = new DateTime(2024, 3, 1);
        // Both lines of entry 12 are zero. The entry still balances, but each line fails the
        // amount rule.
        data[22].Amount = 0;
        data[23].Amount = 0;

        var errors = await Errors(Query(data), culture);

        Assert.Equal(
        [
            "EnteredDate", "EntryNumberCounter", "EnteredBy", "EnteredDate", "EntryNumber", "MainAccountCode", "MainAccountDescription",
            "DebitCreditType", "DocumentType", "SubAccountDescription", "SubAccountCode", "DocumentDate", "DocumentNumber",
            "DocumentTypeDescription", "Amount", "Amount"
        ], errors.Select(x => x.Column));
        // Every message must be resolved text, never a resource key starting with "application.".
        Assert.DoesNotContain(errors, x => x.Message.StartsWith("application."));
        if (culture == "en-US")
        {
            // Fiscal year and balance errors come first, ahead of the per-line field errors. The
            // indexes pick one message of each kind.
            Assert.Equal(
            [
                "Entry 6: debit total 0 and credit total 100 differ.",
                "Line 3: entered date is empty.",
                "Line 13: document type letter is not supported.",
                "Line 17: sub account code 120.01 does not start with main account code 100.",
                "Line 19: document date is empty.",
                "Line 21: the document type 'other' needs a description.",
                "Line 24: the amount must be greater than zero."
            ], errors.Select(x => x.Message).Where((_, i) => i is 1 or 3 or 8 or 10 or 11 or 13 or 15));
        }
    }
}
