namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Generic interface that allows extension of the security token service
    /// code to retrieve the claims that populate the token to be issued
    /// </summary>
    public interface IClaimsProviderFactory
    {
        /// <summary>
        /// Generates an instance of a class implementing the IClaimsProvider interface    
        /// </summary>
        /// <returns>The generated Instance of the <see cref="ClaimsProviderBase"/></returns>
        ClaimsProviderBase CreateClaimsProvider();
    }
}
