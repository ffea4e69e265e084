/*
 * Carries a type definition to create, plus optional extension data. A null type is rejected,
 * while a null extension is the default.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CreateTypeRequest : RequestMessageExtension
	{
		public ITypeDefinition Type { get; set; }

		public CreateTypeRequest(RepositoryId repositoryId, ITypeDefinition type, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.Type = type ?? throw new System.ArgumentNullException(nameof(type));
		}
	}
}
