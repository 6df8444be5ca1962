namespace Briravan.ELedger.CloudAPI.Interfaces;

/// <summary>The calls the program makes on the company's cloud service; ELedgerCloudAPIClient makes them over HTTP.</summary>
public interface IELedgerCloudAPIClient
{
    Task<ICollection<AccountInformationDto>> GetAccountInformationsAsync(CancellationToken cancellationToken = default);
    Task<AccountDto> GetSessionAccountAsync(CancellationToken cancellationToken = default);
    Task<ICollection<AccountAccountantDto>> GetAccountantsAsync(CancellationToken cancellationToken = default);
    Task<AccountCsvDefinationDto> GetCsvByIdAsync(Guid id, CancellationToken cancellationToken = default);
    Task<AccountErpDefinationDto> GetErpByIdAsync(Guid id, CancellationToken cancellationToken = default);
    Task UpdateELedgerQueueStatusAsync(Guid id, SetQueueStatusCommand body, CancellationToken cancellationToken = default);
    Task SetQueueJournalStatusAsync(Guid id, SetQueueJournalStatusCommand body, CancellationToken cancellationToken = default);
    Task SetQueueLedgerStatusAsync(Guid id, SetQueueLedgerStatusCommand body, CancellationToken cancellationToken = default);
    Task<FileResponse> GetELedgerQueueSourceContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default);
    Task<ICollection<ELedgerDto>> GetELedgerJournalsAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default);
    Task<ELedgerSequenceDto> GetELedgerJournalSequenceAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default);
    Task<ICollection<CreateDivisionResponse>> PostJournalDivisionsAsync(CreateELedgerJournalDivisionsCommand body, CancellationToken cancellationToken = default);
    Task UploadJournalUnSignedBookAsync(UploadJournalUnSignedContentCommand body, CancellationToken cancellationToken = default);
    Task UpdateJournalStatusAsync(UploadJournalDivisionStatusCommand body, CancellationToken cancellationToken = default);
    Task<FileResponse> GetJournalStampContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default);
    Task UploadUnSignedJournalReportDocumentAsync(UploadReportContent body, CancellationToken cancellationToken = default);
    Task<ICollection<ELedgerDto>> GetELedgerLedgersAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default);
    Task<ELedgerSequenceDto> GetELedgerLedgerSequenceAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default);
    Task<ICollection<CreateDivisionResponse>> PostLedgerDivisionsAsync(CreateELedgerLedgerDivisionsCommand body, CancellationToken cancellationToken = default);
    Task UploadLedgerUnSignedBookAsync(UploadLedgerUnSignedContentCommand body, CancellationToken cancellationToken = default);
    Task UpdateLedgerStatusAsync(UploadLedgerDivisionStatusCommand body, CancellationToken cancellationToken = default);
    Task<FileResponse> GetLedgerStampContentAsync(Guid accountInformationId, Guid accountInformationBranchId, Guid id, bool zip, CancellationToken cancellationToken = default);
    Task<FileResponse> GetAllFilesSelectedPeriodAsync(Guid accountInformationId, Guid accountInformationBranchId, int year, int period, CancellationToken cancellationToken = default);
    Task PostBackupAsync(CreateBackupQueueCommand body, CancellationToken cancellationToken = default);
}
