using System;
using System.Collections.Generic;

namespace Solmeren.IdentityModel.Protocols
{
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Web.Session;

    /// <summary>
    /// Represents a collection of information of an HTTP response.
    /// </summary>
    public class HttpResponseContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HttpResponseContainer"/> class.
        /// </summary>
        /// <param name="responseMessage">The response message.</param>
        /// <param name="protocolProvider">The protocol provider.</param>
        public HttpResponseContainer(IHttpProtocolMessage responseMessage, IProtocolProvider protocolProvider)
        {
            System.Diagnostics.Contracts.Contract.Requires(responseMessage != null, "responseMessage != null");
            System.Diagnostics.Contracts.Contract.Requires(protocolProvider != null, "protocolProvider != null");

            // The dictionary is created before anything else so that callers can add participants
            // without checking for null. It is keyed by Type, so each participant type can appear
            // only once.
            SessionParticipants = new Dictionary<Type, ISessionParticipant>();
            ResponseMessage = responseMessage;
            ProtocolProvider = protocolProvider;
        }

        /// <summary>
        /// Gets the response message.
        /// </summary>
        public IHttpProtocolMessage ResponseMessage { get; private set; }

        /// <summary>
        /// Gets the protocol provider.
        /// </summary>
        public IProtocolProvider ProtocolProvider { get; private set; }

        /// <summary>
        /// Gets or sets the single sign on token.
        /// </summary>
        public string SingleSignOnToken { get; set; }

        /// <summary>
        /// Gets the session participants.
        /// </summary>
        public IDictionary<Type, ISessionParticipant> SessionParticipants { get; private set; }
    }
}
