/*
 * Represents the WS-Security InvalidSecurityToken fault, derived directly from FaultException; it
 * is a different type from the WS-Trust class with the same name.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidSecurityTokenFaultException : FaultException
    {
        public InvalidSecurityTokenFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("An invalid security token was provided."))
        {
        }

        /// <summary>
        /// Builds a Sender code in the caller's SOAP namespace with an InvalidSecurityToken subcode
        /// in the fixed WS-Security extension namespace.
        /// </summary>
        public InvalidSecurityTokenFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidSecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
