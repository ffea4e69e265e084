using System.IO;
using System.Xml;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Response made of an inner CMIS response and the stream received as the body content.
    /// </summary>
    /// <typeparam name="T">The inner response type.</typeparam>
    public abstract class StreamedResponseMessage<T> : IResponseMessage, IStreamedMessage, IStreamProvider
        where T : IResponseMessage
    {
        private readonly Stream stream;

        /// <summary>
        /// Creates a new instance of the streamed response message.
        /// </summary>
        /// <param name="response">The inner response.</param>
        /// <param name="stream">The content stream; may be null.</param>
        protected StreamedResponseMessage(T response, Stream stream)
        {
            Response = response;
            this.stream = stream;
        }

        /// <summary>
        /// Gets the inner response.
        /// </summary>
        public T Response { get; private set; }

        /// <inheritdoc/>
        public IMessage InnerMessage
        {
            get { return Response; }
        }

        /// <inheritdoc/>
        public Stream GetStream()
        {
            return stream;
        }

        /// <summary>
        /// The stream stays open: the receiver of the response reads and closes it.
        /// </summary>
        public void ReleaseStream(Stream stream)
        {
        }
    }
}
