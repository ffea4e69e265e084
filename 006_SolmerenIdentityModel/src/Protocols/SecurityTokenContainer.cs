using System;

namespace Solmeren.IdentityModel.Protocols
{
    using System.Diagnostics.Contracts;
    using Solmeren.IdentityModel.Web.Session;
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// Represents a collection of information of security tokens.
    /// </summary>
    public class SecurityTokenContainer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityTokenContainer"/> class.
        /// </summary>
        /// <param name="securityTokenElement">The security token element.</param>
        /// <param name="sessionParticipant">The session participant.</param>
        public SecurityTokenContainer(SecurityTokenElement securityTokenElement, ISessionParticipant sessionParticipant)
        {
            // The session participant may be null, while the token element is required.
            Contract.Requires(securityTokenElement != null, "securityTokenElement != null");
            SecurityTokenElement = securityTokenElement;
            SessionParticipant = sessionParticipant;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecurityTokenContainer"/> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public SecurityTokenContainer(Exception exception)
        {
            // In a failure result, SecurityTokenElement and SessionParticipant stay null. Callers
            // tell success from failure by checking which members are set.
            Contract.Requires(exception != null, "exception != null");
            Exception = exception;
        }

        /// <summary>
        /// Gets the security token element.
        /// </summary>
        public SecurityTokenElement SecurityTokenElement { get; private set; }

        /// <summary>
        /// Gets the session participant.
        /// </summary>
        public ISessionParticipant SessionParticipant { get; private set; }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        public Exception Exception { get; private set; }
    }
}
