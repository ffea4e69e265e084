/*
 * Forwards the object, relationship, repository, type, versioning, policy and multi-filing
 * operations of this CMIS client over WCF. Every method follows the same path: it gets a typed
 * invoker for the matching service contract from GetInvoker, packs its arguments into a request
 * object, awaits the invoker running the contract operation, and hands back the response. Most
 * methods return the response object as the declared interface type, with no mapping. The type
 * definition calls read TypeDefinition or Type off the response, and the operations returning a
 * bare Task discard it. The only state involved is the binding, endpoint address and behaviors
 * fields that GetInvoker reads to pick how the client channel is built.
 */
#region Using Directives

using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;
using Solmeren.Cmis.Abstractions.Bindings.Services;
using Solmeren.Cmis.WcfBinding.Clients;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions.Bindings;

#endregion

namespace Solmeren.Cmis.WcfBinding
{

    #region WcfCmisServices

   internal partial class WcfCmisServices : IAclService, IService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService, IPolicyService, IRelationshipService, IRepositoryService, IVersioningService
   {
      #region IObjectService methods

      public async Task<IObjectIdChangeToken> UpdateProperties(RepositoryId repositoryId, ObjectId objectId, string changeToken, IPropertyDictionary properties)
      {
         // The invoker is requested at the start of each call and lives only in this method. Any
         // change to binding, endpointAddress or endpointBehaviors therefore affects the next call
         // made, not one already in flight.
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new UpdatePropertiesRequest(repositoryId, objectId, changeToken, properties);
         // InvokeAsync gets a lambda rather than a finished call, so the invoker decides when the
         // contract operation runs. ConfigureAwait(false) lets the continuation run without
         // returning to the caller's synchronization context.
         UpdatePropertiesResponse response = await invoker.InvokeAsync(() => invoker.Operations.UpdateProperties(request)).ConfigureAwait(false);
         // The response is itself the IObjectIdChangeToken. The content stream methods below do
         // the same.
         return response;
      }

      /// <summary>
      /// The whole bulk update goes to the server as one request. The result is one change token
      /// entry per object the server reports, taken straight from the response with no counting or
      /// checks here.
      /// </summary>
      public async Task<IEnumerable<IObjectIdChangeToken>> BulkUpdateProperties(RepositoryId repositoryId, IBulkUpdate bulkUpdateData)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new BulkUpdatePropertiesRequest(repositoryId, bulkUpdateData);
         BulkUpdatePropertiesResponse response = await invoker.InvokeAsync(() => invoker.Operations.BulkUpdateProperties(request)).ConfigureAwait(false);
         // Returned directly as the enumerable interface; no items are copied or counted before
         // returning.
         return response;
      }

      /// <summary>
      /// Both the source and target folder ids travel in the request, and the server works out the
      /// move from them. This method only hands back the id the response yields.
      /// </summary>
      public async Task<ObjectId> MoveObject(RepositoryId repositoryId, ObjectId objectId, FolderId sourceFolderId, FolderId targetFolderId)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new MoveObjectRequest(repositoryId, objectId, sourceFolderId, targetFolderId);
         MoveObjectResponse response = await invoker.InvokeAsync(() => invoker.Operations.MoveObject(request)).ConfigureAwait(false);
         return response;
      }

      /// <summary>
      /// A null allVersions is passed into the request unchanged. This method supplies no default,
      /// so how an unset flag is treated is up to the request type and the server.
      /// </summary>
      public async Task DeleteObject(RepositoryId repositoryId, ObjectId objectId, bool? allVersions)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new DeleteObjectRequest(repositoryId, objectId, allVersions);
         // Nothing is returned on success. A failure surfaces only as an exception from the
         // awaited invoke.
         await invoker.InvokeAsync(() => invoker.Operations.DeleteObject(request)).ConfigureAwait(false);
      }

      /// <summary>
      /// The returned ids are the response as it is. The list is not filtered or copied here.
      /// </summary>
      public async Task<IEnumerable<ObjectId>> DeleteTree(RepositoryId repositoryId, FolderId folderId, bool? allVersions, UnfileObject? unfileObjects, bool? continueOnFailure)
      {
         // The three nullable options are forwarded unchanged. A null continueOnFailure or
         // unfileObjects is not replaced by any value in this method.
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new DeleteTreeRequest(repositoryId, folderId, allVersions, unfileObjects, continueOnFailure);
         DeleteTreeResponse response = await invoker.InvokeAsync(() => invoker.Operations.DeleteTree(request)).ConfigureAwait(false);
         return response;
      }

      #endregion

      #region IObjectService methods

      /// <summary>
      /// isLastChunk is forwarded as is, so a caller sending content in several calls must set it
      /// on the final chunk itself. Each append returns the object id and change token the server
      /// reports after that chunk.
      /// </summary>
      public async Task<IObjectIdChangeToken> AppendContentStream(RepositoryId repositoryId, ObjectId objectId, bool? isLastChunk, string changeToken, IContentStream contentStream)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new AppendContentStreamRequest(repositoryId, objectId, isLastChunk, changeToken, contentStream);
         AppendContentStreamResponse response = await invoker.InvokeAsync(() => invoker.Operations.AppendContentStream(request)).ConfigureAwait(false);
         return response;
      }

      /// <summary>
      /// overwriteFlag is a nullable bool passed through unchanged. Whether existing content is
      /// replaced when it is null is decided outside this method.
      /// </summary>
      public async Task<IObjectIdChangeToken> SetContentStream(RepositoryId repositoryId, ObjectId objectId, bool? overwriteFlag, string changeToken, IContentStream contentStream)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new SetContentStreamRequest(repositoryId, objectId, overwriteFlag, changeToken, contentStream);
         SetContentStreamResponse response = await invoker.InvokeAsync(() => invoker.Operations.SetContentStream(request)).ConfigureAwait(false);
         return response;
      }

      /// <summary>
      /// Sends the caller's change token with the delete, and returns the id and token the response
      /// yields, like the other content stream calls.
      /// </summary>
      public async Task<IObjectIdChangeToken> DeleteContentStream(RepositoryId repositoryId, ObjectId objectId, string changeToken)
      {
         Invoker<Contracts.IObjectService> invoker = GetInvoker<Contracts.IObjectService>();
         var request = new DeleteContentStreamRequest(repositoryId, objectId, changeToken);
         DeleteContentStreamResponse response = await invoker.InvokeAsync(() => invoker.Operations.DeleteContentStream(request)).ConfigureAwait(false);
         return response;
      }

      #endregion

      #region IRelationshipService methods

      /// <summary>
      /// This is the only relationship operation here, and it is paged. maxItems and skipCount go
      /// to the server unchanged; for example maxItems 10 with skipCount 20 asks for the third page
      /// of ten.
      /// </summary>
      public async Task<IObjectCollection> GetObjectRelationships(RepositoryId repositoryId, ObjectId objectId, bool? includeSubRelationshipTypes, RelationshipDirection? relationshipDirection, string typeId, string filter, bool? includeAllowableActions, long? maxItems, long? skipCount)
      {
         Invoker<Contracts.IRelationshipService> invoker = GetInvoker<Contracts.IRelationshipService>();

         var request = new GetObjectRelationshipsRequest(repositoryId, objectId, includeSubRelationshipTypes, relationshipDirection, typeId, filter, includeAllowableActions, maxItems, skipCount);
         GetObjectRelationshipsResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetObjectRelationships(request)).ConfigureAwait(false);

         return response;
      }

      #endregion

      #region IRepositoryService methods


      /// <summary>
      /// Unlike every other method here, this one takes no repository id. It can therefore run
      /// before any repository is known, for example to find one to pass to GetRepositoryInfo.
      /// </summary>
      public async Task<IEnumerable<IRepositoryInfo>> GetRepositories()
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         // Listing repositories takes no repository id, so the request carries no extension data.
         var request = new GetRepositoriesRequest(null);
         GetRepositoriesResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetRepositories(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// Asks the repository service contract for one repository's information, and returns the
      /// response as the info object.
      /// </summary>
      public async Task<IRepositoryInfo> GetRepositoryInfo(RepositoryId repositoryId)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new GetRepositoryInfoRequest(repositoryId);
         GetRepositoryInfoResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetRepositoryInfo(request)).ConfigureAwait(false);

         return response;
      }

      #endregion

      #region ITypeService methods

      /// <summary>
      /// The type operations below run through the repository service contract channel, since they
      /// request Contracts.IRepositoryService from GetInvoker. A paged listing of the direct
      /// subtypes of typeId, using the same maxItems and skipCount pattern as
      /// GetObjectRelationships.
      /// </summary>
      public async Task<ITypeDefinitionCollection> GetTypeChildren(RepositoryId repositoryId, string typeId, bool? includePropertyDefinitions, long? maxItems, long? skipCount)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new GetTypeChildrenRequest(repositoryId, typeId, includePropertyDefinitions, maxItems, skipCount);
         GetTypeChildrenResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetTypeChildren(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// depth is forwarded unchanged, and the result is a tree of containers rather than a flat
      /// list.
      /// </summary>
      public async Task<IEnumerable<ITypeDefinitionContainer>> GetTypeDescendants(RepositoryId repositoryId, string typeId, long? depth, bool? includePropertyDefinitions)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new GetTypeDescendantsRequest(repositoryId, typeId, depth, includePropertyDefinitions);
         GetTypeDescendantsResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetTypeDescendants(request)).ConfigureAwait(false);

         return response;
      }

      public async Task<ITypeDefinition> GetTypeDefinition(RepositoryId repositoryId, string typeId)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new GetTypeDefinitionRequest(repositoryId, typeId);
         GetTypeDefinitionResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetTypeDefinition(request)).ConfigureAwait(false);

         // Unlike most methods in this class, the response is not returned itself; only its
         // TypeDefinition property is handed back.
         return response.TypeDefinition;
      }

      public async Task<ITypeDefinition> CreateType(RepositoryId repositoryId, ITypeDefinition type)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new CreateTypeRequest(repositoryId, type);
         CreateTypeResponse response = await invoker.InvokeAsync(() => invoker.Operations.CreateType(request)).ConfigureAwait(false);

         // The type returned comes from the response's Type property. It is the server's version
         // of the definition, not the instance the caller passed in.
         return response.Type;
      }

      public async Task<ITypeDefinition> UpdateType(RepositoryId repositoryId, ITypeDefinition type)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new UpdateTypeRequest(repositoryId, type);
         UpdateTypeResponse response = await invoker.InvokeAsync(() => invoker.Operations.UpdateType(request)).ConfigureAwait(false);

         // Like CreateType, this returns the Type read from the response rather than the argument.
         return response.Type;
      }

      /// <summary>
      /// The response is not kept, so a successful delete completes with no value.
      /// </summary>
      public async Task DeleteType(RepositoryId repositoryId, string typeId)
      {
         Invoker<Contracts.IRepositoryService> invoker = GetInvoker<Contracts.IRepositoryService>();

         var request = new DeleteTypeRequest(repositoryId, typeId);
         await invoker.InvokeAsync(() => invoker.Operations.DeleteType(request)).ConfigureAwait(false);
      }

      #endregion

      #region IVersioningService methods

      /// <summary>
      /// major is a plain bool here, while CheckIn takes a nullable one, so a caller must always
      /// state whether the latest major version is wanted.
      /// </summary>
      public async Task<IObjectInfo> GetObjectOfLatestVersion(RepositoryId repositoryId, ObjectId versionSeriesId, bool major, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new GetObjectOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);
         GetObjectOfLatestVersionResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetObjectOfLatestVersion(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// Same request shape as GetObjectOfLatestVersion, cut to the filter, with only the property
      /// dictionary coming back.
      /// </summary>
      public async Task<IPropertyDictionary> GetPropertiesOfLatestVersion(RepositoryId repositoryId, ObjectId versionSeriesId, bool major, string filter)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new GetPropertiesOfLatestVersionRequest(repositoryId, versionSeriesId, major, filter);
         GetPropertiesOfLatestVersionResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetPropertiesOfLatestVersion(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// Returns the whole version series as the response yields it, with no paging parameters.
      /// </summary>
      public async Task<IEnumerable<IObjectInfo>> GetAllVersions(RepositoryId repositoryId, ObjectId versionSeriesId, string filter, bool? includeAllowableActions)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new GetAllVersionsRequest(repositoryId, versionSeriesId, filter, includeAllowableActions);
         GetAllVersionsResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetAllVersions(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// The returned ObjectId comes straight from the response, whose content is set by the
      /// server.
      /// </summary>
      public async Task<ObjectId> CheckOut(RepositoryId repositoryId, ObjectId objectId)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new CheckOutRequest(repositoryId, objectId);
         CheckOutResponse response = await invoker.InvokeAsync(() => invoker.Operations.CheckOut(request)).ConfigureAwait(false);

         return response;
      }

      /// <summary>
      /// The object id is a plain string here rather than an ObjectId, and it is passed to the
      /// request as it stands.
      /// </summary>
      public async Task CancelCheckOut(RepositoryId repositoryId, string objectId)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new CancelCheckOutRequest(repositoryId, objectId);
         await invoker.InvokeAsync(() => invoker.Operations.CancelCheckOut(request)).ConfigureAwait(false);
      }

      /// <summary>
      /// Every check-in input travels in a single request, including the properties, content,
      /// policies and both ACL sets. Null arguments are passed on unchanged.
      /// </summary>
      public async Task<ObjectId> CheckIn(RepositoryId repositoryId, ObjectId objectId, bool? major, IPropertyDictionary properties, IContentStream contentStream, string checkinComment, IList<string> policies, IAcl addAces, IAcl removeAces)
      {
         Invoker<Contracts.IVersioningService> invoker = GetInvoker<Contracts.IVersioningService>();

         var request = new CheckInRequest(repositoryId, objectId, major, properties, contentStream, checkinComment, policies, addAces, removeAces);
         CheckInResponse response = await invoker.InvokeAsync(() => invoker.Operations.CheckIn(request)).ConfigureAwait(false);

         return response;
      }

      #endregion

      #region IPolicyService methods

      /// <summary>
      /// Policy apply and remove both take the same three ids and return nothing. A failure
      /// surfaces only as an exception from the invoke.
      /// </summary>
      public async Task ApplyPolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId)
      {
         Invoker<Contracts.IPolicyService> invoker = GetInvoker<Contracts.IPolicyService>();

         var request = new ApplyPolicyRequest(repositoryId, policyId, objectId);
         await invoker.InvokeAsync(() => invoker.Operations.ApplyPolicy(request)).ConfigureAwait(false);
      }

      public async Task RemovePolicy(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId)
      {
         Invoker<Contracts.IPolicyService> invoker = GetInvoker<Contracts.IPolicyService>();

         var request = new RemovePolicyRequest(repositoryId, policyId, objectId);
         await invoker.InvokeAsync(() => invoker.Operations.RemovePolicy(request)).ConfigureAwait(false);
      }

      /// <summary>
      /// The optional filter string is passed through, and the response is returned as the object
      /// collection.
      /// </summary>
      public async Task<IObjectCollection> GetAppliedPolicies(RepositoryId repositoryId, ObjectId objectId, string filter)
      {
         Invoker<Contracts.IPolicyService> invoker = GetInvoker<Contracts.IPolicyService>();

         var request = new GetAppliedPoliciesRequest(repositoryId, objectId, filter);
         GetAppliedPoliciesResponse response = await invoker.InvokeAsync(() => invoker.Operations.GetAppliedPolicies(request)).ConfigureAwait(false);

         return response;
      }

      #endregion

      #region IMultiFilingService methods

      /// <summary>
      /// allVersions is forwarded unchanged, as in DeleteObject.
      /// </summary>
      public async Task AddObjectToFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId, bool? allVersions)
      {
         Invoker<Contracts.IMultiFilingService> invoker = GetInvoker<Contracts.IMultiFilingService>();

         var request = new AddObjectToFolderRequest(repositoryId, objectId, folderId, allVersions);
         await invoker.InvokeAsync(() => invoker.Operations.AddObjectToFolder(request)).ConfigureAwait(false);
      }

      /// <summary>
      /// The response is not kept; a successful remove completes with no value.
      /// </summary>
      public async Task RemoveObjectFromFolder(RepositoryId repositoryId, ObjectId objectId, FolderId folderId)
      {
         Invoker<Contracts.IMultiFilingService> invoker = GetInvoker<Contracts.IMultiFilingService>();

         var request = new RemoveObjectFromFolderRequest(repositoryId, objectId, folderId);
         await invoker.InvokeAsync(() => invoker.Operations.RemoveObjectFromFolder(request)).ConfigureAwait(false);
      }

      #endregion

      #region Helper methods

      /// <summary>
      /// Every public method in this class gets its channel through this helper, typed by the WCF
      /// contract interface it needs.
      /// </summary>
      private Invoker<TChannel> GetInvoker<TChannel>()
      {
         // The factory's parameterless overload is used only when all three fields are null. If
         // any one is set, the other branch runs.
         if (binding == null && endpointAddress == null && endpointBehaviors == null)
          return factory.CreateClientInvoker<TChannel>();

         // All three fields are passed even when some are null. For example, a binding set with
         // the address and behaviors null still takes this overload, as (binding, null, null).
         return factory.CreateClientInvoker<TChannel>(binding, endpointAddress, endpointBehaviors);
      }

      #endregion
   }

   #endregion
}
