namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Implemented by bindings that support inflatable messages.
    /// </summary>
    /// <typeparam name="T">Type of the inflated binding.</typeparam>
    public interface IHttpPayloadMessage<T>
    {
        /// <summary>
        /// Gets or sets the inflated binding.
        /// </summary>
        T Payload { get; set; }

        /// <summary>
        /// Gets or sets the string representation of the binding.
        /// </summary>
        string Data { get; set; }
    }
}
