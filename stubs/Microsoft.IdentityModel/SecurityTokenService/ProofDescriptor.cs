// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): ProofDescriptor and the symmetric proof key the service pipeline hands out.
namespace Microsoft.IdentityModel.SecurityTokenService
{
    using System;
    using System.IdentityModel.Tokens;
    using System.Security.Cryptography;
    using Microsoft.IdentityModel.Protocols.WSTrust;

    public abstract class ProofDescriptor
    {
        public abstract void ApplyTo(RequestSecurityTokenResponse response);

        public abstract SecurityKeyIdentifier KeyIdentifier { get; }
    }

    /// <summary>A random symmetric key returned to the requestor as a binary secret, and to the relying party via the token.</summary>
    public class SymmetricProofDescriptor : ProofDescriptor
    {
        private readonly byte[] key;

        public SymmetricProofDescriptor(int keySizeInBits)
        {
            if (keySizeInBits <= 0 || keySizeInBits % 8 != 0) throw new ArgumentOutOfRangeException("keySizeInBits");
            this.key = new byte[keySizeInBits / 8];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(this.key);
            }
        }

        public byte[] GetKeyBytes()
        {
            return (byte[])this.key.Clone();
        }

        public override SecurityKeyIdentifier KeyIdentifier
        {
            get { return new SecurityKeyIdentifier(new SecretKeyIdentifierClause(this.key)); }
        }

        public override void ApplyTo(RequestSecurityTokenResponse response)
        {
            if (response == null) throw new ArgumentNullException("response");
            response.RequestedProofToken = new RequestedProofToken(this.GetKeyBytes());
            response.KeySizeInBits = this.key.Length * 8;
        }
    }

    /// <summary>Carries a symmetric key's bytes (a WS-Trust BinarySecret).</summary>
    internal sealed class SecretKeyIdentifierClause : BinaryKeyIdentifierClause
    {
        public SecretKeyIdentifierClause(byte[] key)
            : base("http://docs.oasis-open.org/ws-sx/ws-trust/200512/BinarySecret", key, true)
        {
        }

        public override bool CanCreateKey
        {
            get { return true; }
        }

        public override SecurityKey CreateKey()
        {
            return new InMemorySymmetricSecurityKey(this.GetBuffer());
        }
    }
}
