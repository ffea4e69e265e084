namespace Solmeren.Cmis.WcfBinding.Clients
{
    /// <summary>
    /// Cmis client configuration.
    /// </summary>
    public class CmisConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CmisConfiguration"/> class.
        /// </summary>
        public CmisConfiguration()
        {
            // Created here so that UserName is never null, since CmisClient.CreateChannel reads
            // UserName.UserName directly. The private setter lets callers fill in the instance but
            // never replace it.
            UserName = new UserNamePasswordClientCredential();
        }

        /// <summary>
        /// Gets the authorization information of the client.
        /// </summary>
        /// <value>
        /// The client authentication.
        /// </value>
        public UserNamePasswordClientCredential UserName { get; private set; }
    }
}
