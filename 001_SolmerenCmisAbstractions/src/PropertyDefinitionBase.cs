/*
 * Holds the shared metadata of a CMIS property definition as settable properties: identity and
 * names, PropertyType, cardinality, updatability, several bool flags and an extension dictionary.
 * The copy constructor fills all of these from another IPropertyDefinition, and
 * PropertyDefinitionBase<T> uses it to clone a definition before it adds typed default values and
 * choices. Nothing is validated, so any combination of values can be stored.
 */
using System.Collections.Generic;

namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Provides informations about a Cmis property.
	/// </summary>
	/// <inheritdoc />
	[System.Diagnostics.DebuggerDisplay("PropertyDefinition ( Id={Id} PropertyType={PropertyType} Cardinality={Cardinality} Updateable={Updatability} Inherrited={IsInherited} Required={IsRequired} Extensions.Count={Extensions.Count}] )")]
	public class PropertyDefinitionBase : IPropertyDefinition
	{
		private IDictionary<string, object> extension = new Dictionary<string, object>();

		/// <inheritdoc />
		public PropertyDefinitionBase()
		{
		}

		/// <inheritdoc />
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.PropertyDefinitionBase" /> class.
        /// </summary>
        /// <param name="definition">The definition.</param>
		public PropertyDefinitionBase(IPropertyDefinition definition)
		{
			// A null source is allowed and yields null strings, default enum values, false flags
			// and an empty extension dictionary.
			if (definition != null)
			{
				Id = definition.Id;
				LocalName = definition.LocalName;
				LocalNamespace = definition.LocalNamespace;
				DisplayName = definition.DisplayName;
				QueryName = definition.QueryName;
				Description = definition.Description;

				// PropertyType is copied from the source. Typed subclasses overwrite it afterwards
				// in their own constructor bodies, so their own type wins over the copied one.
				PropertyType = definition.PropertyType;
				Cardinality = definition.Cardinality;
				Updatability = definition.Updatability;

				IsInherited = definition.IsInherited;
				IsRequired = definition.IsRequired;
				IsQueryable = definition.IsQueryable;
				IsOrderable = definition.IsOrderable;
				IsOpenChoice = definition.IsOpenChoice;

				// This goes through the Extensions setter, so the copy gets its own dictionary
				// object rather than the source's instance.
				Extensions = definition.Extensions;
			}
		}

		/// <inheritdoc />
		public string Id { get; set; }

		/// <inheritdoc />
		public string LocalName { get; set; }

		/// <inheritdoc />
		public string LocalNamespace { get; set; }

		/// <inheritdoc />
		public string DisplayName { get; set; }

		/// <inheritdoc />
		public string QueryName { get; set; }

		/// <inheritdoc />
		public string Description { get; set; }

		/// <inheritdoc />
		public PropertyType PropertyType { get; set; }

		/// <inheritdoc />
		public Cardinality Cardinality { get; set; }

		/// <inheritdoc />
		public Updatability Updatability { get; set; }

		/// <inheritdoc />
		public bool IsInherited { get; set; }

		/// <inheritdoc />
		public bool IsRequired { get; set; }

		/// <inheritdoc />
		public bool IsQueryable { get; set; }

		/// <inheritdoc />
		public bool IsOrderable { get; set; }

		public bool IsOpenChoice { get; set; }

		/// <summary>
		/// Gets foreign data structures.
		/// </summary>
		/// <value>The extensions.</value>
		public IDictionary<string, object> Extensions {
			get { return extension; }
			// The setter swaps in a new dictionary instead of clearing the old one, so a reference
			// taken from the getter before a set still holds the old entries.
			set {
				extension = new Dictionary<string, object> ();
				extension.AddRange (value);
			}
		}
	}
}
