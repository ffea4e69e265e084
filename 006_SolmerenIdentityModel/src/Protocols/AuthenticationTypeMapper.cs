/*
 * Translates authentication method URIs between SAML 1.1 and SAML 2.0 forms, and between those
 * URIs and a normalized string form, using fixed lookup tables. ConvertToSaml11 and ConvertToSaml2
 * search the private equivalence table in opposite directions. Normalize and Denormalize search
 * whichever string-to-Uri table the caller passes, such as WsTrust, Saml11 or Saml2. Each lookup
 * takes the first matching entry in array order. On a miss it passes the value through rather than
 * failing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Solmeren.IdentityModel.Protocols
{
    using Solmeren.IdentityModel.Protocols.Saml11;
    using Solmeren.IdentityModel.Protocols.Saml2;
    using Solmeren.IdentityModel.Protocols.WSFederation;

    /// <summary>
    /// Provides functionality for mapping authentication types from WS-Federation to SAML tokens.
    /// </summary>
    internal static class AuthenticationTypeMapper
    {
        /// <summary>
        /// Matches the SAML 2.0 column (Item2) and returns the SAML 1.1 column (Item1). For
        /// example, Saml2 Kerberos becomes SamlConstants Kerberos, and PasswordProtectedTransport
        /// comes back as the WS-Federation Windows type rather than a SamlConstants value.
        /// </summary>
        public static Uri ConvertToSaml11(Uri authenticationMethod)
        {
            // With the Code Contracts rewriter, a failed check throws ArgumentNullException
            // carrying this message.
            Contract.Requires<ArgumentNullException>(authenticationMethod != null, "authenticationMethod != null");
            Contract.Ensures(Contract.Result<Uri>() != null);
            // Uri's == operator compares by value, so an equal Uri built elsewhere still matches,
            // not only the same instance.
            var match = SamlEquivalenceTable.FirstOrDefault(a => a.Item2 == authenticationMethod);
            // On a miss the input is returned unchanged, which is also what keeps the non-null
            // postcondition above true.
            var result = (match != null) ? match.Item1 : authenticationMethod;
            return result;
        }

        /// <summary>
        /// Inverse of ConvertToSaml11: it matches Item1 and returns Item2. HardwareToken and Xkms
        /// have no row in the equivalence table, so those SAML 1.1 URIs come back as they are.
        /// </summary>
        public static Uri ConvertToSaml2(Uri authenticationMethod)
        {
            Contract.Requires<ArgumentNullException>(authenticationMethod != null, "authenticationMethod != null");
            Contract.Ensures(Contract.Result<Uri>() != null);
            var match = SamlEquivalenceTable.FirstOrDefault(a => a.Item1 == authenticationMethod);
            var result = (match != null) ? match.Item2 : authenticationMethod;
            return result;
        }

        public static Uri Denormalize(string normalizedAuthenticationMethod, IEnumerable<Tuple<string, Uri>> mappingTable)
        {
            // An empty string also fails this check and is reported as ArgumentNullException, not
            // ArgumentException.
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(normalizedAuthenticationMethod), "!string.IsNullOrEmpty(normalizedAuthenticationMethod)");
            Contract.Requires<ArgumentNullException>(mappingTable != null, "mappingTable != null");
            Contract.Ensures(Contract.Result<Uri>() != null);
            // Ordinal comparison requires every character, including case, to match exactly, so a
            // differently cased URI string misses and falls through to the Uri constructor below.
            var match = mappingTable.FirstOrDefault(a => string.Equals(normalizedAuthenticationMethod, a.Item1, StringComparison.Ordinal));
            // The fallback parses the string itself, and new Uri throws UriFormatException for
            // text that is not an absolute URI. For example, Denormalize(".../smartcard", Saml11)
            // finds no smartcard row and returns a Uri built from that string.
            var result = (match != null) ? match.Item2 : new Uri(normalizedAuthenticationMethod);
            return result;
        }

        /// <summary>
        /// Maps a protocol Uri back to its normalized string. For example,
        /// Normalize(Saml2Constants.AuthenticationContextClasses.Kerberos, Saml2) returns the
        /// .../authenticationmethod/kerberos string.
        /// </summary>
        public static string Normalize(Uri unnormalizedAuthenticationMethod, IEnumerable<Tuple<string, Uri>> mappingTable)
        {
            Contract.Requires<ArgumentNullException>(unnormalizedAuthenticationMethod != null, "unnormalizedAuthenticationMethod != null");
            Contract.Requires<ArgumentNullException>(mappingTable != null, "mappingTable != null");
            Contract.Ensures(!string.IsNullOrEmpty(Contract.Result<string>()));
            var match = mappingTable.FirstOrDefault(a => unnormalizedAuthenticationMethod == a.Item2);
            // AbsoluteUri throws InvalidOperationException for a relative Uri, so an unmatched
            // relative Uri fails here instead of being passed through.
            var result = (match != null) ? match.Item1 : unnormalizedAuthenticationMethod.AbsoluteUri;
            return result;
        }

        /// <summary>
        /// Pairs normalized strings with WS-Federation authentication types, in the shape Normalize
        /// and Denormalize take. Note that the password key maps to the SSL-and-strong-password
        /// type.
        /// </summary>
        public static Tuple<string, Uri>[] WsTrust = new[]
        {
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/unspecified", WSFederation12Constants.AuthenticationTypes.Unknown),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/tlsclient", WSFederation12Constants.AuthenticationTypes.Ssl),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/smartcard", WSFederation12Constants.AuthenticationTypes.Smartcard),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/password", WSFederation12Constants.AuthenticationTypes.SslAndStrongPasssword),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/windows", WSFederation12Constants.AuthenticationTypes.Windows)
        };

        /// <summary>
        /// Uses the same string keys, paired with SAML 1.1 methods. The windows key uses the
        /// WS-Federation Windows type, matching the last row of the equivalence table, so a
        /// Normalize then ConvertToSaml2 path stays consistent.
        /// </summary>
        public static Tuple<string, Uri>[] Saml11 = new[]
        {
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/hardwaretoken", SamlConstants.AuthenticationMethods.HardwareToken),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/kerberos", SamlConstants.AuthenticationMethods.Kerberos),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/password", SamlConstants.AuthenticationMethods.Password),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/pgp", SamlConstants.AuthenticationMethods.Pgp),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/secureremotepassword", SamlConstants.AuthenticationMethods.SecureRemotePassword),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/signature", SamlConstants.AuthenticationMethods.XmlDSig),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/spki", SamlConstants.AuthenticationMethods.Spki),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/tlsclient", SamlConstants.AuthenticationMethods.TlsClient),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/unspecified", SamlConstants.AuthenticationMethods.Unspecified),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/x509", SamlConstants.AuthenticationMethods.X509),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/xkms", SamlConstants.AuthenticationMethods.Xkms),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/windows", WSFederation12Constants.AuthenticationTypes.Windows)
        };

        /// <summary>
        /// Pairs SAML 2.0 context classes with the same strings. Here windows maps to
        /// PasswordProtectedTransport, and smartcardpki appears only in this table, so it has no
        /// SAML 1.1 counterpart in either conversion.
        /// </summary>
        public static Tuple<string, Uri>[] Saml2 = new Tuple<string, Uri>[]
        {
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/kerberos", Saml2Constants.AuthenticationContextClasses.Kerberos),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/password", Saml2Constants.AuthenticationContextClasses.Password),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/pgp", Saml2Constants.AuthenticationContextClasses.Pgp),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/secureremotepassword", Saml2Constants.AuthenticationContextClasses.SecureRemotePassword),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/signature", Saml2Constants.AuthenticationContextClasses.XmlDSig),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/spki", Saml2Constants.AuthenticationContextClasses.Spki),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/smartcard", Saml2Constants.AuthenticationContextClasses.Smartcard),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/smartcardpki", Saml2Constants.AuthenticationContextClasses.SmartcardPki),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/tlsclient", Saml2Constants.AuthenticationContextClasses.TlsClient),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/unspecified", Saml2Constants.AuthenticationContextClasses.Unspecified),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/x509", Saml2Constants.AuthenticationContextClasses.X509),
            Tuple.Create("http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/windows", Saml2Constants.AuthenticationContextClasses.PasswordProtectedTransport)
        };

        /// <summary>
        /// Each row pairs a SAML 1.1 value (Item1) with a SAML 2.0 value (Item2) for the two
        /// Convert methods. If a value appeared in two rows, the earlier row would win in that
        /// lookup direction, so row order matters when adding entries.
        /// </summary>
        private static Tuple<Uri, Uri>[] SamlEquivalenceTable = new[]
        {
            Tuple.Create(SamlConstants.AuthenticationMethods.Kerberos, Saml2Constants.AuthenticationContextClasses.Kerberos),
            Tuple.Create(SamlConstants.AuthenticationMethods.Password, Saml2Constants.AuthenticationContextClasses.Password),
            Tuple.Create(SamlConstants.AuthenticationMethods.Pgp, Saml2Constants.AuthenticationContextClasses.Pgp),
            Tuple.Create(SamlConstants.AuthenticationMethods.SecureRemotePassword, Saml2Constants.AuthenticationContextClasses.SecureRemotePassword),
            Tuple.Create(SamlConstants.AuthenticationMethods.Spki, Saml2Constants.AuthenticationContextClasses.Spki),
            Tuple.Create(SamlConstants.AuthenticationMethods.TlsClient, Saml2Constants.AuthenticationContextClasses.TlsClient),
            Tuple.Create(SamlConstants.AuthenticationMethods.Unspecified, Saml2Constants.AuthenticationContextClasses.Unspecified),
            Tuple.Create(SamlConstants.AuthenticationMethods.X509, Saml2Constants.AuthenticationContextClasses.X509),
            Tuple.Create(SamlConstants.AuthenticationMethods.XmlDSig, Saml2Constants.AuthenticationContextClasses.XmlDSig),
            Tuple.Create(WSFederation12Constants.AuthenticationTypes.Windows, Saml2Constants.AuthenticationContextClasses.PasswordProtectedTransport)
        };
    }
}
