using System;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
using System.ServiceModel.Security;
namespace Solmeren.IdentityModel.Protocols.WSTrust.Bindings
{
    /// <summary>
    /// Issued token binding for WSE3.
    /// </summary>
    internal class Wse3IssuedTokenWSTrustBinding : IssuedTokenWSTrustBinding
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Wse3IssuedTokenWSTrustBinding"/> class.
        /// </summary>
        public Wse3IssuedTokenWSTrustBinding() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Wse3IssuedTokenWSTrustBinding"/> class.
        /// </summary>
        /// <param name="issuerBinding">Binding for the issuing authority.</param>
        /// <param name="issuerAddress">Endpoint address for the issuing authority.</param>
        /// <param name="securityMode">The security mode.</param>
        /// <param name="trustVersion">The trust version.</param>
        /// <param name="issuerMetadataAddress">Endpoint address for the MEX endpoint.</param>
        public Wse3IssuedTokenWSTrustBinding(Binding issuerBinding, EndpointAddress issuerAddress, SecurityMode securityMode, TrustVersion trustVersion, EndpointAddress issuerMetadataAddress)
            : base(issuerBinding, issuerAddress, securityMode, trustVersion, issuerMetadataAddress)
        {
            // The base constructor has already received trustVersion before these checks run. A
            // null or unsupported version is rejected here, after that call.
            Contract.Requires<ArgumentNullException>(trustVersion != null, "trustVersion");
            Contract.Requires<ArgumentOutOfRangeException>(WSTrustBindingBase.ValidateTrustVersion(trustVersion), "trustVersion");
        }

        /// <summary>
        /// Gets or sets a value indicating whether Wse3Interoperability should be used for the client.
        /// </summary>
        public bool Wse3Interoperability
        {
            // The default is false, so the WSE3 adjustments below apply only when this is set
            // explicitly.
            get; set;
        }

        /// <summary>
        /// Creates the security binding element.
        /// </summary>
        /// <returns>The security binding element.</returns>
        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            // The base builds the full element first, and this method only adjusts it.
            SecurityBindingElement sbe = base.CreateSecurityBindingElement();

            // Both conditions must hold. With any other trust version the flag has no effect.
            if (this.Wse3Interoperability && (this.TrustVersion == TrustVersion.WSTrustFeb2005))
            {
                // The base may produce a non-symmetric element, and that element is returned
                // unchanged.
                SymmetricSecurityBindingElement ssbe = sbe as SymmetricSecurityBindingElement;
                if (ssbe != null)
                {
                    // The message is signed and then encrypted, and the signature itself is not
                    // encrypted.
                    ssbe.MessageProtectionOrder = MessageProtectionOrder.SignBeforeEncrypt;
                }
            }
            return sbe;
        }

        /// <summary>
        /// Creates the encoding binding element.
        /// </summary>
        /// <returns>The encoding binding element.</returns>
        protected override MessageEncodingBindingElement CreateEncodingBindingElement()
        {
            MessageEncodingBindingElement messageEncoding = base.CreateEncodingBindingElement();

            if (this.Wse3Interoperability && (this.TrustVersion == TrustVersion.WSTrustFeb2005))
            {
                // Switches to SOAP 1.1 with August 2004 addressing, replacing the message version
                // chosen by the base.
                messageEncoding.MessageVersion = MessageVersion.Soap11WSAddressingAugust2004;
            }

            return messageEncoding;
        }
    }
}
