/*
 * Keeps a private collection of default values of type T and exposes it only through explicitly
 * implemented ICollection<T> members. Callers therefore have to cast to the interface to count,
 * read or change the values. Extension data is kept beside the values.
 */
using System.Collections.Generic;
using System.Dynamic;

namespace Solmeren.Cmis.Abstractions {
    public class DefaultValue<T> : IDefaultValue<T> {
        private readonly ICollection<T> defaultValue = new System.Collections.ObjectModel.Collection<T>();
        private IDictionary<string, object> extension = new Dictionary<string, object>();

        /// <summary>
        /// Copies the given values in order. A null sequence gives an empty default, and duplicates
        /// are kept because the backing store is a Collection&lt;T&gt;, not a set.
        /// </summary>
        public DefaultValue(IEnumerable<T> value) {
            defaultValue.AddRange(value);
        }

        /// <summary>
        /// Each ICollection&lt;T&gt; member here forwards unchanged to the backing collection, so
        /// order, equality and counts all follow Collection&lt;T&gt;.
        /// </summary>
        int ICollection<T>.Count {
            get { return defaultValue.Count; }
        }

        bool ICollection<T>.IsReadOnly {
            get { return defaultValue.IsReadOnly; }
        }

        /// <summary>
        /// Gets or sets the extension data.
        /// </summary>
        /// <value>The extension data.</value>
        public IDictionary<string, object> Extensions {
            get { return extension; }
            set {
                extension = new Dictionary<string, object>();
                extension.AddRange(value);
            }
        }

        void ICollection<T>.Add(T item) {
            defaultValue.Add(item);
        }

        void ICollection<T>.Clear() {
            defaultValue.Clear();
        }

        bool ICollection<T>.Contains(T item) {
            return defaultValue.Contains(item);
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex) {
            defaultValue.CopyTo(array, arrayIndex);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return defaultValue.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return defaultValue.GetEnumerator();
        }

        bool ICollection<T>.Remove(T item) {
            return defaultValue.Remove(item);
        }


    }
}
