/*
 * Collects the EDK service namespace and the identifier of each service.
 */
namespace Solmeren.Edk.WcfBinding
{
    internal static class EdkConstants
    {
        /// <summary>
        /// These hold the same URI without and with a trailing slash. The slash form is the prefix
        /// for a service id plus "/operation": ServiceNamespace + ACLServiceId + "/getACL" gives
        /// the Action that IAclService.GetAcl uses.
        /// </summary>
        internal const string ServiceContractNamespace = "http://docstore.example/ISS/EDKService/v1-0";
        internal const string ServiceNamespace = "http://docstore.example/ISS/EDKService/v1-0/";

        /// <summary>
        /// These ids are the same strings as the constants in EndpointNames.
        /// </summary>
        internal const string ObjectServiceId = "ObjectService";
        internal const string MultiFilingServiceId = "MultiFilingService";
        internal const string DiscoveryServiceId = "DiscoveryService";
        internal const string NavigationServiceId = "NavigationService";
        internal const string ACLServiceId = "ACLService";
        internal const string PolicyServiceId = "PolicyService";
        internal const string RelationshipServiceId = "RelationshipService";
        internal const string VersioningServiceId = "VersioningService";
        internal const string RepositoryServiceId = "RepositoryService";
        internal const string ObjectStreamManagementServiceId = "ObjectStreamManagementService";
        internal const string AdvancedServiceId = "AdvancedService";
    }
}
