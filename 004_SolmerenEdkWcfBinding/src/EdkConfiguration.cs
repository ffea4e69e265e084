/*
 * Holds the client credentials and a token-cache switch for the EDK binding, and EdkWcfBinding
 * passes it to EdkClientFactory. Each SetClientCreditals overload sets one of UserName,
 * IssuedToken or Certificate and nulls the other two. So the last call wins, and at most one kind
 * of credential is set at a time.
 */
using System.IdentityModel.Tokens;
using System.Security.Cryptography.X509Certificates;
using Solmeren.Edk.WcfBinding.ClientCredentials;

namespace Solmeren.Edk.WcfBinding
{
    public sealed class EdkConfiguration
    {
        public EdkConfiguration()
        {
            
        }

        /// <summary>
        /// Setting a user name and password drops any token or certificate set earlier. Before any
        /// overload is called, all three credential properties are null.
        /// </summary>
        public void SetClientCreditals(string userName, string password)
        {
            UserName = new UserNamePasswordClientCredentials(userName, password);
            IssuedToken = null;
            Certificate = null;
        }

        public void SetClientCreditals(SecurityToken securityToken, bool useActAs)
        {
            UserName = null;
            IssuedToken = new IssuedTokenClientCredentials(securityToken, useActAs);
            Certificate = null;
        }

        public void SetClientCreditals(string subjectName, StoreLocation storeLocation, StoreName storeName)
        {
            UserName = null;
            IssuedToken = null;
            Certificate = new CertificateClientCredentials(subjectName, storeLocation, storeName);
        }

        public void SetClientCreditals(StoreLocation storeLocation, StoreName storeName, X509FindType findType, object findValue)
        {
            UserName = null;
            IssuedToken = null;
            Certificate = new CertificateClientCredentials(storeLocation, storeName, findType, findValue);
        }

        public UserNamePasswordClientCredentials UserName { get; private set; }

        public IssuedTokenClientCredentials IssuedToken { get; private set; }

        public CertificateClientCredentials Certificate { get; private set; }

        public bool IsSecurityTokenCacheEnabled { get; set; }
    }
}
