/*
 * Signals failed authentication inside the token service as a RequestException rather than a SOAP
 * fault. The parameterless form uses a fixed message, and the protected constructor lets
 * serialization rebuild the exception.
 */
namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using Microsoft.IdentityModel.SecurityTokenService;
    using System.Runtime.Serialization;

    [Serializable]
    public class FailedAuthenticationException : RequestException
    {
        public FailedAuthenticationException()
            : base("Authentication failed.")
        {
        }

        public FailedAuthenticationException(String message)
            : base(message)
        {
        }

        public FailedAuthenticationException(String message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected FailedAuthenticationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
