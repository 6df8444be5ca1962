/*
 * Turns a CSV column definition into a name-to-index lookup, pairing each of eighteen fixed field
 * names with the column position the definition holds for that field.
 */
using Briravan.ELedger.CloudAPI;


namespace Briravan.ELedger.Desktop.Application.Common.Extensions; 



public static class AccountCsvDefinationDtoExtensions
{
    /// <summary>
    /// Builds a new dictionary on every call, so callers may change it without touching the
    /// definition. Values are copied straight from the definition with no range or duplicate check,
    /// so two names can point at the same column.
    /// </summary>
    public static Dictionary<string, int> GetColumnMapping(this AccountCsvDefinationDto dto)
    {
        return new Dictionary<string, int>
            {
                { "EnteredBy", dto.EnteredByIndex },
                { "EnteredDate", dto.EnteredDateIndex },
                { "EntryNumberCounter", dto.EntryNumberCounterIndex },
                { "EntryNumber", dto.EntryNumberIndex },
                { "EntryComment", dto.EntryCommentIndex },
                { "MainAccountCode", dto.MainAccountCodeIndex },
                { "MainAccountDescription", dto.MainAccountDescriptionIndex },
                { "SubAccountCode", dto.SubAccountCodeIndex },
                { "SubAccountDescription", dto.SubAccountDescriptionIndex },
                { "Amount", dto.AmountIndex },
                { "DebitCreditType", dto.DebitCreditTypeIndex },
                { "DocumentType", dto.DocumentTypeIndex },
                { "DocumentTypeDescription", dto.DocumentTypeDescriptionIndex },
                { "DocumentNumber", dto.DocumentNumberIndex },
                { "DocumentDate", dto.DocumentDateIndex },
                { "PaymentMethod", dto.PaymentMethodIndex },
                { "DetailComment", dto.DetailCommentIndex },
                { "PartyIdentification", dto.PartyIdentificationIndex }
        };
    }
}
