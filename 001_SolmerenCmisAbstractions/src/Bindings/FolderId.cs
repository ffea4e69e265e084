/*
 * Types a folder identifier as an ObjectId, with implicit string conversions both ways and a
 * virtual hook for folder-specific validation.
 */
using System;

namespace Solmeren.Cmis.Abstractions.Bindings
{
    public class FolderId : ObjectId
    {

        public FolderId(string folderId): base(folderId)
        {
            this.IsValidFolderId(folderId);
        }

        /// <summary>
        ///  validate the folder object identifier.
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public virtual bool IsValidFolderId(object objectId)
        {
            // Accepts every value as it stands, so only the ObjectId checks constrain a folder
            // identifier.
            return true;
        }

        /// <summary>
        /// A null FolderId throws instead of converting to null as ObjectId does.
        /// </summary>
        public static implicit operator string(FolderId objectId) {
            if (objectId == null)
            {
                throw new ArgumentNullException(nameof(objectId));
            }

            return objectId.Id;
        }

        public static implicit operator FolderId(string s)
        {
            return new FolderId(s);
        }

        protected override string Name => nameof(FolderId);
    }
}
