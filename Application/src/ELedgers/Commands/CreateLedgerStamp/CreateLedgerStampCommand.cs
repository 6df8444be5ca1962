/*
 * Declares the MediatR request for creating a ledger stamp, which adds no members to its base
 * stamp request, and a FluentValidation validator for that request that defines no rules.
 */
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using MediatR;
using FluentValidation;
using Briravan.ELedger.Desktop.Application.Common.Exceptions;
using Briravan.ELedger.CloudAPI;
using Briravan.ELedger.Desktop.Application.ELedgers.Commands.Base;
using Briravan.ELedger.Desktop.Application.Common.Extensions;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateLedgerStamp;
public record CreateLedgerStampCommand : CreateStampRequestBase, IRequest
{
}
public class CreateLedgerStampCommandValidator : AbstractValidator<CreateLedgerStampCommand>
{
    public CreateLedgerStampCommandValidator()
    {
    }
}
