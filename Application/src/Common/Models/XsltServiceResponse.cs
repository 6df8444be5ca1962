/*
 * Pairs a result of any type with an error message string.
 */
namespace Briravan.ELedger.Desktop.Application.Common.Models
{
    public class XsltServiceResponse<T>
    {
        public string ErrorMessage;
        public T Result;
    }
}
