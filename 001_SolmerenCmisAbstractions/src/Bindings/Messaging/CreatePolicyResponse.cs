namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    /// <summary>
    /// createPolicy Web Service response.
    /// </summary>
    public class CreatePolicyResponse : PolicyId, IResponseMessage
    {
        /// <summary>
        /// Creates a new instance of the Create Policy response message.
        /// </summary>
        /// <param name="policyId">The policy id.</param>
        public CreatePolicyResponse(string policyId)
            : base(policyId)
        {
        }
    }
}
