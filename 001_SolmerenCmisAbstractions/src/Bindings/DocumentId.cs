/*
 * Types a document identifier as an ObjectId, reusing its null, empty and validator checks, with
 * implicit string conversions both ways.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class DocumentId : ObjectId
    {
        public DocumentId(string documentId) : base(documentId)
        {
        }

        /// <summary>
        /// A null DocumentId throws here instead of converting to null as ObjectId does.
        /// </summary>
        public static implicit operator string(DocumentId objectId) {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            return objectId.Id;
        }

        public static implicit operator DocumentId(string s)
        {
            return new DocumentId(s);
        }

        protected override string Name => nameof(DocumentId);
    }
}
