/*
 * Maps configured issuer endpoints to ASP.NET routes. Plugins first fill two static tables keyed
 * by endpoint mode and version, through the fluent object returned by Register. RegisterRoutes
 * then walks the enabled endpoints and adds a WCF service route or an HTTP handler route for each,
 * then one WCF route for the trust endpoints. Registration must therefore happen before
 * RegisterRoutes, and the tables are shared by the whole application domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel.Activation;
using System.Web.Routing;
using Solmeren.IdentityModel.Configuration;
using Solmeren.IdentityModel.Http.Routing;
using Solmeren.IdentityModel.Service.SecurityTokenService;

namespace Solmeren.IdentityModel.Web
{
    internal class RoutesGenerator
    {
        /// <summary>
        /// Keyed by (mode, version); Tuple compares both strings by value and case-sensitively.
        /// </summary>
        private static readonly Dictionary<Tuple<string, string>, Tuple<ServiceHostFactoryBase, Type>> wcfServices =
            new Dictionary<Tuple<string, string>, Tuple<ServiceHostFactoryBase, Type>>();

        private static readonly Dictionary<Tuple<string, string>, Type> httpHandlers = new Dictionary<Tuple<string, string>, Type>();

        public static RoutesFluentInterface Register
        {
            get
            {
                // Each access returns a new builder, but all builders write into the same static
                // tables.
                return new RoutesFluentInterface();
            }
        }

        public static void RegisterRoutes(RouteCollection routes, TokenIssuerSection serviceState)
        {
            if (routes == null)
            {
                throw new ArgumentNullException("routes");
            }
            if (serviceState == null)
            {
                throw new ArgumentNullException("serviceState");
            }

            foreach (var endpoint in serviceState.Services.Cast<EndpointElement>().Where(e => e.Enabled))
            {
                // Route URLs may not start with '/', so "/issue/wsfed" is registered as
                // "issue/wsfed".
                var address = endpoint.Address.OriginalString.TrimStart('/');

                // support plugins
                Tuple<ServiceHostFactoryBase, Type> service;
                // A (mode, version) pair registered as a WCF service takes precedence over an HTTP
                // handler registered under the same key.
                if (wcfServices.TryGetValue(Tuple.Create(endpoint.Mode, endpoint.Version), out service))
                {
                    AddServiceRoute(routes, address, service.Item1, service.Item2);

                    continue;
                }

                Type handler;
                if (httpHandlers.TryGetValue(Tuple.Create(endpoint.Mode, endpoint.Version), out handler))
                {
                    routes.Add(new HttpHandlerRoute(address, handler));

                    continue;
                }

                // An enabled endpoint whose mode and version match nothing registered stops route
                // registration with a configuration error; routes added before it remain in the
                // collection.
                throw Diagnostic.DiagnosticTools.ExceptionUtil.ThrowHelperConfigurationError(endpoint, "mode and version", new ArgumentException("Don't resolve handler."));
            }

            var trusteeEndpoint = serviceState.SecurityTokenService.TrustEndpoints;
            if (trusteeEndpoint.Cast<EndpointElement>().Any(e => e.Enabled))
            {
                // All trust endpoints share one route at their base address, added only if at
                // least one of them is enabled.
                AddServiceRoute(routes, trusteeEndpoint.BaseAddress.OriginalString.TrimStart('/'), new SolmerenWSTrustServiceHostFactory(), typeof(SolmerenSecurityTokenService));
            }
        }

        /// <summary>
        /// Mono has no ServiceRoute: there the call below throws TypeLoadException at JIT time and
        /// no route is added; a .svc file at the address serves the service instead.
        /// </summary>
        private static void AddServiceRoute(RouteCollection routes, string address, ServiceHostFactoryBase factory, Type serviceType)
        {
            try
            {
                AddServiceRouteCore(routes, address, factory, serviceType);
            }
            catch (TypeLoadException)
            {
            }
        }

        /// <summary>
        /// Kept apart so that only this method, not RegisterRoutes, names ServiceRoute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddServiceRouteCore(RouteCollection routes, string address, ServiceHostFactoryBase factory, Type serviceType)
        {
            routes.Add(new ServiceRoute(address, factory, serviceType));
        }

        public class RoutesFluentInterface
        {
            public RoutesFluentInterface Handler(string mode, string version, Type handler)
            {
                // Dictionary.Add throws ArgumentException when the same mode and version are
                // registered twice.
                httpHandlers.Add(Tuple.Create(mode, version), handler);

                return this;
            }

            public RoutesFluentInterface Service(string mode, string version, ServiceHostFactoryBase factory, Type service)
            {
                wcfServices.Add(Tuple.Create(mode, version), Tuple.Create(factory, service));

                return this;
            }
        }
    }
}
