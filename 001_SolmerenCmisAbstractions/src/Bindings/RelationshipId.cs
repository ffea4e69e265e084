/*
 * Types a relationship identifier as an ObjectId with implicit string conversions, inheriting its
 * null, empty and validator checks and its Name in error messages.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class RelationshipId : ObjectId
    {
        public RelationshipId(string relationshipId) : base(relationshipId)
        {
        }

        public static implicit operator string(RelationshipId objectId) {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            return objectId.Id;
        }

        /// <summary>
        /// A null or empty string throws in the base constructor.
        /// </summary>
        public static implicit operator RelationshipId(string s)
        {
            return new RelationshipId(s);
        }
    }
}
