using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    /// <summary>
    /// Exception representing a request for authentication context from the IdP could not be
    /// satisfied.
    /// </summary>
    public class NoAuthenticationContextException : Saml2Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoAuthenticationContextException"/> class.
        /// </summary>
        public NoAuthenticationContextException() :
            base(new Saml2Status(new Saml2StatusCode(
                Saml2Constants.StatusCodes.Responder,
                new Saml2StatusCode(Saml2Constants.StatusCodes.NoAuthnContext))))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAuthenticationContextException "/>
        /// class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        public NoAuthenticationContextException(string message) :
            base(new Saml2Status(new Saml2StatusCode(
                Saml2Constants.StatusCodes.Responder,
                new Saml2StatusCode(Saml2Constants.StatusCodes.NoAuthnContext))), message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAuthenticationContextException "/>
        /// class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        /// <param name="innerException">
        /// The exception thrown which is the cause of this exception.
        /// </param>
        public NoAuthenticationContextException(string message, Exception innerException) :
            base(new Saml2Status(new Saml2StatusCode(
                Saml2Constants.StatusCodes.Responder,
                new Saml2StatusCode(Saml2Constants.StatusCodes.NoAuthnContext))), message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoAuthenticationContextException"/>
        /// class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected NoAuthenticationContextException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }
    }
}
