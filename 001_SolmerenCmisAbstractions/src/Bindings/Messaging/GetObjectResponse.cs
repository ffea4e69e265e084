namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObject Web Service response.
    /// </summary>
    public class GetObjectResponse : ObjectInfo, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Object response message.
        /// </summary>
        public GetObjectResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Object response message.
        /// </summary>
        /// <param name="objectInfo">The object information.</param>
        public GetObjectResponse(IObjectInfo objectInfo)
            : base(objectInfo)
        {
        }
    }
}
