/*
 * Defines an internal serializable exception for SAML2 serialization errors, with the usual empty,
 * message and message-with-inner constructors and the protected constructor that rebuilds it from
 * SerializationInfo.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    internal class Saml2SerializationException : Exception
    {
        public Saml2SerializationException()
        {
        }

        public Saml2SerializationException(string message) : base(message)
        {
        }

        public Saml2SerializationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected Saml2SerializationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
