using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace Solmeren.IdentityModel.Web.Session
{
    /// <summary>
    /// Holds at most one session per concrete type, because every entry is keyed by the session's
    /// runtime type and not by the instance.
    /// </summary>
    class SessionCollection : ICollection<ISession>
    {
        readonly Dictionary<Type, ISession> innerDictionary = new Dictionary<Type, ISession>();

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public int Count
        {
            get
            {
                Contract.Ensures( Contract.Result<int>() >= 0 );
                return this.innerDictionary.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get
            {
                // Dictionary always reports false here, so Add, Clear and Remove never throw
                // NotSupportedException.
                return ( this.innerDictionary as IDictionary ).IsReadOnly;
            }
        }


        /// <summary>
        /// Looking up a type that is not yet present creates it and stores it. A read can therefore
        /// grow Count, and the type needs a public parameterless constructor.
        /// </summary>
        private ISession this[Type key]
        {
            get
            {
                Contract.Requires<ArgumentNullException>( key != null );
                Contract.Requires<ArgumentException>( typeof (ISession).IsAssignableFrom( key ) );

                ISession value;
                if (!this.innerDictionary.TryGetValue(key, out value))
                {
                    // Activator.CreateInstance throws when the key is an interface, is abstract or
                    // has no parameterless constructor.
                    value = (ISession) Activator.CreateInstance( key );
                    this.innerDictionary.Add(key, value);
                }
                return value;
            }
            set
            {
                Contract.Requires<ArgumentNullException>(key != null);
                // Unlike Add, this setter replaces any existing entry, and it does not check that
                // the value's own type matches the key.
                this.innerDictionary[key] = value;
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <param name="value">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </exception>
        public void Add(ISession value)
        {
            Contract.Ensures( this.Count >= Contract.OldValue( this.Count ) );
            // Dictionary.Add throws ArgumentException when a session of the same runtime type is
            // already held. A null value throws here through GetType().
            this.innerDictionary.Add( value.GetType(), value );
        }

        public void AddParticipant(Type type, ISessionParticipant value)
        {
            Contract.Requires<ArgumentNullException>( type != null );

            // Creates the session on demand, so adding a participant never fails just because no
            // session of that type was added first.
            var session = this[type];
            session.Add(value);
        }

        public void AddParticipant<T>( ISessionParticipant value ) where T : ISession
        {
            T session = this.Get<T>();
            session.Add(value);
        }

        public T Get<T>() where T : ISession
        {
            // The key is typeof(T), not the runtime type, so T must be the exact concrete type a
            // session was added under. Asking for a base type or interface will not find a derived
            // session.
            var value = (T) this[typeof(T)];
            return value;
        }


        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </exception>
        public void Clear()
        {
            Contract.Ensures(this.Count == 0);
            this.innerDictionary.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>. </param>
        public bool Contains(ISession item)
        {
            Contract.Ensures(!Contract.Result<bool>() || this.Count > 0);
            // Matches by type only: any other instance of the same session type counts as
            // contained.
            return this.innerDictionary.ContainsKey( item.GetType() );
        }

        /// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing. </param><param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param><exception cref="T:System.ArgumentOutOfRangeException"><paramref name="arrayIndex"/> is less than 0.</exception><exception cref="T:System.ArgumentNullException"><paramref name="array"/> is null.</exception><exception cref="T:System.ArgumentException"><paramref name="arrayIndex"/> is equal to or greater than the length of <paramref name="array"/>.-or-The number of elements in the source <see cref="T:System.Collections.ICollection"/> is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>. </exception>
        public void CopyTo(ISession[] array, int arrayIndex)
        {
            Contract.Requires( array != null );
            Contract.Requires( arrayIndex >= 0 );
            // Values are copied in the dictionary's enumeration order. No particular order is
            // promised.
            Contract.Requires( arrayIndex <= array.Length - this.Count);

            this.innerDictionary.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>. </param>
        /// <exception cref="T:System.NotSupportedException">
        /// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </exception>
        public bool Remove(ISession item)
        {
            Contract.Ensures(this.Count <= Contract.OldValue(this.Count));
            Contract.Ensures(!Contract.Result<bool>() || this.Count >= Contract.OldValue(this.Count - 1));
            // Removes whatever session is stored under the item's type, even when that is a
            // different instance from item.
            return this.innerDictionary.Remove(item.GetType());
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.Generic.IEnumerator<ISession> System.Collections.Generic.IEnumerable<ISession>.GetEnumerator()
        {
            return this.innerDictionary.Values.GetEnumerator();
        }

        /// <summary>
        /// Provides support for a "contract invariant" on this type.
        /// <para>This method should only contain calls to Contract.Invariant, and should consist of one such call for each invariant you would like checked</para>
        /// </summary>
        [ContractInvariantMethod]
        void ObjectInvariant()
        {
            Contract.Invariant( this.innerDictionary != null );
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.innerDictionary.Values.GetEnumerator();
        }
    }
}
