/*
 * Represents the WS-Federation NeedFresherCredentials fault: the code is Sender in the given SOAP
 * namespace, and the NeedFresherCredentials subcode sits in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class NeedFresherCredentialsFaultException : RequestFaultException
    {
        /// <summary>
        /// The one-argument form supplies a default freshness message and delegates to the
        /// constructor that assembles the fault code.
        /// </summary>
        public NeedFresherCredentialsFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("Credentials provided don’t meet the freshness requirements."))
        {
        }

        public NeedFresherCredentialsFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("NeedFresherCredentials", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
