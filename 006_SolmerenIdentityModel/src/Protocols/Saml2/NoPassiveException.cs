using System;
using System.Runtime.Serialization;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    /// <summary>
    /// Exception representing a desired noninteractive authentication could not take place.
    /// </summary>
    public class NoPassiveException : Saml2Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoPassiveException"/> class.
        /// </summary>
        public NoPassiveException() : 
            this("The SAML AuthnRequest specified isPassive='true' and could not be satisfied.")
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoPassiveException"/> class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        public NoPassiveException(string message) :
            base(new Saml2Status(new Saml2StatusCode(
                Saml2Constants.StatusCodes.Responder,
                new Saml2StatusCode(Saml2Constants.StatusCodes.NoPassive))), message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoPassiveException"/> class.
        /// </summary>
        /// <param name="message">The message to include with the exception.</param>
        /// <param name="innerException">
        /// The exception that is the cause of this exception.
        /// </param>
        public NoPassiveException(string message, Exception innerException) :
            base(new Saml2Status(new Saml2StatusCode(
                Saml2Constants.StatusCodes.Responder,
                new Saml2StatusCode(Saml2Constants.StatusCodes.NoPassive))), message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoPassiveException"/> class.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        protected NoPassiveException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }
    }
}
