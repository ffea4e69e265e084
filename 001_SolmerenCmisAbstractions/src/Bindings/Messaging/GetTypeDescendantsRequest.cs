/*
 * Requests the type tree below a type, to an optional depth. Unlike the other type requests,
 * TypeId is optional and not null-checked, so it stays null under the short constructor.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetTypeDescendantsRequest : RequestMessageExtension
	{
		public string TypeId { get; set; }
		public long? Depth { get; set; }
		public bool? IncludePropertyDefinitions { get; set; }

		public GetTypeDescendantsRequest(RepositoryId repositoryId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
		}

		/// <summary>
		/// Chains to the short constructor, then stores all three options as given.
		/// </summary>
		public GetTypeDescendantsRequest(RepositoryId repositoryId, string typeId, long? depth, bool? includePropertyDefinitions, IDictionary<string, object> extension = null)
			: this(repositoryId, extension)
		{
			this.TypeId = typeId;
			this.Depth = depth;
			this.IncludePropertyDefinitions = includePropertyDefinitions;
		}
	}
}
