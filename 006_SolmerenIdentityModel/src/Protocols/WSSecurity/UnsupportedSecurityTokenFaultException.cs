/*
 * Represents the WS-Security UnsupportedSecurityToken fault as a direct FaultException subclass,
 * outside the RequestFaultException hierarchy.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class UnsupportedSecurityTokenFaultException : FaultException
    {
        public UnsupportedSecurityTokenFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("An unsupported token was provided."))
        {
        }

        /// <summary>
        /// Builds a Sender code in the caller's SOAP namespace with an UnsupportedSecurityToken
        /// subcode in the fixed WS-Security extension namespace; the one-argument form supplies the
        /// default reason.
        /// </summary>
        public UnsupportedSecurityTokenFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("UnsupportedSecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
