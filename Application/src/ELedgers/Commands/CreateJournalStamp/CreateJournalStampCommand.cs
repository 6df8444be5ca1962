/*
 * Declares a MediatR request for creating a journal stamp, carrying the shared stamp request
 * fields.
 */
using Briravan.ELedger.Desktop.Application.ELedgers.Commands.Base;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateJournalStamp;

public record CreateJournalStampCommand : CreateStampRequestBase, MediatR.IRequest;
