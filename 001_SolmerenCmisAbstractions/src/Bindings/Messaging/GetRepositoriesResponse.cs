/*
 * Returns repository infos as a collection; the item constructor fills it from the given sequence
 * through AddRange.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetRepositoriesResponse : Collection<IRepositoryInfo>, IResponseMessage
	{
		public GetRepositoriesResponse()
		{
		}

		public GetRepositoriesResponse(IEnumerable<IRepositoryInfo> items)
		{
			this.AddRange(items);
		}
	}
}
