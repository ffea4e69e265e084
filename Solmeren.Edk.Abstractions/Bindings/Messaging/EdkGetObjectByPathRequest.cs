using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getObjectByPath Web Service request with the service's createMissingFolders flag, which
    /// travels in the extension data.
    /// </summary>
    public class EdkGetObjectByPathRequest : GetObjectByPathRequest
    {
        /// <summary>
        /// Creates a new instance of the Get Object By Path request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="path">The object path.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If true then include allowable actions.</param>
        /// <param name="includeRelationships">Include relationships</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includePolicyIds">If true then include the policy id's.</param>
        /// <param name="includeAcl">If true then include ACL's.</param>
        /// <param name="createMissingFolders">If true then the missing folders of the path are created.</param>
        public EdkGetObjectByPathRequest(
            RepositoryId repositoryId,
            string path,
            string filter,
            bool? includeAllowableActions,
            IncludeRelationships? includeRelationships,
            string renditionFilter,
            bool? includePolicyIds,
            bool? includeAcl,
            bool? createMissingFolders)
            : base(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl)
        {
            // Null leaves the flag out, so the service decides.
            if (createMissingFolders.HasValue)
            {
                Extensions[EdkExtensionKeys.GetObjectByPath_CreateMissingFolderKey] = createMissingFolders.Value;
            }
        }
    }
}
