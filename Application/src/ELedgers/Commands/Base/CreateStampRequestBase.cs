/*
 * Holds the division, account and branch identifiers, the year and period, and the access token
 * that a stamp creation request carries.
 */
using MediatR;
using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.Base;

public record CreateStampRequestBase
{
    public Guid ELedgerDivisionId { get; set; }
    public Guid AccountInformationId { get; set; }
    public Guid AccountInformationBranchId { get; set; }
    public int Year { get; set; }
    public int Period { get; set; }
    public string AccessToken { get; set; }
}
