/*
 * Requests the relationships of an object, optionally narrowed by direction and relationship type
 * and paged with MaxItems and SkipCount. The object id is required. All other options are nullable
 * and remain null unless the long constructor sets them.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetObjectRelationshipsRequest : RequestMessageExtension
	{
		public ObjectId ObjectId { get; set; }
		public bool? IncludeSubRelationshipTypes { get; set; }
		public RelationshipDirection? RelationshipDirection { get; set; }
		public string TypeId { get; set; }
		public string Filter { get; set; }
		public bool? IncludeAllowableActions { get; set; }
		/// <summary>
		/// Paging values are stored as given; nothing here checks their range, so zero or negative
		/// counts pass through.
		/// </summary>
		public long? MaxItems { get; set; }
		public long? SkipCount { get; set; }

		public GetObjectRelationshipsRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		/// <summary>
		/// Runs the short constructor first, so the id check comes before the options are copied.
		/// </summary>
		public GetObjectRelationshipsRequest(RepositoryId repositoryId, ObjectId objectId, bool? includeSubRelationshipTypes, RelationshipDirection? relationshipDirection, string typeId, string filter, bool? includeAllowableActions, long? maxItems, long? skipCount, IDictionary<string, object> extension = null)
			: this(repositoryId, objectId, extension)
		{
			this.IncludeSubRelationshipTypes = includeSubRelationshipTypes;
			this.RelationshipDirection = relationshipDirection;
			this.TypeId = typeId;
			this.Filter = filter;
			this.IncludeAllowableActions = includeAllowableActions;
			this.MaxItems = maxItems;
			this.SkipCount = skipCount;
		}
	}
}
