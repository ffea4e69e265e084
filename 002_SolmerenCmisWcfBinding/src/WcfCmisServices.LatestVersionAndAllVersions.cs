/*
 * Implements two versioning reads of the service abstraction. Each turns the method arguments into
 * a request message, sends it through an invoker for the versioning WCF contract and returns one
 * member of the response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;

namespace Solmeren.Cmis.WcfBinding
{
    internal partial class WcfCmisServices : IAclService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService, IPolicyService, IRelationshipService,
        IRepositoryService, IVersioningService
    {
        public async Task<IPropertyDictionary> GetPropertiesOfLatestVersion(RepositoryId repositoryId, ObjectId versionSeriesId,
            bool major, string filter)
        {
            // Uses the WCF Contracts interface, not the abstraction of the same name that this
            // class implements, to pick the invoker.
            var invoker = GetInvoker<Contracts.IVersioningService>();
            var request = new GetPropertiesOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter);

            // The lambda defers the channel call, so InvokeAsync makes the call rather than this
            // method. ConfigureAwait(false) lets the continuation run without the captured
            // synchronization context.
            var response = await
                invoker.InvokeAsync(() => invoker.Operations.GetPropertiesOfLatestVersion(request))
                    .ConfigureAwait(false);
            return response.Properties;
        }

        public async Task<IEnumerable<IObjectInfo>> GetAllVersions(RepositoryId repositoryId, ObjectId versionSeriesId,
            string filter, bool? includeAllowableActions)
        {
            var invoker = GetInvoker<Contracts.IVersioningService>();
            var request = new GetAllVersionsRequest(repositoryId, versionSeriesId, filter, includeAllowableActions);

            var response = await
                invoker.InvokeAsync(() => invoker.Operations.GetAllVersions(request))
                    .ConfigureAwait(false);
            return response.ObjectInfos;
        }
    }
}
