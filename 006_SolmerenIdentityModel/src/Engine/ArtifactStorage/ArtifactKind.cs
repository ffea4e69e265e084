namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    /// <summary>
    /// Enumerates the types of data an artifact may contain.
    /// </summary>
    public enum ArtifactKind
    {
        /// <summary>
        /// No artifact
        /// </summary>
        None = 0,
        /// <summary>
        /// SAML message as bytes.  Deflate0 compression only.
        /// </summary>
        SamlMessage = 1,
        /// <summary>
        /// XML token
        /// </summary>
        SecurityToken = 2,
        /// <summary>
        /// XML token
        /// </summary>
        SessionToken = 3,
    }
}
