// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SecurityTokenElement, a token held either as object or as XML.
namespace Microsoft.IdentityModel.Tokens
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Microsoft.IdentityModel.Claims;

    public class SecurityTokenElement
    {
        private readonly SecurityTokenHandlerCollection handlers;
        private SecurityToken token;

        public SecurityTokenElement(SecurityToken securityToken)
        {
            if (securityToken == null) throw new ArgumentNullException("securityToken");
            this.token = securityToken;
        }

        public SecurityTokenElement(XmlElement securityTokenXml, SecurityTokenHandlerCollection securityTokenHandlers)
        {
            if (securityTokenXml == null) throw new ArgumentNullException("securityTokenXml");
            if (securityTokenHandlers == null) throw new ArgumentNullException("securityTokenHandlers");
            this.SecurityTokenXml = securityTokenXml;
            this.handlers = securityTokenHandlers;
        }

        public XmlElement SecurityTokenXml { get; private set; }

        /// <summary>The token, read from the XML with the handlers on first use.</summary>
        public SecurityToken GetSecurityToken()
        {
            if (this.token == null)
            {
                using (var reader = new XmlNodeReader(this.SecurityTokenXml))
                {
                    reader.MoveToContent();
                    this.token = this.handlers.ReadToken(reader);
                }
            }
            return this.token;
        }
    }
}
