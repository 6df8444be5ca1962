/*
 * Defines the FluentValidation validator for the journal stamp command; its constructor registers
 * no rules.
 */
using FluentValidation;

namespace Briravan.ELedger.Desktop.Application.ELedgers.Commands.CreateJournalStamp;

public class CreateJournalStampCommandValidator : AbstractValidator<CreateJournalStampCommand>
{
    public CreateJournalStampCommandValidator()
    {
    }
}
