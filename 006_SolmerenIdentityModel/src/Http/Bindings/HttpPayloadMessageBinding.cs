namespace Solmeren.IdentityModel.Http.Bindings
{
    /// <summary>
    /// Base of bindings that turn the data of an <see cref="IHttpPayloadMessage{T}"/> into its
    /// payload object and back. Derived bindings read the payload in
    /// <see cref="ProcessIncomingMessage"/>.
    /// </summary>
    /// <typeparam name="T">Type of the payload.</typeparam>
    public abstract class HttpPayloadMessageBinding<T> : IHttpBinding
        where T : class
    {
        public virtual void ProcessIncomingMessage(IHttpProtocolMessage message)
        {
        }

        /// <summary>
        /// Writes a payload that is set into the data of the message.
        /// </summary>
        public virtual void ProcessOutgoingMessage(IHttpProtocolMessage message)
        {
            var payloadMessage = message as IHttpPayloadMessage<T>;
            if (payloadMessage != null && payloadMessage.Payload != null)
            {
                payloadMessage.Data = this.SerializeMessage(payloadMessage.Payload);
            }
        }

        protected abstract string SerializeMessage(T payload);
    }
}
