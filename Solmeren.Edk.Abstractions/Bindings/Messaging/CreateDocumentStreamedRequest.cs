using System.IO;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createDocument request with the content sent as a stream.
    /// </summary>
    public class CreateDocumentStreamedRequest : StreamedRequestMessage<CreateDocumentRequest>
    {
        public CreateDocumentStreamedRequest(CreateDocumentRequest request, Stream stream)
            : base(request, stream)
        {
        }
    }
}
