/*
 * Returns one page of child type definitions, with a more-items flag, an optional total count and
 * extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetTypeChildrenResponse : TypeDefinitionCollection, IResponseMessage, IExtensionData
	{
		public IDictionary<string, object> Extensions
		{
			get
			{
				return this.@extension;
			}
			// Stores a new dictionary filled via AddRange instead of the caller's.
			set
			{
				this.@extension = new Dictionary<string, object>();
				this.extension.AddRange(value);
			}
		}

		private IDictionary<string, object> @extension = new Dictionary<string, object>();

		/// <summary>
		/// Items go in first, then the paging data, then the extensions through the setter.
		/// </summary>
		public GetTypeChildrenResponse(IEnumerable<ITypeDefinition> items, bool hasMoreItems, long? numItems, IDictionary<string, object> extension)
			: base()
		{
			this.AddRange(items);
			this.HasMoreItems = hasMoreItems;
			this.NumItems = numItems;
			this.Extensions = extension;
		}
	}
}
