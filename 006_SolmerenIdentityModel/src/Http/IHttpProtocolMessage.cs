using System;

namespace Solmeren.IdentityModel.Http
{
    /// <summary>
    /// A marker for the IHttpProtocolMessage to include HTTP method semantics.
    /// </summary>
    public interface IHttpProtocolMessage : IHttpMessage
    {
        /// <summary>
        /// Gets the URI for the base message - e.g., the replyUrl for SAML requests.
        /// </summary>
        Uri BaseUri { get; }
        /// <summary>
        /// Gets the HTTP methods that are allowed for the message.  Indicates
        /// which methods the message handler supports.
        /// </summary>
        HttpDeliveryMethods HttpMethods { get; }
    }
}
