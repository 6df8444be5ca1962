/*
 * Registers the infrastructure layer's services in one call, AddInfrastructureServices, which also
 * pulls in localization and XSLT setup. It wires EF save interceptors, bearer-token
 * authentication, caching, client database factories, XML serialization, CSV handling and an
 * in-memory MassTransit bus with its queue consumers. Localization picks each request's culture
 * from the Accept-Language header. XSLT setup reads XSD files from the application's base
 * directory while services are being registered, so those files must be present at startup.
 */
using FirebirdSql.Data.FirebirdClient;
using MassTransit;
using Microsoft.AspNetCore.Authentication.BearerToken;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Localization;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Briravan.ELedger.Desktop.Application.Common.Interfaces;
using Briravan.ELedger.Desktop.Application.ELedgerQueues.Consumers;
using Briravan.ELedger.Desktop.Infrastructure.Data;
using Briravan.ELedger.Desktop.Infrastructure.Data.Interceptors;
using Briravan.ELedger.Desktop.Infrastructure.Localizer;
using Briravan.ELedger.Desktop.Infrastructure.Services;
using Briravan.ELedger.Desktop.Infrastructure.Services.DataAccess;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Microsoft.Extensions.DependencyInjection;

public static class DependencyInjection
{
    public static IServiceCollection AddInfrastructureServices(this IServiceCollection services, IConfiguration configuration)
    {
        // Both interceptors share one service type, so resolving
        // IEnumerable<ISaveChangesInterceptor> yields both in the order they are registered here.
        services.AddScoped<ISaveChangesInterceptor, AuditableEntityInterceptor>();
        services.AddScoped<ISaveChangesInterceptor, DispatchDomainEventsInterceptor>();

        services
            .AddAuthentication()
            .AddBearerToken(IdentityConstants.BearerScheme);

        services.AddAuthorizationBuilder();

        // Registers the real system clock as the shared TimeProvider instance.
        services.AddSingleton(TimeProvider.System);

        services.AddSingleton<ICsvOperation, CsvOperation>();


        // Supplies the in-process IDistributedCache implementation that the cache service can
        // build on.
        services.AddDistributedMemoryCache();

        // TryAdd keeps any ICacheService registered earlier instead of replacing it.
        services.TryAddSingleton<ICacheService, CacheService>();

        services.AddTransient<IClientDatabaseFactory, ClientDatabaseFactory>();

        services.AddTransient<IClientDatabaseServiceFactory, ClientDatabaseServiceFactory>();

        services.AddSingleton<XmlManager>();

        services.AddSingleton<IGibDocumentSerializer, GibDocumentSerializer>();

        AddXsltServices(services);

        services.AddMassTransitHostedService();

        // Each consumer added here gets its own receive endpoint once ConfigureEndpoints runs
        // below.
        services.AddMassTransit(x =>
        {
            x.AddConsumer<ELedgerQueueConsumer>();
            x.AddConsumer<JournalCreateConsumer>();
            x.AddConsumer<LedgerCreateConsumer>();
            x.AddConsumer<JournalUnSignedContentSendToCloudConsumer>();
            x.AddConsumer<LedgerUnSignedContentSendToCloudConsumer>();


            // The in-memory transport keeps all messages inside this process, so queued work is
            // not kept across restarts.
            x.UsingInMemory((context, cfg) =>
            {
                cfg.ConfigureEndpoints(context);
            });
        });

        services.AddTransient<IIntegrationEventPublisher, IntegrationEventPublisher>();

        services.AddJsonLocalization();


        return services;
    }

    /// <summary>
    /// Sets up JSON-backed string localization and request cultures limited to en-US and tr-TR.
    /// </summary>
    public static IServiceCollection AddJsonLocalization(this IServiceCollection services)
    {
        services.AddLocalization();
        services.Configure<RequestLocalizationOptions>(options =>
        {
            var supportedCultures = new List<CultureInfo>
            {
                new ("en-US"),
                new ("tr-TR"),
            };

            options.DefaultRequestCulture = new RequestCulture("en-US", "en-US");
            options.SupportedCultures = supportedCultures;
            options.SupportedUICultures = supportedCultures;
            // Inserted at index 0 so this header-based provider runs before the default culture
            // providers.
            options.RequestCultureProviders
                .Insert(0, new CustomRequestCultureProvider(context =>
                {
                    // Example: "en-US,en;q=0.9" contains "en-US" and its first entry "en-US"
                    // becomes the culture; an empty or "fr-FR" header matches nothing and falls
                    // back to "tr-TR".
                    var userLangs = context.Request.Headers["Accept-Language"].ToString();
                    // The match is a substring check against the raw header text, not a parse of
                    // its entries.
                    if (!supportedCultures.Any(x => userLangs.Contains(x.Name)))
                        userLangs = "tr-TR";

                    // Only the text before the first comma is used, taken as-is for both culture
                    // and UI culture.
                    var firstLang = userLangs.Split(',').FirstOrDefault();
                    var defaultLang = string.IsNullOrEmpty(firstLang) ? "tr-TR" : firstLang;

                    return Task.FromResult(new ProviderCultureResult(defaultLang, defaultLang));
                }));
        });

        services.AddSingleton<IStringLocalizerFactory, JsonStringLocalizerFactory>();
        services.AddTransient<ILocalizer, Briravan.ELedger.Desktop.Infrastructure.Services.Localizer>();

        return services;
    }

    /// <summary>
    /// Builds two compiled schema validators for e-ledger XML from files under the base directory
    /// and registers the Saxon XSLT service with them.
    /// </summary>
    public static void AddXsltServices(this IServiceCollection services)
    {
        string relativePath = AppDomain.CurrentDomain.BaseDirectory;

        const string envVariableName = "SAXON_LICENSE_DIR";
        // Points the process-wide environment variable at the bundled license folder before any
        // SaxonXsltService is created.
        Environment.SetEnvironmentVariable(envVariableName, Path.Combine(relativePath, "Assets/license"));

        string xsdDirectory = Path.Combine(relativePath, @"Assets/ebook/xsd");

        // Schemas imported by both ledger variants, loaded once and added to each validator below;
        // a missing or invalid file throws here at startup.
        var sharedSchemas = new XmlSchemaSet();
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/bus/gl-bus-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/cor/gl-cor-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/gen/gl-gen-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/muc/gl-muc-2006-10-25.xsd"));

        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/plt/case-c-b/gl-bus-content-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/plt/case-c-b/gl-cor-content-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/plt/case-c-b/gl-muc-content-2006-10-25.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"2006-10-25/plt/case-c-b/gl-plt-2006-10-25.xsd"));

        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"edefter_ek.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"XAdES.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"XAdESv141.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"xbrl-instance-2003-12-31.xsd"));

        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"xbrl-linkbase-2003-12-31.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"xl-2003-12-31.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"xlink-2003-12-31.xsd"));
        sharedSchemas.Add(null, Path.Combine(xsdDirectory, @"xmldsig-core-schema.xsd"));

        var eDefterSchemaValidator = new XmlReaderSettings();
        eDefterSchemaValidator.Schemas.Add(null, Path.Combine(xsdDirectory, @"edefter.xsd"));
        eDefterSchemaValidator.Schemas.Add(sharedSchemas);
        // Compiling now resolves the references between the root schema and the shared set before
        // any document is validated.
        eDefterSchemaValidator.Schemas.Compile();

        var eDefterWithDsSchemaValidator = new XmlReaderSettings();
        eDefterWithDsSchemaValidator.Schemas.Add(null, Path.Combine(xsdDirectory, @"edefter_with_ds.xsd"));
        eDefterWithDsSchemaValidator.Schemas.Add(sharedSchemas);
        eDefterWithDsSchemaValidator.Schemas.Compile();

        // The two validator settings are built once and captured, so every scoped SaxonXsltService
        // receives the same instances.
        services.AddScoped<IXsltService, SaxonXsltService>(sp => new SaxonXsltService(eDefterSchemaValidator, eDefterWithDsSchemaValidator, sp.GetRequiredService<ILogger<SaxonXsltService>>()));
    }
}
