/*
 * Requests the latest version of an object. Only the repository and the object id are required.
 * Every other option is a nullable value that stays null unless the long constructor sets it, so a
 * caller can leave an option unspecified instead of forcing true or false.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetObjectOfLatestVersionRequest : RequestMessageExtension
	{
		public ObjectId ObjectId { get; set; }
		public bool? Major { get; set; }
		public string Filter { get; set; }
		public bool? IncludeAllowableActions { get; set; }
		/// <summary>
		/// A nullable enum, so "not given" stays distinct from every relationship choice.
		/// </summary>
		public IncludeRelationships? IncludeRelationships { get; set; }
		public string RenditionFilter { get; set; }
		public bool? IncludePolicyIds { get; set; }
		public bool? IncludeAcl { get; set; }

		public GetObjectOfLatestVersionRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		/// <summary>
		/// Chains to the short constructor, so the id and extension are validated before the seven
		/// option values are copied as given.
		/// </summary>
		public GetObjectOfLatestVersionRequest(RepositoryId repositoryId, ObjectId objectId, bool? major, string filter, bool? includeAllowableActions, IncludeRelationships? includeRelationships, string renditionFilter, bool? includePolicyIds, bool? includeAcl, IDictionary<string, object> extension = null)
			:this(repositoryId, objectId, extension)
		{
			this.Major = major;
			this.Filter = filter;
			this.IncludeAllowableActions = includeAllowableActions;
			this.IncludeRelationships = includeRelationships;
			this.RenditionFilter = renditionFilter;
			this.IncludePolicyIds = includePolicyIds;
			this.IncludeAcl = includeAcl;
		}
	}
}
