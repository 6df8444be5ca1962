/*
 * Carries rendered HTML bytes, whether the default XSL was used, and any error message.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Models;

public class TransformResponse
{
    public byte[] HtmlContent;
    public bool DefaultXslUsed;
    public string ErrorMessage;
}
