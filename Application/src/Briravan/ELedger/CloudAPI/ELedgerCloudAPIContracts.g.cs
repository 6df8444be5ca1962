namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateCsvDefinationCommand
    {
        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("delimiterChar", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string DelimiterChar { get; set; }

        [Newtonsoft.Json.JsonProperty("commentChar", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string CommentChar { get; set; }

        [Newtonsoft.Json.JsonProperty("hasHeaderRecord", Required = Newtonsoft.Json.Required.Always)]
        public bool HasHeaderRecord { get; set; }

        [Newtonsoft.Json.JsonProperty("allowComments", Required = Newtonsoft.Json.Required.Always)]
        public bool AllowComments { get; set; }

        [Newtonsoft.Json.JsonProperty("isExcelFile", Required = Newtonsoft.Json.Required.Always)]
        public bool IsExcelFile { get; set; }

        [Newtonsoft.Json.JsonProperty("enteredByIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EnteredByIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("enteredDateIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EnteredDateIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("entryNumberCounterIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EntryNumberCounterIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("entryNumberIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EntryNumberIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("entryCommentIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EntryCommentIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("mainAccountCodeIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MainAccountCodeIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("mainAccountDescriptionIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int MainAccountDescriptionIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("subAccountCodeIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SubAccountCodeIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("subAccountDescriptionIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int SubAccountDescriptionIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("amountIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int AmountIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("debitCreditTypeIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DebitCreditTypeIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("documentTypeIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DocumentTypeIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("documentTypeDescriptionIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DocumentTypeDescriptionIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("documentNumberIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DocumentNumberIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("documentDateIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DocumentDateIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("paymentMethodIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PaymentMethodIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("detailCommentIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DetailCommentIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("partyIdentificationIndex", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int PartyIdentificationIndex { get; set; }

        [Newtonsoft.Json.JsonProperty("dateFormat", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [Newtonsoft.Json.JsonProperty("decimalSeperator", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DecimalSeperator { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateDivisionResponse
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("bookLocalLocation", Required = Newtonsoft.Json.Required.AllowNull)]
        public string BookLocalLocation { get; set; }

        [Newtonsoft.Json.JsonProperty("packageName", Required = Newtonsoft.Json.Required.AllowNull)]
        public string PackageName { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerCommand
    {
        [Newtonsoft.Json.JsonProperty("periodId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long PeriodId { get; set; }

        [Newtonsoft.Json.JsonProperty("startDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset StartDate { get; set; }

        [Newtonsoft.Json.JsonProperty("endDate", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset EndDate { get; set; }

        [Newtonsoft.Json.JsonProperty("year", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Year { get; set; }

        [Newtonsoft.Json.JsonProperty("month", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Month { get; set; }

        [Newtonsoft.Json.JsonProperty("entryCountByPart", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EntryCountByPart { get; set; }

        [Newtonsoft.Json.JsonProperty("accountId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountId { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerDivisionRequestBase
    {
        [Newtonsoft.Json.JsonProperty("eLedgerQueueId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid ELedgerQueueId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationBranchId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationBranchId { get; set; }

        [Newtonsoft.Json.JsonProperty("uniqueId", Required = Newtonsoft.Json.Required.AllowNull)]
        public string UniqueId { get; set; }

        [Newtonsoft.Json.JsonProperty("periodCoveredStart", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset PeriodCoveredStart { get; set; }

        [Newtonsoft.Json.JsonProperty("periodCoveredEnd", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset PeriodCoveredEnd { get; set; }

        [Newtonsoft.Json.JsonProperty("lineCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int LineCount { get; set; }

        [Newtonsoft.Json.JsonProperty("entryHeaderCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EntryHeaderCount { get; set; }

        [Newtonsoft.Json.JsonProperty("bookSize", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BookSize { get; set; }

        [Newtonsoft.Json.JsonProperty("bookPackageName", Required = Newtonsoft.Json.Required.AllowNull)]
        public string BookPackageName { get; set; }

        [Newtonsoft.Json.JsonProperty("stampPackageName", Required = Newtonsoft.Json.Required.AllowNull)]
        public string StampPackageName { get; set; }

        [Newtonsoft.Json.JsonProperty("bookUnSignedLocalLocation", Required = Newtonsoft.Json.Required.AllowNull)]
        public string BookUnSignedLocalLocation { get; set; }

        [Newtonsoft.Json.JsonProperty("isEmpty", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool IsEmpty { get; set; }

        [Newtonsoft.Json.JsonProperty("uuid", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid? Uuid { get; set; }

        [Newtonsoft.Json.JsonProperty("taxDetailIncluded", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool TaxDetailIncluded { get; set; }

        [Newtonsoft.Json.JsonProperty("totalDebit", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal TotalDebit { get; set; }

        [Newtonsoft.Json.JsonProperty("totalCredit", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal TotalCredit { get; set; }

        [Newtonsoft.Json.JsonProperty("beginEntryNumberCounter", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BeginEntryNumberCounter { get; set; }

        [Newtonsoft.Json.JsonProperty("endEntryNumberCounter", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EndEntryNumberCounter { get; set; }

        [Newtonsoft.Json.JsonProperty("beginLineNumber", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int BeginLineNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("endLineNumber", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int EndLineNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("year", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Year { get; set; }

        [Newtonsoft.Json.JsonProperty("period", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Period { get; set; }

        [Newtonsoft.Json.JsonProperty("stampUnSignedContent", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public byte[] StampUnSignedContent { get; set; }

        [Newtonsoft.Json.JsonProperty("divisionDetails", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<DivisionDetail> DivisionDetails { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerJournalDivisionsCommand
    {
        [Newtonsoft.Json.JsonProperty("divisions", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<CreateELedgerDivisionRequestBase> Divisions { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerLedgerDivisionsCommand
    {
        [Newtonsoft.Json.JsonProperty("divisions", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<CreateELedgerDivisionRequestBase> Divisions { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;
    using ELedgerQueueSourceType = global::Briravan.ELedger.Desktop.Domain.Enums.ELedgerQueueSourceType;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerQueueCommand
    {
        [Newtonsoft.Json.JsonProperty("accountInformationId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationBranchId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationBranchId { get; set; }

        [Newtonsoft.Json.JsonProperty("eLedgerQueueSourceType", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ELedgerQueueSourceType ELedgerQueueSourceType { get; set; }

        [Newtonsoft.Json.JsonProperty("sourceDefinationId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid? SourceDefinationId { get; set; }

        [Newtonsoft.Json.JsonProperty("year", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Year { get; set; }

        [Newtonsoft.Json.JsonProperty("period", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Period { get; set; }

        [Newtonsoft.Json.JsonProperty("beginEnteredDate", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public System.DateTimeOffset BeginEnteredDate { get; set; }

        [Newtonsoft.Json.JsonProperty("endEnteredDate", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? EndEnteredDate { get; set; }

        [Newtonsoft.Json.JsonProperty("sourceDocumentPath", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SourceDocumentPath { get; set; }

        [Newtonsoft.Json.JsonProperty("sourceData", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public byte[] SourceData { get; set; }

        [Newtonsoft.Json.JsonProperty("splitPeriodCoveredDates", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool SplitPeriodCoveredDates { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateELedgerResponse
    {
        [Newtonsoft.Json.JsonProperty("id", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public long Id { get; set; }

        [Newtonsoft.Json.JsonProperty("code", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Code { get; set; }

        [Newtonsoft.Json.JsonProperty("message", Required = Newtonsoft.Json.Required.AllowNull)]
        public string Message { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class CreateErpDefinationCommand
    {
        [Newtonsoft.Json.JsonProperty("title", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("connectionString", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required]
        public string ConnectionString { get; set; }

        [Newtonsoft.Json.JsonProperty("databaseProvider", Required = Newtonsoft.Json.Required.Always)]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DatabaseProvider DatabaseProvider { get; set; }

        [Newtonsoft.Json.JsonProperty("dateFormat", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DateFormat { get; set; }

        [Newtonsoft.Json.JsonProperty("decimalSeperator", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DecimalSeperator { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class DeleteLedgerCommand
    {
        [Newtonsoft.Json.JsonProperty("accountInformationId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationBranchId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationBranchId { get; set; }

        [Newtonsoft.Json.JsonProperty("year", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Year { get; set; }

        [Newtonsoft.Json.JsonProperty("period", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int Period { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class DivisionDetail
    {
        [Newtonsoft.Json.JsonProperty("mainAccountCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MainAccountCode { get; set; }

        [Newtonsoft.Json.JsonProperty("mainAccountDescription", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MainAccountDescription { get; set; }

        [Newtonsoft.Json.JsonProperty("debitTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal DebitTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("creditTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal CreditTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("debitEntryCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DebitEntryCount { get; set; }

        [Newtonsoft.Json.JsonProperty("creditEntryCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CreditEntryCount { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class DivisionGibRequestBase
    {
        [Newtonsoft.Json.JsonProperty("eLedgerDivisionId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid ELedgerDivisionId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationId { get; set; }

        [Newtonsoft.Json.JsonProperty("accountInformationBranchId", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Guid AccountInformationBranchId { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class Durum
    {
        [Newtonsoft.Json.JsonProperty("durumAciklama", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DurumAciklama { get; set; }

        [Newtonsoft.Json.JsonProperty("durumKodu", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DurumKodu { get; set; }

        [Newtonsoft.Json.JsonProperty("paketKimligi", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string PaketKimligi { get; set; }
    }

}

namespace Briravan.ELedger.CloudAPI
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.7.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class ELedgerDivisionDetailDto
    {
        [Newtonsoft.Json.JsonProperty("mainAccountCode", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MainAccountCode { get; set; }

        [Newtonsoft.Json.JsonProperty("mainAccountDescription", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string MainAccountDescription { get; set; }

        [Newtonsoft.Json.JsonProperty("debitTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal DebitTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("creditTotal", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public decimal CreditTotal { get; set; }

        [Newtonsoft.Json.JsonProperty("debitEntryCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int DebitEntryCount { get; set; }

        [Newtonsoft.Json.JsonProperty("creditEntryCount", Required = Newtonsoft.Json.Required.DisallowNull, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int CreditEntryCount { get; set; }
    }

}
