/*
 * Nine string constants, one per CMIS service endpoint, each equal to its own field name; changing
 * a value changes the name looked up.
 */
namespace Solmeren.Cmis.WcfBinding.Clients
{
    internal static class EndpointNames
    {
        public const string ObjectService = "ObjectService";
        public const string MultiFilingService = "MultiFilingService";
        public const string DiscoveryService = "DiscoveryService";
        public const string NavigationService = "NavigationService";
        public const string ACLService = "ACLService";
        public const string PolicyService = "PolicyService";
        public const string RelationshipService = "RelationshipService";
        public const string VersioningService = "VersioningService";
        public const string RepositoryService = "RepositoryService";
    }
}
