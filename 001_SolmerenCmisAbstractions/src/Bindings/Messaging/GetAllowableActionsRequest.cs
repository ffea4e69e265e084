using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// getAllowableActions Web Service request.
    /// </summary>
    public class GetAllowableActionsRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Allowable Actions request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public GetAllowableActionsRequest(RepositoryId repositoryId, ObjectId objectId,
            IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is the only argument besides those checked by the base, and a null
            // value throws.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }
    }
}
