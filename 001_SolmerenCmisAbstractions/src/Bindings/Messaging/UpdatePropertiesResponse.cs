/*
 * Reports the updated object id and its change token.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class UpdatePropertiesResponse : ObjectIdChangeToken, IResponseMessage
	{
		/// <summary>
		/// Passes null as the base's third argument, then sets the extension through the inherited
		/// property.
		/// </summary>
		public UpdatePropertiesResponse(IObjectId objectId, string changeToken, IDictionary<string, object> extension)
			: base(objectId, changeToken, null)
		{
			base.Extensions = extension;
		}
	}
}
