/*
 * Represents the WS-Trust InvalidScope fault. The caller chooses the WS-Trust subcode namespace,
 * and the one-argument form adds a stock reason.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class InvalidScopeFaultException : RequestFaultException
    {
        public InvalidScopeFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The request scope is invalid or unsupported."))
        {
        }

        /// <summary>
        /// The code is Sender in soapNamespace, with an InvalidScope subcode in trustNamespace.
        /// </summary>
        public InvalidScopeFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("InvalidScope", trustNamespace)))
        {
        }
    }
}
