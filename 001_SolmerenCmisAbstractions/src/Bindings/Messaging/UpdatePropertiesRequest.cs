/*
 * Carries property changes for an object. The object id and the property dictionary are required
 * and null-checked, while the change token is optional.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class UpdatePropertiesRequest : RequestMessageExtension
	{
		public ObjectId ObjectId { get; set; }
		public string ChangeToken { get; set; }
		public IPropertyDictionary Properties { get; set; }

		public UpdatePropertiesRequest(RepositoryId repositoryId, ObjectId objectId, IPropertyDictionary properties, IDictionary<string, object> extension = null)
			: base(repositoryId, extension)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
			this.Properties = properties ?? throw new System.ArgumentNullException(nameof(properties));
		}

		/// <summary>
		/// Chains to the required-only constructor, then stores the token; in this form the token
		/// comes before the properties.
		/// </summary>
		public UpdatePropertiesRequest(RepositoryId repositoryId, ObjectId objectId, string changeToken, IPropertyDictionary properties, IDictionary<string, object> extension = null)
			: this(repositoryId, objectId, properties, extension)
		{
			this.ChangeToken = changeToken;
		}
	}
}
