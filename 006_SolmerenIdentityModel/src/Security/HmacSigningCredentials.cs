namespace Solmeren.IdentityModel.Security
{
    using System.IdentityModel.Tokens;

    /// <summary>
    /// Signing credentials for an HMAC-SHA256 signature with a symmetric key, as simple web tokens
    /// are signed.
    /// </summary>
    public class HmacSigningCredentials : SigningCredentials
    {
        public HmacSigningCredentials(SymmetricSecurityKey key)
            : base(key, SecurityAlgorithms.HmacSha256Signature, SecurityAlgorithms.Sha256Digest, new SecurityKeyIdentifier())
        {
        }
    }
}
