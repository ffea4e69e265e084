/*
 * Names the object whose check-out is cancelled by a plain string id rather than an ObjectId; a
 * null id is rejected.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class CancelCheckOutRequest : RequestMessageBase
	{
		public string ObjectId { get; set; }

		public CancelCheckOutRequest(RepositoryId repositoryId, string objectId)
			: base(repositoryId)
		{
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}
	}
}
