namespace Solmeren.IdentityModel.Extensions {
    using System;
    using System.Diagnostics.Contracts;
    using System.IO;
    using System.IdentityModel.Tokens;
    using System.Xml;
    using Microsoft.IdentityModel.Protocols.WSTrust;
    using Microsoft.IdentityModel.Tokens;
    using Diagnostic;

    /// <summary>
    /// Helpers for moving tokens between WS-Trust response objects and string or XML form.
    /// </summary>
    static class SecurityTokenElementExtension {
        public static Uri GetReplyTo(this RequestSecurityTokenResponse response) {
            Uri realm;
            // Only an absolute URI is accepted. A null, empty or relative ReplyTo throws instead
            // of returning a value.
            if ( !Uri.TryCreate(response.ReplyTo, UriKind.Absolute, out realm) ) {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("The ReplyTo Address for the Relying Party was either not set or not a valid absolute URI.");
            }
            return realm;
        }

        public static SecurityTokenElement ToSecurityTokenElement(this RequestedSecurityToken requestedSecurityToken, SecurityTokenHandlerCollection securityTokenHandlers) {
            Contract.Requires<ArgumentNullException>(requestedSecurityToken != null, "requestedSecurityToken");
            Contract.Requires<ArgumentNullException>(securityTokenHandlers != null, "securityTokenHandlers");

            // we favor xml, but will take what we are given.
            SecurityTokenElement securityTokenElement;
            // Raw XML takes precedence, so the handlers are used only when the XML form is absent.
            if ( requestedSecurityToken.SecurityTokenXml != null ) {
                securityTokenElement = new SecurityTokenElement(requestedSecurityToken.SecurityTokenXml, securityTokenHandlers);
            }
            else {
                securityTokenElement = new SecurityTokenElement( requestedSecurityToken.SecurityToken );
            }
            return securityTokenElement;
        }

        /// <summary>
        /// This method first determines if the SecurityToken or XML element is present.
        /// Then returns a string with its contents if available.
        /// Order of precedence is SecurityTokenXml, SecurityToken.
        /// For a SecurityToken, usage of the 'securityTokenHandlers' is required to serialize.
        /// </summary>
        /// <returns>The contents of the SecurityToken or SecurityTokenXml if != null else null.</returns>
        public static string WriteToString(this SecurityTokenElement tokenElement, SecurityTokenHandlerCollection securityTokenHandlers) {
            Contract.Requires<ArgumentNullException>(tokenElement != null, "tokenElement");

            string data;
            if ( tokenElement.SecurityTokenXml != null ) {
                data = tokenElement.SecurityTokenXml.OuterXml;
            }
            else {
                SecurityToken token = tokenElement.GetSecurityToken();
                // Without handlers, or when no handler can write this token type, the result is
                // null rather than an exception.
                if ( (securityTokenHandlers != null) && securityTokenHandlers.CanWriteToken(token) ) {
                    using ( StringWriter sw = new StringWriter() ) {
                        // The XmlWriter must be disposed before sw is read, so that its buffered
                        // output is flushed into the StringWriter.
                        using ( XmlWriter xw = XmlWriter.Create(sw) )
                            securityTokenHandlers.WriteToken(xw, token);

                        data = sw.ToString();
                    }
                }
                else {
                    data = null;
                }
            }
            return data;
        }

        /// <summary>
        /// This method first determines if the SecurityToken or XML element is present.
        /// Then returns a string with its contents if available.
        /// Order of precedence is SecurityTokenXml, SecurityToken
        /// For a SecurityToken, usage of the 'securityTokenHandlers' is required to serialize.
        /// </summary>
        /// <returns>The contents of the SecurityToken or SecurityTokenXml if != null else null.</returns>
        public static XmlElement WriteToXmlElement(this SecurityTokenElement tokenElement, SecurityTokenHandlerCollection securityTokenHandlers) {
            Contract.Requires<ArgumentNullException>(tokenElement != null, "tokenElement");

            XmlElement xmlElement;
            if ( tokenElement.SecurityTokenXml != null ) {
                xmlElement = tokenElement.SecurityTokenXml;
            }
            else {
                SecurityToken token = tokenElement.GetSecurityToken();
                // The same rule applies as in WriteToString: no handlers, or no handler able to
                // write the token, gives null.
                if ( securityTokenHandlers != null && securityTokenHandlers.CanWriteToken(token) ) {
                    XmlDocument doc = new XmlDocument();
                    // Disposing this writer commits the written nodes into doc, so DocumentElement
                    // is read only after the using block ends.
                    using ( XmlWriter xw = doc.CreateNavigator().AppendChild() ) {
                        securityTokenHandlers.WriteToken(xw, token);
                    }
                    xmlElement = doc.DocumentElement;
                }
                else {
                    xmlElement = null;
                }
            }
            return xmlElement;
        }
    }
}
