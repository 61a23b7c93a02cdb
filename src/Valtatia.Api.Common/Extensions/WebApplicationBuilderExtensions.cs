/*
 * Startup helpers for a WebApplicationBuilder that set configuration sources, register MVC
 * controllers with JSON settings, and wire up Serilog, each branching on the hosting environment.
 * Development reads user secrets and Production adds appsettings.json. Controllers always get
 * DateTimeUtcConverter, with camelCase names except under unit testing. Production logging
 * resolves ILoggingLevelSwitchService from the container and reads sink settings from the
 * LoggingOptions configuration section.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Valtatia.Api.Common.Converters;
using Valtatia.Api.Common.DataTypes;
using Valtatia.Api.Common.Logging;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.ApplicationInsights.TelemetryConverters;

namespace Valtatia.Api.Common.Extensions;

public static class WebApplicationBuilderExtensions
{
    /// <summary>
    /// T's assembly secrets are added after the explicit id, so on duplicate keys T's values win.
    /// </summary>
    public static void SetConfigSource<T>(this WebApplicationBuilder builder, string userSecretsId) where T : class
    {
        if (builder.Environment.IsDevelopment())
        {
            if (string.IsNullOrWhiteSpace(userSecretsId))
            {
                // A blank id is rejected only in Development; other environments ignore the
                // argument.
                throw new ArgumentNullException(nameof(userSecretsId));
            }

            builder.Configuration
                .AddUserSecrets(userSecretsId)
                .AddUserSecrets<T>();
        }
        else if (builder.Environment.IsProduction())
        {
            builder.Configuration.AddJsonFile("appsettings.json");
        }
    }

    public static void AddControllers(this WebApplicationBuilder builder)
    {
        if (builder.Environment.IsUnitTesting())
        {
            // Suppressing implicit [Required] stops non-nullable reference properties from failing
            // model validation when they are absent.
            builder.Services.AddControllers(options => { options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true; })
                .AddJsonOptions(opts =>
                {
                    // A null policy keeps C# names as written: CreatedOn stays CreatedOn instead
                    // of becoming createdOn.
                    opts.JsonSerializerOptions.PropertyNamingPolicy = null;
                    opts.JsonSerializerOptions.Converters.Add(new DateTimeUtcConverter());
                });
        }
        else
        {
            builder.Services.AddControllers(options => { options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true; })
                .AddJsonOptions(opts =>
                {
                    opts.JsonSerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.CamelCase;
                    opts.JsonSerializerOptions.Converters.Add(new DateTimeUtcConverter());
                });
        }
    }

    /// <summary>
    /// The default enables only the file sink; environments other than Production and Development
    /// get no Serilog setup.
    /// </summary>
    public static void AddLogging(this WebApplicationBuilder builder, Assembly assembly, EnabledLoggingTypes enabledLoggingTypes = EnabledLoggingTypes.File)
    {
        var assemblyName = assembly.GetName();

        // Name and version feed the enrichment properties below, so startup fails here without
        // them.
        if (assemblyName.Name == null)
        {
            throw new Exception("Assembly name not found!");
        }

        if (assemblyName.Version == null)
        {
            throw new Exception("Assembly version not found!");
        }

        if (builder.Environment.IsProduction())
        {
            builder.Services.AddSerilog();

            // Missing settings or an unregistered ILoggingLevelSwitchService throw when this
            // callback runs, not at this call.
            builder.Host.UseSerilog((context, services, loggerConfiguration) =>
            {
                // Flags are tested separately, so ApplicationInsights | File configures both
                // sinks; the switch and enrichers are simply set twice.
                if (enabledLoggingTypes.HasFlag(EnabledLoggingTypes.ApplicationInsights))
                {
                    var connectionString = builder.Configuration["LoggingOptions:AppInsightsConnectionString"];

                    if (string.IsNullOrWhiteSpace(connectionString))
                    {
                        throw new Exception("Application Insights Connection string not found!");
                    }

                    var loggingLevelSwitchService = services.GetRequiredService<ILoggingLevelSwitchService>();

                    loggerConfiguration
                        .MinimumLevel.ControlledBy(loggingLevelSwitchService.CurrentLoggingLevel)
                        .Enrich.WithProperty("Version", $"{assemblyName.Version.Major}.{assemblyName.Version.Minor}")
                        .Enrich.WithProperty("ApplicationName", assemblyName.Name)
                        .WriteTo.ApplicationInsights(connectionString, TelemetryConverter.Traces);
                }

                if (enabledLoggingTypes.HasFlag(EnabledLoggingTypes.File))
                {
                    var filePath = builder.Configuration["LoggingOptions:LogFilePath"];

                    if (string.IsNullOrWhiteSpace(filePath))
                    {
                        throw new Exception("Log File Path not found!");
                    }

                    var loggingLevelSwitchService = services.GetRequiredService<ILoggingLevelSwitchService>();

                    // Files roll at 100,000,000 bytes and only 10 are retained, capping disk use
                    // near 1 GB.
                    loggerConfiguration
                        .MinimumLevel.ControlledBy(loggingLevelSwitchService.CurrentLoggingLevel)
                        .Enrich.WithProperty("Version", $"{assemblyName.Version.Major}.{assemblyName.Version.Minor}")
                        .Enrich.WithProperty("ApplicationName", assemblyName.Name)
                        .WriteTo.File(filePath,
                            fileSizeLimitBytes: 100_000_000,
                            rollOnFileSizeLimit: true,
                            retainedFileCountLimit: 10);
                }
            });
        }
        else if (builder.Environment.IsDevelopment())
        {
            // Development ignores enabledLoggingTypes and writes only to debug output, without a
            // level switch or enrichers.
            builder.Services.AddSerilog();

            builder.Host.UseSerilog((context, services, loggerConfiguration) =>
                loggerConfiguration.WriteTo.Debug());
        }
    }
}
