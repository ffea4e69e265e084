using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getOrCreateUserFolder Web Service response; the response is the folder object.
    /// </summary>
    public class GetOrCreateUserFolderResponse : ObjectInfo, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Or Create User Folder response message.
        /// </summary>
        /// <param name="objectInfo">The folder object information.</param>
        public GetOrCreateUserFolderResponse(IObjectInfo objectInfo)
            : base(objectInfo)
        {
        }
    }
}
