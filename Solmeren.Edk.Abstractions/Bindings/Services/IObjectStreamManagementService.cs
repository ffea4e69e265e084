/*
 * Declares asynchronous calls that create, set, delete and read document content. The bytes to
 * send travel as a separate Stream argument next to the IContentStream that describes them.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Solmeren.Cmis.Abstractions;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Services;

namespace Solmeren.Edk.Abstractions.Bindings.Services
{
    /// <summary>
    /// Content operations that send and receive the content as a stream.
    /// </summary>
    public interface IObjectStreamManagementService : IService
    {
        /// <summary>
        /// EdkExample gives contentStream a null Stream that holds only file name, length and MIME
        /// type, and passes the bytes in the last argument.
        /// </summary>
        Task<DocumentId> CreateDocument(
            RepositoryId repositoryId,
            IPropertyDictionary properties,
            FolderId folderId,
            IContentStream contentStream,
            VersioningState? versioningState,
            IEnumerable<string> policies,
            IAcl addAces,
            IAcl removeAces,
            Stream stream);

        Task<IObjectIdChangeToken> SetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            bool? overwriteFlag,
            string changeToken,
            IContentStream contentStream,
            Stream stream);

        Task<IObjectIdChangeToken> DeleteContentStream(RepositoryId repositoryId, ObjectId objectId, string changeToken);

        /// <summary>
        /// EdkExample reads the returned Stream and disposes the IContentStream afterwards.
        /// </summary>
        Task<IContentStream> GetContentStream(
            RepositoryId repositoryId,
            ObjectId objectId,
            string streamId,
            long? offset,
            long? length);
    }
}
