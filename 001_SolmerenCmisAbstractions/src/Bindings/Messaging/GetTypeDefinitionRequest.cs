/*
 * Asks for one type definition by its string id, which must not be null, plus optional extension
 * data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetTypeDefinitionRequest : RequestMessageExtension
	{
		public string TypeId { get; set; }

		public GetTypeDefinitionRequest(RepositoryId repositoryId, string typeId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.TypeId = typeId ?? throw new System.ArgumentNullException(nameof(typeId));
		}
	}
}
