namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Get Content Stream response message.
    /// </summary>
    public class GetContentStreamResponse : ContentStream, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Get Content Stream response message.
        /// </summary>
        /// <param name="contentStream">The content stream.</param>
        public GetContentStreamResponse(IContentStream contentStream)
            : base(contentStream)
        {
        }
    }
}
