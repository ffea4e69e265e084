/*
 * Represents the WS-Trust BadRequest fault, with its subcode namespace supplied by the caller. It
 * differs from the WS-Federation class of the same name, which fixes that namespace.
 */
namespace Solmeren.IdentityModel.Protocols.WSTrust
{
    using System;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public class BadRequestFaultException : RequestFaultException
    {
        public BadRequestFaultException(String soapNamespace, String trustNamespace)
            : this(soapNamespace, trustNamespace, new FaultReason("The specified RequestSecurityToken is not understood."))
        {
        }

        /// <summary>
        /// Builds a Sender code in soapNamespace with a BadRequest subcode in trustNamespace.
        /// </summary>
        public BadRequestFaultException(String soapNamespace, String trustNamespace, FaultReason reason)
            : base(reason, new FaultCode("Sender", soapNamespace, new FaultCode("BadRequest", trustNamespace)))
        {
        }
    }
}
