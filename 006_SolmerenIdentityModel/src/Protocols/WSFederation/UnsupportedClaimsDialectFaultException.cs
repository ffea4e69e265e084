/*
 * Represents the WS-Federation UnsupportedClaimsDialect fault as a Sender code in the caller's
 * SOAP namespace, with an UnsupportedClaimsDialect subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class UnsupportedClaimsDialectFaultException : RequestFaultException
    {
        /// <summary>
        /// Supplies a stock reason; use the second constructor to name the rejected dialect.
        /// </summary>
        public UnsupportedClaimsDialectFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The specified dialect for claims is not supported."))
        {
        }

        public UnsupportedClaimsDialectFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("UnsupportedClaimsDialect", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
