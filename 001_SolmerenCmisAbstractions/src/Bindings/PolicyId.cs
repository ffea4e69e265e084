/*
 * Types a policy identifier as an ObjectId with implicit string conversions; it keeps the base
 * Name, so validation errors say ObjectId.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class PolicyId : ObjectId
    {
        public PolicyId(string policyId) : base(policyId)
        {
        }
        /// <summary>
        /// A null PolicyId throws rather than converting to null.
        /// </summary>
        public static implicit operator string(PolicyId objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            return objectId.Id;
        }

        public static implicit operator PolicyId(string s)
        {
            return new PolicyId(s);
        }
    }
}
