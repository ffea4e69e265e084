/*
 * Rewrites the Data string of encoded messages in place. The serializer calls
 * ProcessIncomingMessage in binding order after reading a message, and ProcessOutgoingMessage in
 * reverse order before sending one, so a derived binding supplies only the two transforms.
 */
namespace Solmeren.IdentityModel.Http.Bindings
{
    /// <summary>
    /// Base of bindings that decode the data of incoming <see cref="IHttpEncodedMessage"/>s and
    /// encode that of outgoing ones.
    /// </summary>
    public abstract class HttpEncodingBinding : IHttpBinding
    {
        public virtual void ProcessIncomingMessage(IHttpProtocolMessage message)
        {
            var encodedMessage = message as IHttpEncodedMessage;
            // Messages that are not encoded messages, or that carry no data, pass through
            // unchanged, so the transform is never given null data.
            if (encodedMessage != null && encodedMessage.Data != null)
            {
                encodedMessage.Data = this.DecodeMessage(encodedMessage.Data, encodedMessage.EncodingAlgorithm, message.HttpMethods);
            }
        }

        public virtual void ProcessOutgoingMessage(IHttpProtocolMessage message)
        {
            var encodedMessage = message as IHttpEncodedMessage;
            if (encodedMessage != null && encodedMessage.Data != null)
            {
                encodedMessage.Data = this.EncodeMessage(encodedMessage.Data, encodedMessage.EncodingAlgorithm, message.HttpMethods);
            }
        }

        protected abstract string EncodeMessage(string data, string encodingAlgorithm, HttpDeliveryMethods methods);

        protected abstract string DecodeMessage(string data, string encodingAlgorithm, HttpDeliveryMethods methods);
    }
}
