/*
 * A serializable Dictionary<string, IProperty> keyed by property id. Its Add overload takes the
 * key from the property itself, and a separate extension dictionary sits alongside the entries.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Serializable properties dictionary.
	/// </summary>
	[Serializable]
	public class PropertyDictionary : Dictionary<string, IProperty>, IPropertyDictionary
	{
		private IDictionary<string, object> extension = new Dictionary<string, object> ();

		/// <inheritdoc />
		public PropertyDictionary()
		{
		}

		/// <summary>
		/// This deserialization constructor rebuilds only the base dictionary's entries. The
		/// extension field is not part of that data, so it starts empty after deserialization.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected PropertyDictionary (SerializationInfo info, StreamingContext context) : base (info, context)
		{}

		/// <inheritdoc />
		public void Add(IProperty value)
		{
			// This check is needed because value.Id is read below, which would otherwise fail with
			// a NullReferenceException.
			if (value == null)
				throw new ArgumentNullException("value");

			// Keying on value.Id means that adding a second property with the same id throws
			// ArgumentException, and a null Id throws ArgumentNullException.
			base.Add(value.Id, value);
		}

		/// <summary>
		/// These explicit members return the base dictionary's live key and value collections, not
		/// copies.
		/// </summary>
		ICollection<string> IPropertyDictionary.Keys { get { return Keys; } }

		ICollection<IProperty> IPropertyDictionary.Values { get { return Values; } }

		/// <summary>
		/// Gets foreign data structures.
		/// </summary>
		/// <value>The extensions.</value>
		public IDictionary<string, object> Extensions {
			get { return extension; }
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}
	}
}
