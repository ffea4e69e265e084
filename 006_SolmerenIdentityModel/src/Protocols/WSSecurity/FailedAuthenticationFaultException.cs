/*
 * Represents the WS-Security FailedAuthentication fault; it derives directly from FaultException,
 * so handlers that catch RequestFaultException do not catch it.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class FailedAuthenticationFaultException : FaultException
    {
        public FailedAuthenticationFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The security token could not be authenticated or authorized."))
        {
        }

        /// <summary>
        /// The code is Sender in the given SOAP namespace, with a FailedAuthentication subcode in
        /// the fixed WS-Security extension namespace.
        /// </summary>
        public FailedAuthenticationFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("FailedAuthentication", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
