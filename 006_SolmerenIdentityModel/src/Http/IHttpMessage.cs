using System.Collections.Generic;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// Provides the interface for HTTP-serializable message objects.
    /// </summary>
    public interface IHttpMessage
    {
        /// <summary>
        /// Gets the raw data from the message.  Typically this
        /// comes from HTTP headers or a request body.
        /// </summary>
        IDictionary<string, string> ExtraData { get; }

        /// <summary>
        /// Validates any message properties.
        /// </summary>
        void Validate();
    }
}
