/*
 * Requests the direct child types of a type id, optionally with property definitions, and paged by
 * MaxItems and SkipCount. The type id is required and the options default to null.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetTypeChildrenRequest : RequestMessageExtension
	{
		public string TypeId { get; set; }
		public bool? IncludePropertyDefinitions { get; set; }
		public long? MaxItems { get; set; }
		public long? SkipCount { get; set; }

		public GetTypeChildrenRequest(RepositoryId repositoryId, string typeId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.TypeId = typeId ?? throw new System.ArgumentNullException(nameof(typeId));
		}

		/// <summary>
		/// Chains to the short constructor, so the type id is checked before the options are set.
		/// The paging values are not range-checked.
		/// </summary>
		public GetTypeChildrenRequest(RepositoryId repositoryId, string typeId, bool? includePropertyDefinitions, long? maxItems, long? skipCount, IDictionary<string, object> extension = null)
			: this(repositoryId, typeId, extension)
		{
			this.IncludePropertyDefinitions = includePropertyDefinitions;
			this.MaxItems = maxItems;
			this.SkipCount = skipCount;
		}
	}
}
