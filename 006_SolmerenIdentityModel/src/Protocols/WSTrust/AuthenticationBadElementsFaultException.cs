/*
 * Represents the WS-Trust AuthenticationBadElements fault. The subcode namespace comes from
 * trustNamespace, so one class serves whichever WS-Trust version the caller passes.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class AuthenticationBadElementsFaultException : RequestFaultException
    {
        public AuthenticationBadElementsFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("Insufficient Digest Elements."))
        {
        }

        /// <summary>
        /// The code is Sender in soapNamespace, with an AuthenticationBadElements subcode in
        /// trustNamespace; both strings are used as given.
        /// </summary>
        public AuthenticationBadElementsFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("AuthenticationBadElements", trustNamespace)))
        {
        }
    }
}
