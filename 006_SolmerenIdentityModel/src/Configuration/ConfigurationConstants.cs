/*
 * Maps each endpoint-mode string to the URI scheme an address in that mode is expected to use, and
 * groups the mode, protocol-version and address string constants in nested classes that cannot be
 * instantiated. ExpectedAddressSchemes is filled once, during static initialization of the class,
 * by InitializeExpectedAddressSchemes, which keys the dictionary on the EndpointMode string values
 * and stores scheme names taken from Uri. A lookup therefore yields "http", "https" or "net.tcp".
 * 35 of the 37 mode constants have an entry. The protocol-version values are all lowercase
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// Holds configuration constants.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ConfigurationConstants
    {
        /// <summary>
        /// Hide default constructor.
        /// </summary>
        private ConfigurationConstants()
        { }

        /// <summary>
        /// Builds the table with one Add per mode. Add throws ArgumentException on a repeated key,
        /// so adding a mode twice, or two modes sharing one string value, makes the static
        /// initializer fail and the class unusable with a TypeInitializationException. Every mode
        /// whose string contains Transport or Mixed maps to https. For example, a lookup of
        /// "CertificateTransport" returns "https".
        /// </summary>
        private static Dictionary<string, string> InitializeExpectedAddressSchemes()
        {
            // Uses the default string comparer, so keys match ordinally and case-sensitively:
            // "Anonymous" is found, "anonymous" is not.
            var expectedAddressSchemes = new Dictionary<string, string>();

            // Anonymous is the only plain credential mode (neither Transport nor Mixed) that
            // expects https; Windows, Certificate and Username below expect http.
            expectedAddressSchemes.Add(EndpointMode.AnonymousEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.WindowsEndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.CertificateEndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.UsernameEndpointMode, Uri.UriSchemeHttp);
            // LocalWindows is the only mode mapped to net.tcp, the value of Uri.UriSchemeNetTcp.
            expectedAddressSchemes.Add(EndpointMode.LocalWindowsEndpointMode, Uri.UriSchemeNetTcp);

            // Transport and Mixed credential modes in this group all expect https.
            expectedAddressSchemes.Add(EndpointMode.WindowsTransportEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.CertificateTransportEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.UsernameBasicTransportEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.UsernameDigestTransportEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.WindowsMixedEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.CertificateMixedEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.UsernameMixedEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.KerberosMixedEndpointMode, Uri.UriSchemeHttps);

            // Non-mixed issued-token modes expect plain http. For example,
            // "IssuedTokenSymmetricBasic256" returns "http", while
            // "IssuedTokenMixedSymmetricBasic256" in the next group returns "https".
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenAsymmetricBasic256EndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenAsymmetricBasic256Sha256EndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenSymmetricBasic256EndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenSymmetricBasic256Sha256EndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenSymmetricTripleDesEndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenSymmetricTripleDesSha256EndpointMode, Uri.UriSchemeHttp);

            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedAsymmetricBasic256EndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedAsymmetricBasic256Sha256EndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedSymmetricBasic256EndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedSymmetricBasic256Sha256EndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedSymmetricTripleDesEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedSymmetricTripleDesSha256EndpointMode, Uri.UriSchemeHttps);

            // The WSE3 modes follow the same split: the Mixed variants expect https and the others
            // expect http.
            expectedAddressSchemes.Add(EndpointMode.UsernameWse3EndpointMode, Uri.UriSchemeHttp);
            // The key is the constant's value, "UsernameMixedWse3", so a lookup by
            // "UsernameWse3Mixed" finds nothing.
            expectedAddressSchemes.Add(EndpointMode.UsernameWse3MixedEndpointMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenSymmetricBasic256Wse3EndpointMode, Uri.UriSchemeHttp);
            expectedAddressSchemes.Add(EndpointMode.IssuedTokenMixedSymmetricBasic256Wse3EndpointMode, Uri.UriSchemeHttps);

            // The service-style modes, from artifact resolution through the security token
            // service, all expect https.
            expectedAddressSchemes.Add(EndpointMode.ArtifactResolutionMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.ReferenceMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.CertificateReferenceMode, Uri.UriSchemeHttps);
            expectedAddressSchemes.Add(EndpointMode.HomeRealmDiscoveryMode, Uri.UriSchemeHttps);
            // The key is "FederationMetadata", the value of MetadataMode, not "Metadata".
            expectedAddressSchemes.Add(EndpointMode.MetadataMode, Uri.UriSchemeHttps);
            // Last entry in the table; a new mode gets an expected scheme only if its own Add is
            // placed in this method.
            expectedAddressSchemes.Add(EndpointMode.SecurityTokenServiceMode, Uri.UriSchemeHttps);

            // Returned as is, so the field holds this same Dictionary instance; readonly on the
            // field prevents reassigning it but not calling Add or Remove on it.
            return expectedAddressSchemes;
        }

        /// <summary>
        /// Used when a user has not specified a binding in the real endpoint, indicates the "standard" expected scheme the transport should have.
        /// </summary>
        public readonly static Dictionary<string, string> ExpectedAddressSchemes = InitializeExpectedAddressSchemes();

        /// <summary>
        /// Constants for the Endpoint Mode string.
        /// </summary>
        public sealed class EndpointMode
        {
            #region Endpoint Mode

            /// <summary>
            /// These strings double as ExpectedAddressSchemes keys, so changing a value here
            /// changes which configuration string finds a scheme. Each value must stay distinct, or
            /// the Add calls in InitializeExpectedAddressSchemes throw.
            /// </summary>
            internal const string AnonymousEndpointMode = "Anonymous";
            internal const string WindowsEndpointMode = "Windows";
            internal const string CertificateEndpointMode = "Certificate";
            internal const string UsernameEndpointMode = "Username";
            internal const string LocalWindowsEndpointMode = "LocalWindows";
            internal const string WindowsTransportEndpointMode = "WindowsTransport";
            internal const string CertificateTransportEndpointMode = "CertificateTransport";
            internal const string UsernameBasicTransportEndpointMode = "UsernameBasicTransport";
            internal const string UsernameDigestTransportEndpointMode = "UsernameDigestTransport";
            internal const string CertificateMixedEndpointMode = "CertificateMixed";
            internal const string UsernameMixedEndpointMode = "UsernameMixed";
            internal const string WindowsMixedEndpointMode = "WindowsMixed";
            internal const string KerberosMixedEndpointMode = "KerberosMixed";
            internal const string IssuedTokenAsymmetricBasic256EndpointMode = "IssuedTokenAsymmetricBasic256";
            internal const string IssuedTokenAsymmetricBasic256Sha256EndpointMode = "IssuedTokenAsymmetricBasic256Sha256";
            internal const string IssuedTokenSymmetricBasic256EndpointMode = "IssuedTokenSymmetricBasic256";
            internal const string IssuedTokenSymmetricBasic256Sha256EndpointMode = "IssuedTokenSymmetricBasic256Sha256";
            internal const string IssuedTokenSymmetricTripleDesEndpointMode = "IssuedTokenSymmetricTripleDes";
            internal const string IssuedTokenSymmetricTripleDesSha256EndpointMode = "IssuedTokenSymmetricTripleDesSha256";
            internal const string IssuedTokenMixedAsymmetricBasic256EndpointMode = "IssuedTokenMixedAsymmetricBasic256";
            internal const string IssuedTokenMixedAsymmetricBasic256Sha256EndpointMode = "IssuedTokenMixedAsymmetricBasic256Sha256";
            internal const string IssuedTokenMixedSymmetricBasic256EndpointMode = "IssuedTokenMixedSymmetricBasic256";
            internal const string IssuedTokenMixedSymmetricBasic256Sha256EndpointMode = "IssuedTokenMixedSymmetricBasic256Sha256";
            internal const string IssuedTokenMixedSymmetricTripleDesEndpointMode = "IssuedTokenMixedSymmetricTripleDes";
            internal const string IssuedTokenMixedSymmetricTripleDesSha256EndpointMode = "IssuedTokenMixedSymmetricTripleDesSha256";
            internal const string UsernameWse3EndpointMode = "UsernameWse3";
            /// <summary>
            /// The value puts Mixed before Wse3, in the opposite order from the constant's name,
            /// and that value is the string a lookup must use.
            /// </summary>
            internal const string UsernameWse3MixedEndpointMode = "UsernameMixedWse3";
            internal const string IssuedTokenSymmetricBasic256Wse3EndpointMode = "IssuedTokenSymmetricBasic256Wse3";
            internal const string IssuedTokenMixedSymmetricBasic256Wse3EndpointMode = "IssuedTokenMixedSymmetricBasic256Wse3";
            /// <summary>
            /// ArtifactResolution and the other service modes down to CertificateReference all have
            /// https entries in the table.
            /// </summary>
            internal const string ArtifactResolutionMode = "ArtifactResolution";
            internal const string HomeRealmDiscoveryMode = "HomeRealmDiscovery";
            internal const string MetadataMode = "FederationMetadata";
            internal const string SecurityTokenServiceMode = "SecurityTokenService";
            internal const string ReferenceMode = "Reference";
            internal const string CertificateReferenceMode = "CertificateReference";
            /// <summary>
            /// PolicyDecisionPoint and InteractiveChallenge have no ExpectedAddressSchemes entry,
            /// so the dictionary indexer throws KeyNotFoundException for them and TryGetValue
            /// returns false.
            /// </summary>
            internal const string PolicyDecisionPointMode = "PolicyDecisionPoint";
            internal const string InteractiveChallengeMode = "InteractiveChallenge";

            #endregion Endpoint Mode

            /// <summary>
            ///   Hide default constructor.
            /// </summary>
            private EndpointMode()
            { }
        }

        /// <summary>
        /// Holds constants for protocol versions.
        /// </summary>
        public sealed class ProtocolVersions
        {
            /// <summary>
            /// Default protocol version
            /// </summary>
            public const string Default = "default";
            /// <summary>
            /// WSTrust 13 
            /// </summary>
            public const string WSTrust13 = "wstrust13";
            /// <summary>
            /// WSTrust 2005 
            /// </summary>
            public const string WSTrust2005 = "wstrust2005";
            /// <summary>
            /// SAML 1.1
            /// </summary>
            public const string Saml11 = "saml11";
            /// <summary>
            /// Liberty 1.2 
            /// </summary>
            public const string Liberty12 = "liberty12";
            /// <summary>
            /// SAML 2.0
            /// </summary>
            public const string Saml20 = "saml20";
            /// <summary>
            /// WS-Federation 1.2
            /// </summary>
            public const string WsFed12 = "wsfed12";
            /// <summary>
            /// STORK1
            /// </summary>
            public const string Stork = "stork";
            /// <summary>
            /// STORK2
            /// </summary>
            public const string Stork2 = "stork2";
            /// <summary>
            /// eIDAS 1.1
            /// </summary>
            public const string Eidas11 = "eidas11";
            /// <summary>
            /// OAuth 2.0
            /// </summary>
            public const string OAuth20 = "oauth20";
            /// <summary>
            /// OpenID Connect 1.0
            /// </summary>
            public const string OpenIdConnect10 = "openidconnect10";

            /// <summary>
            /// Hide default constructors
            /// </summary>
            private ProtocolVersions()
            { }
        }

        /// <summary>
        /// Constants used for defining addresses in the configuration file.
        /// </summary>
        public static class AddressConstants
        {
            /// <summary>
            /// Represents the hostname for the local computer.
            /// </summary>
            public const string Localhost = "localhost";
        }
    }
}
