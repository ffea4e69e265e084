/*
 * Drives a WS-Federation sign-in at the running site for three relying-party realms and checks the
 * token each one receives. SignIn fetches the sign-in page, submits the login form only when a
 * Password field is shown, and parses the wresult field posted back into an XmlDocument. The SAML
 * 2.0 and encrypted cases both end in SignedAssertionName, which verifies the signature through
 * SamlSite before it reads the NameID. The simple web token case recomputes the HMAC over the
 * token text, validates the token with the library handler fed by KeyResolver, and then shows that
 * a one-letter change makes validation throw.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;
using Solmeren.IdentityModel.Tokens;
using Solmeren.IdentityModel.Tokens.SimpleWebToken;
using Xunit;
using SecurityTokenHandlerConfiguration = Microsoft.IdentityModel.Tokens.SecurityTokenHandlerConfiguration;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// Each relying party gets the token type it is configured for in a WS-Federation sign-in at
    /// the running identity provider site: a SAML 2.0 assertion, a simple web token signed with the
    /// key start.sh made (swt.key), an assertion encrypted to the certificate start.sh made
    /// (rp-encryption.pfx).
    /// </summary>
    public class TokenTypeSiteTests
    {
        /// <summary>
        /// Used to find both the plain Assertion and the EncryptedAssertion elements, and the
        /// NameID inside an assertion.
        /// </summary>
        private const string Saml2Namespace = "urn:oasis:names:tc:SAML:2.0:assertion";

        [Fact]
        public void TheSaml2RelyingPartyGetsASignedAssertionNamingTheUser()
        {
            var response = SignIn("https://127.0.0.1/rp-saml2/", "alice");
            Assert.Equal("alice", SignedAssertionName((XmlElement)response.GetElementsByTagName("Assertion", Saml2Namespace)[0]));
        }

        [Fact]
        public void TheSwtRelyingPartyGetsATokenSignedWithTheKeyThatFailsValidationOnceChanged()
        {
            const string Realm = "https://127.0.0.1/rp-swt/";
            const string NameIdentifier = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
            // The same client is passed to both sign-ins, so the second one can be answered by
            // single sign-on instead of the form.
            var client = new SiteClient();
            var response = SignIn(Realm, "bob", client);
            // The token sits in a WS-Security BinarySecurityToken element whose text is the Base64
            // of the token string. As a lambda it is reused on the second response.
            Func<XmlDocument, XmlElement> binaryToken = r => (XmlElement)r.GetElementsByTagName("BinarySecurityToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd")[0];
            var token = binaryToken(response);
            var swt = Encoding.UTF8.GetString(Convert.FromBase64String(token.InnerText));
            // The decoded token is form-encoded, so ParseQueryString yields each field by name,
            // already URL-decoded.
            var fields = HttpUtility.ParseQueryString(swt);
            Assert.Equal("bob", fields[NameIdentifier]);
            // After single sign-on too, the user is named once.
            Assert.Equal("bob", HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Convert.FromBase64String(binaryToken(SignIn(Realm, "bob", client)).InnerText)))[NameIdentifier]);
            // The key file holds Base64 text, and Trim drops a trailing newline before decoding.
            var key = Convert.FromBase64String(File.ReadAllText(Path.Combine(SiteClient.RunDirectory, "swt.key")).Trim());
            using (var hmac = new HMACSHA256(key))
            {
                // The HMAC covers everything before the last "&HMACSHA256=". For example,
                // "A=1&B=2&HMACSHA256=xyz" leaves "A=1&B=2". If the marker is absent, LastIndexOf
                // gives -1 and Substring throws.
                var unsigned = swt.Substring(0, swt.LastIndexOf("&HMACSHA256=", StringComparison.Ordinal));
                // The parsed field is the URL-decoded signature, so it compares directly with the
                // Base64 of the hash over the UTF-8 bytes.
                Assert.Equal(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(unsigned))), fields["HMACSHA256"]);
            }

            Assert.Equal(Realm, fields["Audience"]);
            // The lifetime from the response envelope, read as UTC so that it matches the token's
            // own expiry.
            var expires = XmlConvert.ToDateTime(response.GetElementsByTagName("Expires", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd")[0].InnerText, XmlDateTimeSerializationMode.Utc);
            Assert.True(expires > DateTime.UtcNow);
            // ExpiresOn holds Unix seconds. A UTC expiry 100 seconds after the epoch gives a
            // zero-offset DateTimeOffset and the text "100".
            Assert.Equal(new DateTimeOffset(expires).ToUnixTimeSeconds().ToString(), fields["ExpiresOn"]);

            var registry = new SimpleWebTokenIssuerNameRegistry();
            // Registers the issuer name carried in the token as trusted, under the name "swt", so
            // the handler's issuer check passes.
            registry.AddTrustedIssuer("swt", fields["Issuer"]);
            // The handler gets the signing key only through KeyResolver and accepts only the
            // audience added next.
            var handler = new SimpleWebTokenHandler { Configuration = new SecurityTokenHandlerConfiguration { IssuerTokenResolver = new KeyResolver(key), IssuerNameRegistry = registry } };
            handler.Configuration.AudienceRestriction.AllowedAudienceUris.Add(new Uri(Realm));
            // ReadToken parses the BinarySecurityToken element, and ValidateToken checks the
            // signature, issuer and audience before returning the identities.
            Assert.Equal("bob", handler.ValidateToken(handler.ReadToken(new XmlNodeReader(token)))[0].Name);

            // Changing "=bob&" to "=bod&" alters the signed text but keeps the old HMAC. The
            // element is edited in place, so the next read sees the tampered token.
            token.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(swt.Replace("=bob&", "=bod&")));
            Assert.Throws<SecurityTokenValidationException>(() => handler.ValidateToken(handler.ReadToken(new XmlNodeReader(token))));
        }

        [Fact]
        public void TheEncryptingRelyingPartyGetsAnAssertionItsPrivateKeyDecrypts()
        {
            var response = SignIn("https://127.0.0.1/rp-encrypted/", "alice");
            // The encrypting relying party must get no readable assertion, only an
            // EncryptedAssertion.
            Assert.Empty(response.GetElementsByTagName("Assertion", Saml2Namespace));
            var encrypted = (XmlElement)response.GetElementsByTagName("EncryptedAssertion", Saml2Namespace)[0];
            var encryptedData = new EncryptedData();
            // EncryptedData and EncryptedKey are both found under EncryptedAssertion in the XML
            // Encryption namespace.
            encryptedData.LoadXml((XmlElement)encrypted.GetElementsByTagName("EncryptedData", EncryptedXml.XmlEncNamespaceUrl)[0]);
            var encryptedKey = new EncryptedKey();
            encryptedKey.LoadXml((XmlElement)encrypted.GetElementsByTagName("EncryptedKey", EncryptedXml.XmlEncNamespaceUrl)[0]);

            byte[] key;
            using (var rsa = SiteClient.Certificate("rp-encryption").GetRSAPrivateKey())
            {
                // The content key was wrapped to the certificate's RSA public key with OAEP
                // padding (the true argument), so only the private key unwraps it.
                key = EncryptedXml.DecryptKey(encryptedKey.CipherData.CipherValue, rsa, true);
            }

            // Whitespace is kept because the assertion's signature digest depends on the exact
            // bytes.
            var assertion = new XmlDocument { PreserveWhitespace = true };
            // The decrypted bytes are the assertion XML. AES-CBC with the unwrapped key decrypts
            // them, and DecryptData reads the IV from the front of the cipher value.
            assertion.Load(new MemoryStream(new EncryptedXml().DecryptData(encryptedData, new RijndaelManaged { Key = key })));
            Assert.Equal("alice", SignedAssertionName(assertion.DocumentElement));
        }

        /// <summary>Signs in through the form unless single sign-on answers; returns the RSTR posted to the relying party's WS-Fed endpoint.</summary>
        private static XmlDocument SignIn(string realm, string user, SiteClient client = null)
        {
            // Without a client, the sign-in starts with no single sign-on state.
            client = client ?? new SiteClient();
            var page = client.Get("sts/wsfed?wa=wsignin1.0&wtrealm=" + Uri.EscapeDataString(realm));
            // A Password field means the login form was shown. Otherwise single sign-on has
            // already produced the page that posts to the relying party.
            page = page.Fields.ContainsKey("Password") ? client.SignIn(page, user) : page;
            Assert.Equal(new Uri(realm + "wsfed"), page.FormAction);
            var response = new XmlDocument { PreserveWhitespace = true };
            // wresult may begin with a byte order mark, which LoadXml would reject, so the mark is
            // trimmed first.
            response.LoadXml(page.Fields["wresult"].TrimStart('\uFEFF'));
            return response;
        }

        /// <summary>The assertion's NameID, once its signature verifies with the signing certificate.</summary>
        private static string SignedAssertionName(XmlElement assertion)
        {
            // Verifying before reading means an altered or unsigned assertion fails the test
            // rather than yielding a name.
            Assert.True(SamlSite.Verifies(assertion));
            return assertion.GetElementsByTagName("NameID", Saml2Namespace)[0].InnerText;
        }

        /// <summary>The relying party's key for the token issuer's realm.</summary>
        private sealed class KeyResolver : SecurityTokenResolver
        {
            /// <summary>
            /// The raw HMAC key read from swt.key, returned for every matching key clause.
            /// </summary>
            private readonly byte[] key;

            public KeyResolver(byte[] key)
            {
                this.key = key;
            }

            protected override bool TryResolveSecurityKeyCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityKey key)
            {
                // Only the identifier clause type the handler emits yields the key. Any other
                // clause gets null and false.
                key = keyIdentifierClause is SolmerenSecurityKeyIdentifierClause ? new InMemorySymmetricSecurityKey(this.key) : null;
                return key != null;
            }

            /// <summary>
            /// Token resolution always fails, because only the symmetric key is needed.
            /// </summary>
            protected override bool TryResolveTokenCore(SecurityKeyIdentifier keyIdentifier, out SecurityToken token)
            {
                token = null;
                return false;
            }

            /// <summary>
            /// Same as the other overload: no token is ever resolved.
            /// </summary>
            protected override bool TryResolveTokenCore(SecurityKeyIdentifierClause keyIdentifierClause, out SecurityToken token)
            {
                token = null;
                return false;
            }
        }
    }
}
