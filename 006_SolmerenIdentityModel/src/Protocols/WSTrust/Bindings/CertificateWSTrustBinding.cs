/*
 * Sets up a WS-Trust binding where the client authenticates with an X.509 certificate, carried
 * either by the HTTPS transport or by the SOAP message. The security mode given to the
 * constructor, Message by default, picks the security binding element, and ApplyTransportSecurity
 * adjusts the HTTP transport element.
 */
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;

namespace Solmeren.IdentityModel.Protocols.WSTrust.Bindings
{
    class CertificateWSTrustBinding : WSTrustBindingBase
    {
        public CertificateWSTrustBinding()
            : this(SecurityMode.Message)
        {
        }

        public CertificateWSTrustBinding(SecurityMode securityMode) : base(securityMode)
        {
        }

        protected override void ApplyTransportSecurity(HttpTransportBindingElement transport)
        {
            // No HTTP authentication scheme is demanded, so the caller has to be identified by its
            // certificate.
            transport.AuthenticationScheme = AuthenticationSchemes.Anonymous;

            HttpsTransportBindingElement httpsTransportBindingElement = transport as HttpsTransportBindingElement;
            // Only an HTTPS element can require a client certificate; a plain HTTP element is left
            // as it is.
            if (httpsTransportBindingElement != null)
            {
                httpsTransportBindingElement.RequireClientCertificate = true;
            }
        }

        override protected SecurityBindingElement CreateSecurityBindingElement()
        {
            if (SecurityMode == SecurityMode.Message)
            {
                return SecurityBindingElement.CreateMutualCertificateBindingElement();
            }
            if (SecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                return SecurityBindingElement.CreateCertificateOverTransportBindingElement();
            }
            // Any other mode, such as Transport or None, gets no message security element.
            return null;
        }
    }
}
