/*
 * Asks for every version of an object. The object id is required, while the property filter and
 * allowable-actions flag are optional and stay null unless the longer constructor sets them.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetAllVersionsRequest : RequestMessageExtension
	{
		public ObjectId ObjectId { get; set; }
		public string Filter { get; set; }
		public bool? IncludeAllowableActions { get; set; }

		public GetAllVersionsRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		/// <summary>
		/// Chains to the short constructor, so the object id and extension are checked and stored
		/// first.
		/// </summary>
		public GetAllVersionsRequest(RepositoryId repositoryId, ObjectId objectId, string filter, bool? includeAllowableActions, IDictionary<string, object> extension = null)
			: this(repositoryId, objectId, extension)
		{
			this.Filter = filter;
			this.IncludeAllowableActions = includeAllowableActions;
		}
	}
}
