using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// A generic property object.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Property ( Id={Id} PropertyType={PropertyType} Cardinality={PropertyDefinition.Cardinality} [Extensions.Count={Extensions.Count}] )")]
	public class Property<T> : IProperty<T>
	{
		/// <summary>
		/// The number of values is not checked against Cardinality, so a single-valued definition
		/// can still hold several values. ValueObject and Values both hand out this same live
		/// collection.
		/// </summary>
		private readonly ICollection<T> _values = new Collection<T> ();
		private IDictionary<string, object> extension = new Dictionary<string, object> ();

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.Property`1"/> class.
		/// </summary>
		/// <param name="propertyDefinition">Property definition.</param>
		/// <param name="values">Values.</param>
		/// <param name="extension">Extension.</param>
		/// <exception cref="ArgumentNullException">If<paramref name="propertyDefinition"/> is <see langword="null"/>.</exception>
		protected Property(IPropertyDefinition propertyDefinition, IEnumerable<T> values, IDictionary<string, object> extension)
		{
			// Checked first, because Id, the names and IsMultiValued all read through this
			// definition. It is held by reference, so later changes to it show up in this
			// property.
			PropertyDefinition = propertyDefinition ?? throw new ArgumentNullException("propertyDefinition");

			_values.AddRange(values);
			// Goes through the setter, so the passed dictionary is copied rather than stored.
			// PropertyType keeps its default until the derived constructor sets it after this
			// returns.
			Extensions = extension;
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		public string Id { get { return PropertyDefinition.Id; } }

		/// <summary>
		/// Gets the name of the local.
		/// </summary>
		public string LocalName { get { return PropertyDefinition.LocalName; } }

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public string DisplayName { get { return PropertyDefinition.DisplayName; } }

		/// <summary>
		/// Gets the name of the query.
		/// </summary>
		public string QueryName { get { return PropertyDefinition.QueryName; } }

		/// <summary>
		/// Gets the type of the property.
		/// </summary>
		public PropertyType PropertyType { get; protected set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="T:Solmeren.Cmis.Abstractions.Property`1"/> is multi valued.
		/// </summary>
		public bool IsMultiValued { get { return PropertyDefinition.Cardinality == Cardinality.Multi; } }

		public IPropertyDefinition PropertyDefinition { get; private set; }

		/// <summary>
		/// Gets the values list for this property.
		/// </summary>		
		public virtual object ValueObject { get { return _values; } }

		/// <summary>
		/// Gets the first value.
		/// </summary>
		public virtual T FirstValue { get { return _values.FirstOrDefault (); } }

		/// <summary>
		/// Gets the first value converted as string.
		/// </summary>
		public virtual string FirstValueAsString { get { return FirstValue?.ToString (); } }

		/// <summary>
		/// Gets the values list for this property converted as string.
		/// </summary>
		/// <value>The values as string.</value>
		public virtual ICollection<string> ValuesAsString {
			get { return _values.Select (v => v?.ToString ()).ToList (); }
		}

		/// <summary>
		/// Gets the values list for this property.
		/// </summary>
		/// <value>The values.</value>
		public virtual ICollection<T> Values {
			// Callers change the property itself through this collection. FirstValue on an empty
			// collection yields default(T), so an empty boolean reads false and an empty integer
			// reads 0.
			get { return _values;}
		}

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
