/*
 * Requests the properties of an object's latest version. The object id is required, while the
 * major-version flag and the property filter are nullable options set only by the longer
 * constructor.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetPropertiesOfLatestVersionRequest : RequestMessageExtension
	{
		public ObjectId ObjectId { get; set; }
		public bool? Major { get; set; }
		public string Filter { get; set; }

		public GetPropertiesOfLatestVersionRequest(RepositoryId repositoryId, ObjectId objectId, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		/// <summary>
		/// Chains to the short constructor so the validation runs first.
		/// </summary>
		public GetPropertiesOfLatestVersionRequest(RepositoryId repositoryId, ObjectId objectId, bool? major, string filter, IDictionary<string, object> extension = null)
			: this(repositoryId, objectId, extension)
		{
			this.Major = major;
			this.Filter = filter;
		}
	}
}
