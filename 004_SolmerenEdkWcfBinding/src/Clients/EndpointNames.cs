/*
 * Holds, for each service, the configuration name used to pick that client's endpoint.
 */
namespace Solmeren.Edk.WcfBinding.Clients
{
    /// <summary>
    /// Nameējumi dažādu servisu enpointiem, kuri definētii konfigurācijas failā.
    /// </summary>
    internal static class EndpointNames
    {
        /// <summary>
        /// These values are the same strings as the matching ...Id constants in EdkConstants, so
        /// the two sets name the same entries. Changing one without the other makes the two sets
        /// stop matching.
        /// </summary>
        public const string ObjectService = "ObjectService";
        public const string MultiFilingService = "MultiFilingService";
        public const string DiscoveryService = "DiscoveryService";
        public const string NavigationService = "NavigationService";
        public const string ACLService = "ACLService";
        public const string PolicyService = "PolicyService";
        public const string RelationshipService = "RelationshipService";
        public const string VersioningService = "VersioningService";
        public const string RepositoryService = "RepositoryService";
        public const string AdvancedService = "AdvancedService";
        public const string ObjectStreamManagementService = "ObjectStreamManagementService";
    }
}
