using Briravan.ELedger.Desktop.Application.Common.Models;

namespace Briravan.ELedger.Desktop.Application.Common.Interfaces;

/// <summary>
/// Schema and schematron validation of e-ledger documents, and XSLT rendering.
/// </summary>
public interface IXsltService
{
    Task<XsltServiceResponse<ValidationResponse>> ValidateAsync(ValidationRequest validationRequest);

    Task<XsltServiceResponse<TransformResponse>> TransformAsync(TransformRequest transformRequest);

    XsltServiceResponse<ValidationResponse> Validate(ValidationRequest validationRequest);

    XsltServiceResponse<TransformResponse> Transform(TransformRequest transformRequest);
}
