/*
 * Holds the applied policies as an ObjectCollection, filled from the given items through AddRange.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetAppliedPoliciesResponse : ObjectCollection, IResponseMessage
	{
		public GetAppliedPoliciesResponse()
		{
		}

		public GetAppliedPoliciesResponse(IEnumerable<IObjectInfo> items)
		{
			this.AddRange(items);
		}
	}
}
