using System.Reflection;
using FluentValidation;
using Briravan.ELedger.Desktop.Application.Common.Behaviours;

namespace Microsoft.Extensions.DependencyInjection;

public static class ApplicationDependencyInjection
{
    /// <summary>
    /// Registers this assembly's MediatR handlers and FluentValidation validators, with
    /// LoggingBehaviour running before every request.
    /// </summary>
    public static IServiceCollection AddApplicationServices(this IServiceCollection services)
    {
        services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly());

        services.AddMediatR(cfg =>
        {
            cfg.RegisterServicesFromAssembly(Assembly.GetExecutingAssembly());
            cfg.AddOpenRequestPreProcessor(typeof(LoggingBehaviour<>));
        });

        return services;
    }
}
