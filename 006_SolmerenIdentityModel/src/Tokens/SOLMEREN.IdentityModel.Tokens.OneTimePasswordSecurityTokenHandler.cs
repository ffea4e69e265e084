/*
 * Reads, writes and validates one-time-password tokens carried as an OTPToken XML element.
 * ReadToken turns the element's attributes and child elements into a OneTimePasswordSecurityToken,
 * and WriteToken emits the same shape back. ValidateToken first checks the token's timestamp
 * against the configured clock skew. It then asks the subclass for the shared secret through
 * GetSecret and recomputes the password with GenerateOTPPassword at the time-derived counter. Only
 * after the password matches does it record the token for replay detection and return a claims
 * identity. The OneTimePasswordTokenRequirement instance sets the step length, digit count and
 * adjacent-interval tolerance used by both the timestamp check and the password check.
 */
using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Diagnostic;
using Microsoft.IdentityModel.Tokens;
using Solmeren.IdentityModel.Extensions;
using Solmeren.IdentityModel.Protocols.WSSecurity;
using Solmeren.IdentityModel.Security;
using Microsoft.IdentityModel.Claims;

namespace Solmeren.IdentityModel.Tokens
{
    /// <summary>
    /// Settings shared by the timestamp and password checks; a handler reads them on every
    /// validation, so replacing them changes later validations.
    /// </summary>
    public class OneTimePasswordTokenRequirement
    {
        /// <summary>
        /// CheckAdjacentIntervals keeps its default of 0, so by default only the exact time step is
        /// accepted and no extra clock skew is granted.
        /// </summary>
        public OneTimePasswordTokenRequirement()
        {
            this.TimeStep = 30;
            this.Digits = 6;
        }

        /// <summary>
        /// How many neighbouring steps are tried on each side of the current one when a token marks
        /// its timestamp as approximate; the same value times TimeStep also widens the allowed
        /// skew.
        /// </summary>
        public int CheckAdjacentIntervals { get; set; }

        /// <summary>
        /// Length of one counter step in seconds; the epoch time is divided by it to get the
        /// counter, and it is multiplied by CheckAdjacentIntervals to widen the skew.
        /// </summary>
        public int TimeStep { get; set; }

        public int Digits { get; set; }
    }

    /// <summary>
    /// Subclasses supply only the secret lookup; the XML format, counter derivation, replay key and
    /// claims are fixed here.
    /// </summary>
    public abstract class OneTimePasswordSecurityTokenHandler : SecurityTokenHandler
    {
        /// <summary>
        /// Receives the PIN, user, key id and service id exactly as read from the token, any of
        /// which may be null; the returned string is ASCII-encoded and used as the HMAC key.
        /// </summary>
        protected abstract string GetSecret(string pin, string user, byte[] keyId, string serviceId);

        private const string OtpsNamespace = "http://www.rsasecurity.com/rsalabs/otps/schemas/2005/09/otps-wst#";

        private const string OtpsPrefix = "otps-wst";

        private const string UtilityNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        private const string ConfigurationNullMessage = "The Configuration property of this SecurityTokenHandler is set to null. Tokens cannot be read or validated in this state. Set this property or add this SecurityTokenHandler to a SecurityTokenHandlerCollection with a valid Configuration property.";

        /// <summary>
        /// Kept non-null by the contract checks in the constructor and in the property setter.
        /// </summary>
        private OneTimePasswordTokenRequirement oneTimePasswordTokenRequirement;

        public OneTimePasswordSecurityTokenHandler()
            : this(new OneTimePasswordTokenRequirement())
        {
        }

        // mostly for unit testing
        public OneTimePasswordSecurityTokenHandler(OneTimePasswordTokenRequirement requirement)
        {
            Contract.Requires<ArgumentNullException>(requirement != null);
            this.oneTimePasswordTokenRequirement = requirement;
        }

        public override Type TokenType
        {
            get { return typeof(OneTimePasswordSecurityToken); }
        }

        public override bool CanWriteToken
        {
            get { return true; }
        }

        public OneTimePasswordTokenRequirement OneTimePasswordTokenRequirement
        {
            get { return this.oneTimePasswordTokenRequirement; }
            set
            {
                Contract.Requires<ArgumentNullException>(value != null);

                this.oneTimePasswordTokenRequirement = value;
            }
        }

        public override string[] GetTokenTypeIdentifiers()
        {
            return new string[] { OtpsNamespace + "OTPToken" };
        }

        /// <summary>
        /// Hashes the counter with a keyed hash of the secret and reduces the result to a fixed
        /// number of decimal digits; both the current step and each adjacent step are checked
        /// through this method.
        /// </summary>
        public static string GenerateOTPPassword(string algorithm, string secret, ulong iterationNumber, int digits)
        {

            // Based on RFC 4226

            Contract.Requires(!String.IsNullOrEmpty(algorithm));
            Contract.Requires(!String.IsNullOrEmpty(secret));
            Contract.Requires(iterationNumber >= 0);
            Contract.Requires(digits > 0);

            // The counter is hashed as 8 big-endian bytes, so the byte order is reversed on
            // little-endian machines to make the result machine-independent.
            byte[] iterationBytes = BitConverter.GetBytes(iterationNumber);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(iterationBytes);
            }

            // Encoding.ASCII replaces non-ASCII characters with '?', so secrets that differ only
            // in such characters produce the same key.
            byte[] secretBytes = Encoding.ASCII.GetBytes(secret);

            KeyedHashAlgorithm keyedHashAlogrithm = CryptoUtil.GetHashAlgorithm(algorithm) as KeyedHashAlgorithm;
            keyedHashAlogrithm.Key = secretBytes;
            byte[] hash = keyedHashAlogrithm.ComputeHash(iterationBytes);
            // The low 4 bits of the last hash byte pick a start offset of 0 to 15; with a 20-byte
            // SHA-1 hash the four bytes read end at index 18 at most.
            int offset = hash[hash.Length - 1] & 0xf;
            // The top bit is masked off so the 31-bit value stays non-negative before the modulo.
            int binaryCode = ((hash[offset] & 0x7f) << 24)
                           | ((hash[offset + 1] & 0xff) << 16)
                           | ((hash[offset + 2] & 0xff) << 8)
                           | (hash[offset + 3] & 0xff);
            // For example, a binaryCode of 1234567890 with 6 digits gives 1234567890 % 1000000 =
            // 567890.
            int otp = binaryCode % (int)Math.Pow(10, digits);
            // The format string of zeros left-pads short values, so 4321 with 6 digits becomes
            // "004321" and matches the submitted text exactly.
            string result = otp.ToString(new string('0', digits));
            return result;
        }

        public override bool CanReadToken(XmlReader reader)
        {
            Contract.Assume(reader != null);
            // Only the element name and namespace are checked here; the content is not examined
            // until ReadToken.
            return reader.IsStartElement("OTPToken", OtpsNamespace);
        }

        public override SecurityToken ReadToken(XmlReader reader)
        {
            Contract.Assume(reader != null);

            if (!CanReadToken(reader))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperXml(reader, "Cannot read SecurityToken.");
            }

            string oneTimePassword = null;
            Nonce nonce = null;
            // When no TokTimestamp element is present, the token is stamped with the time it was
            // read, so the later skew check passes.
            DateTime timestamp = DateTime.UtcNow;
            uint counter = 0;
            string pin = null;
            string serviceId = null;
            bool timestampApproximate = false;
            byte[] keyId = null;
            byte[] state = null;

            // The attributes have to be read while the reader is still on the OTPToken start tag,
            // because ReadStartElement moves past them.
            reader.MoveToContent();
            string id = reader.GetAttribute("Id", UtilityNamespace);
            string alg = reader.GetAttribute("TokAlg");
            string tokenUserName = reader.GetAttribute("TokUser");
            string keyIdBase64 = reader.GetAttribute("KeyID");
            if (!String.IsNullOrEmpty(keyIdBase64))
            {
                keyId = Convert.FromBase64String(keyIdBase64);
            }

            reader.ReadStartElement("OTPToken", OtpsNamespace);
            // Child elements may appear in any order; if an element is repeated, the last
            // occurrence wins.
            while (reader.IsStartElement())
            {
                if (reader.IsStartElement("TokTimestamp", OtpsNamespace))
                {
                    string tsApprox = reader.GetAttribute("TSApprox");
                    if (!String.IsNullOrEmpty(tsApprox))
                    {
                        timestampApproximate = XmlConvert.ToBoolean(tsApprox);
                    }
                    timestamp = reader.ReadElementContentAsDateTime();
                }
                else if (reader.IsStartElement("TokNonce", OtpsNamespace))
                {
                    string nonceString = reader.ReadElementContentAsString();
                    nonce = new Nonce(Convert.FromBase64String(nonceString));
                }
                else if (reader.IsStartElement("TokCounter", OtpsNamespace))
                {
                    // The value is read as a long and narrowed to uint, matching the unsigned
                    // Counter written by WriteToken.
                    counter = (uint)reader.ReadElementContentAsLong();
                }
                else if (reader.IsStartElement("TokState", OtpsNamespace))
                {
                    state = Convert.FromBase64String(reader.ReadElementContentAsString());
                }
                else if (reader.IsStartElement("TokPIN", OtpsNamespace))
                {
                    pin = reader.ReadElementContentAsString();
                }
                else if (reader.IsStartElement("ServID", OtpsNamespace))
                {
                    serviceId = reader.ReadElementContentAsString();
                }
                else if (reader.IsStartElement("OTP", OtpsNamespace))
                {
                    // A missing or empty OTP element aborts reading. A token with no OTP element
                    // at all still reads, with a null password.
                    oneTimePassword = reader.ReadElementString();
                    if (String.IsNullOrEmpty(oneTimePassword))
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("OTP token does not contain a valid one time password.");
                    }
                }
                else
                {
                    // Unrecognised children are skipped, so extensions in other namespaces do not
                    // stop parsing.
                    reader.Skip();
                }
            }
            reader.ReadEndElement();
            return new OneTimePasswordSecurityToken(oneTimePassword, id, timestamp, timestampApproximate, nonce)
            {
                User = tokenUserName,
                KeyId = keyId,
                Algorithm = alg,
                Counter = counter,
                State = state,
                PIN = pin,
                ServiceId = serviceId
            };
        }

        /// <summary>
        /// Writes only the optional parts that carry a value, so a default-valued field is dropped
        /// and comes back with the same default when read.
        /// </summary>
        public override void WriteToken(XmlWriter writer, SecurityToken token)
        {
            Contract.Assume(writer != null);
            Contract.Assume(token is OneTimePasswordSecurityToken);

            OneTimePasswordSecurityToken otpSecurityToken = (OneTimePasswordSecurityToken)token;

            writer.WriteStartElement(OtpsPrefix, "OTPToken", OtpsNamespace);
            if (!String.IsNullOrEmpty(token.Id))
            {
                writer.WriteAttributeString("wsu", "Id", UtilityNamespace, token.Id);
            }
            if (!String.IsNullOrEmpty(otpSecurityToken.Algorithm))
            {
                writer.WriteAttributeString("TokAlg", otpSecurityToken.Algorithm);
            }
            if (!String.IsNullOrEmpty(otpSecurityToken.User))
            {
                writer.WriteAttributeString("TokUser", otpSecurityToken.User);
            }
            if (otpSecurityToken.KeyId != null && otpSecurityToken.KeyId.Length > 0)
            {
                writer.WriteAttributeString("KeyID", Convert.ToBase64String(otpSecurityToken.KeyId));
            }

            writer.WriteStartElement(OtpsPrefix, "TokTimestamp", OtpsNamespace);
            if (otpSecurityToken.TimestampApproximate)
            {
                writer.WriteAttributeString("TSApprox", XmlConvert.ToString(otpSecurityToken.TimestampApproximate));
            }
            // The timestamp is written in whole seconds with a Z suffix, so any fraction of a
            // second in ValidFrom is lost on a round trip.
            writer.WriteString(XmlConvert.ToString(otpSecurityToken.ValidFrom, "yyyy-MM-ddTHH:mm:ssZ"));
            writer.WriteEndElement();

            if (otpSecurityToken.Nonce != null)
            {
                writer.WriteElementString(OtpsPrefix, "TokNonce", OtpsNamespace,
                    Convert.ToBase64String(otpSecurityToken.Nonce.GetValueBytes()));
            }

            // A zero counter is omitted; ReadToken defaults the counter to 0, so the value
            // survives a round trip.
            if (otpSecurityToken.Counter != 0)
            {
                writer.WriteElementString(OtpsPrefix, "TokCounter", OtpsNamespace, XmlConvert.ToString(otpSecurityToken.Counter));
            }

            if (otpSecurityToken.State != null && otpSecurityToken.State.Length != 0)
            {
                writer.WriteElementString(OtpsPrefix, "TokState", OtpsNamespace, Convert.ToBase64String(otpSecurityToken.State));
            }
            if (!String.IsNullOrEmpty(otpSecurityToken.PIN))
            {
                writer.WriteElementString(OtpsPrefix, "TokPIN", OtpsNamespace,
                    otpSecurityToken.PIN);
            }
            if (!String.IsNullOrEmpty(otpSecurityToken.ServiceId))
            {
                writer.WriteElementString(OtpsPrefix, "ServID", OtpsNamespace,
                    otpSecurityToken.ServiceId);
            }
            // The OTP element is always written, even when the password is null or empty.
            writer.WriteElementString(OtpsPrefix, "OTP", OtpsNamespace, 
                otpSecurityToken.OTP);

            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Runs the checks from cheapest to costliest: timestamp skew, then the secret lookup and
        /// hash, and only then replay recording. As a result, a rejected password never adds an
        /// entry to the replay cache.
        /// </summary>
        public override ClaimsIdentityCollection ValidateToken(SecurityToken token)
        {
            Contract.Assume(token is OneTimePasswordSecurityToken);
            Contract.Assume(this.Configuration != null, ConfigurationNullMessage);

            OneTimePasswordSecurityToken otpSecurityToken = (OneTimePasswordSecurityToken)token;

            if (!IsTimestampCurrent(otpSecurityToken.ValidFrom, otpSecurityToken.TimestampApproximate))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenValidationException("OTP timestamp is outside the allowed clock skew."));
            }

            string secret = GetSecret(
                otpSecurityToken.PIN, 
                otpSecurityToken.User, 
                otpSecurityToken.KeyId, 
                otpSecurityToken.ServiceId);

            if (!ValidatePassword(
                otpSecurityToken.ValidFrom,
                otpSecurityToken.TimestampApproximate,
                otpSecurityToken.Algorithm,
                secret,
                otpSecurityToken.OTP))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenValidationException("OTP not valid."));
            }

            // The identity starts empty with authentication type "OTP"; a name claim is added only
            // when the token names a user.
            Claim[] claims = new Claim[0];

            ClaimsIdentity acs = new ClaimsIdentity(claims, "OTP");

            if (!String.IsNullOrEmpty(otpSecurityToken.User))
            {
                acs.AddClaim(new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", otpSecurityToken.User));
            }

            // encode the authn instant, populate iClaimsIdentity
            string dateType = "http://www.w3.org/2001/XMLSchema#dateTime";

            acs.AddClaim(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", "http://schemas.microsoft.com/ws/2008/06/identity/authenticationmethod/otp"));
            acs.AddClaim(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationinstant", XmlConvert.ToString(DateTime.UtcNow, "yyyy-MM-ddTHH:mm:ss.fffZ"), dateType));

            // Replay detection runs after the password has matched, so only accepted passwords
            // occupy cache entries.
            if (this.Configuration.DetectReplayedTokens)
            {
                this.DetectReplayedTokens(token);
            }

            if (this.Configuration.SaveBootstrapTokens)
            {
                acs.BootstrapToken = token;
            }

            return new ClaimsIdentityCollection(new IClaimsIdentity[] { acs });
        }

        /// <summary>
        /// The cache key combines user, key id, service id and password; the nonce must be present
        /// but is not part of the key.
        /// </summary>
        protected override void DetectReplayedTokens(SecurityToken token)
        {
            Contract.Assume(token is OneTimePasswordSecurityToken);
            Contract.Assume(this.Configuration != null, ConfigurationNullMessage);

            OneTimePasswordSecurityToken otpSecurityToken = (OneTimePasswordSecurityToken)token;

            if (otpSecurityToken.Nonce == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenValidationException("Replay detection requires that OneTimePasswordSecurityToken.Id is not null or empty."));
            }

            // For example, user "u", no key id, service "s" and password "123456" give the key
            // "u||s|123456"; the same password for the same user and service is rejected until the
            // entry expires.
            string tokenId = String.Concat(
                otpSecurityToken.User, "|",
                otpSecurityToken.KeyId == null ? String.Empty : Convert.ToBase64String(otpSecurityToken.KeyId), "|",
                otpSecurityToken.ServiceId, "|",
                otpSecurityToken.OTP);

            // The entry is kept for at least the clock skew, so a password whose timestamp is
            // still in tolerance cannot be reused during that time.
            DateTime expirationTime = DateTime.UtcNow + this.Configuration.MaxClockSkew;

            if (this.Configuration.TokenReplayCacheExpirationPeriod != TimeSpan.MaxValue)
            {
                // Add configured replay expiration
                expirationTime = expirationTime.Add(this.Configuration.TokenReplayCacheExpirationPeriod);
            }
            else
            {
                // When the replay period is TimeSpan.MaxValue, adding it would overflow DateTime,
                // so the entry is simply made to never expire.
                expirationTime = DateTime.MaxValue;
            }

            if (this.Configuration.TokenReplayCache.TryFind(tokenId))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperError(new SecurityTokenReplayDetectedException(String.Format("Replay has been detected for token: '{0}', Nonce: '{1}'.", token.GetType(), tokenId)));
            }
            this.Configuration.TokenReplayCache.TryAdd(tokenId, null, expirationTime);
        }

        /// <summary>
        /// A timestamp of DateTime.MinValue is treated as current. Otherwise, a local-time value is
        /// converted to UTC and compared with the current UTC time in either direction.
        /// </summary>
        private bool IsTimestampCurrent(DateTime timestamp, bool timestampApproximate)
        {
            if (timestamp == DateTime.MinValue)
            {
                return true;
            }

            DateTime issued = timestamp.Kind == DateTimeKind.Local ? timestamp.ToUniversalTime() : timestamp;
            TimeSpan allowed = this.Configuration.MaxClockSkew;
            // With CheckAdjacentIntervals 2 and TimeStep 30, an approximate timestamp gets 60
            // extra seconds on top of MaxClockSkew, matching the extra steps ValidatePassword will
            // try.
            if (timestampApproximate && this.oneTimePasswordTokenRequirement.CheckAdjacentIntervals > 0)
            {
                long extraSeconds = (long)this.oneTimePasswordTokenRequirement.CheckAdjacentIntervals * this.oneTimePasswordTokenRequirement.TimeStep;
                // The extra time is added only when the sum stays below TimeSpan.MaxValue, which
                // avoids an overflow in TimeSpan.Add.
                if (extraSeconds > 0 && allowed.TotalSeconds + extraSeconds < TimeSpan.MaxValue.TotalSeconds)
                {
                    allowed = allowed.Add(TimeSpan.FromSeconds(extraSeconds));
                }
            }

            // Duration takes the absolute value, so timestamps in the future and in the past are
            // judged alike.
            TimeSpan difference = (DateTime.UtcNow - issued).Duration();
            return difference <= allowed;
        }

        /// <summary>
        /// Returns true if the password matches the counter derived from the timestamp or, for
        /// approximate timestamps, any counter within CheckAdjacentIntervals steps on either side.
        /// </summary>
        protected virtual bool ValidatePassword(DateTime timestamp, bool timestampApproximate, string algorithm, string secret, string oneTimePassword)
        {
            Contract.Requires<ArgumentNullException>(oneTimePassword != null);

            if (timestamp == DateTime.MinValue)
            {
                timestamp = DateTime.UtcNow;
            }

            // A token without TokAlg is checked with HMAC-SHA1.
            if (algorithm == null)
            {
                algorithm = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
            }

            // For example, an epoch value of 95 with a TimeStep of 30 gives counter 3, since
            // integer division drops the remainder.
            ulong iterationNumber = timestamp.ToEpochTime() / (ulong)(long)this.oneTimePasswordTokenRequirement.TimeStep;
            int digits = this.oneTimePasswordTokenRequirement.Digits;
            if (oneTimePassword == GenerateOTPPassword(algorithm, secret, iterationNumber, digits))
            {
                return true;
            }

            if (timestampApproximate)
            {
                // Candidates are tried nearest first, alternating later and earlier; with counter
                // 100 and two intervals the order is 100, 101, 99, 102, 98.
                for (int i = 1; i <= this.oneTimePasswordTokenRequirement.CheckAdjacentIntervals; i++)
                {
                    if (oneTimePassword == GenerateOTPPassword(algorithm, secret, iterationNumber + (ulong)i, digits))
                    {
                        return true;
                    }

                    if (oneTimePassword == GenerateOTPPassword(algorithm, secret, iterationNumber - (ulong)i, digits))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
