using System;
using System.Diagnostics.Contracts;
using System.IdentityModel.Tokens;
using System.Security.Cryptography.Xml;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;

using Solmeren.IdentityModel.Protocols.WSTrust;
using Solmeren.IdentityModel.Security;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Tokens;

namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// A <see cref="ProofDescriptor"/> that computes proof of possession of a key as a signature over the challenge.
    /// </summary>
    class ChallengeProofDescriptor : ProofDescriptor
    {
        // Fields
        private readonly SymmetricSecurityKey symmetricKey;

        /// <summary>
        /// Used both as the derived key length and as the KeySizeInBits reported on the response.
        /// </summary>
        private readonly int keySizeInBits;

        public ChallengeProofDescriptor(int keySizeInBits, SymmetricSecurityKey symmetricKey)
        {
            this.keySizeInBits = keySizeInBits;
            this.symmetricKey = symmetricKey;
        }

        /// <summary>
        /// Adds binary exchange information to the RequestSecurityTokenResponse message.
        /// </summary>
        /// <param name="response">The response for which this proof is being generated.</param>
        public override void ApplyTo(RequestSecurityTokenResponse response)
        {
            Contract.Assume(response != null, "response != null");
            // The caller must store the InteractiveChallenge in the response properties before
            // ApplyTo. The Assert only applies when contracts are checked; otherwise the lookup
            // below fails.
            Contract.Assert(response.Properties.ContainsKey("InteractiveChallenge"), "response.Properties.ContainsKey(\"InteractiveChallenge\")");
            var m = response.Properties["InteractiveChallenge"] as InteractiveChallenge;
            XmlDocument doc = new XmlDocument();
            using (XmlWriter writer = doc.CreateNavigator().AppendChild())
            {
                var factory = new WSTrust14ResponseSerializer();
                factory.WriteXmlElement(writer, "InteractiveChallenge", m, null, null);
            }

            // Exclusive canonicalization gives the same digest for equivalent XML regardless of
            // namespace and formatting differences, so both sides can reproduce it.
            XmlDsigExcC14NTransform canonicalize = new XmlDsigExcC14NTransform();
            canonicalize.LoadInput(doc);
            var hash = canonicalize.GetDigestedOutput(CryptoUtil.GetHashAlgorithm("http://www.w3.org/2000/09/xmldsig#rsa-sha1"));
            var label = Encoding.UTF8.GetBytes("CK-HASH");
            // The challenge digest and the "CK-HASH" bytes feed a P_SHA1 derivation from offset 0.
            // The length is in bits, so 256 yields a 32-byte key.
            var key = symmetricKey.GenerateDerivedKey("http://schemas.xmlsoap.org/ws/2005/02/sc/dk/p_sha1", hash, label, keySizeInBits, 0);


            response.BinaryExchange = new BinaryExchange(key, new Uri("http://docs.oasis-open.org/ws-sx/ws-trust/200512/CK/HASH"));
            response.KeySizeInBits = keySizeInBits;
        }

        public override SecurityKeyIdentifier KeyIdentifier
        {
            // The identifier carries the raw symmetric key bytes as a binary secret.
            get { return new SecurityKeyIdentifier(new BinarySecretKeyIdentifierClause(this.symmetricKey.GetSymmetricKey())); }
        }

        /// <summary>
        /// The binary secret clause: Mono's System.IdentityModel and System.ServiceModel have no public
        /// one, so this class carries the key bytes and creates the symmetric key from them.
        /// </summary>
        private sealed class BinarySecretKeyIdentifierClause : BinaryKeyIdentifierClause
        {
            public BinarySecretKeyIdentifierClause(byte[] key)
                : base(null, key, true)
            {
            }

            public override bool CanCreateKey
            {
                get { return true; }
            }

            public override SecurityKey CreateKey()
            {
                return new InMemorySymmetricSecurityKey(this.GetBuffer(), false);
            }
        }
    }
}
