/*
 * Defines the base identifier wrapper that every typed id here derives from, plus a validator that
 * accepts any id. Construction rejects null or empty strings, then consults the static Validator
 * shared by all ObjectId subtypes. Equality and hashing depend only on Id, so instances of
 * different subtypes holding the same string compare equal.
 */
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class CmisIdValidator : ICmisIdValidator
    {
        public bool Validate(ObjectId objectId)
        {
            // Accepts every identifier, so installing it as ObjectId.Validator rejects nothing.
            return true;
        }
    }

    public class ObjectId: IObjectId, IEquatable<ObjectId>
    {

        public ObjectId(string objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            if (String.IsNullOrEmpty(objectId))
            {
                throw new ArgumentException(nameof(objectId));
            }

            this.Id = objectId;

            // validate the identifier with the configured validator
            if (ObjectId.Validator != null)
            {
                if (!ObjectId.Validator.Validate(this))
                {
                    // Name is virtual, so a FolderId that fails validation reports "Invalid
                    // FolderId identifier format".
                    throw new ArgumentException($"Invalid {this.Name} identifier format: '{objectId}'.");
                }
            }
        }

        /// <summary>
        /// Static and shared by all subtypes; when it is null the format check is skipped.
        /// </summary>
        public static ICmisIdValidator Validator { get; set; }
        public string Id { get; set; }
        public override string ToString()
        {
            return this.Id;
        }

        public static implicit operator string(ObjectId objectId) {

            if (objectId == null)
            {
                // Unlike the subtype conversions, a null ObjectId maps to a null string here.
                return null;
            }

            return objectId.Id;
        }

        public static implicit operator ObjectId(string s)
        {
            return new ObjectId(s);
        }

        protected virtual string Name => nameof(ObjectId);

        public virtual bool Equals(ObjectId other)
        {
            if (other == null)
            {
                return false;
            }
            
            return this.Id == other.Id;
            
        }

        public override bool Equals(object obj) => Equals(obj as ObjectId);

        public override int GetHashCode()
        {
            var hashCode = 2108858624;
            hashCode = hashCode + EqualityComparer<string>.Default.GetHashCode(this.Id);
            return hashCode;
        }
    }
}
