/*
 * Represents the WS-Federation AlreadySignedIn fault: the code is Sender in the caller's SOAP
 * namespace, with an AlreadySignedIn subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class AlreadySignedInFaultException : RequestFaultException
    {
        /// <summary>
        /// The one-argument form only supplies a stock reason and chains to the constructor that
        /// builds the code.
        /// </summary>
        public AlreadySignedInFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The principal is already signed in (need not be reported)."))
        {
        }

        public AlreadySignedInFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("AlreadySignedIn", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
