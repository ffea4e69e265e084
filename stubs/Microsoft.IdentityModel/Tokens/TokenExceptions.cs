// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): token validation exceptions.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Runtime.Serialization;

    [Serializable]
    public class SecurityTokenExpiredException : SecurityTokenValidationException
    {
        public SecurityTokenExpiredException() { }
        public SecurityTokenExpiredException(string message) : base(message) { }
        public SecurityTokenExpiredException(string message, Exception inner) : base(message, inner) { }
        protected SecurityTokenExpiredException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SecurityTokenNotYetValidException : SecurityTokenValidationException
    {
        public SecurityTokenNotYetValidException() { }
        public SecurityTokenNotYetValidException(string message) : base(message) { }
        public SecurityTokenNotYetValidException(string message, Exception inner) : base(message, inner) { }
        protected SecurityTokenNotYetValidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class SecurityTokenReplayDetectedException : SecurityTokenValidationException
    {
        public SecurityTokenReplayDetectedException() { }
        public SecurityTokenReplayDetectedException(string message) : base(message) { }
        public SecurityTokenReplayDetectedException(string message, Exception inner) : base(message, inner) { }
        protected SecurityTokenReplayDetectedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class AudienceUriValidationFailedException : SecurityTokenValidationException
    {
        public AudienceUriValidationFailedException() { }
        public AudienceUriValidationFailedException(string message) : base(message) { }
        public AudienceUriValidationFailedException(string message, Exception inner) : base(message, inner) { }
        protected AudienceUriValidationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class EncryptedTokenDecryptionFailedException : SecurityTokenException
    {
        public EncryptedTokenDecryptionFailedException() : base("The encrypted token could not be decrypted: no key was found.") { }
        public EncryptedTokenDecryptionFailedException(string message) : base(message) { }
        public EncryptedTokenDecryptionFailedException(string message, Exception inner) : base(message, inner) { }
        protected EncryptedTokenDecryptionFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
