/*
 * Returns the descendant type tree as a collection of type definition containers, filled from the
 * given items through AddRange.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	/// <summary>
	/// RepositoryService.GetTypeDescendants response.
	/// </summary>
	public class GetTypeDescendantsResponse : Collection<ITypeDefinitionContainer>, IResponseMessage
	{
		public GetTypeDescendantsResponse()
		{
		}

		public GetTypeDescendantsResponse(IEnumerable<ITypeDefinitionContainer> items)
		{
			this.AddRange(items);
		}
	}
}
