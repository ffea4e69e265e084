using System.IO;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getContentStream response with the content received as a stream.
    /// </summary>
    public class GetContentStreamStreamedResponse : StreamedResponseMessage<GetContentStreamResponse>
    {
        /// <summary>
        /// The inner response read from the header carries only the content's file name, length
        /// and MIME type; with a body stream, Response is rebuilt around that stream.
        /// </summary>
        public GetContentStreamStreamedResponse(GetContentStreamResponse response, Stream stream)
            : base(stream == null ? response : new GetContentStreamResponse(new ContentStream(stream, response.FileName, response.Length, response.MimeType, response.Extensions)), stream)
        {
        }
    }
}
