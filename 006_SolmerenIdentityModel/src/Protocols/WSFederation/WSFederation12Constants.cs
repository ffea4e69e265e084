/*
 * Collects the WS-Federation constants the protocol code shares: the namespace and prefix, a
 * protocol binding URI, authentication type URIs, element and attribute names, wa action values,
 * query parameter names and fault codes. Each group is a sealed nested class with a private
 * constructor, so the values are reached only through the type names and no instances can be made.
 */
namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Used for Protocol level message definitions
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class WSFederation12Constants
    {
        /// <summary>
        /// Namespace URI for federation elements, paired with the prefix below.
        /// </summary>
        public const string Namespace = "http://docs.oasis-open.org/wsfed/federation/200706";
        public const string Prefix = "fed";

        private WSFederation12Constants()
        {
        }

        /// <summary>
        /// Holds the WS-Federation binding URI; its string constant is private, so only the Uri
        /// form is visible outside.
        /// </summary>
        public sealed class ProtocolBindings
        {
            const string WsFederationString = "http://schemas.xmlsoap.org/ws/2003/07/secext";

            private ProtocolBindings()
            {
            }

            /// <summary>
            /// Built once on first use of the class; Uri values cannot be constants, hence static
            /// readonly.
            /// </summary>
            public static readonly Uri WsFederation = new Uri(ProtocolBindings.WsFederationString);
        }

        /// <summary>
        /// Each authentication type appears twice: as an internal string constant and as a public
        /// Uri built from it. Windows is a URN, while the others all begin with NamespaceString.
        /// </summary>
        public sealed class AuthenticationTypes
        {
            internal const string NamespaceString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes";
            internal const string UnknownString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/unknown";
            internal const string DefaultString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/default";
            internal const string SslString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/Ssl";
            internal const string SslAndKeyString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/SslAndKey";
            internal const string SslAndStrongPassswordString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/SslAndStrongPasssword";
            internal const string SslAndStrongPasswordWithExpirationString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/SslAndStrongPasswordWithExpiration";
            internal const string SmartcardString = "http://docs.oasis-open.org/wsfed/authorization/200706/authntypes/smartcard";
            internal const string WindowsString = "urn:federation:authentication:windows";

            private AuthenticationTypes()
            {
            }

            /// <summary>
            /// The Uris are built from the strings when the type initializes, so changing a string
            /// also changes the matching Uri.
            /// </summary>
            public static readonly Uri Unknown = new Uri(WSFederation12Constants.AuthenticationTypes.UnknownString);
            public static readonly Uri Default = new Uri(WSFederation12Constants.AuthenticationTypes.DefaultString);
            public static readonly Uri Ssl = new Uri(WSFederation12Constants.AuthenticationTypes.SslString);
            public static readonly Uri SslAndKey = new Uri(WSFederation12Constants.AuthenticationTypes.SslAndKeyString);
            public static readonly Uri SslAndStrongPasssword = new Uri(WSFederation12Constants.AuthenticationTypes.SslAndStrongPassswordString);
            public static readonly Uri SslAndStrongPasswordWithExpiration = new Uri(WSFederation12Constants.AuthenticationTypes.SslAndStrongPasswordWithExpirationString);
            public static readonly Uri Smartcard = new Uri(WSFederation12Constants.AuthenticationTypes.SmartcardString);
            public static readonly Uri Windows = new Uri(WSFederation12Constants.AuthenticationTypes.WindowsString);
        }

        public sealed class AttributeNames
        {
            public const string AllowCache = "AllowCache";

            private AttributeNames()
            {
            }
        }

        public sealed class ElementNames
        {
            /// <summary>
            /// Also serves as the key under which the payload binding stores a request's Freshness
            /// in RequestSecurityToken.Properties.
            /// </summary>
            public const string Freshness = "Freshness";

            private ElementNames()
            {
            }
        }

        public sealed class Actions
        {
            /// <summary>
            /// Values of the wa parameter, one per message kind, each carrying the suffix 1.0.
            /// </summary>
            public const string Attribute = "wattr1.0";
            public const string Pseudonym = "wpseudo1.0";
            public const string SignIn = "wsignin1.0";
            public const string SignOut = "wsignout1.0";
            public const string SignOutCleanup = "wsignoutcleanup1.0";

            private Actions()
            {
            }
        }

        public sealed class Parameters
        {
            /// <summary>
            /// Query string parameter names. The payload binding's error messages refer to the
            /// names for Request, RequestPtr, Result and ResultPtr; each pointer names a URI whose
            /// content is fetched when the matching inline value is empty.
            /// </summary>
            public const string Action = "wa";
            public const string Reply = "wreply";
            public const string Resource = "wres";
            public const string Context = "wctx";
            public const string Policy = "wp";
            public const string CurrentTime = "wct";
            public const string Realm = "wtrealm";
            public const string Request = "wreq";
            public const string RequestPtr = "wreqptr";
            public const string Result = "wresult";
            public const string ResultPtr = "wresultptr";
            public const string Encoding = "wencoding";
            public const string HomeRealm = "whr";
            public const string Freshness = "wfresh";
            public const string Federation = "wfed";
            public const string AuthenticationType = "wauth";
            public const string Attribute = "wattr";
            public const string AttributePtr = "wattrptr";
            public const string Pseudonym = "wpseudo";
            public const string PseudonymPtr = "wpseudoptr";

            private Parameters()
            {
            }
        }

        public sealed class FaultCodeValues
        {
            /// <summary>
            /// Local names of WS-Federation fault codes as plain strings, with no namespace
            /// attached.
            /// </summary>
            public const string NoPseudonymInScope = "NoPseudonymInScope";
            public const string AlreadySignedIn = "AlreadySignedIn";
            public const string NotSignedIn = "NotSignedIn";
            public const string BadRequest = "BadRequest";
            public const string NoMatchInScope = "NoMatchInScope";
            public const string NeedFresherCredentials = "NeedFresherCredentials";
            public const string SpecificPolicy = "SpecificPolicy";
            public const string UnsupportedClaimsDialect = "UnsupportedClaimsDialect";
            public const string RstParameterNotAccepted = "RstParameterNotAccepted";
            public const string IssuerNameNotSupported = "IssuerNameNotSupported";
            public const string UnsupportedEncoding = "UnsupportedEncoding";

            private FaultCodeValues()
            {
            }
        }
    }
}
