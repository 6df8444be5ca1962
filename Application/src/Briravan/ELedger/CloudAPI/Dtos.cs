namespace Briravan.ELedger.CloudAPI;

// Bodies the cloud service returns or takes beside the generated ones in
// ELedgerCloudAPIContracts.g.cs; the client writes and reads them in camelCase with enums as
// strings (ELedgerCloudAPIClient.JsonSettings).

public class AccountInformationDto
{
    public Guid Id { get; set; }
    public string PartyIdentification { get; set; }
    public ICollection<AccountInformationBranchDto> Branches { get; set; }
}

public class AccountInformationBranchDto
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Code { get; set; }
    public bool IsCentralBranch { get; set; }
    public DateTimeOffset? FiscalYearStart { get; set; }
    public DateTimeOffset? FiscalYearEnd { get; set; }
    public string Telephone { get; set; }
    public string Telefax { get; set; }
    public string ElectronicMail { get; set; }
    public string WebsiteUri { get; set; }
    public string CityName { get; set; }
    public string StreetName { get; set; }
    public string BuildingNumber { get; set; }
    public string PostalZone { get; set; }
}

public class AccountDto
{
    public string PartyIdentification { get; set; }
    public string FullName { get; set; }
    public string CreatorName { get; set; }
    public string NaceCode { get; set; }
    public bool TaxDetailIncluded { get; set; }
    public bool OnlyBackup { get; set; }
}

public class AccountAccountantDto
{
    public string Title { get; set; }
    public string FullName { get; set; }
    public string ContractNumber { get; set; }
    public string Telephone { get; set; }
    public string Telefax { get; set; }
    public string ElectronicMail { get; set; }
    public string CityName { get; set; }
    public string StreetName { get; set; }
    public string BuildingNumber { get; set; }
    public string PostalZone { get; set; }
}

/// <summary>A stored CSV/Excel definition: the create command's fields as the service keeps them.</summary>
public class AccountCsvDefinationDto : CreateCsvDefinationCommand
{
}

/// <summary>A stored ERP definition, with the query script run on the client database.</summary>
public class AccountErpDefinationDto : CreateErpDefinationCommand
{
    public string QueryScript { get; set; }
}

/// <summary>Client database engines; member names match DatabaseProviderType.</summary>
public enum DatabaseProvider
{
    MSSQL,
    FIREBIRD
}

/// <summary>The last line number and unique id number already stored for a book.</summary>
public class ELedgerSequenceDto
{
    public int LastLineNumber { get; set; }
    public int LastUniqueId { get; set; }
}

/// <summary>A journal or ledger of one branch and month, with its divisions.</summary>
public class ELedgerDto
{
    public Guid Id { get; set; }
    public string ReportDocumentPackageName { get; set; }
    public string ReportDocumentUniqueId { get; set; }
    public AccountInformationBranchDto AccountInformationBranch { get; set; }
    public ICollection<ELedgerDivisionDto> Divisions { get; set; }
}

public class ELedgerDivisionDto
{
    public Guid Id { get; set; }
    public DateTimeOffset PeriodCoveredStart { get; set; }
    public DateTimeOffset PeriodCoveredEnd { get; set; }
    public ELedgerDivisionStatus ELedgerDivisionStatus { get; set; }
    public bool TaxDetailIncluded { get; set; }
    public int BookSize { get; set; }
    public string StampPackageName { get; set; }
    public string SignatureValue { get; set; }
    public ICollection<ELedgerDivisionDetailDto> DivisionDetails { get; set; }
}

public enum ELedgerDivisionStatus
{
    WaitingToBeSigned,
    Signed,
    StampCreatedAndWaitingToBeSign
}

public class SetQueueStatusCommand
{
    public Guid Id { get; set; }
    public ELedgerQueueStatus ELedgerQueueStatus { get; set; }
    public int BeginEntryNumberCounter { get; set; }
    public int EndEntryNumberCounter { get; set; }
    public string BusinessLogicError { get; set; }
    public string ExceptionMessage { get; set; }
    public string ErrorRowFromDateReadError { get; set; }
    public int ErrorRowNumberFromDateReadError { get; set; }
}

public enum ELedgerQueueStatus
{
    QueueProcessSuccededAndLedgerIsBeingCreated,
    BusinessLogicError,
    DataReadError,
    Exception
}

public class SetQueueJournalStatusCommand
{
    public Guid Id { get; set; }
    public QueueStatus QueueStatus { get; set; }
    public string SchemaError { get; set; }
    public string SchematronError { get; set; }
    public string ExceptionMessage { get; set; }
}

public class SetQueueLedgerStatusCommand : SetQueueJournalStatusCommand
{
}

public enum QueueStatus
{
    SchError,
    Error
}

/// <summary>The body of a file download.</summary>
public class FileResponse
{
    public FileResponse(Stream stream) => Stream = stream;

    public Stream Stream { get; }
}

public class CreateBackupQueueCommand
{
    public byte[] Content { get; set; }
    public ICollection<ErrorFile> DefaultErrorFiles { get; set; }
}

public class ErrorFile
{
    public string FileName { get; set; }
    public string Message { get; set; }
}

/// <summary>A division's zipped content.</summary>
public class UploadJournalUnSignedContentCommand : DivisionGibRequestBase
{
    public byte[] Content { get; set; }
}

public class UploadLedgerUnSignedContentCommand : UploadJournalUnSignedContentCommand
{
}

/// <summary>A division's new status with its zipped stamp and the stamp's uuid.</summary>
public class UploadJournalDivisionStatusCommand : UploadJournalUnSignedContentCommand
{
    public ELedgerDivisionStatus ELedgerDivisionStatus { get; set; }
    public Guid Uuid { get; set; }
}

public class UploadLedgerDivisionStatusCommand : UploadJournalDivisionStatusCommand
{
}

/// <summary>The zipped unsigned report (defter raporu) of a journal.</summary>
public class UploadReportContent
{
    public Guid AccountInformationId { get; set; }
    public Guid AccountInformationBranchId { get; set; }
    public Guid ELedgerJournalId { get; set; }
    public byte[] Content { get; set; }
}
