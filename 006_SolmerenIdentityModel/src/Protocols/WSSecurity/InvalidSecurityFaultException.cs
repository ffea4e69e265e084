/*
 * Represents the WS-Security InvalidSecurity fault for errors in the Security header; it derives
 * from FaultException, not RequestFaultException.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidSecurityFaultException : FaultException
    {
        public InvalidSecurityFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("An error was discovered processing the <wsse:Security> header."))
        {
        }

        /// <summary>
        /// The code is Sender in the given SOAP namespace, and the InvalidSecurity subcode sits in
        /// the fixed WS-Security extension namespace.
        /// </summary>
        public InvalidSecurityFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidSecurity", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
