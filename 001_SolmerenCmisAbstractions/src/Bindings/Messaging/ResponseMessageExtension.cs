/*
 * Base for responses that carry only extension data; the constructor routes the given dictionary
 * through the setter.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class ResponseMessageExtension : IResponseMessage, IExtensionData
	{
		public IDictionary<string, object> Extensions
		{
			get
			{
				return this.@extension;
			}
			// Replaces the field with a new dictionary filled via AddRange instead of keeping the
			// caller's instance.
			set
			{
				this.@extension = new Dictionary<string, object>();
				this.extension.AddRange(value);
			}
		}

		private IDictionary<string, object> @extension = new Dictionary<string, object>();

		protected ResponseMessageExtension(IDictionary<string, object> extension)
		{
			this.Extensions = extension;
		}
	}
}
