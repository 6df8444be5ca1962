/*
 * Reports schema and Schematron results separately, each with a flag and an error list.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class ValidationResponse
{
    public bool IsValidSchema;
    public bool IsValidSchematron;
    public List<string> SchemaValidationErrors;
    public List<string> SchematronValidationErrors;
}
