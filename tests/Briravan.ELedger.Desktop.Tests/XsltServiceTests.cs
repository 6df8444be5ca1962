/*
 * Builds a journal in memory with the program's document extensions and account data from
 * cloud-data.json. It serializes the journal through IGibDocumentSerializer and validates it with
 * IXsltService against schema and schematron. A built journal must pass both checks. Copies
 * altered by Replace must fail the schema for a malformed value or missing element, and the
 * schematron for an unbalanced amount. A stamp derived from the journal is checked under the stamp
 * schematron.
 */
using System.Text;
using System.Text.Json.Nodes;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Extensions;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.Common.Models;
using Briravan.ELedger.Desktop.Application.Constants;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using static Briravan.ELedger.Desktop.Tests.CheckELedgerDataTests;

namespace Briravan.ELedger.Desktop.Tests;

public class XsltServiceTests : IClassFixture<ProgramFactory>
{
    private readonly ProgramFactory _program;

    public XsltServiceTests(ProgramFactory program)
    {
        _program = program;
    }

    /// <summary>
    /// A journal built as JournalCreateConsumer builds one, for the stand-in's sample account.
    /// </summary>
    private ELedgerDocument JournalDocument()
    {
        // Read from the test output folder. Only the first branch of the first account information
        // is used.
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cloud-data.json")));
        // Uses the cloud client's JSON settings, so the DTOs deserialize as that client would read
        // them.
        T Read<T>(JsonNode node) => JsonConvert.DeserializeObject<T>(node.ToJsonString(), ELedgerCloudAPIClient.JsonSettings);
        var branch = Read<AccountInformationBranchDto>(data["accountInformations"][0]["branches"][0]);

        var document = branch.GetELedgerDocument(contextRef.journal_context, Read<AccountDto>(data["account"]),
            Read<List<AccountAccountantDto>>(data["accountants"]), new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), "YEV202403000001");
        // Shared across entries, so detail numbering continues through the second entry instead of
        // restarting at 1.
        var lineNumber = 0;
        foreach (var entry in new[] { Entry(1, 250.5m), Entry(2, 80) })
        {
            // The header is built from the entry's first line and the amounts of its first two
            // lines.
            var header = entry[0].GetJournalEntryHeader(branch, entry[0].Amount, entry[1].Amount);
            entry.ForEach(line => header.EntryDetail.Add(line.GetJournalEntryDetail(++lineNumber)));
            document.Xbrli.AccountingEntries.EntryHeader.Add(header);
        }
        return document;
    }

    /// <summary>
    /// Passing yevmiye.xslt makes the serializer add the xml-stylesheet instruction that is
    /// asserted below.
    /// </summary>
    private byte[] Journal() => _program.Services.GetRequiredService<IGibDocumentSerializer>().SerializeToByte(JournalDocument(), "yevmiye.xslt");

    private async Task<ValidationResponse> Validate(byte[] content, SchematronValidationType schematron = SchematronValidationType.EDEFTER_YEVMIYE)
    {
        // Resolves IXsltService from a new scope, which is disposed once the validation returns.
        using var scope = _program.Services.CreateScope();
        return (await scope.ServiceProvider.GetRequiredService<IXsltService>().ValidateAsync(new ValidationRequest
        {
            Source = content,
            SchematronValidationType = schematron
        })).Result;
    }

    private static byte[] Replace(byte[] content, string from, string to)
    {
        var text = Encoding.UTF8.GetString(content);
        // Fails at once if the text is absent, so an alteration that no longer matches cannot pass
        // by validating an unchanged journal.
        Assert.Contains(from, text);
        // string.Replace changes every occurrence, not just the first.
        return Encoding.UTF8.GetBytes(text.Replace(from, to));
    }

    [Fact]
    public async Task AJournalBuiltByTheProgram_PassesSchemaAndSchematron_AndNamesItsView()
    {
        var journal = Journal();

        var result = await Validate(journal);

        Assert.True(result.IsValidSchema, string.Join("\n", result.SchemaValidationErrors));
        Assert.True(result.IsValidSchematron, string.Join("\n", result.SchematronValidationErrors));
        Assert.Contains("<?xml-stylesheet type=\"text/xsl\" href=\"yevmiye.xslt\"?>", Encoding.UTF8.GetString(journal));
    }

    [Fact]
    public async Task ABrokenJournal_FailsTheSchema_AndAnUnbalancedOneTheSchematron()
    {
        var journal = Journal();

        var textAmount = await Validate(Replace(journal, ">80<", ">eighty<"));
        Assert.False(textAmount.IsValidSchema);
        Assert.Contains(textAmount.SchemaValidationErrors, x => x.Contains("eighty"));

        var missingDebitCreditCode = await Validate(Replace(journal, "<gl-cor:debitCreditCode contextRef=\"journal_context\">D</gl-cor:debitCreditCode>", ""));
        Assert.False(missingDebitCreditCode.IsValidSchema);

        // The new value is still a valid decimal, so only the schematron's balance rule can catch
        // the change.
        var unbalanced = await Validate(Replace(journal, ">250.5<", ">205.5<"));
        Assert.True(unbalanced.IsValidSchema);
        Assert.False(unbalanced.IsValidSchematron);
    }

    [Fact]
    public async Task AJournalStampWithoutTaxDetail_RefersToItsOwnContext_AndPassesTheSchema()
    {
        // Passing false builds the stamp without tax detail.
        var stamp = JournalDocument().GetStampFromJournal(false, Guid.NewGuid());

        var result = await Validate(_program.Services.GetRequiredService<IGibDocumentSerializer>().SerializeToByte(stamp, "berat.xslt"), SchematronValidationType.EDEFTER_BERAT);

        Assert.True(result.IsValidSchema, string.Join("\n", result.SchemaValidationErrors));
        Assert.True(result.IsValidSchematron, string.Join("\n", result.SchematronValidationErrors));
    }
}
