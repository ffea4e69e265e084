namespace Solmeren.IdentityModel.Protocols
{
    /// <summary>
    /// A SAML artifact: a short reference to a message kept by its issuer, resolved later
    /// through the issuer's artifact resolution service.
    /// </summary>
    public interface ISamlArtifact
    {
        /// <summary>
        /// Gets the 20 random bytes that key the stored message at the issuer.
        /// </summary>
        byte[] AssertionHandle { get; }

        /// <summary>
        /// Gets the artifact in its binary form (type code first).
        /// </summary>
        byte[] ToByteArray();

        /// <summary>
        /// Checks that the artifact was issued by the given issuer.
        /// </summary>
        bool VerifyArtifact(string issuer);

        /// <summary>
        /// Gets the artifact as base64 text, the form it travels in.
        /// </summary>
        string ToString();
    }
}
