/*
 * Lists object infos for all versions; the item constructor appends the given sequence through
 * AddRange.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetAllVersionsResponse : Collection<IObjectInfo>, IResponseMessage
	{
		public GetAllVersionsResponse()
		{
		}

		public GetAllVersionsResponse(IEnumerable<IObjectInfo> items)
		{
			this.AddRange(items);
		}
	}
}
