/*
 * Holds a user name and password; only this assembly can create instances, through the internal
 * constructor.
 */
using System.ServiceModel;

namespace Solmeren.Cmis.WcfBinding.Clients
{
    public sealed class UserNamePasswordClientCredential
    {
        internal UserNamePasswordClientCredential()
        {
        }

        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
