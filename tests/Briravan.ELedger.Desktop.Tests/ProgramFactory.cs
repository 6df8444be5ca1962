using System.Globalization;
using MediatR;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace Briravan.ELedger.Desktop.Tests;

/// <summary>
/// The program as Web/Program.cs builds it, shared by the tests of a class.
/// </summary>
public class ProgramFactory : WebApplicationFactory<Program>
{
    /// <summary>
    /// Sends a request through the program's own MediatR pipeline, in the given culture.
    /// </summary>
    public async Task<T> Send<T>(IRequest<T> request, string culture = "en-US")
    {
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo(culture);
        using var scope = Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<ISender>().Send(request);
    }
}
