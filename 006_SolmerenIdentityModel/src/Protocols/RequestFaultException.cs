/*
 * Serves as the abstract base for the request fault exceptions, which pass a reason and a SOAP
 * fault code straight to FaultException. Its GetObjectData override adds only a serialization
 * permission demand and a contract check on info before delegating to the base.
 */
namespace Solmeren.IdentityModel.Protocols
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    [Serializable]
    public abstract class RequestFaultException : FaultException
    {
        protected RequestFaultException(FaultReason reason, FaultCode code)
            : base(reason, code)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Contract.Requires(info != null, "info != null");

            base.GetObjectData(info, context);
        }
    }
}
