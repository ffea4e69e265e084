using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getOrCreateCurrentUserFolder Web Service response; the response is the folder object.
    /// </summary>
    public class GetOrCreateCurrentUserFolderResponse : ObjectInfo, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Or Create Current User Folder response message.
        /// </summary>
        /// <param name="objectInfo">The folder object information.</param>
        public GetOrCreateCurrentUserFolderResponse(IObjectInfo objectInfo)
            : base(objectInfo)
        {
        }
    }
}
