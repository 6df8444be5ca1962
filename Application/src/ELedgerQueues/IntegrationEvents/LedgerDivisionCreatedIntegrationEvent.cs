/*
 * Message carrying the divisions created for a ledger, together with the account, branch and
 * access token they belong to.
 */
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;

namespace Briravan.ELedger.Desktop.Application.ELedgerQueues.IntegrationEvents;

public class LedgerDivisionCreatedIntegrationEvent:IIntegrationEvent
{
    public List<CreateDivisionResponse> Divisions { get; set; }
    public Guid AccountInformationId { get; set; }
    public Guid AccountInformationBranchId { get; set; }
    public string AccessToken { get; set; }
}
