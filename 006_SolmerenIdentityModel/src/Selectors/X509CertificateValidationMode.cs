namespace Solmeren.IdentityModel.Selectors
{
    /// <summary>
    /// Defines the possible X509 certificate validation modes.
    /// </summary>
    public enum X509CertificateValidationMode
    {
        /// <summary>
        /// Bypasses certificate validation
        /// </summary>
        None = 0,
        /// <summary>
        /// Validates the certificate by checking if the provided certificate is in the list
        /// of peers
        /// </summary>
        PeerTrust = 1,
        /// <summary>
        /// Validates the certificate by building up the chain.
        /// </summary>
        ChainTrust = 2,
        /// <summary>
        /// Performs a check for peers first, and then builds up the chain if it doesn't see the certificate in the peer list.
        /// </summary>
        PeerOrChainTrust = 3,
        /// <summary>
        /// Allows the certificate issuer to be outside of the "root" when building the chain.
        /// </summary>
        UsageTime = 4
    }
}
