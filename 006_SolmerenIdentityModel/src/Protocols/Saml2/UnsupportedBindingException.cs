using System;

namespace Solmeren.IdentityModel.Protocols.Saml2
{
    /// <summary>
    /// An exception representing an unsupported SAML AuthnRequest protocol binding.
    /// </summary>
    [Serializable]
    public class UnsupportedBindingException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsupportedBindingException"/> class.
        /// </summary>
        public UnsupportedBindingException() : base()
        { }
    }
}
