/*
 * Represents the WS-Federation NotSignedIn fault, built as a Sender code in the caller's SOAP
 * namespace with a NotSignedIn subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class NotSignedInFaultException : RequestFaultException
    {
        /// <summary>
        /// The one-argument form only adds a stock reason before chaining.
        /// </summary>
        public NotSignedInFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The principal is not signed in (need not be reported)."))
        {
        }

        public NotSignedInFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("NotSignedIn", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
