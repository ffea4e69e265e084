using System.IO;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Request made of an inner CMIS request and the stream sent as the body content.
    /// </summary>
    /// <typeparam name="T">The inner request type.</typeparam>
    public abstract class StreamedRequestMessage<T> : IRequestMessage, IStreamedMessage, IStreamProvider
        where T : IRequestMessage
    {
        private readonly Stream stream;

        /// <summary>
        /// Creates a new instance of the streamed request message.
        /// </summary>
        /// <param name="request">The inner request.</param>
        /// <param name="stream">The content stream; may be null.</param>
        protected StreamedRequestMessage(T request, Stream stream)
        {
            Request = request;
            this.stream = stream;
        }

        /// <summary>
        /// Gets the inner request.
        /// </summary>
        public T Request { get; private set; }

        /// <inheritdoc/>
        public IMessage InnerMessage
        {
            get { return Request; }
        }

        /// <inheritdoc/>
        public Stream GetStream()
        {
            return stream;
        }

        /// <summary>
        /// The stream stays open: it belongs to the caller that passed it in.
        /// </summary>
        public void ReleaseStream(Stream stream)
        {
        }
    }
}
