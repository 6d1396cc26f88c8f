/*
 * Registers the performance client in a service collection: configuration, options, URL factory,
 * shared JSON settings, the HTTP client used by the controllers, the controllers and the
 * ApiClient, all as singletons. The public entry point builds default options from configuration
 * and delegates to the internal overload, which tests call directly with their own options and an
 * HttpClient. When a test client is given, a factory that always returns it replaces the named
 * client whose base address comes from the URL factory.
 */
using System;
using System.Net.Http;
using Bravarel.Client.Extensions;
using Bravarel.Client.Factories;
using Bravarel.Client.Registration;
using Bravarel.Client.Web.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Bravarel.Client.Web.Extensions;

public static class DependencyInjectionExtensions
{
    public static IServiceCollection AddPerformanceClient(this IServiceCollection services, IConfiguration configuration)
    {
        var options = PerformanceClientOptions.CreateDefault(configuration);
        // Passes no test client, so the named HttpClient registration below is used.
        return AddPerformanceClient(services, configuration, options);
    }

    internal static IServiceCollection AddPerformanceClient(this IServiceCollection services, IConfiguration configuration, PerformanceClientOptions options, HttpClient testHttpClient = null)
    {
        // A null configuration is skipped and not registered.
        if (configuration != null)
        {
            try
            {
                services.AddSingleton<IConfiguration>(_ => configuration);
            }
            catch (Exception)
            {
            }
        }

        services.AddSingleton(_ => options);

        // Built from the registered options singleton, so the service URL follows whatever options
        // were passed into this method.
        services.AddSingleton(sp => new UrlFactory(sp.GetRequiredService<PerformanceClientOptions>()));

        var clientJsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new GroupingConverter() },
        };

        // Every name passed to this delegate gets the same settings instance: camelCase property
        // names, reference loops ignored instead of throwing, and groupings read from key and
        // elements.
        services.AddSingleton<Func<string, JsonSerializerSettings>>(_ => _ => clientJsonSerializerSettings);

        if (testHttpClient == null)
        {
            // The configure callback runs whenever the factory creates a client with this name. At
            // that point it resolves the URL factory and options from the container and sets
            // BaseAddress from GetUrl, so each such client is rooted at the configured service
            // URL.
            services.AddHttpClient(Bravarel.Client.Controllers.ApiController.HttpClientName, (serviceProvider, client) =>
            {
                var urlFactory = serviceProvider.GetRequiredService<UrlFactory>();

                var options = serviceProvider.GetRequiredService<PerformanceClientOptions>();

                // Logging is optional here; when it is not registered the environment and URL are
                // not logged.
                var logger = serviceProvider.GetService<ILogger<ApiClient>>();

                if (logger != null)
                {
                    // Logged at Warning level, so the chosen environment and URL appear even under
                    // filters that drop Information messages.
                    logger.LogWarning($"Found API Client environment {options.Environment} with url {urlFactory.GetUrl()}");
                }

                client.BaseAddress = new Uri(urlFactory.GetUrl());
            });
        }
        else
        {
            // used by tests
            services.AddSingleton<IHttpClientFactory>(_ => new TestClientFactory(testHttpClient));
        }

        // Each controller is one shared instance. The web controllers read the token per call
        // through the HTTP context accessor rather than holding request state.
        services.AddSingleton<AnalysisController>();
        services.AddSingleton<ApplicationController>();
        services.AddSingleton<BillingPortalController>();
        services.AddSingleton<ApiKeyController>();
        services.AddSingleton<CustomerController>();
        services.AddSingleton<CustomerContactController>();
        services.AddSingleton<ErrorController>();
        services.AddSingleton<PublicCustomerContactController>();
        services.AddSingleton<PublicEnterpriseContactController>();
        services.AddSingleton<EnvironmentController>();
        services.AddSingleton<GetStartedController>();
        services.AddSingleton<HelpController>();
        services.AddSingleton<LoginController>();
        services.AddSingleton<MachineController>();
        services.AddSingleton<MetaController>();
        services.AddSingleton<ProfilerController>();
        services.AddSingleton<PullRequestsController>();
        services.AddSingleton<ProblemDescriptionController>();
        services.AddSingleton<TracesController>();
        services.AddSingleton<UserController>();
        services.AddSingleton<RoleController>();
        services.AddSingleton<UserKnowledgeMilestoneController>();

        // Stripe Controllers
        services.AddSingleton<CardController>();
        services.AddSingleton<CalculationController>();
        services.AddSingleton<CouponController>();
        services.AddSingleton<InvoiceController>();
        services.AddSingleton<PaymentIntentController>();
        services.AddSingleton<PaymentMethodController>();
        services.AddSingleton<PlanController>();
        services.AddSingleton<PriceController>();
        services.AddSingleton<ProductController>();
        services.AddSingleton<SubscriptionController>();

        // api client
        services.AddSingleton<ApiClient>();

        // Returned so registrations can be chained.
        return services;
    }

    /// <summary>
    /// Ignores the requested name and returns the same HttpClient on every call, so all controllers
    /// in a test share one client and its handler.
    /// </summary>
    internal class TestClientFactory : IHttpClientFactory
    {
        private readonly HttpClient _testHttpClient;

        public TestClientFactory(HttpClient testHttpClient)
        {
            _testHttpClient = testHttpClient;
        }

        public HttpClient CreateClient(string name)
        {
            return _testHttpClient;
        }
    }
}
