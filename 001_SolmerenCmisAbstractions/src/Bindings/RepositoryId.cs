/*
 * Types a repository identifier as an ObjectId with implicit string conversions both ways;
 * converting a null RepositoryId to string throws.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class RepositoryId : ObjectId
    {
        public RepositoryId(string repositoryId) : base(repositoryId)
        {
        }

        public static implicit operator string(RepositoryId objectId) {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            return objectId.Id;
        }

        public static implicit operator RepositoryId(string s)
        {
            return new RepositoryId(s);
        }
        /// <summary>
        /// Validation failures report the identifier as "ObjectId", not "RepositoryId".
        /// </summary>
        protected override string Name => "ObjectId";
    }
}
