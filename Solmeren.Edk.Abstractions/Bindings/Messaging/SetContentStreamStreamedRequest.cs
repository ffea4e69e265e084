using System.IO;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// setContentStream request with the content sent as a stream.
    /// </summary>
    public class SetContentStreamStreamedRequest : StreamedRequestMessage<SetContentStreamRequest>
    {
        public SetContentStreamStreamedRequest(SetContentStreamRequest request, Stream stream)
            : base(request, stream)
        {
        }
    }
}
