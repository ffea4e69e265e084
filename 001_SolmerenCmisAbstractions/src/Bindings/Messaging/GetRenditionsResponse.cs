using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getRenditions Web Service response.
    /// </summary>
    public class GetRenditionsResponse : Collection<IRendition>, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Renditions response message.
        /// </summary>
        public GetRenditionsResponse()
        {
        }
    }
}
