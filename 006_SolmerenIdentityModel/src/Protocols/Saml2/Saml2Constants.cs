/*
 * Fixed SAML 2.0 namespace names, prefixes and URIs. Saml2ProtocolSerializer uses the namespaces,
 * prefixes and version when it reads and writes messages. The nested classes group well-known URIs
 * by kind: bindings, status codes, name identifier formats, authentication context classes,
 * confirmation methods and attribute name formats. The URI members are static readonly Uri
 * instances, created once when each nested class is first used, so callers can compare against
 * them and assign them without creating new Uri objects.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;

    /// <summary>
    /// Names and URIs of SAML 2.0 (protocol, bindings, status codes, formats).
    /// </summary>
    internal static class Saml2Constants
    {
        /// <summary>
        /// Namespace of assertion elements such as Issuer, NameID, Subject and Assertion;
        /// Saml2ProtocolSerializer looks children up by this exact string.
        /// </summary>
        public const string Namespace = "urn:oasis:names:tc:SAML:2.0:assertion";
        /// <summary>
        /// Namespace of protocol messages; the serializer rejects a root element in any other
        /// namespace.
        /// </summary>
        public const string ProtocolNamespace = "urn:oasis:names:tc:SAML:2.0:protocol";
        /// <summary>
        /// Prefix bound to the assertion namespace on each written root, so nested assertion
        /// elements reuse it.
        /// </summary>
        public const string Prefix = "saml";
        public const string ProtocolPrefix = "samlp";
        /// <summary>
        /// A message read from XML must carry exactly this string as its Version attribute, or
        /// reading fails.
        /// </summary>
        public const string Version = "2.0";

        public static class ProtocolBindings
        {
            /// <summary>
            /// URIs that identify SAML protocol bindings.
            /// </summary>
            public static readonly Uri HttpPost = new Uri("urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");
            public static readonly Uri HttpRedirect = new Uri("urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect");
            public static readonly Uri HttpArtifact = new Uri("urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Artifact");
            public static readonly Uri Soap = new Uri("urn:oasis:names:tc:SAML:2.0:bindings:SOAP");
        }

        public static class StatusCodes
        {
            /// <summary>
            /// Top-level status code URIs. The serializer writes and reads any absolute URI as a
            /// status code, so it is not limited to this list.
            /// </summary>
            public static readonly Uri Success = new Uri("urn:oasis:names:tc:SAML:2.0:status:Success");
            public static readonly Uri Requester = new Uri("urn:oasis:names:tc:SAML:2.0:status:Requester");
            public static readonly Uri Responder = new Uri("urn:oasis:names:tc:SAML:2.0:status:Responder");
            public static readonly Uri VersionMismatch = new Uri("urn:oasis:names:tc:SAML:2.0:status:VersionMismatch");
            public static readonly Uri RequestDenied = new Uri("urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
            public static readonly Uri TooManyResponses = new Uri("urn:oasis:names:tc:SAML:2.0:status:TooManyResponses");
            public static readonly Uri NoAuthnContext = new Uri("urn:oasis:names:tc:SAML:2.0:status:NoAuthnContext");
            public static readonly Uri NoPassive = new Uri("urn:oasis:names:tc:SAML:2.0:status:NoPassive");
            public static readonly Uri PartialLogout = new Uri("urn:oasis:names:tc:SAML:2.0:status:PartialLogout");
        }

        public static class NameIdentifierFormats
        {
            /// <summary>
            /// This name identifier format uses a SAML 1.1 URN, unlike the other entries here.
            /// </summary>
            public static readonly Uri Unspecified = new Uri("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
            public static readonly Uri Entity = new Uri("urn:oasis:names:tc:SAML:2.0:nameid-format:entity");
        }

        public static class AuthenticationContextClasses
        {
            /// <summary>
            /// Authentication context class URIs, usable as class references in a requested
            /// authentication context.
            /// </summary>
            public static readonly Uri Kerberos = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:Kerberos");
            public static readonly Uri Password = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:Password");
            public static readonly Uri PasswordProtectedTransport = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport");
            public static readonly Uri Pgp = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:PGP");
            public static readonly Uri SecureRemotePassword = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:SecureRemotePassword");
            public static readonly Uri Smartcard = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:Smartcard");
            public static readonly Uri SmartcardPki = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:SmartcardPKI");
            public static readonly Uri Spki = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:SPKI");
            public static readonly Uri TlsClient = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:TLSClient");
            public static readonly Uri Unspecified = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:unspecified");
            public static readonly Uri X509 = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:X509");
            public static readonly Uri XmlDSig = new Uri("urn:oasis:names:tc:SAML:2.0:ac:classes:XMLDSig");
        }

        public static class ConfirmationMethods
        {
            /// <summary>
            /// Subject confirmation method URIs.
            /// </summary>
            public static readonly Uri Bearer = new Uri("urn:oasis:names:tc:SAML:2.0:cm:bearer");
            public static readonly Uri SenderVouches = new Uri("urn:oasis:names:tc:SAML:2.0:cm:sender-vouches");
        }

        public static class AttributeNameFormats
        {
            public static readonly System.Uri Basic = new System.Uri("urn:oasis:names:tc:SAML:2.0:attrname-format:basic");
            public static readonly System.Uri Uri = new System.Uri("urn:oasis:names:tc:SAML:2.0:attrname-format:uri");
        }
    }
}
