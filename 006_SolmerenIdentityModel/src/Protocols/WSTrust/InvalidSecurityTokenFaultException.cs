/*
 * Represents the WS-Trust InvalidSecurityToken fault, derived from RequestFaultException; the
 * WS-Security class of the same name derives from FaultException instead.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidSecurityTokenFaultException : RequestFaultException
    {
        public InvalidSecurityTokenFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("Security token has been revoked."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with an InvalidSecurityToken subcode in
        /// trustNamespace.
        /// </summary>
        public InvalidSecurityTokenFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidSecurityToken", trustNamespace)))
        {
        }
    }
}
