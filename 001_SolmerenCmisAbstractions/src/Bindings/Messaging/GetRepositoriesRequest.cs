/*
 * Lists repositories, so unlike the other requests it has no repository id and carries only
 * extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetRepositoriesRequest : IRequestMessage, IExtensionData
	{
		public IDictionary<string, object> Extensions
		{
			get
			{
				return this.@extension;
			}
			// Replaces the field with a new dictionary filled through AddRange instead of storing
			// the caller's instance.
			set
			{
				this.@extension = new Dictionary<string, object>();
				this.extension.AddRange(value);
			}
		}

		private IDictionary<string, object> @extension = new Dictionary<string, object>();

		public GetRepositoriesRequest(IDictionary<string, object> extension = null)
		{
			this.Extensions = extension;
		}
	}
}
