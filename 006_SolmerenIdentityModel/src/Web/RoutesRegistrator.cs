namespace Solmeren.IdentityModel.Web
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;
    using System.Linq;
    using System.ServiceModel.Activation;
    using System.Web.Routing;
    using Solmeren.IdentityModel.Configuration;
    using Solmeren.IdentityModel.Http.Routing;

    /// <summary>
    /// Registration for WCF or HTTP services over <see cref="RouteCollection"/>.
    /// </summary>
    public class RoutesRegistrator
    {
        /// <summary>
        /// Service routes registration as fluent interface.
        /// </summary>
        public static RoutesFluentInterface Register
        {
            // Each read returns a new fluent object, but every instance writes into the same
            // static tables, so registrations from any chain are shared.
            get { return new RoutesFluentInterface(); }
        }

        /// <summary>
        /// Registers the default routes.
        /// </summary>
        /// <param name="routes">The routes.</param>
        /// <param name="serviceState">State of the service.</param>
        internal static void RegisterRoutes(
            RouteCollection routes,
            TokenIssuerSection serviceState)
        {
            // Only enabled services get routes; the tables must be filled through Register before
            // this runs, or every enabled service throws.
            Contract.Requires<ArgumentNullException>(routes != null);
            Contract.Requires<ArgumentNullException>(serviceState != null);

            // http://{host}/{base-service-path}

            // Create routes for all enabled services
            foreach (var service in serviceState.Services.Cast<EndpointElement>().
                Where(e => e.Enabled))
            {
                // Routes are relative to the application root, so leading slashes from the
                // configured address are removed.
                string servicePath = service.Address.OriginalString.TrimStart('/');

                // Check what the service is implemented as (WCF or HTTP)
                Tuple<ServiceHostFactoryBase, Type> serviceType;
                Type handlerType;

                // Lookup is by the exact (mode, version) pair from configuration; WCF services are
                // tried before HTTP handlers, so a pair registered in both always becomes a
                // service route.
                if (wcfServices.TryGetValue(Tuple.Create(service.Mode, service.Version),
                    out serviceType))
                {
                    // Skip creating routes for token services if it has no endpoints
                    if (service.Mode == "SecurityTokenService" && service.Version == "default")
                    {
                        // The default token service gets no route when none of its trust endpoints
                        // is enabled, so a host is never built with nothing to serve.
                        var endpoints = serviceState.SecurityTokenService.TrustEndpoints;
                        if (!endpoints.Cast<EndpointElement>().Any(e => e.Enabled))
                        {
                            continue;
                        }
                    }

                    routes.Add(new ServiceRoute(servicePath, serviceType.Item1, serviceType.Item2));
                }
                else if (httpHandlers.TryGetValue(Tuple.Create(service.Mode, service.Version),
                    out handlerType))
                {
                    // For HTTP services, we need a rule per service
                    routes.Add(new HttpHandlerRoute(servicePath, handlerType));
                }
                else
                {
                    // An enabled service whose pair matches no registration fails configuration
                    // loading rather than being skipped silently.
                    throw ExceptionUtilityConfigurationExtension.ThrowHelperConfigurationError(
                        Diagnostic.DiagnosticTools.ExceptionUtil,
                        service,
                        "mode",
                        new ArgumentException("Don't resolve handler."));
                }
            }
        }

        /// <summary>
        /// Holds WCF types for service type and host type.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string>, Tuple<ServiceHostFactoryBase, Type>> wcfServices =
            new Dictionary<Tuple<string, string>, Tuple<ServiceHostFactoryBase, Type>>();

        /// <summary>
        /// Holds HTTP handler types.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string>, Type> httpHandlers =
            new Dictionary<Tuple<string, string>, Type>();

        /// <summary>
        /// Fluent interface type for registration.
        /// </summary>
        public class RoutesFluentInterface
        {
            /// <summary>
            /// Registers the specified service.
            /// </summary>
            /// <param name="mode">Service type.</param>
            /// <param name="version">Service version.</param>
            /// <param name="handler">The handler.</param>
            /// <returns>Fluent interface for registration.</returns>
            public RoutesFluentInterface Handler(string mode, string version, Type handler)
            {
                // Re-registering the same pair replaces the earlier handler, so the last
                // registration wins.
                var key = Tuple.Create(mode, version);

                if (httpHandlers.ContainsKey(key))
                {
                    httpHandlers[key] = handler;
                }
                else
                {
                    httpHandlers.Add(key, handler);
                }

                return this;
            }

            /// <summary>
            /// Registers the specified service.
            /// </summary>
            /// <param name="mode">Service type.</param>
            /// <param name="version">Service version.</param>
            /// <param name="factory">The service type.</param>
            /// <param name="service">The host type.</param>
            /// <returns>Fluent interface for registration.</returns>
            public RoutesFluentInterface Service(string mode, string version, ServiceHostFactoryBase factory, Type service)
            {
                // Same rule as handlers: a repeated pair replaces the earlier factory and service
                // type.
                var key = Tuple.Create(mode, version);
                var value = Tuple.Create(factory, service);

                if (wcfServices.ContainsKey(key))
                {
                    wcfServices[key] = value;
                }
                else
                {
                    wcfServices.Add(key, value);
                }

                return this;
            }
        }
    }
}
