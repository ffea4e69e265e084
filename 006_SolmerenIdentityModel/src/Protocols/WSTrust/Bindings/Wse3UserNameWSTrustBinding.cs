using System;
using System.Diagnostics.Contracts;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;
using System.ServiceModel.Security;
using Solmeren.IdentityModel.Protocols.WSTrust.Bindings;
namespace Solmeren.IdentityModel.Protocols.WSTrust.Bindings
{
    /// <summary>
    /// WS-Trust UserName binding for WSE3.
    /// </summary>
    internal class Wse3UserNameWSTrustBinding : UserNameWSTrustBinding
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Wse3UserNameWSTrustBinding"/> class.
        /// </summary>
        /// <param name="securityMode">The security mode.</param>
        public Wse3UserNameWSTrustBinding(SecurityMode securityMode)
            : base(securityMode)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Wse3UserNameWSTrustBinding"/> class.
        /// </summary>
        /// <param name="securityMode">The security mode.</param>
        /// <param name="trustVersion">The trust version.</param>
        public Wse3UserNameWSTrustBinding(SecurityMode securityMode, TrustVersion trustVersion)
            : base (securityMode)
        {
            // These checks run only after the base constructor, which never receives trustVersion.
            Contract.Requires<ArgumentNullException>(trustVersion != null, "trustVersion");
            Contract.Requires<ArgumentOutOfRangeException>(WSTrustBindingBase.ValidateTrustVersion(trustVersion), "trustVersion");
            // The version is assigned only after validation, so a null or unsupported value is
            // never stored. It replaces whatever the base constructor set.
            this.TrustVersion = trustVersion;
        }

        /// <summary>
        /// Gets or sets a value indicating whether Wse3Interoperability should be used for the client.
        /// </summary>
        public bool Wse3Interoperability
        {
            // The default is false, so the encoding stays as the base builds it unless this is
            // set.
            get; set;
        }

        /// <summary>
        /// Creates the encoding binding element.
        /// </summary>
        /// <returns>The encoding binding element.</returns>
        protected override MessageEncodingBindingElement CreateEncodingBindingElement()
        {
            MessageEncodingBindingElement messageEncoding = base.CreateEncodingBindingElement();
            // Both conditions must hold. Unlike the issued-token binding, only the encoding
            // changes here, and the security element is left alone.
            if (this.Wse3Interoperability && (this.TrustVersion == TrustVersion.WSTrustFeb2005))
            {
                // Switches to SOAP 1.1 with August 2004 addressing, replacing the base message
                // version.
                messageEncoding.MessageVersion = MessageVersion.Soap11WSAddressingAugust2004;
            }
            return messageEncoding;
        }
    }
}
