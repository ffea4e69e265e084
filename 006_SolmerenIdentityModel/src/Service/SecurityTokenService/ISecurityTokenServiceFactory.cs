namespace Solmeren.IdentityModel.Service.SecurityTokenService
{
    /// <summary>
    /// Generic interface that allows extension of the security token service code 
    /// </summary>
    public interface ISecurityTokenServiceFactory
    {
        /// <summary>
        /// Generates a new instance of the specified security token service
        /// </summary>
        /// <returns>Instance of the <see cref="Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService"/></returns>
        Microsoft.IdentityModel.SecurityTokenService.SecurityTokenService CreateSecurityTokenService();
    }
}
