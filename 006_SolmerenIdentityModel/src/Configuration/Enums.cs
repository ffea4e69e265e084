using System.CodeDom.Compiler;

namespace Solmeren.IdentityModel.Configuration
{
    /// <summary>
    /// Type of the ContactElement.
    /// </summary>
    [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
    public enum ContactType
    {
        /// <summary>
        /// i.e. technical
        /// </summary>
        Technical = 0,
        /// <summary>
        /// i.e. billing
        /// </summary>
        Billing = 1,
        /// <summary>
        /// i.e. other
        /// </summary>
        Other = 2,
        /// <summary>
        /// i.e. administrative
        /// </summary>
        Administrative = 3,
        /// <summary>
        /// i.e. support
        /// </summary>
        Support = 4
    }

    /// <summary>
    /// Specifies the options available when determining if an request was made as an RP or a CP.
    /// </summary>
    [System.Flags]
    public enum LookupType
    {
        /// <summary>
        /// No lookup is performed.
        /// </summary>
        None = 0,
        /// <summary>
        /// Lookup is performed comparing the issuer to the list of relying parties.
        /// </summary>
        RealyingParty = 1,
        /// <summary>
        /// Lookup is performed comparing the issuer to the list of claims providers.
        /// </summary>
        ClaimsProvider = 2,
        /// <summary>
        /// Lookup is performed comparing the issuer to the configured id, thus this claims provider assummed to be the issuer.
        /// </summary>
        Self = 4,
        /// <summary>
        /// Lookup is performed to determine if the request relates to a relying party or claims provider.
        /// </summary>
        All = RealyingParty | ClaimsProvider | Self // 1 + 2 + 4

    }

    /// <summary>
    /// Binding constants for passive profiles.
    /// </summary>
    [GeneratedCode("ConfigurationSectionDesigner.CsdFileGenerator", "2.0.1.801")]
    public enum PassiveBinding
    {
        /// <summary>
        /// HTTP-Artifact binding
        /// </summary>
        Artifact = 0,
        /// <summary>
        /// HTTP-POST binding
        /// </summary>
        Post = 1,
        /// <summary>
        /// HTTP-Redirect binding
        /// </summary>
        Redirect = 2
    }
}
