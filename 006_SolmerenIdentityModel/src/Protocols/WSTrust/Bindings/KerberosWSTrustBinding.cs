using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
namespace Solmeren.IdentityModel.Protocols.WSTrust.Bindings
{
    /// <summary>
    /// WS-Trust Kerberos binding.
    /// </summary>
    internal class KerberosWSTrustBinding : WSTrustBindingBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KerberosWSTrustBinding" /> class.
        /// </summary>
        public KerberosWSTrustBinding()
            : this(SecurityMode.TransportWithMessageCredential)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KerberosWSTrustBinding" /> class.
        /// </summary>
        /// <param name="mode">The security mode for this binding.</param>
        public KerberosWSTrustBinding(SecurityMode mode)
            : base(mode)
        {
        }

        /// <summary>
        /// Adds the transport level security settings.
        /// </summary>
        /// <param name="transport">The transport binding element.</param>
        protected override void ApplyTransportSecurity(HttpTransportBindingElement transport)
        {
            // Negotiate lets the HTTP layer authenticate with the caller's Kerberos ticket, or
            // NTLM where Kerberos is unavailable.
            transport.AuthenticationScheme = AuthenticationSchemes.Negotiate;
        }

        /// <summary>
        /// Creates the security binding element.
        /// </summary>
        /// <returns>The security binding element.</returns>
        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            if (this.SecurityMode == SecurityMode.Message)
            {
                // Message mode puts the Kerberos token in the SOAP message and protects the
                // message with it.
                return SecurityBindingElement.CreateKerberosBindingElement();
            }

            if (this.SecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                // The transport provides protection, and the Kerberos token only authenticates the
                // caller inside the message.
                return SecurityBindingElement.CreateKerberosOverTransportBindingElement();
            }

            // Other modes, such as None or Transport, get no message-level security element.
            return null;
        }
    }
}
