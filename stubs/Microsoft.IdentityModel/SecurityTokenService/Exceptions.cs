// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): the request exceptions a token service throws.
namespace Microsoft.IdentityModel.SecurityTokenService
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class RequestException : Exception
    {
        public RequestException()
        {
        }

        public RequestException(string message)
            : base(message)
        {
        }

        public RequestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    public class BadRequestException : RequestException
    {
        public BadRequestException() { }
        public BadRequestException(string message) : base(message) { }
        public BadRequestException(string message, Exception innerException) : base(message, innerException) { }
        protected BadRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class InvalidRequestException : RequestException
    {
        public InvalidRequestException() { }
        public InvalidRequestException(string message) : base(message) { }
        public InvalidRequestException(string message, Exception innerException) : base(message, innerException) { }
        protected InvalidRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class RequestFailedException : RequestException
    {
        public RequestFailedException() { }
        public RequestFailedException(string message) : base(message) { }
        public RequestFailedException(string message, Exception innerException) : base(message, innerException) { }
        protected RequestFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class UnsupportedTokenTypeBadRequestException : BadRequestException
    {
        public UnsupportedTokenTypeBadRequestException() { }
        public UnsupportedTokenTypeBadRequestException(string tokenType) : base("The token type '" + tokenType + "' is not supported.") { this.TokenType = tokenType; }
        protected UnsupportedTokenTypeBadRequestException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public string TokenType { get; set; }
    }
}
