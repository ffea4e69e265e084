namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.Contracts;
    using Microsoft.IdentityModel.Tokens;

    /// <summary>
    /// samlp:Response; the assertions are kept as token elements (parsed token or raw XML).
    /// </summary>
    internal class Saml2Response : Saml2StatusResponse
    {
        private readonly Collection<SecurityTokenElement> assertions = new Collection<SecurityTokenElement>();

        public Saml2Response(Saml2Status status)
            : base(status)
        {
        }

        public Collection<SecurityTokenElement> Assertions
        {
            get { return this.assertions; }
        }
    }

    /// <summary>
    /// samlp:LogoutResponse.
    /// </summary>
    internal class Saml2LogoutResponse : Saml2StatusResponse
    {
        public Saml2LogoutResponse(Saml2Status status)
            : base(status)
        {
        }
    }

    /// <summary>
    /// samlp:ArtifactResponse; carries the resolved message, if any.
    /// </summary>
    internal class Saml2ArtifactResponse : Saml2StatusResponse
    {
        public Saml2ArtifactResponse(Saml2Status status)
            : base(status)
        {
        }

        public Saml2ArtifactResponseContent Response { get; set; }
    }

    /// <summary>
    /// The message inside an ArtifactResponse.
    /// </summary>
    internal class Saml2ArtifactResponseContent
    {
        public Saml2ArtifactResponseContent(Saml2Message samlMessage)
        {
            Contract.Requires<ArgumentNullException>(samlMessage != null, "samlMessage");
            this.SamlMessage = samlMessage;
        }

        public Saml2Message SamlMessage { get; private set; }
    }
}
