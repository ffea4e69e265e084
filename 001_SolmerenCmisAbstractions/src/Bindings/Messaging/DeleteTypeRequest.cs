/*
 * Names the type to delete by its string id, which is required and null-checked. Optional
 * extension data is forwarded to the base.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class DeleteTypeRequest : RequestMessageExtension
	{
		public string TypeId { get; set; }

		public DeleteTypeRequest(RepositoryId repositoryId, string typeId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.TypeId = typeId ?? throw new System.ArgumentNullException(nameof(typeId));
		}
	}
}
