/*
 * Returns one page of relationship objects, with a more-items flag, an optional total count and
 * extension data.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetObjectRelationshipsResponse : ObjectCollection, IResponseMessage, IExtensionData
	{
		public IDictionary<string, object> Extensions
		{
			get
			{
				return this.@extension;
			}
			// Builds a new dictionary and fills it through AddRange, so the field never refers to
			// the caller's dictionary.
			set
			{
				this.@extension = new Dictionary<string, object>();
				this.extension.AddRange(value);
			}
		}

		private IDictionary<string, object> @extension = new Dictionary<string, object>();

		/// <summary>
		/// Items are added first, then the paging data; extensions are assigned last through the
		/// setter above.
		/// </summary>
		public GetObjectRelationshipsResponse(IEnumerable<IObjectInfo> items, bool hasMoreItems, long? numItems, IDictionary<string, object> extension)
			: base()
		{
			this.AddRange(items);
			this.HasMoreItems = hasMoreItems;
			this.NumItems = numItems;
			this.Extensions = extension;
		}
	}
}
