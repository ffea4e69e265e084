/*
 * Turns claims into a signed, form-encoded token string and carries it inside XML. CreateToken
 * flattens the descriptor's claims into a NameValueCollection, builds the unsigned string with
 * BuildUnsignedString and signs it with the key from GetSigningKey. WriteToken adds the signature
 * parameter and writes the UTF-8 bytes as base64. ReadToken reverses that and keeps the received
 * unsigned string and signature, but verifies nothing. ValidateToken does the checking, in order:
 * signature, expiry, audience, then issuer name, before it builds the identity. It reads
 * this.Configuration, which has to be set on the handler first.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Extensions;

namespace Solmeren.IdentityModel.Tokens.SimpleWebToken
{
    /// <summary>
    /// Creates, writes and reads simple web tokens. The token is the form-encoded string of its
    /// claims, Issuer, Audience and ExpiresOn (seconds since 1970), followed by the HMACSHA256
    /// signature over that string; in XML it travels base64 encoded in a WS-Security
    /// BinarySecurityToken whose ValueType is the SWT token type.
    /// </summary>
    class SimpleWebTokenHandler : SecurityTokenHandler
    {
        /// <summary>
        /// Used both to write the element and for CanReadToken to recognize it.
        /// </summary>
        private const string WSSecurityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WSSecurityUtilityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string BinarySecurityToken = "BinarySecurityToken";
        private const string Base64EncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public override Type TokenType
        {
            get { return typeof(SimpleWebToken); }
        }

        public override string[] GetTokenTypeIdentifiers()
        {
            // Returns a copy, so callers cannot change the shared array.
            return (string[])SimpleWebTokenConstants.TokenTypes.Clone();
        }

        public override bool CanWriteToken
        {
            get { return true; }
        }

        /// <summary>
        /// Creates a token from the descriptor and signs it with the symmetric key of its signing
        /// credentials. Claim values of one type are joined with ','.
        /// </summary>
        public override SecurityToken CreateToken(SecurityTokenDescriptor tokenDescriptor)
        {
            if (tokenDescriptor == null)
            {
                throw new ArgumentNullException("tokenDescriptor");
            }

            var claims = new NameValueCollection();
            if (tokenDescriptor.Subject != null)
            {
                foreach (Claim claim in tokenDescriptor.Subject.Claims)
                {
                    // Repeated claim types are joined, e.g. role=admin then role=user gives
                    // "admin,user"; ValidateToken splits them apart again.
                    string existing = claims[claim.ClaimType];
                    claims[claim.ClaimType] = existing == null
                        ? claim.Value
                        : existing + SimpleWebTokenConstants.DefaultCompoundClaimDelimiter + claim.Value;
                }
            }

            // An empty AppliesToAddress means no Audience parameter; a non-absolute address makes
            // new Uri throw UriFormatException.
            Uri audience = string.IsNullOrEmpty(tokenDescriptor.AppliesToAddress) ? null : new Uri(tokenDescriptor.AppliesToAddress);
            DateTime? expiresOn = tokenDescriptor.Lifetime != null ? tokenDescriptor.Lifetime.Expires : null;

            var token = new SimpleWebToken(tokenDescriptor.TokenIssuerName, audience, expiresOn, claims);
            token.SigningCredentials = tokenDescriptor.SigningCredentials;
            // Signing happens after the token holds its claims, issuer, audience and expiry, so
            // the signed string covers them all; GetSigningKey throws before any signing if no
            // symmetric key is given.
            token.Sign(GetSigningKey(token), BuildUnsignedString(token));
            return token;
        }

        /// <summary>
        /// The token is referred to by its wsu:Id.
        /// </summary>
        public override SecurityKeyIdentifierClause CreateSecurityTokenReference(SecurityToken token, bool attached)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            // The attached flag is not used; both kinds of reference point at token.Id, which
            // WriteToken writes as wsu:Id.
            return new LocalIdKeyIdentifierClause(token.Id);
        }

        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            var swt = token as SimpleWebToken;
            if (swt == null)
            {
                throw new ArgumentException("The token is not a simple web token.", "token");
            }

            // Tokens from CreateToken or ReadToken already carry a signature; only an unsigned
            // token needs SigningCredentials at this point.
            if (swt.Signature == null)
            {
                swt.Sign(GetSigningKey(swt), BuildUnsignedString(swt));
            }

            // URL-encoding keeps characters such as '&' or '=' in the signature from being read as
            // parameter syntax; ReadToken decodes it again.
            string value = string.Concat(swt.UnsignedString, SimpleWebTokenConstants.ParameterSeparator, SimpleWebTokenConstants.Digest256, "=", HttpUtility.UrlEncode(swt.Signature));

            writer.WriteStartElement("wsse", BinarySecurityToken, WSSecurityNamespace);
            writer.WriteAttributeString("wsu", "Id", WSSecurityUtilityNamespace, swt.Id);
            writer.WriteAttributeString("ValueType", SimpleWebTokenConstants.TokenType);
            writer.WriteAttributeString("EncodingType", Base64EncodingType);
            // UTF-8 then base64; ReadToken decodes in exactly the reverse order.
            writer.WriteString(Convert.ToBase64String(Encoding.UTF8.GetBytes(value)));
            writer.WriteEndElement();
        }

        public override bool CanReadToken(XmlReader reader)
        {
            // IsStartElement first moves the reader to content, skipping whitespace, and then
            // checks the name and namespace.
            return reader != null
                && reader.IsStartElement(BinarySecurityToken, WSSecurityNamespace)
                && SimpleWebTokenConstants.IsSimpleWebTokenType(reader.GetAttribute("ValueType"));
        }

        /// <summary>
        /// Reads the token with its wire signature; the signature is not checked here.
        /// </summary>
        public override SecurityToken ReadToken(XmlReader reader)
        {
            if (!this.CanReadToken(reader))
            {
                throw new XmlException("The element is not a simple web token.");
            }

            // Consumes the whole element, leaving the reader past its end tag; invalid base64
            // throws FormatException.
            string value = Encoding.UTF8.GetString(Convert.FromBase64String(reader.ReadElementContentAsString()));

            string signatureMarker = string.Concat(SimpleWebTokenConstants.ParameterSeparator, SimpleWebTokenConstants.Digest256, "=");
            // LastIndexOf takes the final marker, so the signature is only what follows it and any
            // earlier text stays in the unsigned string.
            int signatureIndex = value.LastIndexOf(signatureMarker, StringComparison.Ordinal);
            if (signatureIndex < 0)
            {
                throw new SecurityTokenException("The simple web token is not signed.");
            }

            // Kept exactly as received, because a signature check has to use the bytes that were
            // signed, not a string rebuilt from the parsed values.
            string unsignedString = value.Substring(0, signatureIndex);
            string signature = HttpUtility.UrlDecode(value.Substring(signatureIndex + signatureMarker.Length));

            // ParseQueryString URL-decodes both names and values.
            NameValueCollection parameters = HttpUtility.ParseQueryString(unsignedString);
            string issuer = parameters[SimpleWebTokenConstants.Issuer];
            string audience = parameters[SimpleWebTokenConstants.Audience];
            string expiresOn = parameters[SimpleWebTokenConstants.ExpiresOn];

            var claims = new NameValueCollection();
            // A segment with no '=' is stored under a null key; filtering null keys drops such
            // segments from the claims.
            foreach (string key in parameters.AllKeys.Where(k => k != null))
            {
                if (key != SimpleWebTokenConstants.Issuer && key != SimpleWebTokenConstants.Audience && key != SimpleWebTokenConstants.ExpiresOn)
                {
                    // A repeated name comes back joined, e.g. role=a&role=b gives "a,b", the same
                    // form that CreateToken produces.
                    claims[key] = parameters[key];
                }
            }

            return new SimpleWebToken(
                issuer,
                string.IsNullOrEmpty(audience) ? null : new Uri(audience),
                string.IsNullOrEmpty(expiresOn) ? (DateTime?)null : ulong.Parse(expiresOn, CultureInfo.InvariantCulture).ToDateTimeFromEpoch(),
                claims,
                unsignedString,
                signature);
        }

        public override bool CanValidateToken
        {
            get { return true; }
        }

        /// <summary>
        /// Checks the HMACSHA256 signature with the symmetric key that the issuer token resolver
        /// gives for the token's issuer realm, then the expiry and the audience;
        /// the claims are issued by the name the issuer name registry gives.
        /// </summary>
        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            var swt = token as SimpleWebToken;
            if (swt == null)
            {
                throw new ArgumentException("The token is not a simple web token.", "token");
            }

            SecurityKey key;
            // The issuer string becomes a Uri for the lookup, so a null or relative issuer throws
            // here; a resolved key that is not symmetric counts as no key.
            var symmetricKey = this.Configuration.IssuerTokenResolver.TryResolveSecurityKey(new SolmerenSecurityKeyIdentifierClause(new Uri(swt.Issuer)), out key) ? key as SymmetricSecurityKey : null;
            // Short-circuits, so VerifySignature runs only once a symmetric key is in hand.
            if (symmetricKey == null || !swt.VerifySignature(symmetricKey.GetSymmetricKey()))
            {
                throw new SecurityTokenValidationException("The simple web token's signature does not verify.");
            }

            // With ValidTo at 12:00 and a 5-minute skew, the token passes at 12:04:59 and is
            // rejected from 12:05:00 on.
            if (swt.ValidTo + this.Configuration.MaxClockSkew <= DateTime.UtcNow)
            {
                throw new SecurityTokenExpiredException("The simple web token has expired.");
            }

            var audiences = this.Configuration.AudienceRestriction;
            // Only AudienceUriMode.Never skips this check; every other mode needs an audience that
            // is present and listed.
            if (audiences.AudienceMode != AudienceUriMode.Never && (swt.Audience == null || !audiences.AllowedAudienceUris.Contains(swt.Audience)))
            {
                throw new AudienceUriValidationFailedException("The simple web token's audience is not allowed.");
            }

            // Runs only after the signature, expiry and audience checks pass; a null or empty name
            // rejects the token.
            string issuer = this.Configuration.IssuerNameRegistry.GetIssuerName(swt);
            if (string.IsNullOrEmpty(issuer))
            {
                throw new SecurityTokenException("The issuer of the token is not trusted.");
            }

            var identity = new ClaimsIdentity("Federation");
            foreach (string claimType in swt.Claims.AllKeys)
            {
                // Undoes the join made in CreateToken: "admin,user" yields two claims, each typed
                // String and issued by the registry's name.
                foreach (string value in swt.Claims[claimType].Split(SimpleWebTokenConstants.DefaultCompoundClaimDelimiter))
                {
                    identity.Claims.Add(new Claim(claimType, value, ClaimValueTypes.String, issuer));
                }
            }

            return new ClaimsIdentityCollection(new IClaimsIdentity[] { identity });
        }

        private static byte[] GetSigningKey(SimpleWebToken token)
        {
            // Missing credentials, and any key type other than SymmetricSecurityKey, both end in
            // InvalidOperationException.
            var key = token.SigningCredentials != null ? token.SigningCredentials.SigningKey as SymmetricSecurityKey : null;
            if (key == null)
            {
                throw new InvalidOperationException("A simple web token is signed with a symmetric key; none is given.");
            }

            return key.GetSymmetricKey();
        }

        private static string BuildUnsignedString(SimpleWebToken token)
        {
            var builder = new StringBuilder();
            // Order is claims, then Issuer, Audience and ExpiresOn; changing it changes the string
            // and so the signature of newly created tokens.
            if (token.Claims != null)
            {
                foreach (string key in token.Claims.AllKeys)
                {
                    Append(builder, key, token.Claims[key]);
                }
            }

            // Always written; a null issuer still yields "Issuer=", because UrlEncode(null)
            // returns null and appending null adds nothing.
            Append(builder, SimpleWebTokenConstants.Issuer, token.Issuer);
            if (token.Audience != null)
            {
                Append(builder, SimpleWebTokenConstants.Audience, token.Audience.AbsoluteUri);
            }

            if (token.ExpiresOn.HasValue)
            {
                // Invariant culture keeps the number as plain digits with no group separators.
                Append(builder, SimpleWebTokenConstants.ExpiresOn, token.ExpiresOn.Value.ToEpochTime().ToString(CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        private static void Append(StringBuilder builder, string name, string value)
        {
            // The separator goes only between parameters, never before the first one.
            if (builder.Length != 0)
            {
                builder.Append(SimpleWebTokenConstants.ParameterSeparator);
            }

            // UrlEncode turns spaces into '+' and reserved characters into %XX escapes, so names
            // and values cannot break the name=value structure.
            builder.Append(HttpUtility.UrlEncode(name)).Append('=').Append(HttpUtility.UrlEncode(value));
        }
    }
}
