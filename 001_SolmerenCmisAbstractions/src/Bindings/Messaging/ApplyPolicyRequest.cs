/*
 * Carries the repository, policy and target object of an apply-policy call. The constructor
 * rejects a null policy or object, and the base rejects a null repository.
 */
namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
	public class ApplyPolicyRequest : RequestMessageBase
	{
		public PolicyId PolicyId { get; set; }

		public ObjectId ObjectId { get; set; }

		public ApplyPolicyRequest(RepositoryId repositoryId, PolicyId policyId, ObjectId objectId)
			: base(repositoryId)
		{
			this.PolicyId = policyId ?? throw new System.ArgumentNullException(nameof(policyId));
			this.ObjectId = objectId ?? throw new System.ArgumentNullException(nameof(objectId));
		}
	}
}
