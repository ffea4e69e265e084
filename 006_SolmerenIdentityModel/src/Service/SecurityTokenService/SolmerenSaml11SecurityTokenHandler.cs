namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    using System;
    using System.IdentityModel.Tokens;
    using Solmeren.IdentityModel.Tokens;

    /// <summary>
    /// This class has been deprecate. Looks for it in namespace Solmeren.IdentityModel.Tokens from this same library.
    /// </summary>
    [Obsolete("Use the same class from namespace Solmeren.IdentityModel.Tokens", true)]
    public class SolmerenSaml11SecurityTokenHandler : Solmeren.IdentityModel.Tokens.SolmerenSaml11SecurityTokenHandler 
    { 
    }
}
