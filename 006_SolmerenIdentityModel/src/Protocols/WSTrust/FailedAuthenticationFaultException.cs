/*
 * Represents the WS-Trust FailedAuthentication fault as a RequestFaultException, unlike the
 * WS-Security class of the same name, which derives from FaultException.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class FailedAuthenticationFaultException : RequestFaultException
    {
        public FailedAuthenticationFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("Authentication failed."))
        {
        }

        /// <summary>
        /// The code is Sender in soapNamespace, with a FailedAuthentication subcode in
        /// trustNamespace.
        /// </summary>
        public FailedAuthenticationFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("FailedAuthentication", trustNamespace)))
        {
        }
    }
}
