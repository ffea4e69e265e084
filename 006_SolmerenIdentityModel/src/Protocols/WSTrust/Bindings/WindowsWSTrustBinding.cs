using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
namespace Solmeren.IdentityModel.Protocols.WSTrust.Bindings
{
    /// <summary>
    /// WS-Trust binding with Windows token credentials.
    /// </summary>
    internal class WindowsWSTrustBinding : WSTrustBindingBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsWSTrustBinding"/> class.
        /// </summary>
        public WindowsWSTrustBinding()
            : this(SecurityMode.Message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsWSTrustBinding"/> class.
        /// </summary>
        /// <param name="securityMode">The security mode.</param>
        public WindowsWSTrustBinding(SecurityMode securityMode)
            : base(securityMode)
        {
        }

        /// <summary>
        /// Adds the transport level security settings.
        /// </summary>
        /// <param name="transport">The transport binding element.</param>
        protected override void ApplyTransportSecurity(HttpTransportBindingElement transport)
        {
            // Negotiate uses the caller's Windows credentials at the HTTP layer, choosing Kerberos
            // or NTLM.
            transport.AuthenticationScheme = AuthenticationSchemes.Negotiate;
        }

        /// <summary>
        /// Creates the security binding element.
        /// </summary>
        /// <returns>
        /// The security binding element.
        /// </returns>
        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            if (this.SecurityMode == SecurityMode.Message)
            {
                // The true argument is requireCancellation, so the negotiated security context
                // stays in place until the client cancels it.
                return SecurityBindingElement.CreateSspiNegotiationBindingElement(true);
            }

            if (this.SecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                // Same SSPI negotiation, but carried inside the transport, which provides the
                // protection.
                return SecurityBindingElement.CreateSspiNegotiationOverTransportBindingElement(true);
            }

            // Other modes, such as None or Transport, get no message-level security element, so
            // callers receive null.
            return null;
        }
    }
}
