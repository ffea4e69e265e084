using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// Get Content Stream request message.
    /// </summary>
    public class GetContentStreamRequest : RequestMessageExtension
    {
        /// <summary>
        /// Creates a new instance of the Get Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="extension">The extension.</param>
        public GetContentStreamRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
            : base(repositoryId, extension)
        {
            // The object id is required, and a null value throws before the stream id, offset or
            // length are stored.
            ObjectId = objectId ?? throw new ArgumentNullException(nameof(objectId));
        }

        /// <summary>
        /// Creates a new instance of the Get Content Stream request message.
        /// </summary>
        /// <param name="repositoryId">The repository id.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="streamId">The stream id.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <param name="extension">The extension.</param>
        public GetContentStreamRequest(
            RepositoryId repositoryId,
            ObjectId objectId,
            string streamId,
            long? offset,
            long? length,
            IDictionary<string, object> extension = null)
            : this(repositoryId, objectId, extension)
        {
            // Offset and length are nullable. Null means no range was requested, which differs
            // from an explicit zero.
            StreamId = streamId;
            Offset = offset;
            Length = length;
        }

        /// <summary>
        /// Gets or sets the object id.
        /// </summary>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the stream id.
        /// </summary>
        public string StreamId { get; set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public long? Offset { get; set; }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        public long? Length { get; set; }
    }
}
