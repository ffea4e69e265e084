/*
 * Turns exceptions raised while serving token requests into SOAP faults. A table filled in the
 * constructor pairs four exception types with the constructor of a fault exception type.
 * FromException finds the first table entry whose key type the thrown exception can be assigned
 * to, then calls that constructor with arguments chosen by its parameter count. A FaultException
 * passes through unchanged, and null comes back whenever no fault can be built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.ServiceModel;

using Microsoft.IdentityModel;
using Microsoft.IdentityModel.Protocols.WSIdentity;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.SecurityTokenService;
using Solmeren.IdentityModel.Protocols.WSIdentity;
using Solmeren.IdentityModel.Protocols.WSTrust;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{

    internal class SolmerenExceptionMapper : Microsoft.IdentityModel.ExceptionMapper
    {
        /// <summary>
        /// Keys are exception types and values are the fault constructors to call. GetConstructor
        /// yields null if the signature is absent, and FromException treats that null as no
        /// mapping.
        /// </summary>
        private readonly Dictionary<Type, ConstructorInfo> mapping = new Dictionary<Type, ConstructorInfo>();

        public SolmerenExceptionMapper()
            : base()
        {
            this.mapping.Add(
                typeof(InvalidRequestException),
                typeof(InvalidRequestFaultException).GetConstructor(new Type[] { typeof(string), typeof(string) }));

            this.mapping.Add(
                typeof(InvalidScopeException),
                typeof(InvalidScopeFaultException).GetConstructor(new Type[] { typeof(string), typeof(string) }));

            this.mapping.Add(
                typeof(MissingAppliesToException),
                typeof(MissingAppliesToFaultException).GetConstructor(new Type[] { typeof(string) }));

            this.mapping.Add(
                typeof(FailedAuthenticationException),
                typeof(FailedAuthenticationFaultException).GetConstructor(new Type[] { typeof(string), typeof(string) }));
        }

        public override FaultException FromException(Exception ex, string soapNamespace, string trustNamespace)
        {
            Contract.Assume(ex != null, "ex != null");

            FaultException fe = ex as FaultException;

            if (fe != null)
            {
                return fe;
            }

            Type exceptionType = ex.GetType();
            // Subclasses of a key type also match, so a type derived from InvalidRequestException
            // maps to InvalidRequestFaultException.
            ConstructorInfo ci =
                this.mapping.Where(e => e.Key.IsAssignableFrom(exceptionType)).Select(e => e.Value).FirstOrDefault();
            if (ci == null)
            {
                return null;
            }

            try
            {
                switch (ci.GetParameters().Length)
                {
                    case 2:
                        // For example, a trustNamespace equal to the WS-Trust 1.3 URI builds the
                        // fault from both namespaces, while any other value outside these two
                        // yields null.
                        if (trustNamespace != WSTrust13Constants.NamespaceURI && trustNamespace != "http://schemas.xmlsoap.org/ws/2005/02/trust")
                        {
                            return null;
                        }

                        return ci.Invoke(new[] { soapNamespace, trustNamespace }) as FaultException;
                    case 1:
                        if (string.IsNullOrEmpty(soapNamespace))
                        {
                            return null;
                        }
                        return ci.Invoke(new[] { soapNamespace }) as FaultException;
                    default:
                        return ci.Invoke(null) as FaultException;
                }
            }
            catch
            {
                // An exception thrown by the invoked constructor is swallowed and reported as
                // null.
                return null;
            }
        }
    }

}
