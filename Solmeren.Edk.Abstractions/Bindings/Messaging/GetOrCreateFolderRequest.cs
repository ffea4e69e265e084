using System;
using Solmeren.Cmis.Abstractions.Bindings;
using Solmeren.Cmis.Abstractions.Bindings.Messaging;

namespace Solmeren.Edk.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getOrCreateFolder Web Service request.
    /// </summary>
    public class GetOrCreateFolderRequest : RequestMessageBase
    {
        /// <summary>
        /// Creates a new instance of the Get Or Create Folder request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="path">The folder path.</param>
        public GetOrCreateFolderRequest(RepositoryId repositoryId, string path)
            : base(repositoryId)
        {
            Path = path ?? throw new ArgumentNullException(nameof(path));
        }

        /// <summary>
        /// Gets or sets the folder path.
        /// </summary>
        public string Path { get; set; }
    }
}
