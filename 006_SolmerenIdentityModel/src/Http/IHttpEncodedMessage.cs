namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Provides the interface that encoded messages use
    /// when communicating with the binding implementation.
    /// </summary>
    public interface IHttpEncodedMessage
    {
        /// <summary>
        /// Gets or Sets the encoded data.
        /// </summary>
        string Data { get; set; }

        /// <summary>
        /// Gets the encoding algorithm for the IHttpEncodedMessage.
        /// </summary>
        string EncodingAlgorithm { get; }
    }
}
