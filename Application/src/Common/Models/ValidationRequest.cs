/*
 * Carries raw source bytes together with the schema and Schematron validation types to apply.
 */
using Briravan.ELedger.Desktop.Application.Constants;

namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class ValidationRequest
{
    public SchemaValidationType SchemaValidationType;
    public SchematronValidationType SchematronValidationType;
    public byte[] Source;
}
