/*
 * Models a WS-Federation pointer message sent by GET, which carries an artifact as "art" and may
 * also carry a realm as "wtrealm" and a signature as "wsign". GetRequestUrl and ReadMessage each
 * build a fresh nested serializer that knows only this message type and uses one binding. That
 * binding signs the artifact on the way out and verifies it on the way in. SignatureObject is the
 * state shared with the binding: it must hold SigningCredentials when writing and a
 * SecurityTokenResolver when reading. A null SignatureObject skips both signing and verification.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using Solmeren.IdentityModel.Http;
using Solmeren.IdentityModel.Http.Converters;
using Solmeren.IdentityModel.Security;
using Solmeren.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Protocols.WSFederation
{
    internal class HttpWsFedPointerMessage : HttpMessageBase
    {        
        /// <summary>
        /// The artifact must be non-null and non-empty, which matches AllowEmpty = false on the
        /// "art" part.
        /// </summary>
        public HttpWsFedPointerMessage(Uri baseUrl, byte[] artifact)
            : base(baseUrl, HttpDeliveryMethods.GetRequest)
        {
            Contract.Requires(baseUrl != null, "baseUrl != null");
            Contract.Requires<ArgumentNullException>(artifact != null, "artifact");
            Contract.Requires<ArgumentException>(artifact.Length > 0, "artifact");

            Artifact = artifact;
        }

        public HttpWsFedPointerMessage(Uri baseUrl, ISamlArtifact samlArtifact)
            : base(baseUrl, HttpDeliveryMethods.GetRequest)
        {
            Contract.Requires(baseUrl != null, "baseUrl != null");
            Contract.Requires<ArgumentNullException>(samlArtifact != null, "samlArtifact");

            // The artifact is stored as the byte form that the ISamlArtifact produces.
            Artifact = samlArtifact.ToByteArray();
        }

        /// <summary>
        /// Leaves Artifact unset and accepts any method, but HttpMethods still reports GetRequest
        /// only.
        /// </summary>
        internal HttpWsFedPointerMessage(Uri baseUrl, HttpDeliveryMethods method)
            : base(baseUrl, method)
        {
            Contract.Requires(baseUrl != null, "baseUrl != null");
        }                

        /// <summary>
        /// The raw bytes travel base64-encoded through Base64Converter, and the part is required
        /// when serialized.
        /// </summary>
        [MessagePart("art", AllowEmpty = false, IsRequired = true)]
        [TypeConverter(typeof(Base64Converter))]
        public Byte[] Artifact { get; private set; }

        /// <summary>
        /// Besides being sent, Realm is the identifier that incoming verification uses to resolve
        /// the signing key.
        /// </summary>
        [MessagePart("wtrealm", AllowEmpty = false, IsRequired = false)]
        public Uri Realm { get; set; }

        /// <summary>
        /// Holds the RSA-SHA1 signature over the Artifact bytes, base64-encoded like the artifact.
        /// </summary>
        [MessagePart("wsign", AllowEmpty = false, IsRequired = false)]
        [TypeConverter(typeof(Base64Converter))]        
        public Byte[] Signature { get; set; }

        /// <summary>
        /// This property is not a message part, so it never appears in the URL; its runtime type
        /// decides how the binding treats it.
        /// </summary>
        public Object SignatureObject { get; set; }

        /// <summary>
        /// Fixed to GetRequest whatever method the constructor received.
        /// </summary>
        public override HttpDeliveryMethods HttpMethods
        {
            get { return HttpDeliveryMethods.GetRequest; }
        }        
        
        public Uri GetRequestUrl()
        {
            return new Uri(new HttpWsFedPonterMessageSerializer().GetRequestUrl(this));
        }

        public static HttpWsFedPointerMessage ReadMessage(Uri url)
        {
            Contract.Requires<ArgumentNullException>(url != null);

            HttpWsFedPointerMessage result = new HttpWsFedPonterMessageSerializer().ReadMessage<HttpWsFedPointerMessage>(url);

            return result;
        }   

        class HttpWsFedPonterMessageSerializer : HttpMessageSerializer
        {
            /// <summary>
            /// The serializer is limited to this single type, so the binding below can assume every
            /// message it sees is a pointer message.
            /// </summary>
            private static readonly Type[] MessageTypes = new Type[] { typeof(HttpWsFedPointerMessage) };

            public HttpWsFedPonterMessageSerializer()
                : base(MessageTypes, new IHttpBinding[] { new HttpWsFedPonterSignatureBinding() })
            {
            }
        }

        class HttpWsFedPonterSignatureBinding : IHttpBinding
        {
            /// <summary>
            /// Verification needs a non-empty Signature, a SecurityTokenResolver in
            /// SignatureObject, and an asymmetric key resolved from a clause built on Realm. It
            /// hashes Artifact and checks Signature against that digest, and each failed step
            /// throws an InvalidOperationException.
            /// </summary>
            public void ProcessIncomingMessage(IHttpProtocolMessage message)
            {
                Contract.Requires<ArgumentNullException>(message != null, "message");

                HttpWsFedPointerMessage pointerMessage = message as HttpWsFedPointerMessage;

                Contract.Assert(pointerMessage != null);

                // A message without a SignatureObject is accepted unverified, even if it carries a
                // wsign value.
                if (pointerMessage.SignatureObject != null)
                {
                    Byte[] signature = pointerMessage.Signature;

                    if (signature == null || signature.Length == 0)
                    {
                        throw new InvalidOperationException("request must be signed");
                    }

                    SecurityTokenResolver resolver = pointerMessage.SignatureObject as SecurityTokenResolver;

                    if (resolver == null)
                    {
                        throw new InvalidOperationException("no security token resolver");
                    }

                    AsymmetricSecurityKey key = resolver.ResolveSecurityKey(new SolmerenSecurityKeyIdentifierClause(pointerMessage.Realm)) as AsymmetricSecurityKey;

                    if (key == null)
                    {
                        throw new InvalidOperationException("invalid signing key");
                    }

                    // The algorithm is fixed here and not read from the message, so both sides
                    // must use RSA-SHA1.
                    String signatureMethod = SecurityAlgorithms.RsaSha1Signature;
                    HashAlgorithm ha       = CryptoUtil.GetHashAlgorithm(signatureMethod);
                    Byte[] digest          = ha.ComputeHash(pointerMessage.Artifact);

                    // verify the signature
                    AsymmetricSignatureDeformatter deformatter = key.GetSignatureDeformatter(signatureMethod);
                    // The deformatter must be told which hash produced the digest, as an OID name
                    // that matches the HashAlgorithm above.
                    deformatter.SetHashAlgorithm(Solmeren.IdentityModel.Security.CryptoUtil.MapAlgorithmToOidName(signatureMethod));

                    if (deformatter.VerifySignature(digest, signature) == false)
                    {
                        throw new InvalidOperationException("Invalid signature");
                    }
                }
            }

            public void ProcessOutgoingMessage(IHttpProtocolMessage message)
            {
                Contract.Requires<ArgumentNullException>(message != null, "message");

                HttpWsFedPointerMessage pointerMessage = message as HttpWsFedPointerMessage;

                Contract.Assert(pointerMessage != null);

                // Without a SignatureObject no wsign value is produced.
                if (pointerMessage.SignatureObject != null)
                {
                    SigningCredentials cred = pointerMessage.SignatureObject as SigningCredentials;

                    if (cred == null)
                    {
                        throw new InvalidOperationException("no signing credentials");
                    }

                    // The original credentials are replaced by the result of Create, and every
                    // later step reads its algorithm and key from the returned object.
                    cred = CryptoUtil.Create(SecurityAlgorithms.RsaSha1Signature, cred);

                    // make sure we produce a supported signature format
                    String signatureMethod = cred.SignatureAlgorithm;

                    // The digest is taken over the raw artifact bytes, not over their base64 text,
                    // which matches what the incoming side hashes.
                    HashAlgorithm ha = CryptoUtil.GetHashAlgorithm(signatureMethod);
                    Byte[] digest = ha.ComputeHash(pointerMessage.Artifact);

                    AsymmetricSecurityKey key = cred.SigningKey as AsymmetricSecurityKey;

                    if (key == null)
                    {
                        throw new InvalidOperationException("invalid signing key");
                    }

                    AsymmetricSignatureFormatter formatter = key.GetSignatureFormatter(signatureMethod);
                    formatter.SetHashAlgorithm(CryptoUtil.MapAlgorithmToOidName(signatureMethod));

                    // The signature is written back to the message so that it is serialized as the
                    // "wsign" part.
                    pointerMessage.Signature = formatter.CreateSignature(digest);
                }
            }
        }
        
    }
}
