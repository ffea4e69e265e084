namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Provides the interface for what platform-specific bindings need to implement.
    /// </summary>
    public interface IHttpBinding
    {
        /// <summary>
        /// Decodes the contents of the IHttpMessage from a protocol-defined
        /// HTTP serialization into the object.
        /// </summary>
        /// <param name="message">Message to decode.</param>
        void ProcessIncomingMessage(IHttpProtocolMessage message);

        /// <summary>
        /// Encodes the contents of the IHttpMessage as a protocol-defined 
        /// HTTP message.
        /// </summary>
        /// <param name="message">Message to encode.</param>
        void ProcessOutgoingMessage(IHttpProtocolMessage message);
    }
}
