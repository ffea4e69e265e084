/*
 * Holds the fixed SAML 1.1 names: the assertion and protocol namespaces with their prefixes,
 * authentication method URIs, status codes as qualified names, binding and profile URIs, and a
 * name identifier format. Every value is static and is built once, when the class is first used.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace Solmeren.IdentityModel.Protocols.Saml11
{
    /// <summary>
    /// Names and URIs of SAML 1.1 (protocol, bindings, status codes, authentication methods).
    /// </summary>
    internal static class SamlConstants
    {
        /// <summary>
        /// Assertion and protocol elements live in separate namespaces, and both namespace URNs
        /// carry the 1.0 version segment even though the class describes SAML 1.1.
        /// </summary>
        public const string Namespace = "urn:oasis:names:tc:SAML:1.0:assertion";
        public const string ProtocolNamespace = "urn:oasis:names:tc:SAML:1.0:protocol";
        public const string Prefix = "saml";
        public const string ProtocolPrefix = "samlp";

        /// <summary>
        /// Most of these method identifiers sit under the SAML am URN, while Kerberos, secure
        /// remote password, TLS client and XML signature are named by IETF RFC URNs.
        /// </summary>
        public static class AuthenticationMethods
        {
            public static readonly Uri Password = new Uri("urn:oasis:names:tc:SAML:1.0:am:password");
            public static readonly Uri Kerberos = new Uri("urn:ietf:rfc:1510");
            public static readonly Uri SecureRemotePassword = new Uri("urn:ietf:rfc:2945");
            public static readonly Uri HardwareToken = new Uri("urn:oasis:names:tc:SAML:1.0:am:HardwareToken");
            public static readonly Uri TlsClient = new Uri("urn:ietf:rfc:2246");
            public static readonly Uri X509 = new Uri("urn:oasis:names:tc:SAML:1.0:am:X509-PKI");
            public static readonly Uri Pgp = new Uri("urn:oasis:names:tc:SAML:1.0:am:PGP");
            public static readonly Uri Spki = new Uri("urn:oasis:names:tc:SAML:1.0:am:SPKI");
            public static readonly Uri Xkms = new Uri("urn:oasis:names:tc:SAML:1.0:am:XKMS");
            public static readonly Uri XmlDSig = new Uri("urn:ietf:rfc:3075");
            public static readonly Uri Unspecified = new Uri("urn:oasis:names:tc:SAML:1.0:am:unspecified");
        }

        public static class StatusCodes
        {
            /// <summary>
            /// Status codes are qualified names in the protocol namespace, not in the assertion
            /// namespace.
            /// </summary>
            public static readonly XmlQualifiedName Success = new XmlQualifiedName("Success", ProtocolNamespace);
            public static readonly XmlQualifiedName Requester = new XmlQualifiedName("Requester", ProtocolNamespace);
            public static readonly XmlQualifiedName Responder = new XmlQualifiedName("Responder", ProtocolNamespace);
            public static readonly XmlQualifiedName VersionMismatch = new XmlQualifiedName("VersionMismatch", ProtocolNamespace);
            public static readonly XmlQualifiedName RequestVersionTooHigh = new XmlQualifiedName("RequestVersionTooHigh", ProtocolNamespace);
            public static readonly XmlQualifiedName RequestVersionTooLow = new XmlQualifiedName("RequestVersionTooLow", ProtocolNamespace);
            public static readonly XmlQualifiedName RequestVersionDeprecated = new XmlQualifiedName("RequestVersionDeprecated", ProtocolNamespace);
            public static readonly XmlQualifiedName TooManyResponses = new XmlQualifiedName("TooManyResponses", ProtocolNamespace);
            public static readonly XmlQualifiedName RequestDenied = new XmlQualifiedName("RequestDenied", ProtocolNamespace);
            /// <summary>
            /// This code and the five before it are left out of TopLevelCodes below, which keeps
            /// only Success, Requester, Responder and VersionMismatch.
            /// </summary>
            public static readonly XmlQualifiedName ResourceNotRecognized = new XmlQualifiedName("ResourceNotRecognized", ProtocolNamespace);

            /// <summary>
            /// The codes allowed at the top of a status.
            /// </summary>
            public static readonly ReadOnlyCollection<XmlQualifiedName> TopLevelCodes = new ReadOnlyCollection<XmlQualifiedName>(new[] { Success, Requester, Responder, VersionMismatch });
        }

        /// <summary>
        /// The browser POST profile and the two artifact profiles share the SAML 1.0 URN space,
        /// while the Shibboleth request profile uses its own URN under mace.
        /// </summary>
        public static class ProtocolBindings
        {
            public static readonly Uri Soap = new Uri("urn:oasis:names:tc:SAML:1.0:bindings:SOAP-binding");
            public static readonly Uri HttpPost = new Uri("urn:oasis:names:tc:SAML:1.0:profiles:browser-post");
            public static readonly Uri HttpArtifact01 = new Uri("urn:oasis:names:tc:SAML:1.0:profiles:artifact-01");
            public static readonly Uri HttpArtifact02 = new Uri("urn:oasis:names:tc:SAML:1.0:profiles:artifact-02");
            public static readonly Uri HttpShibboleth = new Uri("urn:mace:shibboleth:1.0:profiles:AuthnRequest");
        }

        /// <summary>
        /// Unlike the other values here, this format URI carries the SAML 1.1 version.
        /// </summary>
        public static class NameIdentifierFormats
        {
            public static readonly Uri Unspecified = new Uri("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
        }
    }
}
