using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Bravarel.Client.Controllers;
using Bravarel.Client.Factories;
using Bravarel.Client.Profiler.Controllers;
using Bravarel.Client.Registration;
using System;
using System.Net.Http;

namespace Bravarel.Client.Profiler.Extensions
{
    public static class DependencyInjectionExtensions
    {
        /// <summary>
        ///     Adds the services required for the client lib to be injected via .NET's inversion of control mechanism
        /// </summary>
        /// <param name="services">The services.</param>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">
        ///     configuration
        ///     or
        ///     Configuration cannot be null.
        /// </exception>
        /// <exception cref="System.InvalidOperationException">
        ///     PerformanceClientOptions cannot be null.
        ///     or
        ///     UrlFactory cannot be null.
        /// </exception>
        public static IServiceCollection AddPerformanceClient(this IServiceCollection services, IConfiguration configuration)
        {
            // This check fails fast, before any service is registered.
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration), "Configuration cannot be null.");
            }

            // Options are bound from the "Performance:Client" section. A missing section yields
            // null, which is rejected below.
            PerformanceClientOptions? performanceClientOptions = configuration.GetSection(PerformanceClientOptions.SectionName).Get<PerformanceClientOptions>();

            if(performanceClientOptions == null)
            {
                throw new InvalidOperationException("PerformanceClientOptions cannot be null.");
            }

            // The factory is built once from these options and shared by everything registered
            // here.
            UrlFactory? urlFactory = new UrlFactory(performanceClientOptions);
            if(urlFactory == null)
            {
                throw new InvalidOperationException("UrlFactory cannot be null.");
            }

            // focal point  ( all these resources owe their existence to this singleton being provided )
            services.AddSingleton(performanceClientOptions);

            // somewhat integral, as it provides a single consistent mechanism for attaining a url
            services.AddSingleton(urlFactory);
 
            // Forcing this json snapshot object into the DI container, and exposing as an
            // indexer type IoC resource
            JsonSerializerSettings clientJsonSerializerSettings =
                new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

            // Settings are looked up by key. Only "BravarelSerializerSettings" resolves; any other
            // key throws ArgumentException. The same instance is returned every time, so a change
            // made through it affects all callers.
            services.AddSingleton<Func<string, JsonSerializerSettings>>(sp => key => key switch
            {
                ApiController.SerializerSettingsKey => clientJsonSerializerSettings,
                _ => throw new ArgumentException($"Unknown key: {key}", nameof(key))
            });

            // The named client "SPEClient" takes its base address from the URL factory. The
            // callback runs each time the factory creates this client, so the warning is logged on
            // every creation.
            services.AddHttpClient(ApiController.HttpClientName, (serviceProvider, client) =>
            {
                // Logging may not be registered; the null-conditional call then skips logging.
                var logger = serviceProvider.GetService<ILogger<ProfilerClient>>();
                logger?.LogWarning($"Found API Client environment {performanceClientOptions.Environment} with url {urlFactory?.GetUrl()}");
                // The Uri constructor throws if GetUrl returns null or a relative string.
                client.BaseAddress = new Uri(urlFactory?.GetUrl()!);
            });
            // The controllers are singletons, so each is shared across all callers for the
            // provider's lifetime.
            services.AddSingleton<LoginController>();
            services.AddSingleton<ProfilerController>();
            
            services.Configure<JsonSerializerSettings>(ApiController.SerializerSettingsKey, options =>
            {
                options.ContractResolver = new CamelCasePropertyNamesContractResolver();
                options.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            });
            
            // Register a single instance of our "Client" that can be used for DI
            // internally by our client controller classes
            services.AddSingleton<ProfilerClient>();
            // Returns the collection so registrations can be chained.
            return services;
        }
    }
}
