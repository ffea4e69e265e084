using System;
using System.IdentityModel.Tokens;

namespace Solmeren.Edk.WcfBinding.ClientCredentials
{
    /// <summary>
    /// Autentifikācijai ar tokenu nepieciešamie parametri.
    /// </summary>
    public sealed class IssuedTokenClientCredentials
    {
        /// <summary>
        /// Inicializē autentifikācijas parametrus ar drošības tokenu.
        /// </summary>
        /// <param name="securityToken">Drošības tokens.</param>
        /// <param name="useActAs">Vai transportēt papildus iekļaut un transportēt <paramref name="securityToken"/> kā ActAs.</param>
        internal IssuedTokenClientCredentials(SecurityToken securityToken, bool useActAs)
        {
            // A token is always required; useActAs adds the same token as ActAs without replacing
            // it.
            SecurityToken = securityToken ?? throw new ArgumentNullException(nameof(securityToken));
            UseActAs = useActAs;
        }

        /// <summary>
        /// Drošības tokens.
        /// </summary>
        public SecurityToken SecurityToken { get; }

        /// <summary>
        /// Vai transportēt papildus iekļaut un transportēt <see cref="SecurityToken"/> kā ActAs.
        /// </summary>
        public bool UseActAs { get; }
    }
}
