namespace Solmeren.IdentityModel.Protocols
{
    using System.Collections.Generic;

    public partial class ProtocolProviderCollection
    {
        /// <summary>
        /// Fills the collection in the given order, which is the lookup order.
        /// </summary>
        public ProtocolProviderCollection(IEnumerable<IProtocolProvider> providers)
        {
            this.byEndpontType = new Dictionary<EndpointType, IProtocolProvider>();
            if (providers != null)
            {
                foreach (var provider in providers)
                {
                    this.Add(provider);
                }
            }
        }
    }
}
