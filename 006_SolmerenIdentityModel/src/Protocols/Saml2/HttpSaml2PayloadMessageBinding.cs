/*
 * Converts the SAMLRequest or SAMLResponse part of HTTP messages to and from Saml2Message objects
 * through the protocol serializer. Incoming data is base64-decoded, inflated for Redirect (any
 * method set without the POST flag) or read as UTF-8 for POST, parsed, checked against a query
 * signature if one is present, then stored as the payload with Decoded set. Outgoing messages take
 * the reverse path; for Redirect the XML is serialized with signing credentials removed, deflated,
 * and the query is signed. Both directions build the signed string in the same order: message
 * part, optional RelayState, SigAlg.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;
    using System.IdentityModel.Selectors;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.IO.Compression;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Xml;
    using Solmeren.IdentityModel.Http;
    using Solmeren.IdentityModel.Http.Bindings;
    using Solmeren.IdentityModel.Security;
    using Solmeren.IdentityModel.Tokens;

    /// <summary>
    /// Turns the SAMLRequest / SAMLResponse parts into protocol messages and back. The Redirect
    /// binding (GET) carries DEFLATE + base64 and signs the query (SigAlg, Signature); the POST
    /// binding carries base64 XML with an enveloped signature.
    /// </summary>
    internal class HttpSaml2PayloadMessageBinding : HttpPayloadMessageBinding<Saml2Message>
    {
        private readonly Saml2ProtocolSerializer protocolSerializer;
        /// <summary>
        /// May be null; a signed Redirect message then fails in VerifyQuerySignature because no key
        /// can be resolved.
        /// </summary>
        private readonly SecurityTokenResolver keyResolver;

        public HttpSaml2PayloadMessageBinding(Saml2ProtocolSerializer protocolSerializer, SecurityTokenResolver keyResolver)
        {
            Contract.Requires<ArgumentNullException>(protocolSerializer != null, "protocolSerializer");

            this.protocolSerializer = protocolSerializer;
            this.keyResolver = keyResolver;
        }

        internal Saml2ProtocolSerializer ProtocolSerializer
        {
            get { return this.protocolSerializer; }
        }

        public override void ProcessIncomingMessage(IHttpProtocolMessage message)
        {
            var payloadMessage = message as HttpSaml2PayloadMessage2;
            // Non-payload messages, messages already decoded and messages without data are left
            // alone, so processing a message twice does nothing more.
            if (payloadMessage == null || payloadMessage.Decoded || string.IsNullOrEmpty(payloadMessage.Data))
            {
                return;
            }

            bool redirect = IsRedirect(payloadMessage);
            string xml;
            try
            {
                byte[] data = Convert.FromBase64String(payloadMessage.Data);
                // Bad base64 raises FormatException and bad compressed data raises
                // InvalidDataException; both are wrapped, other exceptions pass through.
                xml = redirect ? Inflate(data) : Encoding.UTF8.GetString(data);
            }
            catch (FormatException ex)
            {
                throw new HttpMessageException("SAML 2.0 message is not correctly encoded.", ex);
            }
            catch (InvalidDataException ex)
            {
                throw new HttpMessageException("SAML 2.0 message is not correctly deflated.", ex);
            }

            Saml2Message samlMessage;
            // The decoded string is turned back into UTF-8 bytes; Max quotas remove the reader's
            // size limits.
            using (XmlReader reader = XmlDictionaryReader.CreateTextReader(Encoding.UTF8.GetBytes(xml), XmlDictionaryReaderQuotas.Max))
            {
                samlMessage = this.protocolSerializer.ReadSamlMessage(reader);
            }

            // Only Redirect messages with a Signature part are checked here; the verified
            // credentials replace whatever ReadSamlMessage set.
            if (redirect && !string.IsNullOrEmpty(payloadMessage.Signature))
            {
                samlMessage.SigningCredentials = this.VerifyQuerySignature(payloadMessage, samlMessage);
            }

            ((IHttpPayloadMessage<Saml2Message>)payloadMessage).Payload = samlMessage;
            // Set only after a successful parse, so a message that throws keeps Decoded false.
            payloadMessage.Decoded = true;
        }

        public override void ProcessOutgoingMessage(IHttpProtocolMessage message)
        {
            var payloadMessage = message as HttpSaml2PayloadMessage2;
            if (payloadMessage == null)
            {
                return;
            }

            Saml2Message samlMessage = ((IHttpPayloadMessage<Saml2Message>)payloadMessage).Payload;
            if (samlMessage == null)
            {
                return;
            }

            if (!IsRedirect(payloadMessage))
            {
                // POST: the XML is serialized with its signing credentials, then UTF-8 encoded and
                // base64-encoded without compression.
                payloadMessage.Data = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.SerializeMessage(samlMessage)));
                return;
            }

            // Redirect binding: the XML is sent unsigned and the query is signed instead.
            SigningCredentials credentials = samlMessage.SigningCredentials;
            string xml;
            try
            {
                // Credentials are cleared so the serializer writes no enveloped signature; the
                // finally block restores them even if serialization throws, leaving the caller's
                // message as it was.
                samlMessage.SigningCredentials = null;
                xml = this.SerializeMessage(samlMessage);
            }
            finally
            {
                samlMessage.SigningCredentials = credentials;
            }

            payloadMessage.Data = Convert.ToBase64String(Deflate(xml));
            // Both parts are reset so an unsigned message carries no values left over from an
            // earlier call.
            payloadMessage.SignatureAlgorithm = null;
            payloadMessage.Signature = null;
            if (credentials != null)
            {
                var key = credentials.SigningKey as AsymmetricSecurityKey;
                if (key == null)
                {
                    throw new NotSupportedException("Only asymmetric keys can sign a SAML 2.0 Redirect binding message.");
                }

                // SigAlg must be set before the query is built, because it is part of the signed
                // string.
                payloadMessage.SignatureAlgorithm = credentials.SignatureAlgorithm;
                string signedQuery = BuildSignedQuery(payloadMessage, HttpUtility.UrlEncode);
                // The hash is computed separately and the formatter signs that digest; the hash,
                // formatter and OID all derive from the same algorithm URI.
                byte[] digest = CryptoUtil.GetHashAlgorithm(credentials.SignatureAlgorithm).ComputeHash(Encoding.UTF8.GetBytes(signedQuery));
                AsymmetricSignatureFormatter formatter = key.GetSignatureFormatter(credentials.SignatureAlgorithm);
                formatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(credentials.SignatureAlgorithm));
                payloadMessage.Signature = Convert.ToBase64String(formatter.CreateSignature(digest));
            }
        }

        protected override string SerializeMessage(Saml2Message payload)
        {
            var builder = new StringBuilder();
            // Output goes to a string without a declaration; callers produce UTF-8 bytes from it
            // afterwards.
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 }))
            {
                this.protocolSerializer.WriteSamlMessage(writer, payload);
            }

            return builder.ToString();
        }

        private SigningCredentials VerifyQuerySignature(HttpSaml2PayloadMessage2 message, Saml2Message samlMessage)
        {
            string algorithm = message.SignatureAlgorithm;
            // The Issuer is required because it is the only way to look up the verifying key.
            if (string.IsNullOrEmpty(algorithm) || samlMessage.Issuer == null)
            {
                throw new HttpMessageException("A signed SAML 2.0 Redirect binding message must name its SigAlg and Issuer.");
            }

            Uri issuer;
            SecurityKey key = null;
            SecurityKeyIdentifierClause clause = null;
            // A key is looked up only when a resolver exists and the issuer value is an absolute
            // URI; otherwise key stays null and the check below throws.
            if (this.keyResolver != null && Uri.TryCreate(samlMessage.Issuer.Value, UriKind.Absolute, out issuer))
            {
                clause = new SolmerenSecurityKeyIdentifierClause(issuer);
                this.keyResolver.TryResolveSecurityKey(clause, out key);
            }

            // Symmetric or unresolved keys both end here.
            var asymmetricKey = key as AsymmetricSecurityKey;
            if (asymmetricKey == null)
            {
                throw new HttpMessageException(String.Format("The signing key of '{0}' could not be resolved.", samlMessage.Issuer.Value));
            }

            // The signature covers the query as the sender encoded it. Outside the request that
            // carried it (a message restored from context) the query is rebuilt with the usual
            // encodings.
            string rawQuery = GetRawSignedQuery(message);
            // Without the raw query, three rebuilt forms differing only in encoding are tried:
            // HttpUtility.UrlEncode (lowercase hex, '+' for space), Uri.EscapeDataString
            // (uppercase hex, %20) and UrlEncodeUpperCase; the first that verifies wins.
            string[] signedQueries = rawQuery != null
                ? new[] { rawQuery }
                : new[] { BuildSignedQuery(message, HttpUtility.UrlEncode), BuildSignedQuery(message, Uri.EscapeDataString), BuildSignedQuery(message, UrlEncodeUpperCase) };
            // Malformed base64 in the Signature part raises FormatException here, unwrapped.
            byte[] signature = Convert.FromBase64String(message.Signature);
            bool valid = false;
            foreach (string signedQuery in signedQueries)
            {
                byte[] digest = CryptoUtil.GetHashAlgorithm(algorithm).ComputeHash(Encoding.UTF8.GetBytes(signedQuery));
                // A fresh deformatter is created for each candidate string.
                AsymmetricSignatureDeformatter deformatter = asymmetricKey.GetSignatureDeformatter(algorithm);
                deformatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(algorithm));
                if (deformatter.VerifySignature(digest, signature))
                {
                    valid = true;
                    break;
                }
            }

            if (!valid)
            {
                throw new HttpMessageException("The signature of the SAML 2.0 Redirect binding message is not valid.");
            }

            // clause is always set here, because a key is only resolved after the clause is
            // created; the digest algorithm is derived from the signature algorithm.
            return new SigningCredentials(key, algorithm, CryptoUtil.GetSignatureDigestAlgorithm(algorithm), new SecurityKeyIdentifier(clause));
        }

        private static string BuildSignedQuery(HttpSaml2PayloadMessage2 message, Func<string, string> encode)
        {
            // Any message that is not a request is named SAMLResponse.
            string name = message is HttpSaml2RequestMessage2 ? "SAMLRequest" : "SAMLResponse";
            var builder = new StringBuilder();
            builder.Append(name).Append('=').Append(encode(message.Data));
            // A null RelayState is left out, while an empty one still adds "&RelayState=".
            if (message.RelayState != null)
            {
                builder.Append("&RelayState=").Append(encode(message.RelayState));
            }

            builder.Append("&SigAlg=").Append(encode(message.SignatureAlgorithm));
            return builder.ToString();
        }

        /// <summary>
        /// The signed part of the query exactly as received (values still URL-encoded), or null
        /// outside a request.
        /// </summary>
        private static string GetRawSignedQuery(HttpSaml2PayloadMessage2 message)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
            {
                return null;
            }

            // Url.Query includes the leading '?', which is trimmed before splitting.
            string query = context.Request.Url.Query.TrimStart('?');
            string name = message is HttpSaml2RequestMessage2 ? "SAMLRequest" : "SAMLResponse";
            string data = null, relayState = null, sigAlg = null;
            foreach (string pair in query.Split('&'))
            {
                int index = pair.IndexOf('=');
                string key = index < 0 ? pair : pair.Substring(0, index);
                string value = index < 0 ? string.Empty : pair.Substring(index + 1);
                // Values stay URL-encoded; for a repeated key the last value wins, and other
                // parameters such as Signature are ignored.
                if (key == name) data = value;
                else if (key == "RelayState") relayState = value;
                else if (key == "SigAlg") sigAlg = value;
            }

            // The raw query is used only if it has the data and SigAlg parts and its decoded data
            // equals the message's Data, so a query belonging to another message is not used.
            if (data == null || sigAlg == null || HttpUtility.UrlDecode(data) != message.Data)
            {
                return null;
            }

            // Rebuilt in the fixed signing order whatever order the parameters had in the URL.
            return name + "=" + data + (relayState != null ? "&RelayState=" + relayState : string.Empty) + "&SigAlg=" + sigAlg;
        }

        private static string UrlEncodeUpperCase(string value)
        {
            // HttpUtility.UrlEncode emits lowercase hex, e.g. "a/b" becomes "a%2fb"; the loop
            // upper-cases the two characters after each '%' to give "a%2Fb", keeping '+' for
            // spaces.
            string encoded = HttpUtility.UrlEncode(value);
            var builder = new StringBuilder(encoded.Length);
            for (int i = 0; i < encoded.Length; i++)
            {
                builder.Append(encoded[i]);
                // i + 2 < Length ensures both hex characters exist before they are read; ++i skips
                // them so they are not appended twice.
                if (encoded[i] == '%' && i + 2 < encoded.Length)
                {
                    builder.Append(char.ToUpperInvariant(encoded[++i])).Append(char.ToUpperInvariant(encoded[++i]));
                }
            }

            return builder.ToString();
        }

        private static bool IsRedirect(IHttpProtocolMessage message)
        {
            // Only the PostRequest flag decides: a method set containing it is POST, and
            // everything else, GET included, is handled as Redirect.
            return (message.HttpMethods & HttpDeliveryMethods.PostRequest) != HttpDeliveryMethods.PostRequest;
        }

        private static byte[] Deflate(string xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            using (var output = new MemoryStream())
            {
                // leaveOpen keeps output usable after the DeflateStream is disposed; disposing it
                // flushes the final block before ToArray, and the stream writes raw DEFLATE
                // without a zlib header.
                using (var deflate = new DeflateStream(output, CompressionMode.Compress, true))
                {
                    deflate.Write(data, 0, data.Length);
                }

                return output.ToArray();
            }
        }

        private static string Inflate(byte[] data)
        {
            using (var input = new MemoryStream(data))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(deflate, Encoding.UTF8))
            {
                // The decompressed bytes are read as UTF-8 text.
                return reader.ReadToEnd();
            }
        }
    }
}
