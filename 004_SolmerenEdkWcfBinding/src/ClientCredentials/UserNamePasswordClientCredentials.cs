using System;

namespace Solmeren.Edk.WcfBinding.ClientCredentials
{
    /// <summary>
    /// Autentifikācijai ar lietotājvārdu un paroli nepieciešamie parametri.
    /// </summary>
    public sealed class UserNamePasswordClientCredentials
    {
        /// <summary>
        /// Inicializē autentifikācijas parametrus ar lietotājvārdu un paroli.
        /// </summary>
        /// <param name="userName">Lietotāja vārds.</param>
        /// <param name="password">Parole.</param>
        internal UserNamePasswordClientCredentials(string userName, string password)
        {
            // User name is required but password may be null and is stored as given.
            UserName = userName ?? throw new ArgumentNullException(nameof(userName));
            Password = password;
        }

        /// <summary>
        /// Lietotājvārds.
        /// </summary>
        public string UserName { get; }

        /// <summary>
        /// Parole.
        /// </summary>
        public string Password { get; }
    }
}
