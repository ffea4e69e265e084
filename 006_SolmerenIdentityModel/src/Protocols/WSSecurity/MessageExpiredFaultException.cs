/*
 * Represents the WS-Security MessageExpired fault as a plain FaultException subclass, outside the
 * RequestFaultException hierarchy.
 */
namespace Solmeren.IdentityModel.Protocols.WSSecurity
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class MessageExpiredFaultException : FaultException
    {
        public MessageExpiredFaultException(String soapNamespace)
            : this(soapNamespace, new FaultReason("The message has expired."))
        {
        }

        /// <summary>
        /// The code is Sender in the given SOAP namespace, with a MessageExpired subcode in the
        /// fixed WS-Security extension namespace; the reason passes through unchanged.
        /// </summary>
        public MessageExpiredFaultException(String soapNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("MessageExpired", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")))
        {
        }
    }
}
