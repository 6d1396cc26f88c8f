/*
 * Registers the profiler with dependency injection. AddProfilerJson adds an optional Profiler.json
 * that reloads on change. AddProfiler first forces both event sources into existence, then binds
 * three "Performance:" sections, throwing InvalidOperationException for any that is missing. Each
 * bound object and each service is registered as a singleton.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Bravarel.Client.Profiler.Extensions;
using Bravarel.Data.Configuration;
using Bravarel.Profiler.EventSources;
using Bravarel.Profiler.Model.Configuration;
using Bravarel.Profiler.Service;
using Bravarel.Profiler.Service.Interfaces;
using Environment = System.Environment;

namespace Bravarel.Profiler.Extensions
{
    /// <summary>
    /// Provides extension methods for Microsoft <see cref="IConfiguration"/>.
    /// </summary>
    public static class IConfigurationBuilderExtensions
    {
        /// <summary>
        /// Adds the 'Profiler.json' configuration file.
        /// </summary>
        /// <param name="configurationBuilder">A <see cref="IConfigurationBuilder"/>.</param>
        /// <returns>A <see cref="IConfigurationBuilder"/>.</returns>
        public static IConfigurationBuilder AddProfilerJson(this IConfigurationBuilder configurationBuilder)
            => configurationBuilder.AddJsonFile("Profiler.json", reloadOnChange: true, optional: true);

        /// <summary>
        /// Add Bravarel profiler functionality.
        /// </summary>
        /// <param name="services">A <see cref="IServiceCollection"/>.</param>
        /// <param name="configuration">A <see cref="IConfiguration"/>.</param>
        /// <returns>A <see cref="IServiceCollection"/>.</returns>
        public static IServiceCollection AddProfiler(this IServiceCollection services, IConfiguration configuration)
        {
            // Reading Log runs the static initializers that construct each event source; the TCP
            // source's constructor starts its one-second polling timer. This happens before the
            // null check, so it runs even when the method then throws.
            _ = BravarelProfilerEventSource.Log;
            _ = BravarelTcpEventSource.Log;

            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration), "Configuration cannot be null.");
            }

            // Get returns null when the section is absent, which the following check turns into an
            // exception instead of registering a null singleton.
            var commonProviders = configuration
                .GetSection("Performance:CommonTraceProviders")
                .Get<CommonTraceProviders>();
            if (commonProviders == null)
            {
                throw new InvalidOperationException("CommonTraceProviders configuration is missing.");
            }

            services.AddSingleton(commonProviders);

            var eventSourceActionMapping = configuration
                .GetSection("Performance:EventSourceActions")
                .Get<EventActionMapping>();
            if (eventSourceActionMapping == null)
            {
                throw new InvalidOperationException("EventSourceActions configuration is missing.");
            }

            services.AddSingleton(eventSourceActionMapping);

            var bootstrapConfig = configuration
                       .GetSection("Performance:Profiler")
                       .Get<BootstrapConfiguration>();
            if (bootstrapConfig == null)
            {
                throw new InvalidOperationException("BootstrapConfiguration configuration is missing.");
            }

            services.AddSingleton(bootstrapConfig);
            services.AddSingleton<DumpService>();
            // This is a separate registration from the concrete one above, so resolving
            // IExecutableDependencyVerifier gives a different DumpService instance than resolving
            // DumpService directly.
            services.AddSingleton<IExecutableDependencyVerifier, DumpService>();
            services.AddSingleton<TraceService>();
            // With both verifier registrations, resolving
            // IEnumerable<IExecutableDependencyVerifier> yields one DumpService and one
            // TraceService, in registration order.
            services.AddSingleton<IExecutableDependencyVerifier, TraceService>();
            services.AddSingleton<VerificationService>();
            services.AddSingleton<Profiler>();
            services.AddPerformanceClient(configuration);

            return services;
        }
    }
}
