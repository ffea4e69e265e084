namespace Solmeren.Cmis.WcfBinding
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using Solmeren.Cmis.Abstractions;
    using Solmeren.Cmis.Abstractions.Bindings;
    using Solmeren.Cmis.Abstractions.Bindings.Messaging;
    using Solmeren.Cmis.Abstractions.Bindings.Services;
    using Solmeren.Cmis.WcfBinding.Clients;

    /// <summary>
    /// CMIS services accessed through WCF.
    /// </summary>
    internal partial class WcfCmisServices : IAclService, IService, IDiscoveryService, IMultiFilingService, INavigationService, IObjectService, IPolicyService, IRelationshipService, IRepositoryService, IVersioningService
    {
        #region IObjectService Members

        /// <summary>
        /// Gets an object by the path.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="path">The path.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="includeAllowableActions">If set to <c>true</c>, the allowable actions of the object are included in the result.</param>
        /// <param name="includeRelationships">The relationships.</param>
        /// <param name="renditionFilter">The rendition filter.</param>
        /// <param name="includePolicyIds">If set to <c>true</c>, the policies of the object are included in the result.</param>
        /// <param name="includeAcl">If set to <c>true</c>, the ACL of the object are included in the result.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IObjectInfo> IObjectService.GetObjectByPath(RepositoryId repositoryId, string path, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl)
        {
            // These members are explicit interface implementations. They can only be called
            // through an IObjectService reference, never through a WcfCmisServices reference
            // directly.
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            var request = new GetObjectByPathRequest(repositoryId, path, filter, includeAllowableActions, includeRelationships, renditionFilter, includePolicyIds, includeAcl);
            // The request is built once, outside the lambda, so every call the invoker makes to
            // the delegate sends the same request object. ConfigureAwait(false) lets the
            // continuation run without the caller's synchronization context, so a caller blocking
            // on the task from a UI or ASP.NET context does not deadlock.
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetObjectByPath(request))
                .ConfigureAwait(false);

            return response.Object;
        }

        /// <summary>
        /// Gets the content stream.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="objectId">The object ID.</param>
        /// <param name="streamId">The stream ID.</param>
        /// <param name="offset">Start position of the stream chunk to download.</param>
        /// <param name="length">Maximum number of bytes to return.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IContentStream> IObjectService.GetContentStream(RepositoryId repositoryId, ObjectId objectId, string streamId, long? offset, long? length)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            // Null offset and length are passed on as they are. This method sets no defaults and
            // checks no ranges.
            var request = new GetContentStreamRequest(repositoryId, objectId, streamId, offset, length);
            var response = await invoker.InvokeAsync(() => invoker.Operations.GetContentStream(request))
                .ConfigureAwait(false);

            return response.ContentStream;
        }

        /// <summary>
        /// Updates the properties.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="objectId">The object ID.</param>
        /// <param name="changeToken">The change token.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IObjectIdChangeToken> IObjectService.UpdateProperties(RepositoryId repositoryId, ObjectId objectId, string changeToken, IPropertyDictionary properties)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            var request = new UpdatePropertiesRequest(repositoryId, objectId, changeToken, properties);
            // The reply's object ID and change token are returned rather than dropped. Under CMIS
            // an update may yield a new change token, and under versioning a new object ID, which
            // later calls on the object need.
            var response = await invoker.InvokeAsync(() => invoker.Operations.UpdateProperties(request))
                .ConfigureAwait(false);

            return response.ObjectIdChangeToken;
        }

        /// <summary>
        /// Updates multiple objects.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="bulkUpdateData">The bulk update data.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IEnumerable<IObjectIdChangeToken>> IObjectService.BulkUpdateProperties(RepositoryId repositoryId, IBulkUpdate bulkUpdateData)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            var request = new BulkUpdatePropertiesRequest(repositoryId, bulkUpdateData);
            // The bulk update data goes out in a single request, and the reply holds one object ID
            // and change token per updated object.
            var response = await invoker.InvokeAsync(() => invoker.Operations.BulkUpdateProperties(request))
                .ConfigureAwait(false);

            return response.ObjectIdChangeTokens;
        }

        /// <summary>
        /// Moves the object.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="objectId">The object ID.</param>
        /// <param name="targetFolderId">The target folder ID.</param>
        /// <param name="sourceFolderId">The source folder ID.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<ObjectId> IObjectService.MoveObject(RepositoryId repositoryId, ObjectId objectId, FolderId sourceFolderId, FolderId targetFolderId)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            // The request takes the source folder before the target, in the same order as the
            // method parameters. Both arguments are FolderId, so swapping them still compiles but
            // would move the object the other way.
            var request = new MoveObjectRequest(repositoryId, objectId, sourceFolderId, targetFolderId);
            var response = await invoker.InvokeAsync(() => invoker.Operations.MoveObject(request))
                .ConfigureAwait(false);

            return response.ObjectId;
        }

        /// <summary>
        /// Deletes the object and all of its renditions on all existing versions.
        /// </summary>
        /// <param name="repositoryId">The repository ID.</param>
        /// <param name="objectId">The object ID.</param>
        /// <param name="allVersions">If set to <c>true</c>, all versions of the object are deleted.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task IObjectService.DeleteObject(RepositoryId repositoryId, ObjectId objectId, bool? allVersions)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            var request = new DeleteObjectRequest(repositoryId, objectId, allVersions);
            // The reply carries nothing this method returns, so it is discarded. A failure from
            // the invoker still surfaces as an exception from the awaited task.
            await invoker.InvokeAsync(() => invoker.Operations.DeleteObject(request))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a folder and all of its descendants, including any and all child or descendent
        /// objects, combining all operations of deleting folders, subfolders, documents, and other
        /// objects into a single operation.
        /// </summary>
        /// <param name="repositoryId">The repository identifier.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="allVersions">If set to <c>true</c>, all versions will be deleted.</param>
        /// <param name="unfileObjects">Indicates how to handle objects that are fileable into this folder besides the folder or any of its descendant folders.</param>
        /// <param name="continueOnFailure">If set to <c>true</c> the service attempt to continue to process all other items in the
        /// folder and its subfolders even if it encounters errors trying to delete one or more child or descendant objects</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IEnumerable<ObjectId>> IObjectService.DeleteTree(RepositoryId repositoryId, FolderId folderId, bool? allVersions, UnfileObject? unfileObjects, bool? continueOnFailure)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            // The nullable options are passed on unchanged, so a null is never replaced with false
            // or any other default here.
            var request = new DeleteTreeRequest(repositoryId, folderId, allVersions, unfileObjects, continueOnFailure);
            var response = await invoker.InvokeAsync(() => invoker.Operations.DeleteTree(request))
                .ConfigureAwait(false);

            // The returned IDs are the objects that were not deleted, not the ones that were.
            // Callers check this list to learn whether the whole tree was removed.
            return response.NotDeletedObjects;
        }

        /// <summary>
        /// Appends a chunk or all of a contentstream to a document's existing content stream.
        /// </summary>
        /// <param name="repositoryId">The repository identifier.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="isLastChunk">Indicates if this is the last chunk of the content stream.</param>
        /// <param name="changeToken">The change token.</param>
        /// <param name="contentStream">The content stream.</param>
        /// <returns>
        /// The task object representing the asynchronous operation.
        /// </returns>
        async Task<IObjectIdChangeToken> IObjectService.AppendContentStream(RepositoryId repositoryId, ObjectId objectId, bool? isLastChunk, string changeToken, IContentStream contentStream)
        {
            var invoker = this.GetInvoker<Contracts.IObjectService>();

            var request = new AppendContentStreamRequest(repositoryId, objectId, isLastChunk, changeToken, contentStream);
            // Each call appends one chunk after the content already stored, so chunks must be sent
            // in order. The change token from this reply is the current one for the next chunk.
            var response = await invoker.InvokeAsync(() => invoker.Operations.AppendContentStream(request))
                .ConfigureAwait(false);

            return response.ObjectIdChangeToken;
        }

        #endregion
    }
}
