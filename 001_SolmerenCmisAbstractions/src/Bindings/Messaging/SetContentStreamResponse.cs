/*
 * Reports the object id and the change token after content is set.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class SetContentStreamResponse : ObjectIdChangeToken, IResponseMessage
	{
		/// <summary>
		/// Passes null as the base's third argument, then assigns the extension through the
		/// inherited Extensions property.
		/// </summary>
		public SetContentStreamResponse(IObjectId objectId, string changeToken, IDictionary<string, object> extension) : base(objectId, changeToken, null)
		{
			base.Extensions = extension;
		}
	}
}
