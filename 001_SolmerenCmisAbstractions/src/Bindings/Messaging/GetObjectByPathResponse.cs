namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObjectByPath Web Service response.
    /// </summary>
    public class GetObjectByPathResponse : ObjectInfo, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Object By Path response message.
        /// </summary>
        public GetObjectByPathResponse()
        {
        }

        /// <summary>
        /// Creates a new instance of the Get Object By Path response message.
        /// </summary>
        /// <param name="objectInfo">The object information.</param>
        public GetObjectByPathResponse(IObjectInfo objectInfo)
            : base(objectInfo)
        {
        }
    }
}
