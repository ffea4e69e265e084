/*
 * Represents the WS-Federation UnsupportedEncoding fault, built as a Sender code in the given SOAP
 * namespace with an UnsupportedEncoding subcode in a fixed WS-Federation namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class UnsupportedEncodingFaultException : RequestFaultException
    {
        /// <summary>
        /// The one-argument form supplies the default encoding message and delegates to the
        /// constructor that builds the fault code.
        /// </summary>
        public UnsupportedEncodingFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("A wencoding value or other parameter with XML content was received in an unknown/unsupported encoding."))
        {
        }

        public UnsupportedEncodingFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("UnsupportedEncoding", "http://docs.oasis-open.org/wsfed/federation/200706")))
        {
        }
    }
}
