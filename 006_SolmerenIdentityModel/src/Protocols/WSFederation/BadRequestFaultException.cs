/*
 * Represents the WS-Federation BadRequest fault as a Sender code in the given SOAP namespace, with
 * a BadRequest subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class BadRequestFaultException : RequestFaultException
    {
        /// <summary>
        /// Shares its name with the WS-Trust BadRequestFaultException; the namespace picked decides
        /// where the subcode lives.
        /// </summary>
        public BadRequestFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("An improper request was made (e.g., Invalid/unauthorized pseudonym request)."))
        {
        }

        public BadRequestFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("BadRequest", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
