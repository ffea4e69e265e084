/*
 * Asks which policies apply to an object, with an optional filter. The short constructor leaves
 * Filter null; the long one chains to it and then sets the filter.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class GetAppliedPoliciesRequest : RequestMessageBase
	{
		public GetAppliedPoliciesRequest(RepositoryId repositoryId, ObjectId objectId)
			: base(repositoryId)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}

		public GetAppliedPoliciesRequest(RepositoryId repositoryId, ObjectId objectId, string filter)
			: this(repositoryId, objectId)
		{
			this.Filter = filter;
		}

		public ObjectId ObjectId { get; set; }

		public string Filter { get; set; }
	}
}
