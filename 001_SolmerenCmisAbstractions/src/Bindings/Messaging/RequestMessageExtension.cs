/*
 * Adds extension data to a request bound to a repository.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class RequestMessageExtension : RequestMessageBase, IExtensionData
	{
		public IDictionary<string, object> Extensions
		{
			get
			{
				return this.@extension;
			}
			// Each assignment swaps in a new dictionary filled through AddRange, so adding or
			// removing keys in the caller's dictionary later does not change the request.
			set
			{
				this.@extension = new Dictionary<string, object>();
				this.extension.AddRange(value);
			}
		}

		private IDictionary<string, object> @extension = new Dictionary<string, object>();

		/// <summary>
		/// Runs the base repository check first, then the setter.
		/// </summary>
		protected RequestMessageExtension(RepositoryId repositoryId, IDictionary<string, object> extension)
			: base(repositoryId)
		{
			this.Extensions = extension;
		}
	}
}
