/*
 * Internal helpers that append a sequence to a collection, used by the Extensions, Permissions and
 * Children setters throughout these types.
 */
using System;
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
    internal static class CollectionExtensions {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> values)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            // A null sequence adds nothing, so assigning null to those setters leaves them empty
            // instead of throwing.
            if (values == null)
            {
                return;
            }
            foreach (var v in values)
                collection.Add(v);
        }

        /// <summary>
        /// Property dictionaries use their own Add(IProperty) through this overload, with the same
        /// null rules.
        /// </summary>
        public static void AddRange(this IPropertyDictionary collection, IEnumerable<IProperty> values)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }
            if (values == null)
            {
                return;
            }
            foreach (var v in values)
                collection.Add(v);
        }
    }
}
