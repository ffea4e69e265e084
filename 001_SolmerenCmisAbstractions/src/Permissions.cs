/*
 * Wraps a set of permission strings in ICollection<string>, keeping them in a private
 * Collection<string> that the constructor fills from the given sequence. Every collection member
 * is an explicit interface implementation that forwards to that inner collection, so callers reach
 * Add, Remove, Count and the others only through an ICollection<string> or IEnumerable reference.
 * The extension dictionary is kept separately and never touches the permission list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions
{
	/// <inheritdoc />
	public class Permissions : IPermissions
	{
		/// <summary>
		/// Built with the parameterless Collection&lt;string&gt; constructor, so it is writable and
		/// accepts duplicates and null strings.
		/// </summary>
		private readonly ICollection<string> _permissions = new Collection<string> ();
		private IDictionary<string, object> extension = new Dictionary<string, object>();
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.Permissions"/> class.
		/// </summary>
		/// <param name="permissions">Permissions.</param>
		public Permissions (IEnumerable<string> permissions)
		{
			_permissions.AddRange (permissions);
		}

		/// <summary>
		/// Count and IsReadOnly report the inner collection's values, so IsReadOnly is false here.
		/// </summary>
		int ICollection<string>.Count { 
			get { return _permissions.Count; }
		}

		bool ICollection<string>.IsReadOnly {
			get { return _permissions.IsReadOnly; }
		}

		public IDictionary<string, object> Extensions {
			get { return extension; }
			// The setter builds a new dictionary and fills it through AddRange, so the instance
			// never keeps the caller's dictionary object.
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}

		void ICollection <string>.Add (string item)
		{
			_permissions.Add (item);
		}

		void ICollection <string>.Clear ()
		{
			_permissions.Clear ();
		}

		bool ICollection <string>.Contains (string item)
		{
			return _permissions.Contains (item);
		}

		void ICollection <string>.CopyTo (string[] array, int arrayIndex)
		{
			_permissions.CopyTo (array,arrayIndex);
		}

		IEnumerator<string> IEnumerable<string>.GetEnumerator ()
		{
			return _permissions.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return _permissions.GetEnumerator ();
		}

		bool ICollection <string>.Remove (string item)
		{
			return _permissions.Remove (item);
		}
	}
}
