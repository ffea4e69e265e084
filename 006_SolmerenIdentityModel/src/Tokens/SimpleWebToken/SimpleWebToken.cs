using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.Contracts;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Claims;
using System.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Tokens.SimpleWebToken
{
    /// <summary>
    /// Token carrying an issuer, an audience, an optional expiry and name-value claims, signed with
    /// an HMAC-SHA256 over its unsigned string form.
    /// </summary>
    class SimpleWebToken : SecurityToken
    {
        private string id;
        private DateTime effectiveTime;
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleWebToken"/> class for outbound serialization
        /// </summary>
        /// <param name="issuer">issuer of the token</param>
        /// <param name="audienceUri">audience of the token</param>
        /// <param name="expiresOn">expiration time of the token</param>
        /// <param name="claims">claims in the token</param>
        /// <exception cref="ArgumentNullException">Input parameter 'issuer' is null or empty.</exception>
        /// <exception cref="ArgumentException">A claim type in 'claims' is reserved for system use.</exception>
        public SimpleWebToken(string issuer, Uri audienceUri, DateTime? expiresOn, NameValueCollection claims)
        {
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(issuer), "issuer");

            // Validity starts when the instance is constructed, not at any time carried by the
            // token.
            effectiveTime = DateTime.UtcNow;
            this.Audience = audienceUri;
            this.Issuer = issuer;
            this.ExpiresOn = expiresOn;
            this.Claims = claims;

            // Claim names that equal a reserved parameter name are rejected case-insensitively; a
            // claim named "issuer" throws, for example. The claims are stored before this check,
            // but the exception means no instance is returned.
            if (claims != null)
            {
                foreach (string claimType in claims.AllKeys)
                {
                    if (this.IsReservedClaimType(claimType))
                    {
                        throw new ArgumentException("ClaimType " + claimType + " is reserved for system use");
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleWebToken"/> class for inbound deserialization
        /// </summary>
        /// <param name="issuer">issuer of the token</param>
        /// <param name="audienceUri">audience of the token</param>
        /// <param name="expiresOn">expiration time of the token</param>
        /// <param name="claims">claims in the token</param>
        /// <param name="unsignedString">unsigned string for verification</param>
        /// <param name="signature">signature from the wire</param>
        /// <exception cref="ArgumentNullException">Input paramter 'issuer' is null or empty.</exception>
        /// <exception cref="ArgumentNullException">Input paramter 'unsignedString' is null.</exception>
        /// <exception cref="ArgumentNullException">Input parameter 'signature' is null or empty.</exception>
        internal SimpleWebToken(string issuer, Uri audienceUri, DateTime? expiresOn, NameValueCollection claims,
                                string unsignedString, string signature)
        {
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(issuer), "issuer");

            Contract.Requires<ArgumentNullException>(unsignedString != null, "unsignedString");
            Contract.Requires<ArgumentNullException>(!String.IsNullOrEmpty(signature), "signature");

            // Inbound tokens keep the wire signature together with the exact string it covers, so
            // verification rehashes those characters rather than a reserialized form.
            effectiveTime = DateTime.UtcNow;
            this.Audience = audienceUri;
            this.Issuer = issuer;
            this.ExpiresOn = expiresOn;
            this.Claims = claims;
            this.UnsignedString = unsignedString;
            this.Signature = signature;
        }

        /// <summary>
        /// Gets the issuer string for the token
        /// </summary>
        public string Issuer { get; private set; }

        /// <summary>
        /// Gets the expiry time for the token
        /// </summary>
        public DateTime? ExpiresOn { get; private set; }

        /// <summary>
        /// Gets the audience uri for the token
        /// </summary>
        public Uri Audience { get; private set; }

        /// <summary>
        /// Gets the claims contained in the token
        /// </summary>
        public NameValueCollection Claims { get; private set; }

        /// <summary>
        /// Gets the <see cref="DateTime"/>, in UTC, from when token is valid.
        /// </summary>       
        public override DateTime ValidFrom
        {
            get { return effectiveTime; }
        }

        /// <summary>
        /// Gets the <see cref="DateTime"/>, in UTC, until when this token is valid.
        /// </summary> 
        public override DateTime ValidTo
        {
            get
            {
                // A token with no expiry never expires, because ValidTo becomes DateTime.MaxValue.
                if (ExpiresOn.HasValue)
                {
                    return ExpiresOn.Value;
                }

                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="String"/> unique ID of this instance.
        /// </summary>
        public override string Id
        {
            get
            {
                // The id is created on first read and then stays fixed for this instance. Format
                // "N" gives 32 hex digits with no hyphens.
                if (this.id == null)
                {
                    // communication in the spec is via token field (and token id isn't something that we need to do processing on), so convert guid
                    // to string
                    this.id = Guid.NewGuid().ToString( "N" );
                }

                return this.id;
            }
        }

        /// <summary>
        /// Gets security keys associated with the security token.
        /// </summary>
        /// <value>
        /// Security keys associated with the security token.
        /// </value>
        public override ReadOnlyCollection<SecurityKey> SecurityKeys
        {
            get
            {
                // The key is exposed only when SigningCredentials was set; Sign does not set it.
                if (this.SigningCredentials != null)
                {
                    return new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>() { this.SigningCredentials.SigningKey });
                }

                return new ReadOnlyCollection<SecurityKey>(new List<SecurityKey>());
            }
        }

        /// <summary>
        /// Gets or sets the signing credentials for this token.
        /// </summary>
        /// <value>
        /// The signing key for the token.  Returns null if token is not signed.
        /// </value>
        public SigningCredentials SigningCredentials { get; set; }

        /// <summary>
        /// Gets the unsigned string
        /// </summary>
        internal string UnsignedString { get; private set; }

        /// <summary>
        /// Gets the signature of the SWT
        /// </summary>
        internal string Signature { get; private set; }


        public override string ToString()
        {
            string val = base.ToString();
            Contract.Ensures(Contract.Result<string>() != null);
            return val;
        }

        /// <summary>
        /// Verifies the digital signature of the token using the provided issuer secret
        /// </summary>
        /// <param name="issuerSecret">issuer secret to use to verify signature</param>
        /// <returns>true, if signature verification is successful, otherwise false</returns>
        /// <exception cref="ArgumentNullException">Input parameter 'issuerSecret' is null.</exception>
        /// <exception cref="InvalidOperationException">Token has never been signed.</exception>
        internal bool VerifySignature(byte[] issuerSecret)
        {
            Contract.Requires<ArgumentNullException>(issuerSecret != null, "issuerSecret");
            // Both values are null on an outbound token that was never passed through Sign.
            if (this.Signature == null || this.UnsignedString == null)
            {
                throw new InvalidOperationException("Token has never been signed");
            }

            string expectedSignature;
            using (HMACSHA256 hmac = new HMACSHA256(issuerSecret))
            {
                // The secret is used as raw key bytes and the string is UTF-8 encoded. The Base64
                // result must match the wire signature character for character, case included.
                expectedSignature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(this.UnsignedString)));
            }

            return FixedTimeEquals(expectedSignature, this.Signature);
        }

        private static bool FixedTimeEquals(string expected, string actual)
        {
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length; i++)
            {
                diff |= expected[i] ^ (i < actual.Length ? actual[i] : 0);
            }

            return diff == 0;
        }

        /// <summary>
        /// Signs the token with the provided issuer secret
        /// </summary>
        /// <param name="issuerSecret">issuer secret to use to sign the token</param>
        /// <param name="unsingedString"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">Input parameter 'issuerSecret' is null.</exception>
        /// <exception cref="ArgumentNullException">Input parameter 'unsingedString' is null.</exception>
        internal string Sign(byte[] issuerSecret, string unsingedString)
        {
            Contract.Requires<ArgumentNullException>(issuerSecret != null, "issuerSecret");
            Contract.Requires<ArgumentNullException>(unsingedString != null, "unsingedString");

            // The old signature is cleared first, so if hashing throws, no stale signature is left
            // paired with the new unsigned string.
            this.Signature = null;
            this.UnsignedString = unsingedString;
            using (HMACSHA256 hmac = new HMACSHA256(issuerSecret))
            {
                this.Signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(this.UnsignedString)));
            }

            string returnString = this.Signature;
            return returnString;
        }

        /// <summary>
        /// Derived types may change the reserved set. The public constructor calls this virtual
        /// method before the body of a derived constructor has run, so an override must not depend
        /// on derived-class fields.
        /// </summary>
        protected virtual bool IsReservedClaimType(string claimType)
        {
            /*
             * we short-circuit a little here. SecurityToken doesn't provide a virtual way of setting
             * the expires time and the audience. So if there is a custom claim type like ExpiresOn
             * or Audience or HMACSHA256, we blow up
             */
            return string.Equals(claimType, SimpleWebTokenConstants.ExpiresOn, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(claimType, SimpleWebTokenConstants.Issuer, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(claimType, SimpleWebTokenConstants.Audience, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(claimType, SimpleWebTokenConstants.Digest256, StringComparison.OrdinalIgnoreCase);
        }
    }

}
