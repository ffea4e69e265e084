/*
 * Identifies the object to check out and its repository; both are required, and nulls are rejected
 * here and in the base.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CheckOutRequest : RequestMessageBase
	{
		public ObjectId ObjectId { get; set; }

		public CheckOutRequest(RepositoryId repositoryId, ObjectId objectId)
			: base(repositoryId)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}
	}
}
