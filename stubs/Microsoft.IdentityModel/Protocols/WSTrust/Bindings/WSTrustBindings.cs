// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): WSTrustBindingBase, UserNameWSTrustBinding, IssuedTokenWSTrustBinding,
// WCF bindings for WS-Trust endpoints built from System.ServiceModel binding elements.
namespace Microsoft.IdentityModel.Protocols.WSTrust.Bindings
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Security;
    using System.ServiceModel.Security.Tokens;

    public abstract class WSTrustBindingBase : Binding
    {
        private SecurityMode securityMode;
        private TrustVersion trustVersion = TrustVersion.WSTrust13;

        protected WSTrustBindingBase(SecurityMode securityMode)
        {
            this.SecurityMode = securityMode;
        }

        protected WSTrustBindingBase(SecurityMode securityMode, TrustVersion trustVersion)
            : this(securityMode)
        {
            this.TrustVersion = trustVersion;
        }

        public SecurityMode SecurityMode
        {
            get { return this.securityMode; }
            set
            {
                if (value == SecurityMode.None) throw new ArgumentOutOfRangeException("value", "A WS-Trust binding needs security.");
                this.securityMode = value;
            }
        }

        public TrustVersion TrustVersion
        {
            get { return this.trustVersion; }
            set
            {
                if (!ValidateTrustVersion(value)) throw new ArgumentOutOfRangeException("value");
                this.trustVersion = value;
            }
        }

        /// <summary>Carried for the endpoint's policy; proof keys themselves are the token service's business.</summary>
        public bool EnableRsaProofKeys { get; set; }

        public override string Scheme
        {
            get { return this.securityMode == SecurityMode.Message ? "http" : "https"; }
        }

        protected static bool ValidateTrustVersion(TrustVersion trustVersion)
        {
            return trustVersion == TrustVersion.WSTrust13 || trustVersion == TrustVersion.WSTrustFeb2005;
        }

        public override BindingElementCollection CreateBindingElements()
        {
            var elements = new BindingElementCollection();
            if (this.securityMode != SecurityMode.Transport)
            {
                SecurityBindingElement security = this.CreateSecurityBindingElement();
                if (security != null)
                {
                    security.MessageSecurityVersion = this.trustVersion == TrustVersion.WSTrustFeb2005
                        ? MessageSecurityVersion.WSSecurity11WSTrustFebruary2005WSSecureConversationFebruary2005WSSecurityPolicy11BasicSecurityProfile10
                        : MessageSecurityVersion.WSSecurity11WSTrust13WSSecureConversation13WSSecurityPolicy12BasicSecurityProfile10;
                    elements.Add(security);
                }
            }
            elements.Add(this.CreateEncodingBindingElement());
            elements.Add(this.CreateTransportBindingElement());
            return elements;
        }

        protected abstract SecurityBindingElement CreateSecurityBindingElement();

        protected virtual MessageEncodingBindingElement CreateEncodingBindingElement()
        {
            return new TextMessageEncodingBindingElement { MessageVersion = MessageVersion.Soap12WSAddressing10 };
        }

        protected virtual HttpTransportBindingElement CreateTransportBindingElement()
        {
            HttpTransportBindingElement transport = this.securityMode == SecurityMode.Message ? new HttpTransportBindingElement() : new HttpsTransportBindingElement();
            if (this.securityMode == SecurityMode.Transport) this.ApplyTransportSecurity(transport);
            return transport;
        }

        protected virtual void ApplyTransportSecurity(HttpTransportBindingElement transport)
        {
        }
    }

    public class UserNameWSTrustBinding : WSTrustBindingBase
    {
        public UserNameWSTrustBinding()
            : this(SecurityMode.Message)
        {
        }

        public UserNameWSTrustBinding(SecurityMode securityMode)
            : this(securityMode, HttpClientCredentialType.None)
        {
        }

        public UserNameWSTrustBinding(SecurityMode securityMode, HttpClientCredentialType clientCredentialType)
            : base(securityMode)
        {
            this.ClientCredentialType = clientCredentialType;
        }

        public HttpClientCredentialType ClientCredentialType { get; set; }

        protected override void ApplyTransportSecurity(HttpTransportBindingElement transport)
        {
            switch (this.ClientCredentialType)
            {
                case HttpClientCredentialType.Basic: transport.AuthenticationScheme = AuthenticationSchemes.Basic; break;
                case HttpClientCredentialType.Digest: transport.AuthenticationScheme = AuthenticationSchemes.Digest; break;
                default: throw new InvalidOperationException("Transport security for user names needs Basic or Digest.");
            }
        }

        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            if (this.SecurityMode == SecurityMode.Message) return SecurityBindingElement.CreateUserNameForCertificateBindingElement();
            if (this.SecurityMode == SecurityMode.TransportWithMessageCredential) return SecurityBindingElement.CreateUserNameOverTransportBindingElement();
            return null;
        }
    }

    public class IssuedTokenWSTrustBinding : WSTrustBindingBase
    {
        public IssuedTokenWSTrustBinding()
            : this(null, null)
        {
        }

        public IssuedTokenWSTrustBinding(Binding issuerBinding, EndpointAddress issuerAddress)
            : this(issuerBinding, issuerAddress, SecurityMode.Message, TrustVersion.WSTrust13, null)
        {
        }

        public IssuedTokenWSTrustBinding(Binding issuerBinding, EndpointAddress issuerAddress, SecurityMode securityMode, TrustVersion trustVersion, EndpointAddress issuerMetadataAddress)
            : base(securityMode, trustVersion)
        {
            this.IssuerBinding = issuerBinding;
            this.IssuerAddress = issuerAddress;
            this.IssuerMetadataAddress = issuerMetadataAddress;
            this.KeyType = SecurityKeyType.SymmetricKey;
            this.AlgorithmSuite = SecurityAlgorithmSuite.Basic256;
        }

        public SecurityAlgorithmSuite AlgorithmSuite { get; set; }
        public EndpointAddress IssuerAddress { get; set; }
        public Binding IssuerBinding { get; set; }
        public EndpointAddress IssuerMetadataAddress { get; set; }
        public SecurityKeyType KeyType { get; set; }
        public string TokenType { get; set; }

        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            var parameters = new IssuedSecurityTokenParameters(this.TokenType, this.IssuerAddress, this.IssuerBinding)
            {
                KeyType = this.KeyType,
                IssuerMetadataAddress = this.IssuerMetadataAddress,
            };
            SecurityBindingElement element;
            if (this.SecurityMode == SecurityMode.Message)
            {
                if (this.KeyType == SecurityKeyType.AsymmetricKey)
                {
                    var asymmetric = new AsymmetricSecurityBindingElement(new X509SecurityTokenParameters(X509KeyIdentifierClauseType.Thumbprint, SecurityTokenInclusionMode.Never), parameters);
                    asymmetric.EndpointSupportingTokenParameters.Signed.Clear();
                    element = asymmetric;
                }
                else
                {
                    element = SecurityBindingElement.CreateIssuedTokenForCertificateBindingElement(parameters);
                }
            }
            else if (this.SecurityMode == SecurityMode.TransportWithMessageCredential)
            {
                element = SecurityBindingElement.CreateIssuedTokenOverTransportBindingElement(parameters);
            }
            else
            {
                return null;
            }
            element.DefaultAlgorithmSuite = this.AlgorithmSuite;
            return element;
        }
    }
}
