// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SignatureVerificationFailedException.
namespace Microsoft.IdentityModel.Protocols.XmlSignature
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class SignatureVerificationFailedException : System.Security.Cryptography.CryptographicException
    {
        public SignatureVerificationFailedException() { }
        public SignatureVerificationFailedException(string message) : base(message) { }
        public SignatureVerificationFailedException(string message, Exception inner) : base(message, inner) { }
        protected SignatureVerificationFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
