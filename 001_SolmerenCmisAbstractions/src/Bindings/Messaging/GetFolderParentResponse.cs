namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getFolderParent Web Service response.
    /// </summary>
    public class GetFolderParentResponse : ObjectInfo, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Folder Parent response message.
        /// </summary>
        public GetFolderParentResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Folder Parent response message.
        /// </summary>
        /// <param name="objectInfo">The Folder's parent object information.</param>
        public GetFolderParentResponse(IObjectInfo objectInfo)
            : base(objectInfo)
        {
        }
    }
}
